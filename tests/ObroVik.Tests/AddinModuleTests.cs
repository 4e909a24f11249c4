/*
 * Tests an add-in module that runs inside an in-process Office host. TestAddinModule builds a
 * ribbon tab, group and button, a Word task pane and Word application events on one component
 * container, and every handler appends to the static Log. Each test builds a Host for "word" or
 * "excel" from this assembly, opens and closes documents, then runs the host's context loop and
 * compares Log with the expected event order. Because Log is static and is cleared by each new
 * module, tests must run one at a time. The last two tests drive Word.Application directly to
 * check custom properties and content controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;
using ObroVik.MSO;
using OfficeHost;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

// Mono's Windows Forms is not thread-safe: test classes that open windows run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObroVik.Tests
{
  [ProgId("ObroVik.Tests.TestAddinModule")]
  public class TestAddinModule : ADXAddinModule
  {
    /// <summary>
    /// Shared by the module and TestPaneControl, so entries from both interleave in the order the
    /// host raises them; each module constructor clears it.
    /// </summary>
    public static readonly List<string> Log = new List<string>();
    /// <summary>
    /// Every ribbon part, the pane and the Word event object are created on this container, and
    /// GetContainer returns it.
    /// </summary>
    public readonly IContainer Parts = new Container();
    public readonly ADXRibbonButton Button;
    public readonly ADXTaskPane Pane;

    public TestAddinModule()
    {
      Log.Clear();
      // The mask covers both Word documents and Excel workbooks; the group and button copy
      // tab.Ribbons so all three appear on the same ribbons.
      var tab = new ADXRibbonTab(Parts) { Caption = "Test", Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook };
      var group = new ADXRibbonGroup(Parts) { Caption = "Group", Ribbons = tab.Ribbons };
      Button = new ADXRibbonButton(Parts) { Caption = "Press", Ribbons = tab.Ribbons };
      // The handler reads the control's Id at click time, so the Id set on the next line is what
      // the click test expects to see ("click pressButton").
      Button.OnClick += (s, c, p) => Log.Add("click " + c.Id);
      Button.Id = "pressButton";
      tab.Controls.Add(group);
      group.Controls.Add(Button);
      // ControlProgID matches the ProgId on TestPaneControl; the pane is limited to Word, and the
      // task-pane test checks the width of 240 on the pane's parent.
      Pane = new ADXTaskPane(Parts) { ControlProgID = "ObroVik.Tests.TestPane", SupportedApps = ADXOfficeHostApp.ohaWord, Title = "Pane", Width = 240 };
      TaskPanes.Add(Pane);
      var events = new ADXWordAppEvents(Parts);
      events.DocumentOpen += (s, d) => Log.Add("open " + ((Word.Document)d).Name);
      events.WindowActivate += (s, d, w) => Log.Add("activate " + ((Word.Document)d).Name);
      // The first test expects HostName to give "initialize Microsoft Word" here.
      AddinInitialize += (s, e) => Log.Add("initialize " + HostName);
      AddinBeginShutdown += (s, e) => Log.Add("shutdown");
      OnTaskPaneBeforeShow += (s, e) => Log.Add("beforeShow");
      OnTaskPaneAfterShow += (s, i) => Log.Add("afterShow");
      OnTaskPaneBeforeDestroy += (s, i) => Log.Add("beforeDestroy");
    }

    public override IContainer GetContainer()
    {
      return Parts;
    }
  }

  /// <summary>
  /// Its ProgId matches the pane's ControlProgID, and the constructor logs "create", so tests can
  /// count how many pane instances were built.
  /// </summary>
  [ProgId("ObroVik.Tests.TestPane")]
  public class TestPaneControl : ADXCustomTaskPane
  {
    public TestPaneControl()
    {
      TestAddinModule.Log.Add("create");
    }
  }

  public class AddinModuleTests : IDisposable
  {
    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens; xUnit builds a new class instance per
    /// test, so each test gets its own folder, which Dispose deletes recursively.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "obrovik-addin-" + Guid.NewGuid().ToString("N"));

    public AddinModuleTests()
    {
      Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
      Directory.Delete(folder, true);
    }

    /// <summary>
    /// Writes an empty file, so every document the tests open starts with no content.
    /// </summary>
    private string NewFile(string name)
    {
      var path = Path.Combine(folder, name);
      File.WriteAllText(path, "");
      return path;
    }

    /// <summary>
    /// Walks the control tree depth-first, yielding each child before its own descendants; the
    /// parent itself is never yielded.
    /// </summary>
    private static IEnumerable<T> All<T>(Control parent) where T : Control
    {
      foreach (Control c in parent.Controls)
      {
        if (c is T) yield return (T)c;
        foreach (var inner in All<T>(c)) yield return inner;
      }
    }

    [Fact]
    public void Host_ConnectsOpensClosesAndShutsDown_RaisingModuleEventsInOrder()
    {
      var host = new Host("word", typeof(TestAddinModule).Assembly);
      var module = (TestAddinModule)host.Module;
      Assert.Same(module, ADXAddinModule.CurrentInstance);
      Assert.Equal(ADXOfficeHostApp.ohaWord, module.HostType);
      Assert.NotNull(module.HostApplication as Word._Application);
      Assert.NotNull(module.HostApplication as Word.Application);

      // The expected order puts the pane's beforeShow, create and afterShow ahead of "open
      // a.docx". Running host.Context after Close lets the loop finish, which produces
      // beforeDestroy and then shutdown.
      host.Open(NewFile("a.docx"));
      host.Close();
      Application.Run(host.Context);

      Assert.Equal(new[]
      {
        "initialize Microsoft Word", "beforeShow", "create", "afterShow", "open a.docx", "activate a.docx",
        "beforeDestroy", "shutdown"
      }, TestAddinModule.Log);
    }

    [Fact]
    public void HostType_FollowsTheApplication()
    {
      var host = new Host("excel", typeof(TestAddinModule).Assembly);
      Assert.Equal(ADXOfficeHostApp.ohaExcel, host.Module.HostType);
      Assert.Equal("Microsoft Excel", host.Module.HostName);
      Assert.NotNull(host.Module.HostApplication as Excel._Application);
      Assert.NotNull(host.Module.HostApplication as Excel.Application);
      // With no document open, there is no loop to run, so shutdown is started directly.
      host.Module.BeginShutdown();
    }

    [Fact]
    public void RibbonButton_ClickReachesOnClick_AndRunTimeChangesShowOnTheRibbon()
    {
      var host = new Host("word", typeof(TestAddinModule).Assembly);
      var module = (TestAddinModule)host.Module;
      host.Open(NewFile("r.docx"));
      // The ribbon is expected to appear as ToolStrips inside the document window's form; Single
      // fails if no button, or more than one button, has the caption "Press".
      var form = ((Word.Application)host.Application).ActiveDocument.ActiveWindow.Form;
      var item = All<ToolStrip>(form).SelectMany(t => t.Items.OfType<ToolStripButton>()).Single(b => b.Text == "Press");

      item.PerformClick();
      // Changes made after the click are expected to reach the same ToolStripButton instance, not
      // a new one.
      module.Button.Caption = "Pressed";
      module.Button.Enabled = false;

      Assert.Contains("click pressButton", TestAddinModule.Log);
      Assert.Equal("Pressed", item.Text);
      Assert.False(item.Enabled);
      host.Close();
      Application.Run(host.Context);
    }

    [Fact]
    public void TaskPane_IsCreatedOncePerWindow_AndVisibleFalseHidesIt()
    {
      var host = new Host("word", typeof(TestAddinModule).Assembly);
      var module = (TestAddinModule)host.Module;
      var word = (Word.Application)host.Application;
      var first = word.Documents.Open(NewFile("one.docx"));
      var second = word.Documents.Open(NewFile("two.docx"));
      first.Activate();
      second.Activate();

      // Each window gets one pane, and re-activating a window does not build another.
      Assert.Equal(2, TestAddinModule.Log.Count(l => l == "create"));
      var pane = All<TestPaneControl>(second.ActiveWindow.Form).Single();
      Assert.Equal(240, pane.Parent.Width);
      Assert.Contains(All<Label>(second.ActiveWindow.Form), l => l.Text == "Pane");

      module.Pane.Visible = false;
      Assert.False(pane.Parent.Visible);
      module.Pane.Visible = true;
      Assert.True(pane.Parent.Visible);
      Assert.Equal(2, TestAddinModule.Log.Count(l => l == "create"));
      // Two afterShow entries come from the first show in each window, and a third from setting
      // Visible back to true; no pane is recreated.
      Assert.Equal(3, TestAddinModule.Log.Count(l => l == "afterShow"));

      // Closing a window is expected to dispose that window's pane and raise beforeDestroy exactly
      // once.
      second.Close();
      Assert.True(pane.IsDisposed);
      Assert.Equal(1, TestAddinModule.Log.Count(l => l == "beforeDestroy"));
      first.Close();
      Application.Run(host.Context);
    }

    [Fact]
    public void WordTaskPane_OutlivesTheWindowItWasDockedIn()
    {
      var host = new Host("word", typeof(TestAddinModule).Assembly);
      var word = (Word.Application)host.Application;
      // The pane is built directly rather than through the module's TaskPanes; closing its window
      // leaves it alive, and the next ShowTaskPane moves it onto the new window's form.
      var pane = new ObroVik.WD.ADXWordTaskPane();
      word.Documents.Open(NewFile("a.docx"));
      host.Module.ShowTaskPane(pane);
      host.Close();

      Assert.False(pane.IsDisposed);
      var second = word.Documents.Open(NewFile("b.docx"));
      host.Module.ShowTaskPane(pane);
      Assert.Same(second.ActiveWindow.Form, pane.Parent);
      host.Close();
      Application.Run(host.Context);
    }

    [Fact]
    public void WordDocument_KeepsCustomPropertiesAndContentControls_AcrossSaveAndOpen()
    {
      var path = NewFile("report.docx");
      var picture = Path.Combine(folder, "chart.png");
      using (var bitmap = new Bitmap(40, 20))
        bitmap.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
      var word = new Word.Application();
      var doc = word.Documents.Open(path, ReadOnly: false);
      ((DocumentProperties)doc.CustomDocumentProperties).Add("GUID", false, MsoDocProperties.msoPropertyTypeString, "g-1", Type.Missing);
      object range = word.Selection.Range;
      var text = doc.ContentControls.Add(Word.WdContentControlType.wdContentControlText, ref range);
      text.Title = "[Revenue]~1000";
      word.Selection.InsertAfter("1000");
      // Moves the selection one position past the end of the first control, because adding a
      // control inside a plain-text control throws (see the next test).
      word.Selection.Start = text.Range.End + 1;
      range = word.Selection.Range;
      var chart = doc.ContentControls.Add(Word.WdContentControlType.wdContentControlRichText, ref range);
      chart.Title = "[Chart]~" + picture;
      chart.Range.InlineShapes.AddPicture(picture).Width = 400;
      Assert.False(doc.Saved);
      doc.Save();
      doc.Close();

      var reopened = word.Documents.Open(path, ReadOnly: true);
      object properties = reopened.CustomDocumentProperties;
      // Reads the property with late-bound Item and Value calls on the reopened document.
      var item = properties.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, properties, new object[] { "GUID" });
      Assert.Equal("g-1", item.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, item, new object[0]).ToString());
      var controls = new List<Word.ContentControl>();
      // Collects controls from every story range; the expected order is the text control, then the
      // chart control.
      foreach (Word.Range story in reopened.StoryRanges)
        foreach (Word.ContentControl cc in story.ContentControls)
          controls.Add(cc);
      Assert.Equal(new[] { "[Revenue]~1000", "[Chart]~" + picture }, controls.Select(c => c.Title));
      Assert.Equal("1000", controls[0].Range.Text);
      // The picture makes the chart control's text a single U+FFFC object replacement character.
      Assert.Equal("\uFFFC", controls[1].Range.Text);
      // The document was reopened read-only, so Save is expected to throw.
      Assert.Throws<COMException>(() => reopened.Save());
    }

    [Fact]
    public void ContentControl_CannotBeAddedInsideAPlainTextControl()
    {
      var word = new Word.Application();
      var doc = word.Documents.Open(NewFile("c.docx"));
      object range = word.Selection.Range;
      doc.ContentControls.Add(Word.WdContentControlType.wdContentControlText, ref range);
      // The selection is now inside the plain-text control just added, so a second Add on it is
      // expected to fail with the message below.
      range = word.Selection.Range;
      var ex = Assert.Throws<COMException>(() => doc.ContentControls.Add(Word.WdContentControlType.wdContentControlText, ref range));
      Assert.Equal("This method or property is not available because the current selection partially covers a plain text content control.", ex.Message);
    }
  }
}
