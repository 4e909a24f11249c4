using System;

namespace ObroVik.PP
{
  public static class Globals
  {
    /// <summary>
    /// The window class name of the PowerPoint main window.
    /// </summary>
    public const string PowerPointWindowClassName = "PPTFrameClass";

    public static bool CompareADXStrings(string first, string second)
    {
      return string.Equals(first, second, StringComparison.Ordinal);
    }
  }
}
