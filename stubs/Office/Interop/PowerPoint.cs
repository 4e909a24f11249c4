// Stand-in for Microsoft PowerPoint's object model (the PowerPoint primary interop assembly): the
// application, its presentations and its document windows. A presentation is its file on disk; a
// document window is a plain WinForms Form whose Name is the PowerPoint main window class name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
  public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);

  public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);

  public interface _Application
  {
    string Name { get; }
    string Version { get; }
    Presentations Presentations { get; }
    Presentation ActivePresentation { get; }
    DocumentWindows Windows { get; }
    DocumentWindow ActiveWindow { get; }
    event EApplication_PresentationOpenEventHandler PresentationOpen;
    event EApplication_WindowActivateEventHandler WindowActivate;
  }

  public class Application : _Application
  {
    public const string WindowClassName = "PPTFrameClass";

    private readonly string version;
    private readonly Presentations presentations;
    private readonly DocumentWindows windows;
    private DocumentWindow activeWindow;

    /// <summary>
    /// Without an argument the version is fixed at 16.0, while PowerPoint reports the version that
    /// is installed.
    /// </summary>
    public Application() : this("16.0")
    {
    }

    public Application(string version)
    {
      this.version = version;
      this.presentations = new Presentations(this);
      this.windows = new DocumentWindows();
    }

    public event EApplication_PresentationOpenEventHandler PresentationOpen;

    public event EApplication_WindowActivateEventHandler WindowActivate;

    public string Name
    {
      get { return "Microsoft PowerPoint"; }
    }

    public string Version
    {
      get { return this.version; }
    }

    public Presentations Presentations
    {
      get { return this.presentations; }
    }

    public DocumentWindows Windows
    {
      get { return this.windows; }
    }

    public DocumentWindow ActiveWindow
    {
      get { return this.activeWindow; }
    }

    public Presentation ActivePresentation
    {
      get
      {
        if (this.activeWindow != null) return this.activeWindow.Presentation;
        // PowerPoint's interop reports this case as a COMException, but here it is an
        // InvalidOperationException, so code that catches only COMException does not see it.
        if (this.presentations.Count == 0) throw new InvalidOperationException("No presentation is open.");
        return this.presentations[this.presentations.Count];
      }
    }

    /// <summary>The presentation's new window, if any, is the active one when the open event is raised.</summary>
    internal void OnPresentationOpen(Presentation presentation, DocumentWindow window)
    {
      if (window != null) this.activeWindow = window;
      if (this.PresentationOpen != null) this.PresentationOpen(presentation);
      if (window != null && this.WindowActivate != null) this.WindowActivate(presentation, window);
    }

    internal void OnWindowActivate(DocumentWindow window)
    {
      if (this.activeWindow == window) return;
      this.activeWindow = window;
      if (this.WindowActivate != null) this.WindowActivate(window.Presentation, window);
    }

    internal void OnWindowClosed(DocumentWindow window)
    {
      this.windows.Remove(window);
      if (this.activeWindow == window)
        this.activeWindow = this.windows.Count > 0 ? this.windows[this.windows.Count] : null;
    }
  }

  public class Presentations : IEnumerable
  {
    private readonly Application application;
    private readonly List<Presentation> items = new List<Presentation>();

    internal Presentations(Application application)
    {
      this.application = application;
    }

    public int Count
    {
      get { return this.items.Count; }
    }

    /// <summary>One-based, as in Office.</summary>
    public Presentation this[int index]
    {
      get { return this.items[index - 1]; }
    }

    public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse,
        MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
    {
      // A rooted path is kept as the caller joined it (backslashes, as on Windows); Mono's
      // GetFullPath would turn them into slashes.
      string fullName = Path.IsPathRooted(FileName) ? FileName : Path.GetFullPath(FileName);
      // A missing or unreadable file gives the IOException of File.ReadAllBytes, not the
      // COMException PowerPoint raises, and the bytes are kept without being read as a
      // presentation.
      Presentation presentation = new Presentation(this.application, fullName, File.ReadAllBytes(fullName),
          ReadOnly == MsoTriState.msoTrue, Untitled == MsoTriState.msoTrue);
      this.items.Add(presentation);
      DocumentWindow window = null;
      if (WithWindow == MsoTriState.msoTrue)
      {
        window = new DocumentWindow(this.application, presentation);
        presentation.Windows.Add(window);
        this.application.Windows.Add(window);
      }
      this.application.OnPresentationOpen(presentation, window);
      return presentation;
    }

    internal void Remove(Presentation presentation)
    {
      this.items.Remove(presentation);
    }

    public IEnumerator GetEnumerator()
    {
      return this.items.ToArray().GetEnumerator();
    }
  }

  public class Presentation
  {
    private readonly Application application;
    private readonly string fullName;
    private readonly bool readOnly;
    private readonly bool untitled;
    private byte[] content;
    private MsoTriState saved = MsoTriState.msoTrue;

    internal Presentation(Application application, string fullName, byte[] content, bool readOnly, bool untitled)
    {
      this.application = application;
      this.fullName = fullName;
      this.content = content;
      this.readOnly = readOnly;
      this.untitled = untitled;
      this.Windows = new DocumentWindows();
    }

    public Application Application
    {
      get { return this.application; }
    }

    public string FullName
    {
      get { return this.untitled ? this.Name : this.fullName; }
    }

    public string Name
    {
      get { return Path.GetFileName(this.fullName); }
    }

    public MsoTriState ReadOnly
    {
      get { return this.readOnly ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
    }

    public MsoTriState Saved
    {
      get { return this.saved; }
      set { this.saved = value; }
    }

    public DocumentWindows Windows { get; private set; }

    /// <summary>The bytes of the presentation file; setting them marks it as changed.</summary>
    public byte[] Content
    {
      // PowerPoint's Presentation has no such member; here these bytes are all the presentation
      // holds, and Save writes them back as they are.
      get { return this.content; }
      set
      {
        this.content = value;
        this.saved = MsoTriState.msoFalse;
      }
    }

    public void Save()
    {
      if (this.readOnly || this.untitled)
        throw new IOException("Presentation '" + this.Name + "' is read-only or untitled and cannot be saved in place.");
      File.WriteAllBytes(this.fullName, this.content);
      this.saved = MsoTriState.msoTrue;
    }

    public void Close()
    {
      this.application.Presentations.Remove(this);
      foreach (DocumentWindow window in this.Windows)
      {
        window.CloseWindowOnly();
      }
    }
  }

  public class DocumentWindows : IEnumerable
  {
    private readonly List<DocumentWindow> items = new List<DocumentWindow>();

    public int Count
    {
      get { return this.items.Count; }
    }

    /// <summary>One-based, as in Office.</summary>
    public DocumentWindow this[int index]
    {
      get { return this.items[index - 1]; }
    }

    internal void Add(DocumentWindow window)
    {
      this.items.Add(window);
    }

    internal void Remove(DocumentWindow window)
    {
      this.items.Remove(window);
    }

    public IEnumerator GetEnumerator()
    {
      return this.items.ToArray().GetEnumerator();
    }
  }

  public class DocumentWindow
  {
    private readonly Application application;
    private readonly Presentation presentation;
    private bool closed;
    private bool formClosed;

    internal DocumentWindow(Application application, Presentation presentation)
    {
      this.application = application;
      this.presentation = presentation;
      this.Form = new Form();
      // Form.Name is only a WinForms control name, so the window's Win32 class stays the one
      // WinForms registers, and a search by the class name PPTFrameClass does not find this window
      // as it finds PowerPoint's.
      this.Form.Name = Application.WindowClassName;
      this.Form.Text = presentation.Name;
      this.Form.Size = new System.Drawing.Size(900, 600);
      this.Form.Activated += (sender, e) => this.application.OnWindowActivate(this);
      this.Form.FormClosed += (sender, e) =>
      {
        this.formClosed = true;
        this.Close();
      };
    }

    /// <summary>The window itself; the host program shows it and adds its ribbon and document view.</summary>
    public Form Form { get; private set; }

    public Presentation Presentation
    {
      get { return this.presentation; }
    }

    public string Caption
    {
      get { return this.Form.Text; }
    }

    public int HWND
    {
      get { return (int)this.Form.Handle.ToInt64(); }
    }

    public void Activate()
    {
      if (this.Form.Visible) this.Form.Activate();
      this.application.OnWindowActivate(this);
    }

    /// <summary>Closes the window; a presentation left without windows is closed too.</summary>
    public void Close()
    {
      this.CloseWindowOnly();
      if (this.presentation.Windows.Count == 0)
        this.presentation.Close();
    }

    internal void CloseWindowOnly()
    {
      if (this.closed) return;
      this.closed = true;
      this.presentation.Windows.Remove(this);
      this.application.OnWindowClosed(this);
      if (!this.formClosed)
      {
        this.Form.Close();
        if (!this.Form.IsDisposed) this.Form.Dispose();
      }
    }
  }
}
