/*
 * Tests a manager that docks one task pane per PowerPoint window for each collection item. Each
 * test opens presentation windows on one shared Application, builds a manager, adds items naming
 * the TestPane class, and calls Initialize only after the items exist. It then drives
 * ShowTaskPane, CreateTaskPaneInstance and item properties, checking the docked controls on the
 * window forms. The constructor and Dispose both delete the registry key, so saved positions from
 * one test never reach another. Trace output goes into a StringBuilder so messages can be
 * asserted.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Win32;
using ObroVik.PP;
using Xunit;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace ObroVik.Tests
{
  /// <summary>
  /// Its size drives the assertions elsewhere: a width of 200 when docked right and a height of 150
  /// when docked top. Khaki is the colour that comes back when the Office theme background is
  /// turned off.
  /// </summary>
  public class TestPane : ADXPowerPointTaskPane
  {
    public TestPane()
    {
      this.Text = "Test pane";
      this.Size = new Size(200, 150);
      this.BackColor = Color.Khaki;
    }
  }

  public class PowerPointTaskPanesTests : IDisposable
  {
    /// <summary>
    /// Items with drag-and-drop save under subkeys named after the item type plus its index, such
    /// as ADXPowerPointTaskPanesCollectionItem0.
    /// </summary>
    private const string RegistryPath = @"Software\ObroVik\ObroVik.Tests";

    private readonly string folder;
    private readonly PowerPoint.Application application = new PowerPoint.Application("16.0");
    private readonly StringBuilder trace = new StringBuilder();
    private readonly TraceListener listener;

    public PowerPointTaskPanesTests()
    {
      this.folder = Path.Combine(Path.GetTempPath(), "ObroVikPP" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(this.folder);
      // Passing false means no exception is thrown when the key does not exist.
      Registry.CurrentUser.DeleteSubKeyTree(RegistryPath, false);
      this.listener = new TextWriterTraceListener(new StringWriter(this.trace));
      Trace.Listeners.Add(this.listener);
    }

    public void Dispose()
    {
      Trace.Listeners.Remove(this.listener);
      // Closes every window the test opened before the folder is deleted.
      foreach (PowerPoint.DocumentWindow window in this.application.Windows)
        window.Close();
      Registry.CurrentUser.DeleteSubKeyTree(RegistryPath, false);
      Directory.Delete(this.folder, true);
    }

    private PowerPoint.DocumentWindow OpenWindow(string name)
    {
      string path = Path.Combine(this.folder, name);
      File.WriteAllText(path, name);
      // The file holds only its own name. The arguments ask for read-write, not untitled, and with
      // a window.
      this.application.Presentations.Open(path, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
      PowerPoint.DocumentWindow window = this.application.ActiveWindow;
      // Shows the form and activates it, pumping messages so the window is active before panes are
      // shown.
      window.Form.Show();
      Activate(window);
      return window;
    }

    private static void Activate(PowerPoint.DocumentWindow window)
    {
      window.Activate();
      Application.DoEvents();
    }

    private ADXPowerPointTaskPanesCollectionItem NewItem(ADXPowerPointTaskPanesManager manager,
        ADXPowerPointTaskPanePosition position = ADXPowerPointTaskPanePosition.Right)
    {
      ADXPowerPointTaskPanesCollectionItem item = new ADXPowerPointTaskPanesCollectionItem();
      // This is the short class name. The tests later switch to the full name, or to an unknown
      // name, to check how a class change affects existing instances.
      item.TaskPaneClassName = "TestPane";
      item.Position = position;
      manager.Items.Add(item);
      return item;
    }

    private ADXPowerPointTaskPanesManager NewManager()
    {
      ADXPowerPointTaskPanesManager manager = new ADXPowerPointTaskPanesManager();
      return manager;
    }

    [Fact]
    public void ShowTaskPane_DocksOnePanePerWindowReusesItAndFindsTheActiveOne()
    {
      PowerPoint.DocumentWindow first = this.OpenWindow("first.pptx");
      PowerPoint.DocumentWindow second = this.OpenWindow("second.pptx");
      ADXPowerPointTaskPanesManager manager = this.NewManager();
      ADXPowerPointTaskPanesCollectionItem item = this.NewItem(manager);
      manager.Initialize(this.application);

      Activate(first);
      item.ShowTaskPane();
      // The second call in the same window reuses the existing pane instead of adding one.
      item.ShowTaskPane();
      Assert.Equal(1, item.TaskPaneInstances.Count);
      ADXPowerPointTaskPane firstPane = item.TaskPaneInstances[0];
      Assert.IsType<TestPane>(firstPane);
      Assert.Same(first.Form, firstPane.Parent);
      Assert.Equal(DockStyle.Right, firstPane.Dock);
      Assert.Equal(200, firstPane.Width);
      Assert.True(firstPane.Visible);
      // Both handles are expected to be the hosting form's handle.
      Assert.Equal(first.Form.Handle, firstPane.HostHandle);
      Assert.Equal(first.Form.Handle, firstPane.CurrentPowerPointWindowHandle);

      Activate(second);
      item.ShowTaskPane();
      Assert.Equal(2, item.TaskPaneInstances.Count);
      ADXPowerPointTaskPane secondPane = item.TaskPaneInstances[1];
      Assert.Same(second.Form, secondPane.Parent);
      // TaskPaneInstance follows the active window rather than the last pane created.
      Assert.Same(secondPane, item.TaskPaneInstance);

      Activate(first);
      Assert.Same(firstPane, item.TaskPaneInstance);

      // A pane hidden in code stays hidden on re-show until ShowTaskPane clears the flag.
      firstPane.MarkHiddenByDeveloper(true);
      Assert.False(firstPane.Visible);
      // TryShow keeps the hidden-by-developer flag, so the pane stays hidden; only ShowTaskPane
      // clears it.
      manager.TryShow(firstPane);
      Assert.False(firstPane.Visible);
      item.ShowTaskPane();
      Assert.True(firstPane.Visible);
      Assert.Equal(2, item.TaskPaneInstances.Count);

      // A closed window's pane is dropped on the next show.
      second.Close();
      // The pane of the closed window is removed from TaskPaneInstances only on this next show.
      item.ShowTaskPane();
      Assert.Equal(1, item.TaskPaneInstances.Count);
      Assert.Same(firstPane, item.TaskPaneInstances[0]);
    }

    [Fact]
    public void CreateTaskPaneInstance_RefusesASecondInstanceAndEnabledOrClassNameClearInstances()
    {
      PowerPoint.DocumentWindow window = this.OpenWindow("create.pptx");
      ADXPowerPointTaskPanesManager manager = this.NewManager();
      ADXPowerPointTaskPanesCollectionItem item = this.NewItem(manager);
      manager.Initialize(this.application);

      ADXPowerPointTaskPane pane = item.CreateTaskPaneInstance();
      Assert.NotNull(pane);
      // Creating a pane does not show it; the later ShowTaskPane makes the same instance visible.
      Assert.False(pane.Visible);
      Assert.Equal(window.Form.Handle, pane.HostHandle);
      // A second create for the same window returns null and writes an "already exists" message to
      // Trace.
      Assert.Null(item.CreateTaskPaneInstance());
      Assert.Contains("already exists", this.trace.ToString());
      Assert.Equal(1, item.TaskPaneInstances.Count);

      item.ShowTaskPane();
      Assert.True(pane.Visible);
      // Any class name change is expected to dispose all instances and remove them from the form,
      // even when the new name resolves to the same type.
      item.TaskPaneClassName = "ObroVik.Tests.TestPane";
      Assert.Equal(0, item.TaskPaneInstances.Count);
      Assert.True(pane.IsDisposed);
      Assert.Empty(window.Form.Controls.OfType<ADXPowerPointTaskPane>());

      item.ShowTaskPane();
      Assert.Equal(1, item.TaskPaneInstances.Count);
      // Disabling clears the instances, and ShowTaskPane then creates none.
      item.Enabled = false;
      Assert.Equal(0, item.TaskPaneInstances.Count);
      item.ShowTaskPane();
      Assert.Equal(0, item.TaskPaneInstances.Count);

      item.Enabled = true;
      // An unknown class name is expected to produce no instance and no exception.
      item.TaskPaneClassName = "NoSuchPane";
      item.ShowTaskPane();
      Assert.Equal(0, item.TaskPaneInstances.Count);
    }

    [Fact]
    public void Position_ReshowsThePaneAndIsSavedAndLoadedThroughTheRegistry()
    {
      PowerPoint.DocumentWindow window = this.OpenWindow("position.pptx");
      ADXPowerPointTaskPanesManager manager = this.NewManager();
      ADXPowerPointTaskPanesCollectionItem item = this.NewItem(manager);
      // With drag-and-drop allowed, position changes are written to the registry, and
      // AllowedDropPositions gathers each position used (Right, then Top).
      item.IsDragDropAllowed = true;
      manager.Initialize(this.application);
      Assert.Equal(ADXPowerPointTaskPanePosition.Right, item.Position);
      item.ShowTaskPane();
      ADXPowerPointTaskPane pane = item.TaskPaneInstance;

      item.Position = ADXPowerPointTaskPanePosition.Top;
      Assert.Same(window.Form, pane.Parent);
      Assert.Equal(DockStyle.Top, pane.Dock);
      // The height of 150 comes from TestPane's size.
      Assert.Equal(150, pane.Height);
      Assert.True(pane.Visible);
      Assert.Equal(ADXPowerPointAllowedDropPositions.Right | ADXPowerPointAllowedDropPositions.Top, item.AllowedDropPositions);
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath + @"\ADXPowerPointTaskPanesCollectionItem0"))
        Assert.Equal((int)ADXPowerPointTaskPanePosition.Top, key.GetValue("Position"));

      // With LockVisible set, the new position does not re-dock the pane (it stays Top). The saved
      // position still becomes Bottom, as the next manager reads.
      pane.LockVisible = true;
      item.Position = ADXPowerPointTaskPanePosition.Bottom;
      Assert.Equal(DockStyle.Top, pane.Dock);

      // The next start reads the saved position; without drag-and-drop the registry is not used.
      ADXPowerPointTaskPanesManager next = this.NewManager();
      // Item index 0 under the new manager reads the Bottom saved by the first manager's item 0,
      // overriding its default of Left. Item 1 has no drag-and-drop and keeps Left.
      ADXPowerPointTaskPanesCollectionItem loaded = this.NewItem(next, ADXPowerPointTaskPanePosition.Left);
      loaded.IsDragDropAllowed = true;
      ADXPowerPointTaskPanesCollectionItem notLoaded = this.NewItem(next, ADXPowerPointTaskPanePosition.Left);
      next.Initialize(this.application);
      Assert.Equal(ADXPowerPointTaskPanePosition.Bottom, loaded.Position);
      Assert.Equal(ADXPowerPointTaskPanePosition.Left, notLoaded.Position);

      // An item without a position has no region: its pane is created but not shown.
      item.Position = ADXPowerPointTaskPanePosition.Unknown;
      pane.LockVisible = false;
      // The class name change discards the old pane, so ShowTaskPane builds a new one, which stays
      // hidden because the position is Unknown.
      item.TaskPaneClassName = "ObroVik.Tests.TestPane";
      item.ShowTaskPane();
      Assert.False(item.TaskPaneInstances[0].Visible);
    }

    [Fact]
    public void RegionStatesAndHeader_FollowTheCouplingRules()
    {
      // Exercises the property rules alone, with no manager or window. Minimized cannot be
      // disallowed when the other two states are already off, so it reverts to true and becomes
      // the default. A request for Hidden, which is disallowed, is expected to leave Minimized in
      // place and switch AlwaysShowHeader on.
      ADXPowerPointTaskPanesCollectionItem item = new ADXPowerPointTaskPanesCollectionItem();
      item.IsHiddenStateAllowed = false;
      item.IsNormalStateAllowed = false;
      item.IsMinimizedStateAllowed = false;
      Assert.True(item.IsMinimizedStateAllowed);
      Assert.Equal(ADXRegionState.Minimized, item.DefaultRegionState);
      Assert.False(item.AlwaysShowHeader);
      item.DefaultRegionState = ADXRegionState.Hidden;
      Assert.Equal(ADXRegionState.Minimized, item.DefaultRegionState);
      Assert.True(item.AlwaysShowHeader);

      item.DefaultRegionState = ADXRegionState.Normal;
      item.AlwaysShowHeader = false;
      Assert.False(item.AlwaysShowHeader);
      // CloseButton forces the header on; once it is off, the header can be cleared again, until
      // IsDragDropAllowed forces it on too.
      item.CloseButton = true;
      Assert.True(item.AlwaysShowHeader);
      item.CloseButton = false;
      item.AlwaysShowHeader = false;
      Assert.False(item.AlwaysShowHeader);
      item.IsDragDropAllowed = true;
      Assert.True(item.AlwaysShowHeader);
    }

    [Fact]
    public void LivePanes_GetHeaderSplitterSizeAndThemeColour()
    {
      PowerPoint.DocumentWindow window = this.OpenWindow("live.pptx");
      ADXPowerPointTaskPanesManager manager = this.NewManager();
      ADXPowerPointTaskPanesCollectionItem item = this.NewItem(manager, ADXPowerPointTaskPanePosition.Left);
      item.CloseButton = true;
      manager.Initialize(this.application);
      item.ShowTaskPane();
      ADXPowerPointTaskPane pane = item.TaskPaneInstance;

      // The header is the pane's only Panel and holds the close button.
      Panel header = pane.Controls.OfType<Panel>().Single();
      Assert.True(header.Visible);
      Button close = header.Controls.OfType<Button>().Single();
      Assert.True(close.Visible);

      Splitter splitter = window.Form.Controls.OfType<Splitter>().Single();
      Assert.Equal(DockStyle.Left, splitter.Dock);
      // A lower child index means WinForms docks the splitter after the pane, so it sits on the
      // pane's inner edge.
      Assert.True(window.Form.Controls.GetChildIndex(splitter) < window.Form.Controls.GetChildIndex(pane));
      Assert.Equal(4, splitter.Width);
      // Sizes are clamped: 30 becomes 20, while 2 is expected to leave the splitter 4 wide.
      item.SplitterSize = 30;
      Assert.Equal(20, item.SplitterSize);
      Assert.Equal(20, splitter.Width);
      item.SplitterSize = 2;
      Assert.Equal(4, splitter.Width);

      item.UseOfficeThemeForBackground = true;
      // Colours are compared through ToArgb because a named colour and its RGB equivalent are not
      // equal as Color values.
      Assert.Equal(Color.FromArgb(243, 243, 243).ToArgb(), pane.BackColor.ToArgb());
      item.UseOfficeThemeForBackground = false;
      Assert.Equal(Color.Khaki, pane.BackColor);

      // The close button hides the pane, takes it off the form and removes its splitter.
      close.PerformClick();
      Assert.False(pane.Visible);
      Assert.Null(pane.Parent);
      Assert.Empty(window.Form.Controls.OfType<Splitter>());
    }

    [Fact]
    public void Dispose_TakesTheItemOutOfItsCollectionAndDiscardsItsPanes()
    {
      PowerPoint.DocumentWindow window = this.OpenWindow("dispose.pptx");
      ADXPowerPointTaskPanesManager manager = this.NewManager();
      ADXPowerPointTaskPanesCollectionItem first = this.NewItem(manager);
      ADXPowerPointTaskPanesCollectionItem second = this.NewItem(manager);
      manager.Initialize(this.application);
      first.ShowTaskPane();
      ADXPowerPointTaskPane pane = first.TaskPaneInstance;

      // Dispose removes the item from its collection, so second moves to index 0. The item's pane
      // is disposed, and a second Dispose is expected to do nothing.
      first.Dispose();
      Assert.Equal(1, manager.Items.Count);
      Assert.Equal(0, manager.Items.IndexOf(second));
      Assert.Null(first.Collection);
      Assert.Null(first.TaskPaneInstances);
      Assert.True(pane.IsDisposed);
      Assert.Empty(window.Form.Controls.OfType<ADXPowerPointTaskPane>());
      first.Dispose();

      // Disposing the manager is expected to empty its item collection.
      manager.Dispose();
      Assert.Equal(0, manager.Items.Count);
    }
  }
}
