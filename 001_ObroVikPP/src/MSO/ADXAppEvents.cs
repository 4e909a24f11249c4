/*
 * Relays the host application's open and window-activate events to the add-in through components
 * in the module's container. The module's Connect passes the application object to Attach on each
 * ADXAppEvents in that container. Each subclass keeps the application only if it is its own
 * interop type, so in a given host only the matching component subscribes and the others stay
 * idle. Disposing a component calls Detach, which unsubscribes and drops the application
 * reference.
 */
using System.ComponentModel;
using Excel = Microsoft.Office.Interop.Excel;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;

namespace ObroVik.MSO
{
  /// <summary>
  /// hostObj is the document, workbook or presentation the host event named, typed as object so one
  /// delegate serves all three hosts.
  /// </summary>
  public delegate void ADXHostObjectEventHandler(object sender, object hostObj);

  /// <summary>
  /// window carries the host's window object: a Word.Window, an Excel.Window or a
  /// PowerPoint.DocumentWindow.
  /// </summary>
  public delegate void ADXHostWindowEventHandler(object sender, object hostObj, object window);

  /// <summary>
  /// Base of the application event components: the add-in module attaches each to the host
  /// application when Office connects it, and detaches it on disposal.
  /// </summary>
  [ToolboxItem(false)]
  public abstract class ADXAppEvents : Component
  {
    /// <summary>
    /// Joining the container is what makes the component reachable: the module looks for event
    /// components only among its container's components, so one made with a null container is never
    /// attached.
    /// </summary>
    protected ADXAppEvents(IContainer container)
    {
      if (container != null)
      {
        container.Add(this);
      }
    }

    /// <summary>
    /// Receives the host application object; implementations subscribe only when it is of their
    /// host's type.
    /// </summary>
    internal abstract void Attach(object application);

    internal abstract void Detach();

    /// <summary>
    /// Detach runs before the base disposal, so the host stops calling into the component once it
    /// is disposed; because Detach clears its reference, a second disposal does nothing more.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      this.Detach();
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Relays Word's DocumentOpen (hostObj: the document) and WindowActivate.
  /// </summary>
  public class ADXWordAppEvents : ADXAppEvents
  {
    private Word.Application application;

    public ADXWordAppEvents(IContainer container) : base(container)
    {
    }

    public event ADXHostObjectEventHandler DocumentOpen;

    public event ADXHostWindowEventHandler WindowActivate;

    internal override void Attach(object application)
    {
      // The as cast yields null when another Office application hosts the add-in, leaving this
      // component unsubscribed and Detach with nothing to undo.
      this.application = application as Word.Application;
      if (this.application != null)
      {
        this.application.DocumentOpen += this.RaiseDocumentOpen;
        this.application.WindowActivate += this.RaiseWindowActivate;
      }
    }

    internal override void Detach()
    {
      if (this.application != null)
      {
        this.application.DocumentOpen -= this.RaiseDocumentOpen;
        this.application.WindowActivate -= this.RaiseWindowActivate;
        this.application = null;
      }
    }

    private void RaiseDocumentOpen(Word.Document document)
    {
      // With no handlers attached, the null-conditional call raises nothing.
      this.DocumentOpen?.Invoke(this, document);
    }

    private void RaiseWindowActivate(Word.Document document, Word.Window window)
    {
      this.WindowActivate?.Invoke(this, document, window);
    }
  }

  /// <summary>
  /// Relays Excel's WorkbookOpen (hostObj: the workbook) and WindowActivate.
  /// </summary>
  public class ADXExcelAppEvents : ADXAppEvents
  {
    private Excel.Application application;

    public ADXExcelAppEvents(IContainer container) : base(container)
    {
    }

    public event ADXHostObjectEventHandler WorkbookOpen;

    public event ADXHostWindowEventHandler WindowActivate;

    internal override void Attach(object application)
    {
      // Same type test as the Word component: only an Excel host subscribes.
      this.application = application as Excel.Application;
      if (this.application != null)
      {
        this.application.WorkbookOpen += this.RaiseWorkbookOpen;
        this.application.WindowActivate += this.RaiseWindowActivate;
      }
    }

    internal override void Detach()
    {
      if (this.application != null)
      {
        this.application.WorkbookOpen -= this.RaiseWorkbookOpen;
        this.application.WindowActivate -= this.RaiseWindowActivate;
        this.application = null;
      }
    }

    private void RaiseWorkbookOpen(Excel.Workbook workbook)
    {
      this.WorkbookOpen?.Invoke(this, workbook);
    }

    private void RaiseWindowActivate(Excel.Workbook workbook, Excel.Window window)
    {
      this.WindowActivate?.Invoke(this, workbook, window);
    }
  }

  /// <summary>
  /// Relays PowerPoint's PresentationOpen (hostObj: the presentation) and WindowActivate.
  /// </summary>
  public class ADXPowerPointAppEvents : ADXAppEvents
  {
    private PowerPoint.Application application;

    public ADXPowerPointAppEvents(IContainer container) : base(container)
    {
    }

    public event ADXHostObjectEventHandler PresentationOpen;

    public event ADXHostWindowEventHandler WindowActivate;

    internal override void Attach(object application)
    {
      // Only a PowerPoint host passes this test and subscribes.
      this.application = application as PowerPoint.Application;
      if (this.application != null)
      {
        this.application.PresentationOpen += this.RaisePresentationOpen;
        this.application.WindowActivate += this.RaiseWindowActivate;
      }
    }

    internal override void Detach()
    {
      if (this.application != null)
      {
        this.application.PresentationOpen -= this.RaisePresentationOpen;
        this.application.WindowActivate -= this.RaiseWindowActivate;
        this.application = null;
      }
    }

    private void RaisePresentationOpen(PowerPoint.Presentation presentation)
    {
      this.PresentationOpen?.Invoke(this, presentation);
    }

    private void RaiseWindowActivate(PowerPoint.Presentation presentation, PowerPoint.DocumentWindow window)
    {
      this.WindowActivate?.Invoke(this, presentation, window);
    }
  }
}
