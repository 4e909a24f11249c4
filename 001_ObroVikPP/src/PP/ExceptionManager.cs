using System;
using ObroVik.Extensions;

namespace ObroVik.PP
{
  public static class ExceptionManager
  {
    /// <summary>
    /// Reports an error caught in the framework; the caller goes on.
    /// </summary>
    public static void ProcessError(Exception error, object sender, string where)
    {
      Log.AddMessage("Error in " + where + " (" + (sender == null ? "null" : sender.GetType().Name) + "): " + error);
    }
  }
}
