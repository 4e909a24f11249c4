// Stand-in for Microsoft Word's object model (the Word primary interop assembly): the members the
// add-ins call. A document is its file, kept as JSON (text, custom properties, content controls,
// pictures); each document has one window, a plain Form that the host program shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Office.Interop.Word
{
  public enum WdContentControlType
  {
    wdContentControlRichText = 0,
    wdContentControlText = 1
  }

  public interface _Application
  {
    string Name { get; }
    Application Application { get; }
    Documents Documents { get; }
    Document ActiveDocument { get; }
    Selection Selection { get; }
    bool ScreenUpdating { get; set; }
  }

  public class Application : _Application
  {
    private Document active;
    private bool screenUpdating = true;

    public Application()
    {
      this.Documents = new Documents(this);
    }

    public event Action<Document> DocumentOpen;

    public event Action<Document, Window> WindowActivate;

    public string Name
    {
      get { return "Microsoft Word"; }
    }

    Application _Application.Application
    {
      get { return this; }
    }

    public Documents Documents { get; private set; }

    public Document ActiveDocument
    {
      get
      {
        if (this.active == null)
        {
          throw new COMException("This command is not available because no document is open.");
        }
        return this.active;
      }
    }

    public Selection Selection
    {
      get { return this.ActiveDocument.selection; }
    }

    /// <summary>
    /// While false, the document windows do not redraw their text.
    /// </summary>
    public bool ScreenUpdating
    {
      get { return this.screenUpdating; }
      set
      {
        this.screenUpdating = value;
        if (value)
        {
          foreach (Document document in this.Documents)
          {
            document.ActiveWindow.Refresh();
          }
        }
      }
    }

    internal void Opened(Document document)
    {
      this.active = document;
      this.DocumentOpen?.Invoke(document);
      this.WindowActivate?.Invoke(document, document.ActiveWindow);
    }

    internal void Activate(Document document)
    {
      if (this.active != document)
      {
        this.active = document;
        this.WindowActivate?.Invoke(document, document.ActiveWindow);
      }
    }

    internal void Forget(Document document)
    {
      if (this.Documents.Remove(document) && this.active == document)
      {
        this.active = null;
        var next = this.Documents.LastOrDefault();
        if (next != null)
        {
          this.Activate(next);
        }
      }
    }
  }

  public class Documents : IEnumerable
  {
    private readonly Application application;
    private readonly List<Document> items = new List<Document>();
    private int untitled;

    internal Documents(Application application)
    {
      this.application = application;
    }

    public int Count
    {
      get { return this.items.Count; }
    }

    /// <summary>
    /// Opens the file, or activates it when it is already open. Word cannot hold two documents of
    /// the same name.
    /// </summary>
    public Document Open(string FileName, bool ReadOnly = false)
    {
      // A rooted path is kept as the caller joined it (backslashes, as on Windows); Mono's
      // GetFullPath would turn them into slashes.
      var fullName = Path.IsPathRooted(FileName) ? FileName : Path.GetFullPath(FileName);
      var open = this.items.FirstOrDefault(d => d.FullName == fullName);
      if (open != null)
      {
        open.Activate();
        return open;
      }
      if (this.items.Any(d => string.Equals(d.Name, Path.GetFileName(fullName), StringComparison.OrdinalIgnoreCase)))
      {
        throw new COMException("Word cannot open a document with the same name as an open document.");
      }
      var document = new Document(this.application, fullName, ReadOnly);
      document.Load();
      this.items.Add(document);
      this.application.Opened(document);
      return document;
    }

    /// <summary>
    /// A new empty document with no file yet.
    /// </summary>
    public Document Add()
    {
      this.untitled++;
      var document = new Document(this.application, "Document" + this.untitled, false);
      this.items.Add(document);
      this.application.Opened(document);
      return document;
    }

    internal bool Remove(Document document)
    {
      return this.items.Remove(document);
    }

    internal Document LastOrDefault()
    {
      return this.items.LastOrDefault();
    }

    public IEnumerator GetEnumerator()
    {
      return this.items.ToArray().GetEnumerator();
    }
  }

  public interface _Document
  {
    object CustomDocumentProperties { get; }
  }

  public class Document : _Document
  {
    internal const char OpenMark = '\u27E6';
    internal const char CloseMark = '\u27E7';
    internal const char PictureMark = '\uFFFC';

    private readonly Application application;
    private readonly bool readOnly;
    private readonly DocumentProperties properties;
    internal readonly List<ContentControl> controls = new List<ContentControl>();
    internal readonly List<InlineShape> shapes = new List<InlineShape>();
    internal readonly Selection selection;
    internal string text = string.Empty;

    internal Document(Application application, string fullName, bool readOnly)
    {
      this.application = application;
      this.FullName = fullName;
      this.readOnly = readOnly;
      this.properties = new DocumentProperties(this.Changed);
      this.selection = new Selection(this);
      this.ActiveWindow = new Window(this);
      this.Saved = true;
    }

    public string FullName { get; private set; }

    public string Name
    {
      get { return Path.GetFileName(this.FullName); }
    }

    public bool Saved { get; set; }

    public bool ReadOnly
    {
      get { return this.readOnly; }
    }

    public Window ActiveWindow { get; private set; }

    public object CustomDocumentProperties
    {
      get { return this.properties; }
    }

    public ContentControls ContentControls
    {
      get { return new ContentControls(this, this.controls); }
    }

    /// <summary>
    /// The document's stories; this stand-in has only the main text.
    /// </summary>
    public IEnumerable StoryRanges
    {
      get { return new[] { new Range(this, 0, this.text.Length) }; }
    }

    internal Application App
    {
      get { return this.application; }
    }

    public void Activate()
    {
      this.application.Activate(this);
      this.ActiveWindow.Activate();
    }

    /// <summary>
    /// Writes what the document holds back to its file.
    /// </summary>
    public void Save()
    {
      if (this.readOnly)
      {
        throw new COMException("This file is read only: " + this.FullName);
      }
      if (!Path.IsPathRooted(this.FullName))
      {
        throw new COMException("The document has no file yet: " + this.Name);
      }
      var data = new JObject
      {
        ["Text"] = this.text,
        ["Properties"] = new JArray(this.properties.Cast<DocumentProperty>().Select(p =>
            new JObject { ["Name"] = p.Name, ["Value"] = Convert.ToString(p.Value) })),
        ["ContentControls"] = new JArray(this.controls.Select(c => new JObject
        {
          ["Start"] = c.start, ["End"] = c.end, ["Type"] = (int)c.Type, ["Title"] = c.Title,
          ["PlaceholderText"] = c.PlaceholderText, ["MultiLine"] = c.MultiLine
        })),
        ["InlineShapes"] = new JArray(this.shapes.Select(s => new JObject
        {
          ["Position"] = s.position, ["Picture"] = Convert.ToBase64String(s.picture),
          ["Width"] = s.Width, ["Height"] = s.Height
        }))
      };
      File.WriteAllText(this.FullName, data.ToString(Formatting.Indented));
      this.Saved = true;
    }

    /// <summary>
    /// Forgets the document and closes its window; unsaved changes are dropped.
    /// </summary>
    public void Close()
    {
      this.application.Forget(this);
      this.ActiveWindow.Close();
    }

    /// <summary>
    /// Reads the file: a document this stand-in saved, or else any file read as plain text.
    /// </summary>
    internal void Load()
    {
      var content = File.ReadAllText(this.FullName);
      JObject data = null;
      try
      {
        data = JObject.Parse(content);
      }
      catch (JsonException)
      {
        this.text = content;
      }
      if (data != null)
      {
        this.text = (string)data["Text"] ?? string.Empty;
        foreach (var p in data["Properties"] ?? new JArray())
        {
          this.properties.Add((string)p["Name"], false, MsoDocProperties.msoPropertyTypeString, (string)p["Value"], null);
        }
        foreach (var c in data["ContentControls"] ?? new JArray())
        {
          this.controls.Add(new ContentControl(this, (WdContentControlType)(int)c["Type"], (int)c["Start"], (int)c["End"])
          {
            Title = (string)c["Title"], PlaceholderText = (string)c["PlaceholderText"], MultiLine = (bool)c["MultiLine"]
          });
        }
        foreach (var s in data["InlineShapes"] ?? new JArray())
        {
          this.shapes.Add(new InlineShape(Convert.FromBase64String((string)s["Picture"]), (int)s["Position"])
          {
            Width = (float)s["Width"], Height = (float)s["Height"]
          });
        }
      }
      this.Saved = true;
      this.ActiveWindow.Refresh();
    }

    internal void Changed()
    {
      this.Saved = false;
      if (this.application.ScreenUpdating)
      {
        this.ActiveWindow.Refresh();
      }
    }

    /// <summary>
    /// Puts s at position p. Text at or after p moves on; a content control whose contents reach p
    /// grows; the selection grows when its end is at p.
    /// </summary>
    internal void Insert(int p, string s)
    {
      this.text = this.text.Insert(p, s);
      var n = s.Length;
      foreach (var c in this.controls)
      {
        if (c.start > p)
        {
          c.start += n;
          c.end += n;
        }
        else if (c.end >= p)
        {
          c.end += n;
        }
      }
      foreach (var shape in this.shapes.Where(x => x.position >= p))
      {
        shape.position += n;
      }
      if (this.selection.start > p)
      {
        this.selection.start += n;
      }
      if (this.selection.end >= p)
      {
        this.selection.end += n;
      }
      this.Changed();
    }

    /// <summary>
    /// Removes the text from a to b, with the pictures in it.
    /// </summary>
    internal void Delete(int a, int b)
    {
      this.text = this.text.Remove(a, b - a);
      Func<int, int> move = x => x >= b ? x - (b - a) : Math.Min(x, a);
      foreach (var c in this.controls)
      {
        c.start = move(c.start);
        c.end = move(c.end);
      }
      this.shapes.RemoveAll(x => x.position >= a && x.position < b);
      foreach (var shape in this.shapes)
      {
        shape.position = move(shape.position);
      }
      this.selection.start = move(this.selection.start);
      this.selection.end = move(this.selection.end);
      this.Changed();
    }

    internal int Clamp(int position)
    {
      return Math.Max(0, Math.Min(position, this.text.Length));
    }
  }

  /// <summary>
  /// A document's window: a plain Form showing its text. Content controls show between the marks
  /// U+27E6 and U+27E7, pictures as U+FFFC. Clicking or moving the caret sets the selection; text
  /// typed into a writable document becomes its text.
  /// </summary>
  public class Window
  {
    private readonly Document document;
    private readonly TextBox view;
    private bool typing;

    internal Window(Document document)
    {
      this.document = document;
      this.Form = new Form { Text = document.Name + (document.ReadOnly ? " (Read-Only)" : "") + " - Word", Width = 900, Height = 650 };
      this.view = new TextBox { Multiline = true, ReadOnly = document.ReadOnly, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, HideSelection = false };
      this.view.TextChanged += (s, e) => this.TakeText();
      this.view.MouseUp += (s, e) => this.TakeSelection();
      this.view.KeyUp += (s, e) => this.TakeSelection();
      this.Form.Controls.Add(this.view);
      this.Form.Activated += (s, e) => document.App.Activate(document);
      this.Form.FormClosed += (s, e) => document.App.Forget(document);
      this.Refresh();
    }

    public Form Form { get; private set; }

    public string Caption
    {
      get { return this.Form.Text; }
    }

    public void Activate()
    {
      if (this.Form.Visible)
      {
        this.Form.Activate();
      }
    }

    internal void Refresh()
    {
      if (!this.typing)
      {
        this.view.Text = this.document.text;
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

    /// <summary>
    /// Replaces the span of the document's text that typing changed, so content controls and
    /// pictures around it keep their places.
    /// </summary>
    private void TakeText()
    {
      var old = this.document.text;
      var now = this.view.Text;
      if (this.typing || now == old)
      {
        return;
      }
      var a = 0;
      while (a < old.Length && a < now.Length && old[a] == now[a])
      {
        a++;
      }
      var b = 0;
      while (b < old.Length - a && b < now.Length - a && old[old.Length - 1 - b] == now[now.Length - 1 - b])
      {
        b++;
      }
      this.typing = true;
      this.document.Delete(a, old.Length - b);
      this.document.Insert(a, now.Substring(a, now.Length - a - b));
      this.typing = false;
    }

    private void TakeSelection()
    {
      this.document.selection.start = this.document.Clamp(this.view.SelectionStart);
      this.document.selection.end = this.document.Clamp(this.view.SelectionStart + this.view.SelectionLength);
    }
  }

  public class Selection
  {
    private readonly Document document;
    internal int start;
    internal int end;

    internal Selection(Document document)
    {
      this.document = document;
    }

    public Range Range
    {
      get { return new Range(this.document, this.start, this.end); }
    }

    /// <summary>
    /// Setting Start past End collapses the selection there.
    /// </summary>
    public int Start
    {
      get { return this.start; }
      set
      {
        this.start = this.document.Clamp(value);
        this.end = Math.Max(this.end, this.start);
      }
    }

    /// <summary>
    /// Puts the text after the selection and extends the selection over it.
    /// </summary>
    public void InsertAfter(string Text)
    {
      this.document.Insert(this.end, Text);
    }
  }

  /// <summary>
  /// A stretch of the document. A content control's range follows the control as text moves.
  /// </summary>
  public class Range
  {
    private readonly Document document;
    private readonly ContentControl owner;
    private readonly int start;
    private readonly int end;

    internal Range(Document document, int start, int end)
    {
      this.document = document;
      this.start = start;
      this.end = end;
    }

    internal Range(ContentControl owner)
    {
      this.document = owner.document;
      this.owner = owner;
    }

    public int Start
    {
      get { return this.owner != null ? this.owner.start : this.start; }
    }

    public int End
    {
      get { return this.owner != null ? this.owner.end : this.end; }
    }

    public string Text
    {
      get { return this.document.text.Substring(this.Start, this.End - this.Start); }
      set
      {
        var a = this.Start;
        this.document.Delete(a, this.End);
        this.document.Insert(a, value ?? string.Empty);
      }
    }

    /// <summary>
    /// The content controls lying wholly in this range.
    /// </summary>
    public ContentControls ContentControls
    {
      get { return new ContentControls(this.document, this.document.controls.Where(c => c.start >= this.Start && c.end <= this.End)); }
    }

    public InlineShapes InlineShapes
    {
      get { return new InlineShapes(this); }
    }

    /// <summary>
    /// The next story of the document; null, as the stand-in has only the main text.
    /// </summary>
    public Range NextStoryRange
    {
      get { return null; }
    }

    internal Document Document
    {
      get { return this.document; }
    }
  }

  public class ContentControls : IEnumerable
  {
    private readonly Document document;
    private readonly List<ContentControl> items;

    internal ContentControls(Document document, IEnumerable<ContentControl> items)
    {
      this.document = document;
      this.items = items.ToList();
    }

    public int Count
    {
      get { return this.items.Count; }
    }

    /// <summary>
    /// Wraps the range in a new content control and puts the selection inside it. A range that
    /// touches a plain text control is refused, as Word does.
    /// </summary>
    public ContentControl Add(WdContentControlType Type, ref object Range)
    {
      var range = (Range)Range;
      int a = range.Start, b = range.End;
      if (this.document.controls.Any(c => c.Type == WdContentControlType.wdContentControlText &&
          ((a >= c.start && a <= c.end) || (b >= c.start && b <= c.end))))
      {
        throw new COMException("This method or property is not available because the current selection partially covers a plain text content control.");
      }
      this.document.Insert(b, Document.CloseMark.ToString());
      this.document.Insert(a, Document.OpenMark.ToString());
      var control = new ContentControl(this.document, Type, a + 1, b + 1);
      this.document.controls.Add(control);
      this.items.Add(control);
      this.document.selection.start = control.start;
      this.document.selection.end = control.end;
      this.document.Changed();
      return control;
    }

    public IEnumerator GetEnumerator()
    {
      return this.items.GetEnumerator();
    }
  }

  public class ContentControl
  {
    internal readonly Document document;
    private string title;
    internal int start;
    internal int end;

    internal ContentControl(Document document, WdContentControlType type, int start, int end)
    {
      this.document = document;
      this.Type = type;
      this.start = start;
      this.end = end;
    }

    public WdContentControlType Type { get; private set; }

    public string Title
    {
      get { return this.title; }
      set
      {
        this.title = value;
        this.document.Changed();
      }
    }

    public bool MultiLine { get; set; }

    public string PlaceholderText { get; internal set; }

    /// <summary>
    /// The control's contents, without its marks.
    /// </summary>
    public Range Range
    {
      get { return new Range(this); }
    }

    public void SetPlaceholderText(object BuildingBlock, object Range, string Text)
    {
      this.PlaceholderText = Text;
      this.document.Changed();
    }
  }

  public class InlineShapes
  {
    private readonly Range range;

    internal InlineShapes(Range range)
    {
      this.range = range;
    }

    /// <summary>
    /// Reads the picture from a file or an http(s) address and puts it at the start of the range.
    /// </summary>
    public InlineShape AddPicture(string FileName)
    {
      byte[] picture;
      if (FileName.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
          FileName.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
      {
        using (var client = new WebClient())
        {
          picture = client.DownloadData(FileName);
        }
      }
      else
      {
        picture = File.ReadAllBytes(FileName);
      }
      var document = this.range.Document;
      var shape = new InlineShape(picture, this.range.Start);
      using (var image = Image.FromStream(new MemoryStream(picture)))
      {
        shape.Width = image.Width * 72f / image.HorizontalResolution;
        shape.Height = image.Height * 72f / image.VerticalResolution;
      }
      document.Insert(shape.position, Document.PictureMark.ToString());
      document.shapes.Add(shape);
      return shape;
    }
  }

  /// <summary>
  /// A picture in the text; Width and Height in points.
  /// </summary>
  public class InlineShape
  {
    internal readonly byte[] picture;
    internal int position;

    internal InlineShape(byte[] picture, int position)
    {
      this.picture = picture;
      this.position = position;
    }

    public float Width { get; set; }

    public float Height { get; set; }
  }
}
