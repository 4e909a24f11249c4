using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace ObroVik.MSO
{
  public class ADXTaskPaneShowEventArgs : EventArgs
  {
  }

  /// <summary>
  /// A custom task pane: the control named by ControlProgID, docked beside the document with a
  /// title bar, one instance per host window.
  /// </summary>
  public class ADXTaskPane : Component
  {
    private readonly List<ADXCustomTaskPaneInstance> instances = new List<ADXCustomTaskPaneInstance>();
    private string title = string.Empty;
    private int width = 200;
    private bool visible = true;

    public ADXTaskPane(IContainer container)
    {
      if (container != null)
      {
        container.Add(this);
      }
    }

    public string ControlProgID { get; set; }

    public ADXOfficeHostApp SupportedApps { get; set; }

    public string Title
    {
      get { return this.title; }
      set
      {
        this.title = value;
        foreach (var instance in this.instances)
        {
          instance.titleLabel.Text = value;
        }
      }
    }

    /// <summary>
    /// Width in pixels of the pane in the active window (the user may drag it).
    /// </summary>
    public int Width
    {
      get
      {
        var instance = this.Find(this.Module?.ActiveWindow ?? IntPtr.Zero);
        return instance != null ? instance.frame.Width : this.width;
      }
      set
      {
        this.width = value;
        var instance = this.Find(this.Module?.ActiveWindow ?? IntPtr.Zero);
        if (instance != null)
        {
          instance.frame.Width = value;
        }
      }
    }

    /// <summary>
    /// Shows the pane in the active window, creating it there if needed, or hides it. Windows
    /// activated later follow the same setting.
    /// </summary>
    public bool Visible
    {
      get { return this.visible; }
      set
      {
        this.visible = value;
        if (this.Module == null || this.Module.ActiveWindow == IntPtr.Zero)
        {
          return;
        }
        if (value)
        {
          this.Module.ShowTaskPane(this, this.Module.ActiveWindow);
        }
        else
        {
          this.Find(this.Module.ActiveWindow)?.Show(false);
        }
      }
    }

    internal ADXAddinModule Module { get; set; }

    internal ADXCustomTaskPaneInstance Find(IntPtr window)
    {
      return this.instances.Find(i => i.window == window);
    }

    internal ADXCustomTaskPaneInstance CreateInstance(IntPtr window, Control control)
    {
      var instance = new ADXCustomTaskPaneInstance(window, control, this.title, this.width);
      this.instances.Add(instance);
      return instance;
    }

    internal void RemoveInstance(ADXCustomTaskPaneInstance instance)
    {
      this.instances.Remove(instance);
      instance.Destroy();
    }

    internal IEnumerable<ADXCustomTaskPaneInstance> Instances
    {
      get { return this.instances.ToArray(); }
    }

    /// <summary>
    /// The pane as shown in one host window: the control under a title bar, with a splitter to
    /// drag its width.
    /// </summary>
    public class ADXCustomTaskPaneInstance
    {
      internal readonly IntPtr window;
      internal readonly Control control;
      internal readonly Panel frame;
      internal readonly Label titleLabel;
      private readonly Splitter splitter;

      internal ADXCustomTaskPaneInstance(IntPtr window, Control control, string title, int width)
      {
        this.window = window;
        this.control = control;
        // As in Office, the pane's width takes in its border: the control sits 3 pixels in from each side.
        this.frame = new Panel { Dock = DockStyle.Right, Width = width, Padding = new Padding(3, 0, 3, 0) };
        this.titleLabel = new Label { Dock = DockStyle.Top, Text = title, Height = 22, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        this.splitter = new Splitter { Dock = DockStyle.Right };
        control.Dock = DockStyle.Fill;
        this.frame.Controls.Add(control);
        this.frame.Controls.Add(this.titleLabel);
        var host = Control.FromHandle(window);
        host.Controls.Add(this.splitter);
        host.Controls.Add(this.frame);
      }

      internal void Show(bool show)
      {
        this.Shown = show;
        this.frame.Visible = show;
        this.splitter.Visible = show;
      }

      internal bool Shown { get; private set; } = true;

      internal void Destroy()
      {
        this.frame.Parent?.Controls.Remove(this.frame);
        this.splitter.Parent?.Controls.Remove(this.splitter);
        this.control.Dispose();
        this.frame.Dispose();
        this.splitter.Dispose();
      }
    }
  }

  /// <summary>
  /// The task panes of an add-in module.
  /// </summary>
  public class ADXTaskPanesCollection : Collection<ADXTaskPane>
  {
    private readonly ADXAddinModule module;

    internal ADXTaskPanesCollection(ADXAddinModule module)
    {
      this.module = module;
    }

    protected override void InsertItem(int index, ADXTaskPane item)
    {
      item.Module = this.module;
      base.InsertItem(index, item);
    }
  }
}
