using System;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace ObroVik.PP
{
  /// <summary>
  /// The PowerPoint application as the task panes manager sees it.
  /// </summary>
  public class PowerPointApplicationWrapper
  {
    private readonly PowerPoint._Application application;

    internal PowerPointApplicationWrapper(PowerPoint._Application application)
    {
      this.application = application;
    }

    public PowerPoint._Application Application
    {
      get { return this.application; }
    }

    /// <summary>
    /// Returns the active document window, or null when no document window is open.
    /// </summary>
    public DocumentWindowWrapper GetActiveWindow()
    {
      if (this.application == null || this.application.Windows.Count == 0) return null;
      PowerPoint.DocumentWindow window = this.application.ActiveWindow;
      if (window == null) return null;
      return new DocumentWindowWrapper(window);
    }
  }

  /// <summary>
  /// A PowerPoint document window, released on Dispose.
  /// </summary>
  public class DocumentWindowWrapper : IDisposable
  {
    private PowerPoint.DocumentWindow window;

    internal DocumentWindowWrapper(PowerPoint.DocumentWindow window)
    {
      this.window = window;
    }

    public string Caption
    {
      get { return this.window.Caption; }
    }

    public IntPtr Handle
    {
      get { return new IntPtr(this.window.HWND); }
    }

    public void Dispose()
    {
      this.window = null;
    }
  }

  /// <summary>
  /// The PowerPoint window context of a call: the host window of the active document window, or
  /// the given one.
  /// </summary>
  public class PowerPointContextArgs : IDisposable
  {
    private IntPtr hostHandle = IntPtr.Zero;

    public PowerPointContextArgs(ADXPowerPointTaskPanesManager manager)
    {
      using (DocumentWindowWrapper window = manager.PowerPointApplication.GetActiveWindow())
      {
        if (window != null)
          this.hostHandle = window.Handle;
      }
    }

    internal PowerPointContextArgs(IntPtr hostHandle)
    {
      this.hostHandle = hostHandle;
    }

    public IntPtr HostHandle
    {
      get { return this.hostHandle; }
    }

    public void Dispose()
    {
    }
  }
}
