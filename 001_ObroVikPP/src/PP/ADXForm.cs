using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.PP
{
  /// <summary>
  /// The base form of the panes that are embedded into an Office application window.
  /// </summary>
  public class ADXForm : Form
  {
    private int hostVersion = 0;

    /// <summary>
    /// Makes the form a borderless child of the window whose handle is hostHandle, docked on the
    /// side given by dock with the given width (left, right) or height (top, bottom), and shows it.
    /// </summary>
    public void DockInto(IntPtr hostHandle, DockStyle dock, int size)
    {
      Control host = Control.FromHandle(hostHandle);
      if (this.Parent != host)
      {
        this.Undock();
      }

      this.TopLevel = false;
      this.FormBorderStyle = FormBorderStyle.None;
      this.Dock = dock;
      if (dock == DockStyle.Left || dock == DockStyle.Right)
        this.Width = size;
      else if (dock == DockStyle.Top || dock == DockStyle.Bottom)
        this.Height = size;

      if (this.Parent != host)
      {
        host.Controls.Add(this);
      }

      this.Show();
    }

    /// <summary>
    /// Hides the form and takes it out of the window it is docked into.
    /// </summary>
    public void Undock()
    {
      this.Hide();
      if (this.Parent != null)
      {
        this.Parent.Controls.Remove(this);
      }
    }

    /// <summary>
    /// Returns the version of the host application the form was last painted for.
    /// </summary>
    protected int HostVersion
    {
      get { return this.hostVersion; }
    }

    /// <summary>
    /// Repaints the form for the given version of the host application.
    /// </summary>
    public virtual void UpdateColor(int hostVersion, bool repaint)
    {
      this.hostVersion = hostVersion;
      if (repaint)
      {
        this.Invalidate(true);
      }
    }

    /// <summary>
    /// Returns the background colour of the Office theme of the host version.
    /// </summary>
    public Color GetBackColor()
    {
      if (this.hostVersion >= 15) return Color.FromArgb(243, 243, 243);
      if (this.hostVersion >= 12) return Color.FromArgb(207, 221, 238);
      return SystemColors.Control;
    }
  }
}
