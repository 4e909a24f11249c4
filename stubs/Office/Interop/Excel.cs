// Stand-in for Microsoft Excel's object model (the Excel primary interop assembly): the members the
// add-ins call. A workbook is its file, kept as the bytes read from it; each workbook has one
// window, a plain Form that the host program shows, with an active cell.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Excel
{
  public interface _Application
  {
    string Name { get; }
    Workbooks Workbooks { get; }
    Workbook ActiveWorkbook { get; }
    Window ActiveWindow { get; }
    Range ActiveCell { get; }
    bool Interactive { get; set; }
  }

  public class Application : _Application
  {
    private Workbook active;
    private bool interactive = true;

    public Application()
    {
      this.Workbooks = new Workbooks(this);
    }

    public event Action<Workbook> WorkbookOpen;

    public event Action<Workbook, Window> WindowActivate;

    public string Name
    {
      get { return "Microsoft Excel"; }
    }

    public Workbooks Workbooks { get; private set; }

    /// <summary>
    /// The active workbook; null when none is open.
    /// </summary>
    public Workbook ActiveWorkbook
    {
      get { return this.active; }
    }

    public Window ActiveWindow
    {
      get { return this.active?.Window; }
    }

    public Range ActiveCell
    {
      get { return this.active?.Window.ActiveCell; }
    }

    /// <summary>
    /// While false, the workbook windows take no keyboard or mouse input.
    /// </summary>
    public bool Interactive
    {
      get { return this.interactive; }
      set
      {
        this.interactive = value;
        foreach (Workbook workbook in this.Workbooks)
        {
          workbook.Window.Form.Enabled = value;
        }
      }
    }

    internal void Opened(Workbook workbook)
    {
      workbook.Window.Form.Enabled = this.interactive;
      this.active = workbook;
      this.WorkbookOpen?.Invoke(workbook);
      this.WindowActivate?.Invoke(workbook, workbook.Window);
    }

    internal void Activate(Workbook workbook)
    {
      if (this.active != workbook)
      {
        this.active = workbook;
        this.WindowActivate?.Invoke(workbook, workbook.Window);
      }
    }

    internal void Forget(Workbook workbook)
    {
      if (this.Workbooks.Remove(workbook) && this.active == workbook)
      {
        this.active = null;
        var next = this.Workbooks.LastOrDefault();
        if (next != null)
        {
          this.Activate(next);
        }
      }
    }
  }

  public class Workbooks : IEnumerable
  {
    private readonly Application application;
    private readonly List<Workbook> items = new List<Workbook>();
    private int untitled;

    internal Workbooks(Application application)
    {
      this.application = application;
    }

    public int Count
    {
      get { return this.items.Count; }
    }

    /// <summary>
    /// Opens the file, or activates it when it is already open. Excel cannot hold two workbooks of
    /// the same name.
    /// </summary>
    public Workbook Open(string Filename, bool ReadOnly = false)
    {
      // A rooted path is kept as the caller joined it (backslashes, as on Windows); Mono's
      // GetFullPath would turn them into slashes.
      var fullName = Path.IsPathRooted(Filename) ? Filename : Path.GetFullPath(Filename);
      var open = this.items.FirstOrDefault(w => w.FullName == fullName);
      if (open != null)
      {
        open.Activate();
        return open;
      }
      if (this.items.Any(w => string.Equals(w.Name, Path.GetFileName(fullName), StringComparison.OrdinalIgnoreCase)))
      {
        throw new COMException("A document with the name '" + Path.GetFileName(fullName) + "' is already open.");
      }
      var workbook = new Workbook(this.application, fullName, ReadOnly, File.ReadAllBytes(fullName));
      this.items.Add(workbook);
      this.application.Opened(workbook);
      return workbook;
    }

    /// <summary>
    /// A new empty workbook with no file yet.
    /// </summary>
    public Workbook Add()
    {
      this.untitled++;
      var workbook = new Workbook(this.application, "Book" + this.untitled, false, new byte[0]);
      this.items.Add(workbook);
      this.application.Opened(workbook);
      return workbook;
    }

    internal bool Remove(Workbook workbook)
    {
      return this.items.Remove(workbook);
    }

    internal Workbook LastOrDefault()
    {
      return this.items.LastOrDefault();
    }

    public IEnumerator GetEnumerator()
    {
      return this.items.ToArray().GetEnumerator();
    }
  }

  public class Workbook
  {
    private readonly Application application;
    private readonly byte[] content;

    internal Workbook(Application application, string fullName, bool readOnly, byte[] content)
    {
      this.application = application;
      this.FullName = fullName;
      this.ReadOnly = readOnly;
      this.content = content;
      this.Window = new Window(this);
      this.Saved = true;
    }

    public string FullName { get; private set; }

    public string Name
    {
      get { return Path.GetFileName(this.FullName); }
    }

    public bool Saved { get; set; }

    public bool ReadOnly { get; private set; }

    public Window Window { get; private set; }

    internal Application App
    {
      get { return this.application; }
    }

    public void Activate()
    {
      this.application.Activate(this);
      this.Window.Activate();
    }

    /// <summary>
    /// Writes what the workbook holds back to its file.
    /// </summary>
    public void Save()
    {
      if (this.ReadOnly)
      {
        throw new COMException("This file is read only: " + this.FullName);
      }
      if (!Path.IsPathRooted(this.FullName))
      {
        throw new COMException("The workbook has no file yet: " + this.Name);
      }
      File.WriteAllBytes(this.FullName, this.content);
      this.Saved = true;
    }

    /// <summary>
    /// Forgets the workbook and closes its window; unsaved changes are dropped.
    /// </summary>
    public void Close()
    {
      this.application.Forget(this);
      this.Window.Close();
    }
  }

  /// <summary>
  /// A workbook's window: a plain Form showing the address of its active cell.
  /// </summary>
  public class Window
  {
    private readonly Label cellLabel;
    private Range activeCell;

    internal Window(Workbook workbook)
    {
      this.Form = new Form { Text = workbook.Name + (workbook.ReadOnly ? " [Read-Only]" : "") + " - Excel", Width = 900, Height = 650 };
      this.cellLabel = new Label { Dock = DockStyle.Fill };
      this.Form.Controls.Add(this.cellLabel);
      this.Form.Activated += (s, e) => workbook.App.Activate(workbook);
      this.Form.FormClosed += (s, e) => workbook.App.Forget(workbook);
      new Range(this, 1, 1).Select();
    }

    public Form Form { get; private set; }

    internal Range ActiveCell
    {
      get { return this.activeCell; }
      set
      {
        this.activeCell = value;
        this.cellLabel.Text = value.Address;
      }
    }

    public void Activate()
    {
      if (this.Form.Visible)
      {
        this.Form.Activate();
      }
    }

    internal void Close()
    {
      if (!this.Form.IsDisposed)
      {
        this.Form.Close();
        this.Form.Dispose();
      }
    }
  }

  /// <summary>
  /// One cell of a workbook window.
  /// </summary>
  public class Range
  {
    private readonly Window window;

    internal Range(Window window, int row, int column)
    {
      this.window = window;
      this.Row = row;
      this.Column = column;
    }

    internal int Row { get; private set; }

    internal int Column { get; private set; }

    /// <summary>
    /// The cell's name, such as "B3".
    /// </summary>
    internal string Address
    {
      get
      {
        var letters = string.Empty;
        for (var c = this.Column; c > 0; c = (c - 1) / 26)
        {
          letters = (char)('A' + (c - 1) % 26) + letters;
        }
        return letters + this.Row;
      }
    }

    /// <summary>
    /// Makes this cell the window's active cell.
    /// </summary>
    public void Select()
    {
      this.window.ActiveCell = this;
    }
  }
}
