using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using ObroVik.Extensions;
using Microsoft.Win32;

namespace ObroVik.PP
{
  [Designer("ObroVik.PP.Design.ADXPowerPointTaskPanesItemDesigner, ObroVik.PP.2005.Design")]
  [ToolboxBitmap(typeof(ADXPowerPointTaskPanesCollectionItem), "ADXPowerPointTaskPanesCollectionItem.bmp")]
  [ToolboxItem(false), DesignTimeVisible(false), System.Runtime.InteropServices.ComVisibleAttribute(false)]
  [DesignerSerializer("ObroVik.PP.Design.ADXPowerPointTaskPanesCollectionItemCodeDomSerializer, ObroVik.PP.2005.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  public sealed class ADXPowerPointTaskPanesCollectionItem : Component
  {
    internal bool disposed = false;
    private bool isHiddenStateAllowed = true;
    private bool isNormalStateAllowed = true;
    private bool isMinimizedStateAllowed = true;
    private int splitterSize = 4;
    private ADXRegionState defaultRegionState = ADXRegionState.Normal;
    private bool restoreFromMinimizedState = false;
    private bool isDragDropAllowed = false;
    private bool useOfficeThemeForBackground = false;
    private ADXPowerPointAllowedDropPositions allowedDropPositions = ADXPowerPointAllowedDropPositions.Unknown;
    private ADXRegionBorderStyle _regionBorder = ADXRegionBorderStyle.FixedSingle;

    private ADXPowerPointCachedTaskPanesCollection taskPaneInstances = null;
    private ADXPowerPointTaskPanesCollection collection = null;
    private ADXPowerPointTaskPanePosition _position = ADXPowerPointTaskPanePosition.Unknown;
    private bool enabled = true;
    private bool alwaysShowHeader = false;
    private bool closeButtonOnHeader = false;
    private ADXPowerPointSplitter splitter = ADXPowerPointSplitter.Standard;
    private string tag = string.Empty;
    private string taskPaneClassName = "";
    private ADXPowerPointTaskPaneInstancesCollection taskPaneInstancesCollection = null;

    public ADXPowerPointTaskPanesCollectionItem()
    {
      // DesignMode is always false inside a constructor, because no site is assigned yet, so the
      // instance cache is always created.
      if (!DesignMode)
      {
        this.CreateTaskPaneInstances();
      }
    }

    public ADXPowerPointTaskPanesCollectionItem(IContainer container)
    {
      if (container != null)
      {
        container.Add(this);
      }

      if (!DesignMode)
      {
        this.CreateTaskPaneInstances();
      }
    }

    internal void SetCollection(ADXPowerPointTaskPanesCollection collection)
    {
      this.collection = collection;
    }

    internal void ReleaseCollection()
    {
      if (this.collection != null)
      {
        this.collection.Remove(this);
      }

      this.collection = null;
    }

    protected override void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
        // The flag is set before the teardown, so a second Dispose call does nothing.
        this.disposed = true;

        // The item is removed from its parent collection before its panes are disposed.
        this.ReleaseCollection();
        this.DisposeTaskPaneInstances();

        base.Dispose(disposing);
      }
    }

    private void CreateTaskPaneInstances()
    {
      this.taskPaneInstances = new ADXPowerPointCachedTaskPanesCollection();
      this.taskPaneInstancesCollection = new ADXPowerPointTaskPaneInstancesCollection(
          this.taskPaneInstances.Instances);
    }

    private void DisposeTaskPaneInstances()
    {
      if (this.taskPaneInstances != null)
      {
        // Both the cache and the public wrapper over its list are disposed and set to null.
        // TaskPaneInstances returns null after disposal.
        this.taskPaneInstances.Dispose();
        this.taskPaneInstances = null;
      }

      if (this.taskPaneInstancesCollection != null)
      {
        this.taskPaneInstancesCollection.Dispose();
        this.taskPaneInstancesCollection = null;
      }
    }

    /// <summary>
    /// Creates an instance of the ADXPowerPointTaskPane or finds existing an instance and shows it.
    /// </summary>
    [Browsable(false), Description("Creates an instance of the ADXPowerPointTaskPane or finds existing an instance and shows it.")]
    public void ShowTaskPane()
    {
      Log.AddMessage("ADXPowerPointTaskPanesCollectionItem.ShowTaskPane");

      try
      {
        using (PowerPointContextArgs context = new PowerPointContextArgs(this.FormsManager))
        {
          ADXPowerPointTaskPane form = this.FindForm(context.HostHandle);
          if (form != null)
          {
            // The developer-hidden flag is cleared first so that ShowForm will display a pane
            // previously hidden in code.
            form.MarkHiddenByDeveloper(false);
          }

          this.FormsManager.ShowForm(this, context);
        }
      }
      catch (Exception error)
      {
        ExceptionManager.ProcessError(error, this, 
            this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
      }
    }

    /// <summary>
    /// Returns the ADXPowerPointTaskPanesCollection which is the parent of the ADXPowerPointTaskPanesCollectionItem.
    /// </summary>
    [Browsable(false), Description("Returns the ADXPowerPointTaskPanesCollection which is the parent of the ADXPowerPointTaskPanesCollectionItem.")]
    public ADXPowerPointTaskPanesCollection Collection
    {
      get { return this.collection; }
    }

    internal ADXPowerPointTaskPane GetCurrentTaskPaneInstance(EmbeddedFormStates formState)
    {
      IntPtr activeWindow = WindowsAPI.GetActiveWindow(Globals.PowerPointWindowClassName);

      foreach (ADXPowerPointTaskPane taskPane in this.TaskPaneInstances)
      {
        if(   (formState == EmbeddedFormStates.Visible && taskPane.Visible)
           || (formState == EmbeddedFormStates.Active && taskPane.Visible && taskPane.Active)  )
        {
          // A pane matches when the active window is either the pane itself or the program window
          // it is attached to.
          if(activeWindow == taskPane.Handle || activeWindow == taskPane.CurrentPowerPointWindowHandle)
          {
            return taskPane;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Creates an instance of the ADXPowerPointTaskPane without showing it. If an instance exists, reports an error and returns null.
    /// </summary>
    [Browsable(false), Description("Creates an instance of the ADXPowerPointTaskPane without showing it. If an instance exists, reports an error and returns null.")]
    public ADXPowerPointTaskPane CreateTaskPaneInstance()
    {
      Log.AddMessage("ADXPowerPointTaskPanesCollectionItem.CreateTaskPaneInstance");

      using (PowerPointContextArgs context = new PowerPointContextArgs(this.FormsManager))
      {
        try
        {
          // Only one instance is allowed through this method. The exception is passed to the error
          // handler, and the caller receives null.
          if (this.taskPaneInstances.Count > 0)
          {
            throw (new Exception("An instance of ADXPowerPointTaskPane already exists."));
          }

          return FormsManager.CreateTaskPaneInstance(this, context.HostHandle);
        }
        catch (Exception error)
        {
          ExceptionManager.ProcessError(error, this, 
              this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
          return null;
        }
      }
    }
    /// <summary>
    /// Returns the current ADXPowerPointTaskPane instance which is currently shown (or hidden).
    /// </summary>
    [Browsable(false), Description("Returns the current ADXPowerPointTaskPane instance which is currently shown (or hidden).")]
    public ADXPowerPointTaskPane TaskPaneInstance
    {
      get
      {
        if (!DesignMode)
        {
          // Versions before 14 keep a single shared instance, so the first cached pane is
          // returned. From 14 on, panes belong to individual windows.
          if (this.PowerPointVersion < 14)
          {
            if (taskPaneInstances.Count > 0)
              return taskPaneInstances[0];
            else
              return null;
          }
          else
          {
            IntPtr activeWindow = WindowsAPI.GetActiveWindow(this.FormsManager.WindowClassName);
            // When no program window of the expected class is active, the main window is looked up
            // by the active document window's caption instead.
            if (activeWindow == IntPtr.Zero)
            {
              using (DocumentWindowWrapper window = FormsManager.PowerPointApplication.GetActiveWindow())
              {
                if (window != null)
                  activeWindow = Utils.FindMainWindowInProcess(WindowsAPI.GetDesktopWindow(), window.Caption,
                      Utils.PowerPointWindowClass(this.FormsManager.PowerPointVersion), false);
              }                
            }

            foreach (ADXPowerPointTaskPane taskPane in taskPaneInstances)
            {
              if (activeWindow == taskPane.Handle || activeWindow == taskPane.CurrentPowerPointWindowHandle)
              {
                return taskPane;
              }
            }

            return null;
          }

        }
        return null;
      }
    }
    /// <summary>
    /// Returns the collection of created TaskPane instances.
    /// </summary>
    [Browsable(false), Description("Returns the collection of created TaskPane instances.")]
    public ADXPowerPointTaskPaneInstancesCollection TaskPaneInstances
    {
      get { return this.taskPaneInstancesCollection; }
    }
    /// <summary>
    /// Specifies the region in which an instance of the advanced task pane will be shown. The pane is defined in the TaskPaneClassName property.
    /// </summary>
    [SupportedInVisualDesigner, DefaultValue(ADXPowerPointTaskPanePosition.Unknown), Browsable(true),
    Description("Specifies the region in which an instance of the advanced task pane will be shown. The pane is defined in the TaskPaneClassName property.")]
    public ADXPowerPointTaskPanePosition Position
    {
      get { return this._position;}
      set
      {
        if (this._position != value)
        {
          this._position = value;
          // The new position joins the drop targets first, so the current dock is always a legal
          // drop region while drag-and-drop is on.
          this.AddCurrentPositionToAllowedDropPositions();

          if (!this.DesignMode)
          {
            // Visible panes are re-shown so they move to the new dock.
            this.FormsHideShow();
            // Before the add-in is initialized, Position is set by designer code or by
            // LoadPositionFromRegistry. Saving is skipped then, so loading does not write straight
            // back.
            if (this.FormsManager != null && this.FormsManager.WasAddinInitialize)
            {
              this.SavePositionToRegistry();
            }
          }
        }
      }
    }
    /// <summary>
    /// If False and an only instance of an ADXPowerPointTaskPane is shown in Position, the header isn't shown.
    /// </summary>
    [SupportedInVisualDesigner, DefaultValue(false), Browsable(true),
        Description("If False and an only instance of an ADXPowerPointTaskPane is shown in Position, the header isn't shown.")]
    public bool AlwaysShowHeader
    {
      get { return this.alwaysShowHeader; }
      set
      {
        if (this.alwaysShowHeader != value)
        {
          this.alwaysShowHeader = value;
          // Drag-and-drop, a minimized default region state and a close button each need the
          // header. So the header stays on whenever one of them is set, and assigning false here
          // has no effect while any of them holds.
          if (this.IsDragDropAllowed) this.alwaysShowHeader = true;
          if (this.defaultRegionState == ADXRegionState.Minimized) this.alwaysShowHeader = true;
          if (this.closeButtonOnHeader) this.alwaysShowHeader = true;
        }
      }
    }
    /// <summary>
    /// If true, the close button will be displayed for every instance of ADXPowerPointTaskPane which class name is specified in the TaskPaneClassName property. When the user clicks the button, the corresponding ADXPowerPointTaskPane fires the ADXCloseButtonClick event.
    /// </summary>
    [DefaultValue(false), Browsable(true), Description("If true, the close button will be displayed for every instance of ADXPowerPointTaskPane which class name is specified in the TaskPaneClassName property. When the user clicks the button, the corresponding ADXPowerPointTaskPane fires the ADXCloseButtonClick event.")]
    public bool CloseButton
    {
      get { return this.closeButtonOnHeader; }
      set
      {
        if (this.closeButtonOnHeader != value)
        {
          this.closeButtonOnHeader = value;
          if (this.closeButtonOnHeader == true)
            this.AlwaysShowHeader = true;
        }
      }
    }
    /// <summary>
    /// If false, the hidden state will be unavailable through the user interface for the region showing an instance of ADXPowerPointTaskPane whose class name is specified in the TaskPaneClassName property.
    /// </summary>
    [DefaultValue(true), Browsable(true), Description("If false, the hidden state will be unavailable through the user interface for the region showing an instance of ADXPowerPointTaskPane whose class name is specified in the TaskPaneClassName property.")]
    public bool IsHiddenStateAllowed
    {
      get { return this.isHiddenStateAllowed; }
      set
      {
        if (this.isHiddenStateAllowed != value)
        {
          // At least one of the three region states must stay allowed. Turning off the last one is
          // ignored silently and throws nothing. For example, with normal and minimized already
          // off, setting this to false leaves it true.
          if (!value && !this.IsNormalStateAllowed && !this.IsMinimizedStateAllowed)
            return;
          this.isHiddenStateAllowed = value;
          // The default state must be one the user can reach. Hidden is replaced by Minimized here
          // even if Minimized is itself disallowed. That pairing can't persist, because the
          // minimized guard below keeps one state allowed.
          if (!this.isHiddenStateAllowed && this.defaultRegionState == ADXRegionState.Hidden)
            this.defaultRegionState = ADXRegionState.Minimized;
        }
      }
    }
    /// <summary>
    /// If false, the normal state is unavailable through the user interface in the minimized mode, and this property is set to false for other taskpanes in the same region too.
    /// </summary>
    [DefaultValue(true), Browsable(true), Description("If false, the normal state is unavailable through the user interface in the minimized mode, and this property is set to false for other taskpanes in the same region too.")]
    public bool IsNormalStateAllowed
    {
      get { return this.isNormalStateAllowed; }
      set
      {
        if (this.isNormalStateAllowed != value)
        {
          // Same rule as for the hidden state: the last allowed state can't be switched off.
          if (!value && !this.IsHiddenStateAllowed && !this.IsMinimizedStateAllowed)
            return;
          this.isNormalStateAllowed = value;
          // A disallowed Normal default falls back to Minimized. The field is written directly, so
          // the AlwaysShowHeader coupling in DefaultRegionState is not triggered by this path.
          if (!this.isNormalStateAllowed && this.defaultRegionState == ADXRegionState.Normal)
            this.defaultRegionState = ADXRegionState.Minimized;
        }
      }
    }
    /// <summary>
    /// If false, the Minimized state will be unavailable through the user interface for the region showing an instance of ADXPowerPointTaskPane whose class name is specified in the TaskPaneClassName property.
    /// </summary>
    [DefaultValue(true), Browsable(true), Description("If false, the Minimized state will be unavailable through the user interface for the region showing an instance of ADXPowerPointTaskPane whose class name is specified in the TaskPaneClassName property.")]
    public bool IsMinimizedStateAllowed
    {
      get { return this.isMinimizedStateAllowed; }
      set
      {
        if (this.isMinimizedStateAllowed != value)
        {
          // Same rule again: at least one state must remain allowed.
          if (!value && !this.IsHiddenStateAllowed && !this.IsNormalStateAllowed)
            return;
          this.isMinimizedStateAllowed = value;
          // A disallowed Minimized default falls back to Normal, not Hidden. Normal is used even
          // if it is itself disallowed.
          if (!this.isMinimizedStateAllowed && this.defaultRegionState == ADXRegionState.Minimized)
            this.defaultRegionState = ADXRegionState.Normal;
        }
      }
    }
    /// <summary>
    /// Returns or sets the class name of an ADXPowerPointTaskPane instances of which will be created and shown by the ADXPowerPointTaskPanesCollectionItem.
    /// </summary>
    [DefaultValue(""), Browsable(true), SupportedInVisualDesigner, TypeConverter("ObroVik.PP.Design.ADXForCheckingPurposesConverter, ObroVik.PP.2005.Design"), Editor("ObroVik.PP.Design.ADXPpProgIdEditor, ObroVik.PP.2005.Design", typeof(System.Drawing.Design.UITypeEditor)), Description("Returns or sets the class name of an ADXPowerPointTaskPane instances of which will be created and shown by the ADXPowerPointTaskPanesCollectionItem.")]
    public string TaskPaneClassName
    {
      get { return this.taskPaneClassName; }
      set
      {
        if (!Globals.CompareADXStrings(this.taskPaneClassName, value))
        {
          Log.AddMessage("ADXPowerPointTaskPanesCollectionItem.SetTaskPaneClassName");

          this.taskPaneClassName = value;
          if (!DesignMode)
          {
            // Changing the pane class discards every cached instance so that new ones are created
            // with the new class.
            this.DeleteAllForms();
          }
        }
      }
    }
    /// <summary>
    /// If false, no ADXPowerPointTaskPane instances will be created and shown.
    /// </summary>
    [SupportedInVisualDesigner, DefaultValue(true), Browsable(true), Description("If false, no ADXPowerPointTaskPane instances will be created and shown.")]
    public bool Enabled
    {
      get { return this.enabled; }
      set
      {
        if (this.enabled != value)
        {
          Log.AddMessage("ADXPowerPointTaskPanesCollectionItem.SetEnabled");

          this.enabled = value;
          if (!DesignMode)
          {
            // Existing instances are dropped on either change. With Enabled false, no new
            // instances are created.
            this.DeleteAllForms();
          }
        }
      }
    }
    /// <summary>
    /// Specifies the splitter. If this property is set to None, the corresponding ADXPowerPointTaskPane can be resized programmatically.
    /// </summary>
    [DefaultValue(ADXPowerPointSplitter.Standard), Browsable(true), Description("Specifies the splitter. If this property is set to None, the corresponding ADXPowerPointTaskPane can be resized programmatically.")]
    public ADXPowerPointSplitter Splitter
    {
      get { return this.splitter; }
      set
      {
        Log.AddMessage("ADXPowerPointTaskPanesCollectionItem.SetSplitter");
        this.splitter = value;
      }
    }
    /// <summary>
    /// Returns or sets the splitter size for instances of an ADXPowerPointTaskPane specified in the TaskPaneClassName property.
    /// </summary>
    [Browsable(true), DefaultValue(4), Description("Returns or sets the splitter size for instances of an ADXPowerPointTaskPane specified in the TaskPaneClassName property.")]
    public int SplitterSize
    {
        get { return this.splitterSize; }
        set
        {
            if (this.splitterSize != value)
            {
                this.splitterSize = value;
                // The size is clamped to 4..20 after it is stored. For example, 2 becomes 4 and 30
                // becomes 20. The change check compares the raw value, so setting 30 twice while
                // the size is 20 re-applies 20 to every pane.
                if (this.splitterSize > 20)
                    this.splitterSize = 20;

                if (this.splitterSize < 4)
                    this.splitterSize = 4;

                Log.AddMessage("ADXPowerPointTaskPanesCollectionItem.SetSplitterSize");

                // Existing panes receive the clamped size at once, so live instances stay in step
                // with the setting.
                for (int index = 0; index < this.taskPaneInstances.Count; index++)
                {
                    ADXPowerPointTaskPane taskPane = this.taskPaneInstances[index];
                    if (taskPane != null)
                      taskPane.SetSplitterSize(this.splitterSize);
                }
            }
        }
    }

    /// <summary>
    /// Returns or sets a value of the ADXRegionState type that specify the default state of the region to which the forms created by the current ADXPowerPointTaskPanesCollectionItem will be embedded.
    /// <para>The value specified by this property is applied only once - if no Add-in Express forms were ever embedded in the regions specified by the current ADXPowerPointTaskPanesCollectionItem when your add-in is run on a given PC for the very first time. In all other circumstances, the state of the region is controlled by the user.</para>
    /// </summary>
    [Browsable(true), Description("Returns or sets a value of the ADXRegionState type that specify the default state of the region to which the forms created by the current ADXPowerPointTaskPanesCollectionItem will be embedded. The value specified by this property is applied only once - if no Add-in Express forms were ever embedded in the regions specified by the current ADXPowerPointTaskPanesCollectionItem when your add-in is run on a given PC for the very first time. In all other circumstances, the state of the region is controlled by the user."), DefaultValue(ADXRegionState.Normal)]
    public ADXRegionState DefaultRegionState
    {
        get { return this.defaultRegionState; }
        set
        {
            if (this.defaultRegionState != value)
            {
                this.defaultRegionState = value;
                // Only the hidden state is checked here. A default of Normal or Minimized is kept
                // even when that state is disallowed.
                if (!this.isHiddenStateAllowed && this.defaultRegionState == ADXRegionState.Hidden)
                    this.defaultRegionState = ADXRegionState.Minimized;

                // A minimized region shows only its caption, so the header is forced on. The
                // property is used rather than the field so its own coupling rules still apply.
                if( this.defaultRegionState == ADXRegionState.Minimized)
                    this.AlwaysShowHeader = true;
            }
        }
    }
    /// <summary>
    /// Returns or sets a string value that can be used to store data associated with the ADXPowerPointTaskPanesCollectionItem.
    /// </summary>
    [Browsable(true), Description("Returns or sets a string value that can be used to store data associated with the ADXPowerPointTaskPanesCollectionItem."), DefaultValue("")]
    public string Tag
    {
        get { return this.tag; }
        set
        {
            this.tag = value;
        }
    }

    /// <summary>
    /// Returns or sets a Boolean value specifying the display of the pane created by the current ADXPowerPointTaskPanesCollectionItem when the region is reduced to the size of the form caption (i.e. when it is in the minimized state) and the user clicks on the form caption. If the value is true, the region will be restored to the normal state. If the value is false, the form will pop-up overlaying the adjoining part of the PowerPoint window, in which the form is embedded.
    /// </summary>
    [Browsable(true), Description("Returns or sets a Boolean value specifying the display of the pane created by the current ADXPowerPointTaskPanesCollectionItem when the region is reduced to the size of the form caption (i.e. when it is in the minimized state) and the user clicks on the form caption. If the value is true, the region will be restored to the normal state. If the value is false, the form will pop-up overlaying the adjoining part of the PowerPoint window, in which the form is embedded."), DefaultValue(false)]
    public bool RestoreFromMinimizedState
    {
        get { return this.restoreFromMinimizedState; }
        set
        {
            if (this.restoreFromMinimizedState != value)
            {
                Log.AddMessage("ADXPowerPointTaskPanesCollectionItem.SetRestoreFromMinimizedState");

                this.restoreFromMinimizedState = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets a Boolean value specifying if the user can drag-and-drop forms created by the current ADXPowerPointTaskPanesCollectionItem to the regions specified by the AllowedDropPositions property of the same ADXPowerPointTaskPanesCollectionItem.
    /// </summary>
    [Browsable(true), SupportedInVisualDesigner, DefaultValue(false), Description("Returns or sets a Boolean value specifying if the user can drag-and-drop forms created by the current ADXPowerPointTaskPanesCollectionItem to the regions specified by the AllowedDropPositions property of the same ADXPowerPointTaskPanesCollectionItem.")]
    public bool IsDragDropAllowed
    {
        get { return this.isDragDropAllowed; }
        set
        {
            this.isDragDropAllowed = value;
            if( this.isDragDropAllowed)
            {
                // The backing field is set directly, so AlwaysShowHeader's setter logic is
                // bypassed. Dragging needs the header as its handle.
                this.alwaysShowHeader = true;
                // The current dock is added, so a pane can always be dropped back where it
                // started.
                this.AddCurrentPositionToAllowedDropPositions();
            }
        }
    }

    /// <summary>
    /// If set to true, the color of the current Office theme is used to paint the background of ADXPowerPointTaskPane. Otherwise, the color set at design-time is used.
    /// </summary>
    [Browsable(true), Description("If set to true, the color of the current Office theme is used to paint the background of ADXPowerPointTaskPane. Otherwise, the color set at design-time is used."), DefaultValue(false)]
    public bool UseOfficeThemeForBackground
    {
        get { return this.useOfficeThemeForBackground; }
        set
        {
            if (this.useOfficeThemeForBackground != value)
            {
                this.useOfficeThemeForBackground = value;
                foreach (ADXPowerPointTaskPane tp in this.taskPaneInstances)
                {
                    if (tp != null)
                    {
                        // The design-time color saved in oldBackColor is restored when the theme
                        // is turned off.
                        if (this.useOfficeThemeForBackground)
                            tp.BackColor = tp.GetBackColor();
                        else
                            tp.BackColor = tp.oldBackColor;
                    }
                }
            }
        }
    }

    internal void AddCurrentPositionToAllowedDropPositions()
    {
        if (this.IsDragDropAllowed)
        {
            // The flags are OR-ed in, so positions accumulate. A position is never removed here.
            this.allowedDropPositions |= ADXPowerPointTaskPanesManager.ConvertPositionToAllowedDropPosition(Position);
        }
    }

    /// <summary>
    /// Returns or sets a value (or a combination of values) of the ADXPowerPointAllowedDropPositions type, specifying the regions to which and from which the user can drag-and-drop the forms created by the current ADXPowerPointTaskPanesCollectionItem.
    /// </summary>
    [Browsable(true), Description("Returns or sets a value (or a combination of values) of the ADXPowerPointAllowedDropPositions type, specifying the regions to which and from which the user can drag-and-drop the forms created by the current ADXPowerPointTaskPanesCollectionItem."),
    DefaultValue(ADXPowerPointAllowedDropPositions.Unknown),
    TypeConverter("ObroVik.PP.Design.ADXPowerPointAllowedDropPositionsConvertor, ObroVik.PP.2005.Design"),
    Editor("ObroVik.PP.Design.ADXPowerPointAllowedDropPositionsEditor, ObroVik.PP.2005.Design", typeof(System.Drawing.Design.UITypeEditor))]
    public ADXPowerPointAllowedDropPositions AllowedDropPositions
    {
        get { return this.allowedDropPositions; }
        set
        {
            if (this.allowedDropPositions != value)
            {
                Log.AddMessage("ADXPowerPointTaskPanesCollectionItem.SetAllowedDropPositions");

                this.allowedDropPositions = value;
                // The current dock is re-added after a plain assignment. This means a value that
                // leaves out the current position still ends up containing it while drag-and-drop
                // is on.
                this.AddCurrentPositionToAllowedDropPositions();
            }
        }
    }
    /// <summary>
    /// Determines whether to show a frame arround the region or not to show.
    /// </summary>
    [Browsable(true), Description("Determines whether to show a frame arround the region or not to show."), DefaultValue(ADXRegionBorderStyle.FixedSingle)]
    public ADXRegionBorderStyle RegionBorder 
    {
        get { return _regionBorder; }
        set { this._regionBorder = value; }
    }

    internal RegistryKey ItemRegistryKey()
    {
      RegistryKey currentSubKey = this.FormsManager.AdxLocalRegistryKey();
      if (currentSubKey != null)
      {
        // Each item's subkey name is the type name plus its index in the collection, for example
        // "ADXPowerPointTaskPanesCollectionItem0". Reordering items therefore swaps their saved
        // positions. Collection must be non-null here.
        return currentSubKey.CreateSubKey(GetType().Name + Collection.IndexOf(this).ToString());
      }
      return null;
    }

    internal void LoadPositionFromRegistry()
    {
      if (this.IsDragDropAllowed)
      {
        RegistryKey itemSubKey = ItemRegistryKey();
        // The current Position is the fallback when nothing is stored. Assigning through the
        // property re-runs its side effects. The subkey may be null when the local key can't be
        // opened.
        Position = (ADXPowerPointTaskPanePosition)Utils.RegGetValue(itemSubKey, "Position", (int)Position);
        if(itemSubKey != null) itemSubKey.Close();
      }
    }

    internal void SavePositionToRegistry()
    {
      if (this.IsDragDropAllowed)
      {
        RegistryKey itemSubKey = ItemRegistryKey();
        if (itemSubKey != null)
        {
          itemSubKey.SetValue("Position", (int)this.Position);
          if(itemSubKey != null) itemSubKey.Close();
        }
      }
    }
    internal string AssemblyTaskPaneClassName
    {
      get
      {
        // "unknown" is returned when the owner chain is incomplete. An assembly lookup with that
        // name finds no type, so CreateTaskPane then returns null.
        if (this.Collection == null) return "unknown";
        if (this.Collection.Owner == null) return "unknown";
        if (this.Collection.Owner.CallingAssembly == null) return "unknown";
        // A name with a dot after its first character is taken as already fully qualified.
        // Otherwise it is prefixed with the calling assembly's name, for example "MyAddin" + "." +
        // "MyPane".
        if (this.TaskPaneClassName.IndexOf(".") > 0) return this.TaskPaneClassName;
        return this.Collection.Owner.CallingAssembly.GetName().Name + "." + this.TaskPaneClassName;
      }
    }
    internal void SetAppWindowProperty(PowerPointContextArgs context,
        ref AppWindowProperty appWindowProperty)
    {
      AdxItemType itemType = FormsManager.GetAdxItemType(this);
      // Properties are filled only for a positive item type. For any other type, appWindowProperty
      // is left exactly as the caller passed it.
      if ((int)itemType > 0)
      {
        appWindowProperty.HostHandle = context.HostHandle;
        appWindowProperty.ItemType = (int)itemType;
        appWindowProperty.WindowHandle = Utils.GetAppWindowHandle(FormsManager.PowerPointVersion, itemType, context.HostHandle);
        appWindowProperty.Offset = 0;
        appWindowProperty.Layout = (int)FormsManager.GetAdxLayout(this, (AdxItemType)appWindowProperty.ItemType);
        appWindowProperty.ContainerType = 0;
        appWindowProperty.HostVersion = this.FormsManager.PowerPointVersion;
        appWindowProperty.Splitter = (int)this.Splitter;
        appWindowProperty.AlwaysShowHeader = this.AlwaysShowHeader;
        appWindowProperty.CloseButton = this.CloseButton;
        // The splitter button is what lets the user hide the region, so it is shown only when the
        // hidden state is allowed.
        appWindowProperty.SplitterButton = this.IsHiddenStateAllowed;
        appWindowProperty.RegionBorder = (ADXInternalRegionBorderStyle)this.RegionBorder;
      }
    }

    internal void DeleteAllForms()
    {
      try
      {
        int index = 0;
        // After RemoveAt the index is stepped back so the item that shifted into this slot is
        // examined next. Null entries are skipped and stay in the list.
        while (index < this.taskPaneInstances.Count)
        {
          if (this.taskPaneInstances[index] != null)
          {
            this.taskPaneInstances.RemoveAt(index);
            --index;
          }
          ++index;
        }
      }
      catch (Exception error)
      {
        ExceptionManager.ProcessError(error, this, 
            GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
      }
    }

    internal void DeleteFormsForNotVisibleHostHandle()
    {
      try
      {
        int index = 0;
        while (index < this.taskPaneInstances.Count)
        {
          // Panes whose host window is no longer visible are dropped. The same step-back keeps the
          // scan aligned after each removal.
          if (this.taskPaneInstances[index] != null && !WindowsAPI.IsWindowVisible(this.taskPaneInstances[index].HostHandle))
          {
            this.taskPaneInstances.RemoveAt(index);
            --index;
          }
          ++index;
        }
      }
      catch (Exception error)
      {
        ExceptionManager.ProcessError(error, this, 
            GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
      }
    }

    internal ADXPowerPointTaskPane FindForm(IntPtr hostHandle)
    {
      foreach (ADXPowerPointTaskPane taskPane in this.TaskPaneInstances)
      {
        if (taskPane.HostHandle == hostHandle)
        {
          return taskPane;
        }
      }
      return null;
    }

    internal ADXPowerPointTaskPane CreateTaskPane(Type taskPaneClassType)
    {
      if (this.FormsManager.CallingAssembly == null) return null;
        
      object taskPane = null;
      // An explicit type takes precedence. Otherwise the pane is created by name from the calling
      // assembly, and a class that isn't found yields null.
      if (taskPaneClassType != null) taskPane = Activator.CreateInstance(taskPaneClassType);
      else taskPane = this.FormsManager.CallingAssembly.CreateInstance(this.AssemblyTaskPaneClassName);
      
      if (taskPane == null)
      {
        return null;
      }
      else 
      {
        if (taskPane is ADXPowerPointTaskPane)
        {
          // The pane is cached before Initialize, so it is already in the instance list while it
          // initializes.
          this.taskPaneInstances.Add((ADXPowerPointTaskPane)taskPane);
          (taskPane as ADXPowerPointTaskPane).Initialize(this.FormsManager,this);
          (taskPane as ADXForm).UpdateColor(this.FormsManager.PowerPointVersion, true);
          return taskPane as ADXPowerPointTaskPane;
        }
        else 
        {
          // The object is already constructed when this throws, and it is not added to the
          // instance list.
          throw new Exception("The form is not ADXPowerPointTaskPane.");
        }
      }
    }
    
    internal ADXPowerPointTaskPanesManager FormsManager
    {
      get
      {
        if (this.Collection == null)
        {
          // Without a parent collection there is no manager. Members that use FormsManager, such
          // as PowerPointVersion, would then throw.
          return null; 
        }
        else 
          return this.Collection.Owner; 
      }
    }

    internal int PowerPointVersion
    {
      get { return this.FormsManager.PowerPointVersion; }
    }

    internal void HideAllForms()
    {
      for (int i = 0; i < this.TaskPaneInstances.Count; i++)
      {
        if (this.TaskPaneInstances[i] != null)
        {
          if (this.TaskPaneInstances[i].Visible)
          {
            this.TaskPaneInstances[i].AdxPPHide(true);
          }
        }
      }
    }

    internal void HideAllNotActiveForms()
    {
      for (int i = 0; i < this.TaskPaneInstances.Count; i++)
      {
        if (this.TaskPaneInstances[i] != null)
        {
          // A non-short-circuit AND is used here. Both properties are read even when the pane is
          // not visible.
          if (this.TaskPaneInstances[i].Visible & !this.TaskPaneInstances[i].Active)
          {
            this.TaskPaneInstances[i].AdxPPHide(true);
          }
        }
      }
    }

    internal void HideFormsForNotVisibleHostHandle()
    {
      for (int i = 0; i < this.TaskPaneInstances.Count; i++)
      {
        if (this.TaskPaneInstances[i] != null)
        {
          if (!WindowsAPI.IsWindowVisible(this.TaskPaneInstances[i].HostHandle))
          {
            this.TaskPaneInstances[i].AdxPPHide(true);
          }
        }
      }
    }

    internal void HideFormsByHostHandle(IntPtr hostHandle)
    {
      for (int i = 0; i < this.TaskPaneInstances.Count; i++)
      {
        if (this.TaskPaneInstances[i] != null)
        {
          if (this.TaskPaneInstances[i].HostHandle == hostHandle)
          {
            this.TaskPaneInstances[i].AdxPPHide(true);
          }
        }
      }
    }
    void FormsHideShow()
    {
      try
      {
        foreach (ADXPowerPointTaskPane taskPane in this.TaskPaneInstances)
        {
          if (taskPane != null)
          {
            if (taskPane.Visible)
            {
              // Panes locked visible are left in place. Other visible panes are hidden and
              // re-shown so their layout picks up the changed setting.
              if (!taskPane.LockVisible)
              {
                taskPane.AdxPPHide(true);
                this.FormsManager.TryShow(taskPane);
              }
            }
          }
        }
      }
      catch (Exception error)
      {
        ExceptionManager.ProcessError(error, this, 
            GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
      }
    }
  }
}
