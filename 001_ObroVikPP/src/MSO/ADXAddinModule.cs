using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using ObroVik.WD;

namespace ObroVik.MSO
{
  /// <summary>
  /// Base of an add-in module: the component Office creates, one per host application, and connects
  /// to that application. It holds the add-in's ribbon, task panes and application event
  /// components.
  /// </summary>
  /// <remarks>
  /// The host drives it through Connect (Office loads the add-in), ActivateWindow (a document window
  /// became active: the task panes are shown in it), CloseWindow (a document window is closing: its
  /// task panes are destroyed), BeginShutdown (Office quits), and ADXRibbonButton.Click.
  /// </remarks>
  public class ADXAddinModule : Component
  {
    private static readonly string[] RegistryAppNames = { "Word", "Excel", "PowerPoint" };
    private static ADXAddinModule currentInstance;
    private Func<string, object> createObject;

    public ADXAddinModule()
    {
      currentInstance = this;
      this.TaskPanes = new ADXTaskPanesCollection(this);
      this.AddinName = string.Empty;
    }

    public event EventHandler AddinInitialize;

    public event EventHandler AddinBeginShutdown;

    public event EventHandler<ADXTaskPaneShowEventArgs> OnTaskPaneBeforeShow;

    public event EventHandler<ADXTaskPane.ADXCustomTaskPaneInstance> OnTaskPaneAfterShow;

    public event EventHandler<ADXTaskPane.ADXCustomTaskPaneInstance> OnTaskPaneBeforeDestroy;

    /// <summary>
    /// The module Office created last in this process.
    /// </summary>
    public static ADXAddinModule CurrentInstance
    {
      get { return currentInstance; }
    }

    public string AddinName { get; set; }

    public ImageList Images { get; set; }

    public ADXOfficeHostApp SupportedApps { get; set; }

    public ADXTaskPanesCollection TaskPanes { get; private set; }

    /// <summary>
    /// The host's application object; null until Office connects the module.
    /// </summary>
    public object HostApplication { get; private set; }

    /// <summary>
    /// The application's Name, such as "Microsoft Word".
    /// </summary>
    public string HostName { get; private set; }

    public ADXOfficeHostApp HostType { get; private set; }

    /// <summary>
    /// The host window whose task panes are current; IntPtr.Zero when none.
    /// </summary>
    internal IntPtr ActiveWindow { get; private set; }

    public virtual IContainer GetContainer()
    {
      return null;
    }

    /// <summary>
    /// Removes what the add-in installed into Office besides its registration. The ribbon and the
    /// task panes exist only while the host runs, so the base has nothing to remove.
    /// </summary>
    public virtual void UninstallControls()
    {
    }

    /// <summary>
    /// Registers the add-in for the Office applications it supports, under
    /// HKCU\Software\Microsoft\Office\&lt;App&gt;\Addins\&lt;ProgId&gt;, where Office looks for
    /// add-ins to load at start-up.
    /// </summary>
    public static void ADXRegister(Type t)
    {
      using (var module = (ADXAddinModule)Activator.CreateInstance(t))
      {
        foreach (var app in RegistryAppNames.Where((a, i) => ((int)module.SupportedApps & (1 << i)) != 0))
        {
          using (var key = Registry.CurrentUser.CreateSubKey(AddinKey(app, t)))
          {
            key.SetValue("FriendlyName", module.AddinName);
            key.SetValue("Description", module.AddinName);
            key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
          }
        }
      }
    }

    /// <summary>
    /// Removes the add-in's controls and its registration for every Office application.
    /// </summary>
    public static void ADXUnregister(Type t)
    {
      using (var module = (ADXAddinModule)Activator.CreateInstance(t))
      {
        module.UninstallControls();
      }
      foreach (var app in RegistryAppNames)
      {
        Registry.CurrentUser.DeleteSubKeyTree(AddinKey(app, t), false);
      }
    }

    /// <summary>
    /// Office loads the add-in: the module takes the application (its Name gives HostName, its
    /// type HostType), attaches its application event components and raises AddinInitialize.
    /// createObject makes an object from a ProgID, as Office does for task pane controls.
    /// </summary>
    public void Connect(object application, Func<string, object> createObject)
    {
      currentInstance = this;
      this.createObject = createObject;
      this.HostApplication = application;
      this.HostName = (string)application.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, application, null);
      this.HostType = HostTypeOf(this.HostName);
      foreach (var events in this.Components().OfType<ADXAppEvents>())
      {
        events.Attach(application);
      }
      this.AddinInitialize?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A host window became active: the task panes for this host that are set Visible are shown
    /// in it, each created there the first time.
    /// </summary>
    public void ActivateWindow(IntPtr window)
    {
      this.ActiveWindow = window;
      foreach (var pane in this.TaskPanes.Where(p => (p.SupportedApps & this.HostType) != 0 && p.Visible))
      {
        this.ShowTaskPane(pane, window);
      }
    }

    /// <summary>
    /// A host window is closing: its task pane instances are destroyed, and the Word task pane
    /// forms docked in it are taken out, so that they outlive the window.
    /// </summary>
    public void CloseWindow(IntPtr window)
    {
      var host = Control.FromHandle(window);
      foreach (var wordPane in host?.Controls.OfType<ADXWordTaskPane>().ToList() ?? Enumerable.Empty<ADXWordTaskPane>())
      {
        wordPane.Undock();
      }
      foreach (var pane in this.TaskPanes)
      {
        var instance = pane.Find(window);
        if (instance != null)
        {
          this.OnTaskPaneBeforeDestroy?.Invoke(pane, instance);
          pane.RemoveInstance(instance);
        }
      }
      if (this.ActiveWindow == window)
      {
        this.ActiveWindow = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Office quits: the remaining task panes are destroyed, AddinBeginShutdown is raised and the
    /// module is disposed.
    /// </summary>
    public void BeginShutdown()
    {
      foreach (var window in this.TaskPanes.SelectMany(p => p.Instances).Select(i => i.window).Distinct().ToList())
      {
        this.CloseWindow(window);
      }
      this.AddinBeginShutdown?.Invoke(this, EventArgs.Empty);
      this.Dispose();
    }

    /// <summary>
    /// Docks a Word task pane form beside the document in the active Word window.
    /// </summary>
    public void ShowTaskPane(ADXWordTaskPane pane)
    {
      pane.DockInto(this.ActiveWindow, DockStyle.Right, pane.Width);
    }

    internal void ShowTaskPane(ADXTaskPane pane, IntPtr window)
    {
      var instance = pane.Find(window);
      if (instance != null && instance.Shown)
      {
        return;
      }
      this.OnTaskPaneBeforeShow?.Invoke(pane, new ADXTaskPaneShowEventArgs());
      if (instance == null)
      {
        instance = pane.CreateInstance(window, (Control)this.createObject(pane.ControlProgID));
      }
      else
      {
        instance.Show(true);
      }
      this.OnTaskPaneAfterShow?.Invoke(pane, instance);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.GetContainer()?.Dispose();
        if (currentInstance == this)
        {
          currentInstance = null;
        }
      }
      base.Dispose(disposing);
    }

    private System.Collections.Generic.IEnumerable<IComponent> Components()
    {
      var container = this.GetContainer();
      return container == null ? Enumerable.Empty<IComponent>() : container.Components.Cast<IComponent>();
    }

    private static ADXOfficeHostApp HostTypeOf(string hostName)
    {
      switch (hostName)
      {
        case "Microsoft Word":
          return ADXOfficeHostApp.ohaWord;
        case "Microsoft Excel":
          return ADXOfficeHostApp.ohaExcel;
        case "Microsoft PowerPoint":
          return ADXOfficeHostApp.ohaPowerPoint;
        default:
          return ADXOfficeHostApp.ohaNone;
      }
    }

    private static string AddinKey(string app, Type t)
    {
      var progId = t.GetCustomAttribute<ProgIdAttribute>()?.Value ?? t.FullName;
      return "Software\\Microsoft\\Office\\" + app + "\\Addins\\" + progId;
    }
  }
}
