using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Win32;
using ObroVik.Extensions;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace ObroVik.PP
{
  /// <summary>
  /// Creates the panes of its items, one per PowerPoint window, and docks them into their windows.
  /// </summary>
  public class ADXPowerPointTaskPanesManager : Component
  {
    private readonly ADXPowerPointTaskPanesCollection items;
    private readonly Assembly callingAssembly;
    private PowerPointApplicationWrapper powerPointApplication = new PowerPointApplicationWrapper(null);
    private bool wasAddinInitialize = false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ADXPowerPointTaskPanesManager()
    {
      this.items = new ADXPowerPointTaskPanesCollection(this);
      this.callingAssembly = Assembly.GetCallingAssembly();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ADXPowerPointTaskPanesManager(IContainer container)
    {
      this.items = new ADXPowerPointTaskPanesCollection(this);
      this.callingAssembly = Assembly.GetCallingAssembly();
      if (container != null)
      {
        container.Add(this);
      }
    }

    public ADXPowerPointTaskPanesCollection Items
    {
      get { return this.items; }
    }

    /// <summary>
    /// The add-in assembly; pane classes are created from it by name.
    /// </summary>
    public Assembly CallingAssembly
    {
      get { return this.callingAssembly; }
    }

    public PowerPointApplicationWrapper PowerPointApplication
    {
      get { return this.powerPointApplication; }
    }

    /// <summary>
    /// The major version of PowerPoint, 0 before Initialize.
    /// </summary>
    public int PowerPointVersion
    {
      get
      {
        PowerPoint._Application application = this.powerPointApplication.Application;
        if (application == null) return 0;
        string version = application.Version;
        int dot = version.IndexOf('.');
        return int.Parse(dot < 0 ? version : version.Substring(0, dot));
      }
    }

    public string WindowClassName
    {
      get { return Utils.PowerPointWindowClass(this.PowerPointVersion); }
    }

    /// <summary>
    /// True once Initialize has finished.
    /// </summary>
    public bool WasAddinInitialize
    {
      get { return this.wasAddinInitialize; }
    }

    /// <summary>
    /// Binds the manager to the PowerPoint application at add-in start-up and restores the positions
    /// the user left the panes in.
    /// </summary>
    public void Initialize(PowerPoint._Application application)
    {
      Log.AddMessage("ADXPowerPointTaskPanesManager.Initialize");
      this.powerPointApplication = new PowerPointApplicationWrapper(application);
      foreach (ADXPowerPointTaskPanesCollectionItem item in this.items)
      {
        item.LoadPositionFromRegistry();
      }
      this.wasAddinInitialize = true;
    }

    /// <summary>
    /// The add-in's per-user registry key, null without an add-in assembly.
    /// </summary>
    public RegistryKey AdxLocalRegistryKey()
    {
      if (this.callingAssembly == null) return null;
      return Registry.CurrentUser.CreateSubKey(@"Software\ObroVik\" + this.callingAssembly.GetName().Name);
    }

    public static ADXPowerPointAllowedDropPositions ConvertPositionToAllowedDropPosition(ADXPowerPointTaskPanePosition position)
    {
      switch (position)
      {
        case ADXPowerPointTaskPanePosition.Left: return ADXPowerPointAllowedDropPositions.Left;
        case ADXPowerPointTaskPanePosition.Right: return ADXPowerPointAllowedDropPositions.Right;
        case ADXPowerPointTaskPanePosition.Top: return ADXPowerPointAllowedDropPositions.Top;
        case ADXPowerPointTaskPanePosition.Bottom: return ADXPowerPointAllowedDropPositions.Bottom;
        default: return ADXPowerPointAllowedDropPositions.Unknown;
      }
    }

    /// <summary>
    /// An item whose Position names a side has a region to embed its panes in.
    /// </summary>
    public AdxItemType GetAdxItemType(ADXPowerPointTaskPanesCollectionItem item)
    {
      if (item.Position == ADXPowerPointTaskPanePosition.Unknown) return AdxItemType.Unknown;
      return AdxItemType.PowerPointTaskPane;
    }

    /// <summary>
    /// The side of the window the region of the item lies on.
    /// </summary>
    public DockStyle GetAdxLayout(ADXPowerPointTaskPanesCollectionItem item, AdxItemType itemType)
    {
      if ((int)itemType <= 0) return DockStyle.None;
      switch (item.Position)
      {
        case ADXPowerPointTaskPanePosition.Left: return DockStyle.Left;
        case ADXPowerPointTaskPanePosition.Right: return DockStyle.Right;
        case ADXPowerPointTaskPanePosition.Top: return DockStyle.Top;
        case ADXPowerPointTaskPanePosition.Bottom: return DockStyle.Bottom;
        default: return DockStyle.None;
      }
    }

    /// <summary>
    /// Shows the item's pane in the window ctx.HostHandle, creating it when the item is enabled.
    /// </summary>
    public void ShowForm(ADXPowerPointTaskPanesCollectionItem item, PowerPointContextArgs ctx)
    {
      Log.AddMessage("ADXPowerPointTaskPanesManager.ShowForm");
      if (ctx.HostHandle == IntPtr.Zero) return;

      item.DeleteFormsForNotVisibleHostHandle();
      ADXPowerPointTaskPane taskPane = item.FindForm(ctx.HostHandle);
      if (taskPane == null)
      {
        if (!item.Enabled) return;
        taskPane = this.CreateTaskPaneInstance(item, ctx.HostHandle);
        if (taskPane == null) return;
      }
      this.TryShow(taskPane);
    }

    /// <summary>
    /// Creates the item's pane for the window hostHandle without showing it.
    /// </summary>
    public ADXPowerPointTaskPane CreateTaskPaneInstance(ADXPowerPointTaskPanesCollectionItem item, IntPtr hostHandle)
    {
      ADXPowerPointTaskPane taskPane = item.CreateTaskPane(null);
      if (taskPane != null)
      {
        taskPane.SetHostHandles(hostHandle,
            Utils.GetAppWindowHandle(this.PowerPointVersion, AdxItemType.PowerPointTaskPane, hostHandle));
      }
      return taskPane;
    }

    /// <summary>
    /// Docks the pane into its window at its item's Position, unless it is hidden in code.
    /// </summary>
    public void TryShow(ADXPowerPointTaskPane taskPane)
    {
      if (taskPane.HiddenByDeveloper) return;

      using (PowerPointContextArgs ctx = new PowerPointContextArgs(taskPane.HostHandle))
      {
        AppWindowProperty appWindowProperty = new AppWindowProperty();
        taskPane.Item.SetAppWindowProperty(ctx, ref appWindowProperty);
        taskPane.AdxPPShow(appWindowProperty);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        foreach (ADXPowerPointTaskPanesCollectionItem item in this.items)
        {
          item.Dispose();
        }
        this.wasAddinInitialize = false;
      }
      base.Dispose(disposing);
    }
  }
}
