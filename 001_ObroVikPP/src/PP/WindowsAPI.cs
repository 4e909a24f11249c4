using System;
using System.Windows.Forms;

namespace ObroVik.PP
{
  /// <summary>
  /// Window queries answered from the windows of this process.
  /// </summary>
  public static class WindowsAPI
  {
    /// <summary>
    /// Returns the active top-level window if its class name is className, else IntPtr.Zero.
    /// </summary>
    public static IntPtr GetActiveWindow(string className)
    {
      Form active = Form.ActiveForm;
      if (active != null && Globals.CompareADXStrings(active.Name, className))
        return active.Handle;
      return IntPtr.Zero;
    }

    /// <summary>
    /// The parent of all top-level windows.
    /// </summary>
    public static IntPtr GetDesktopWindow()
    {
      return IntPtr.Zero;
    }

    public static bool IsWindowVisible(IntPtr handle)
    {
      Control control = Control.FromHandle(handle);
      return control != null && !control.IsDisposed && control.Visible;
    }
  }
}
