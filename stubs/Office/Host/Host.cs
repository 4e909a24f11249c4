// Stand-in for an Office application's own window program (see Program.cs): the application object,
// the loaded add-in module, and the document windows with their ribbon rows and File menu.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObroVik.MSO;
using Excel = Microsoft.Office.Interop.Excel;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeHost
{
  public class Host
  {
    private readonly string appName;
    private readonly Assembly addin;
    private readonly ADXRibbons ribbon;
    private readonly HashSet<Form> windows = new HashSet<Form>();
    private bool shutDown;

    /// <summary>
    /// Creates the application ("word", "excel" or "powerpoint"), then the add-in module found in
    /// the add-in assembly, and connects the module as Office's loader does.
    /// </summary>
    public Host(string appName, Assembly addin)
    {
      this.appName = appName.ToLowerInvariant();
      this.addin = addin;
      this.Context = new ApplicationContext();
      switch (this.appName)
      {
        case "word":
          var word = new Word.Application();
          word.DocumentOpen += d => this.Attach(d.ActiveWindow.Form);
          word.WindowActivate += (d, w) => this.Attach(w.Form);
          this.Application = word;
          this.ribbon = ADXRibbons.msrWordDocument;
          break;
        case "excel":
          var excel = new Excel.Application();
          excel.WorkbookOpen += w => this.Attach(w.Window.Form);
          excel.WindowActivate += (w, window) => this.Attach(window.Form);
          this.Application = excel;
          this.ribbon = ADXRibbons.msrExcelWorkbook;
          break;
        case "powerpoint":
          var powerPoint = new PowerPoint.Application();
          powerPoint.WindowActivate += (p, w) => this.Attach(w.Form);
          this.Application = powerPoint;
          this.ribbon = ADXRibbons.msrPowerPointPresentation;
          break;
        default:
          throw new ArgumentException("Unknown application: " + appName);
      }
      var moduleType = this.Types().First(t => typeof(ADXAddinModule).IsAssignableFrom(t) && !t.IsAbstract &&
          (t.GetCustomAttribute<ProgIdAttribute>() != null ||
           t.GetMethods(BindingFlags.Public | BindingFlags.Static).Any(m => m.GetCustomAttribute<ComRegisterFunctionAttribute>() != null)));
      this.Module = (ADXAddinModule)Activator.CreateInstance(moduleType);
      this.Module.Connect(this.Application, this.CreateObject);
    }

    public object Application { get; private set; }

    public ADXAddinModule Module { get; private set; }

    /// <summary>
    /// Ends the message loop once the module has shut down.
    /// </summary>
    public ApplicationContext Context { get; private set; }

    public void Open(string path)
    {
      switch (this.appName)
      {
        case "word":
          ((Word.Application)this.Application).Documents.Open(path);
          break;
        case "excel":
          ((Excel.Application)this.Application).Workbooks.Open(path);
          break;
        default:
          ((PowerPoint.Application)this.Application).Presentations.Open(path);
          break;
      }
    }

    /// <summary>
    /// A new empty document, for a start without files (PowerPoint shows none).
    /// </summary>
    public void OpenNew()
    {
      if (this.appName == "word")
      {
        ((Word.Application)this.Application).Documents.Add();
      }
      else if (this.appName == "excel")
      {
        ((Excel.Application)this.Application).Workbooks.Add();
      }
    }

    /// <summary>
    /// Creates the add-in's class whose [ProgId] or full name is progId, as COM would.
    /// </summary>
    public object CreateObject(string progId)
    {
      var type = this.Types().First(t =>
          t.GetCustomAttribute<ProgIdAttribute>()?.Value == progId || t.FullName == progId);
      return Activator.CreateInstance(type);
    }

    /// <summary>
    /// The add-in's types that load here; types built on frameworks Mono lacks (WPF) are left out.
    /// </summary>
    private IEnumerable<Type> Types()
    {
      try
      {
        return this.addin.GetTypes();
      }
      catch (ReflectionTypeLoadException ex)
      {
        return ex.Types.Where(t => t != null);
      }
    }

    public void Save()
    {
      switch (this.appName)
      {
        case "word":
          ((Word.Application)this.Application).ActiveDocument.Save();
          break;
        case "excel":
          ((Excel.Application)this.Application).ActiveWorkbook.Save();
          break;
        default:
          ((PowerPoint.Application)this.Application).ActivePresentation.Save();
          break;
      }
    }

    public void Close()
    {
      switch (this.appName)
      {
        case "word":
          ((Word.Application)this.Application).ActiveDocument.Close();
          break;
        case "excel":
          ((Excel.Application)this.Application).ActiveWorkbook.Close();
          break;
        default:
          ((PowerPoint.Application)this.Application).ActivePresentation.Close();
          break;
      }
    }

    /// <summary>
    /// Shows a document window the first time it is seen, with the File menu and the module's
    /// ribbon, and makes it the module's active window (its task panes are shown there).
    /// </summary>
    private void Attach(Form form)
    {
      if (this.windows.Add(form))
      {
        var handle = form.Handle;
        foreach (var tab in this.Module.GetContainer().Components.OfType<ADXRibbonTab>().Where(t => (t.Ribbons & this.ribbon) != 0).Reverse())
        {
          form.Controls.Add(RibbonRow.Create(tab, this.ribbon));
        }
        form.Controls.Add(this.CreateMenu());
        // The ribbon and the menu keep the top of the window; the add-in's panes dock below them.
        var bars = form.Controls.Cast<Control>().Where(c => c.Dock == DockStyle.Top).ToList();
        form.ControlAdded += (s, e) => bars.ForEach(b => b.SendToBack());
        form.FormClosed += (s, e) =>
        {
          this.windows.Remove(form);
          this.Module.CloseWindow(handle);
          System.Windows.Forms.Application.Idle += this.ShutDownWhenNoWindow;
        };
        form.Show();
      }
      this.Module.ActivateWindow(form.Handle);
    }

    private MenuStrip CreateMenu()
    {
      var file = new ToolStripMenuItem("File");
      file.DropDownItems.Add("Open...", null, (s, e) =>
      {
        using (var dialog = new OpenFileDialog())
        {
          if (dialog.ShowDialog() == DialogResult.OK)
          {
            this.Try(() => this.Open(dialog.FileName));
          }
        }
      });
      file.DropDownItems.Add("Save", null, (s, e) => this.Try(this.Save));
      file.DropDownItems.Add("Close", null, (s, e) => this.Try(this.Close));
      var menu = new MenuStrip { Dock = DockStyle.Top };
      menu.Items.Add(file);
      return menu;
    }

    private void Try(Action action)
    {
      try
      {
        action();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, this.Module.HostName);
      }
    }

    /// <summary>
    /// Once the last window has closed and the add-in's current work is done, the module shuts
    /// down and the program ends.
    /// </summary>
    private void ShutDownWhenNoWindow(object sender, EventArgs e)
    {
      System.Windows.Forms.Application.Idle -= this.ShutDownWhenNoWindow;
      if (this.windows.Count == 0 && !this.shutDown)
      {
        this.shutDown = true;
        this.Module.BeginShutdown();
        this.Context.ExitThread();
      }
    }
  }
}
