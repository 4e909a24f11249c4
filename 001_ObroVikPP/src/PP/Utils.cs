using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ObroVik.PP
{
  public static class Utils
  {
    /// <summary>
    /// Finds a window of this process with the given caption and class name among the children of
    /// parent (the desktop for top-level windows).
    /// </summary>
    public static IntPtr FindMainWindowInProcess(IntPtr parent, string caption, string className, bool visibleOnly)
    {
      foreach (Form form in Application.OpenForms)
      {
        IntPtr formParent = form.Parent == null ? WindowsAPI.GetDesktopWindow() : form.Parent.Handle;
        if (formParent == parent && form.Text == caption && Globals.CompareADXStrings(form.Name, className)
            && (!visibleOnly || form.Visible))
        {
          return form.Handle;
        }
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// The window class name of the PowerPoint main window of the given version.
    /// </summary>
    public static string PowerPointWindowClass(int version)
    {
      return Globals.PowerPointWindowClassName;
    }

    /// <summary>
    /// Reads an integer value; returns defaultValue when the key is null or the value is missing.
    /// </summary>
    public static int RegGetValue(RegistryKey key, string name, int defaultValue)
    {
      if (key == null) return defaultValue;
      object value = key.GetValue(name);
      if (value == null) return defaultValue;
      return Convert.ToInt32(value);
    }

    /// <summary>
    /// Returns the window a region of the given item type is attached to. Regions of task panes
    /// are attached to the host window itself.
    /// </summary>
    public static IntPtr GetAppWindowHandle(int version, AdxItemType itemType, IntPtr hostHandle)
    {
      if ((int)itemType <= 0) return IntPtr.Zero;
      return hostHandle;
    }
  }
}
