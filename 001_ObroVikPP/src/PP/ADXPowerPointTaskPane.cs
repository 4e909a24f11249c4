using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.PP
{
  /// <summary>
  /// A pane that an ADXPowerPointTaskPanesCollectionItem embeds into a PowerPoint window.
  /// </summary>
  public class ADXPowerPointTaskPane : ADXForm
  {
    internal Color oldBackColor;

    private ADXPowerPointTaskPanesManager manager;
    private ADXPowerPointTaskPanesCollectionItem item;
    private IntPtr hostHandle = IntPtr.Zero;
    private IntPtr currentPowerPointWindowHandle = IntPtr.Zero;
    private bool hiddenByDeveloper = false;
    private Size designSize;
    private int splitterSize = 4;
    private Splitter splitter = null;
    private Panel header = null;
    private Button closeButton = null;

    public ADXPowerPointTaskPane()
    {
    }

    internal ADXPowerPointTaskPanesCollectionItem Item
    {
      get { return this.item; }
    }

    /// <summary>
    /// The PowerPoint document window the pane was created for.
    /// </summary>
    public IntPtr HostHandle
    {
      get { return this.hostHandle; }
    }

    /// <summary>
    /// The PowerPoint main window the pane is attached to.
    /// </summary>
    public IntPtr CurrentPowerPointWindowHandle
    {
      get { return this.currentPowerPointWindowHandle; }
    }

    /// <summary>
    /// True when the pane has the focus.
    /// </summary>
    public bool Active
    {
      get { return this.ContainsFocus; }
    }

    /// <summary>
    /// If true, a visible pane stays in place when the item's settings change.
    /// </summary>
    public bool LockVisible { get; set; }

    internal bool HiddenByDeveloper
    {
      get { return this.hiddenByDeveloper; }
    }

    public void Initialize(ADXPowerPointTaskPanesManager manager, ADXPowerPointTaskPanesCollectionItem item)
    {
      this.manager = manager;
      this.item = item;
      this.designSize = this.Size;
      this.oldBackColor = this.BackColor;
      this.splitterSize = item.SplitterSize;
    }

    internal void SetHostHandles(IntPtr hostHandle, IntPtr powerPointWindowHandle)
    {
      this.hostHandle = hostHandle;
      this.currentPowerPointWindowHandle = powerPointWindowHandle;
    }

    /// <summary>
    /// Marks the pane as hidden in code: the manager does not show it until the flag is cleared.
    /// </summary>
    public void MarkHiddenByDeveloper(bool hidden)
    {
      this.hiddenByDeveloper = hidden;
      if (hidden)
        this.AdxPPHide(true);
    }

    public override void UpdateColor(int hostVersion, bool repaint)
    {
      base.UpdateColor(hostVersion, repaint);
      if (this.item != null && this.item.UseOfficeThemeForBackground)
        this.BackColor = this.GetBackColor();
    }

    /// <summary>
    /// Docks the pane into the region the property describes.
    /// </summary>
    internal void AdxPPShow(AppWindowProperty appWindowProperty)
    {
      if (appWindowProperty.ItemType <= 0) return;

      this.currentPowerPointWindowHandle = appWindowProperty.WindowHandle;
      this.UpdateHeader(appWindowProperty.AlwaysShowHeader, appWindowProperty.CloseButton);

      DockStyle dock = (DockStyle)appWindowProperty.Layout;
      int size = (dock == DockStyle.Left || dock == DockStyle.Right) ? this.designSize.Width : this.designSize.Height;
      this.DockInto(appWindowProperty.WindowHandle, dock, size);

      if ((ADXPowerPointSplitter)appWindowProperty.Splitter == ADXPowerPointSplitter.Standard)
      {
        this.splitter = new Splitter();
        this.splitter.Dock = dock;
        this.Parent.Controls.Add(this.splitter);
        this.Parent.Controls.SetChildIndex(this.splitter, this.Parent.Controls.GetChildIndex(this));
        this.SetSplitterSize(this.splitterSize);
      }
    }

    /// <summary>
    /// Hides the pane and takes it out of its window.
    /// </summary>
    public void AdxPPHide(bool removeFromRegion)
    {
      if (this.splitter != null)
      {
        if (this.splitter.Parent != null)
          this.splitter.Parent.Controls.Remove(this.splitter);
        this.splitter.Dispose();
        this.splitter = null;
      }
      if (removeFromRegion)
        this.Undock();
      else
        this.Hide();
    }

    public void SetSplitterSize(int size)
    {
      this.splitterSize = size;
      if (this.splitter != null)
      {
        if (this.splitter.Dock == DockStyle.Left || this.splitter.Dock == DockStyle.Right)
          this.splitter.Width = size;
        else
          this.splitter.Height = size;
      }
    }

    private void UpdateHeader(bool showHeader, bool showCloseButton)
    {
      if (this.header == null)
      {
        this.header = new Panel();
        this.header.Dock = DockStyle.Top;
        this.header.Height = 22;
        Label caption = new Label();
        caption.Dock = DockStyle.Fill;
        caption.TextAlign = ContentAlignment.MiddleLeft;
        caption.Text = this.Text;
        this.closeButton = new Button();
        this.closeButton.Dock = DockStyle.Right;
        this.closeButton.Width = 22;
        this.closeButton.Text = "x";
        this.closeButton.Click += (sender, e) => this.AdxPPHide(true);
        this.header.Controls.Add(caption);
        this.header.Controls.Add(this.closeButton);
        this.Controls.Add(this.header);
      }
      this.header.Visible = showHeader;
      this.closeButton.Visible = showCloseButton;
    }
  }
}
