// Stand-in for the Office ribbon (see Program.cs): one row of buttons per ribbon tab of the add-in,
// following the controls' run-time changes.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.MSO;

namespace OfficeHost
{
  internal static class RibbonRow
  {
    /// <summary>
    /// A row holding the tab's caption, then each group's caption and controls. Caption, Enabled,
    /// Visible and Image changes show at once; a click raises the button's OnClick.
    /// </summary>
    internal static ToolStrip Create(ADXRibbonTab tab, ADXRibbons ribbon)
    {
      var row = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, ImageScalingSize = new Size(32, 32) };
      Bind(row, tab, new ToolStripLabel { Font = new Font(row.Font, FontStyle.Bold) });
      foreach (var group in tab.Controls)
      {
        if ((group.Ribbons & ribbon) == 0)
        {
          continue;
        }
        var separator = new ToolStripSeparator();
        row.Items.Add(separator);
        Bind(row, group, separator);
        Bind(row, group, new ToolStripLabel { ForeColor = SystemColors.GrayText });
        foreach (var control in ((ADXRibbonGroup)group).Controls)
        {
          if ((control.Ribbons & ribbon) == 0)
          {
            continue;
          }
          var button = control as ADXRibbonButton;
          if (button == null)
          {
            // Any control other than a button, such as a check box, menu or gallery, shows here
            // only as a separator, with no caption and no way to use it, while the Office ribbon
            // shows and runs each kind of control.
            Bind(row, control, new ToolStripSeparator(), group);
            continue;
          }
          var item = new ToolStripButton
          {
            TextImageRelation = button.Size == ADXRibbonXControlSize.Large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText
          };
          item.Click += (s, e) => button.Click();
          Bind(row, button, item, group);
        }
      }
      return row;
    }

    private static void Bind(ToolStrip row, ADXRibbonControl control, ToolStripItem item, ADXRibbonControl group = null)
    {
      if (item.Owner == null)
      {
        row.Items.Add(item);
      }
      item.Tag = new[] { control, group };
      Update(item);
      PropertyChangedEventHandler changed = (s, e) =>
      {
        foreach (ToolStripItem other in row.Items)
        {
          Update(other);
        }
      };
      control.PropertyChanged += changed;
      item.Disposed += (s, e) => control.PropertyChanged -= changed;
    }

    private static void Update(ToolStripItem item)
    {
      var control = ((ADXRibbonControl[])item.Tag)[0];
      var group = ((ADXRibbonControl[])item.Tag)[1];
      if (control is ADXRibbonTab)
      {
        item.Owner.Visible = control.Visible;
      }
      else
      {
        item.Available = control.Visible && (group == null || group.Visible);
      }
      if (!(item is ToolStripSeparator))
      {
        item.Text = control.Caption;
      }
      var button = control as ADXRibbonButton;
      if (button != null)
      {
        item.Enabled = button.Enabled;
        item.Image = button.ImageList != null && button.Image >= 0 && button.Image < button.ImageList.Images.Count
            ? button.ImageList.Images[button.Image] : null;
      }
    }
  }
}
