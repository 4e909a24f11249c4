using System;
using System.Diagnostics;

namespace ObroVik.Extensions
{
  public static class Log
  {
    /// <summary>
    /// Writes a line to the trace listeners. Never throws.
    /// </summary>
    public static void AddMessage(string message)
    {
      try
      {
        Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message, "ObroVik");
      }
      catch
      {
      }
    }
  }
}
