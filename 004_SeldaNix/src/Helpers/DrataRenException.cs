/*
 * Wraps exceptions with a growing debug trace and reports them. The constructor chains trace
 * strings when one wrapper wraps another. HandleException writes a text report to the logger and
 * then shows the same text in a form.
 */
using System;
using System.Web;
using SeldaNix.Forms;

namespace SeldaNix.Helpers
{
    [Serializable]
    internal class DrataRenException : Exception
    {
        private readonly string _debugTrace;

        private Exception _ex;
        // DrataRenException Constructors
        public DrataRenException(Exception srcException, string debugTrace)
            : base(srcException.Message, srcException.InnerException == null ? srcException : srcException.InnerException)
        {
            _ex = srcException;
            // Comparing type names means only a DrataRenException source extends the chain; for
            // example, a new trace "A" over a wrapped trace "B" gives "A->B", while any other
            // exception starts a fresh trace.
            if (srcException.GetType().ToString().Equals(GetType().ToString()))
                _debugTrace = debugTrace + "->" + ((DrataRenException) srcException)._debugTrace;
            else
                _debugTrace = debugTrace;
        }

        internal static void HandleException(Exception ex, string debugTrace)
        {
            // The inner exception is reported when there is one, and the debugTrace argument is
            // used as given rather than any stored trace.
            var e = ex.InnerException ?? ex;

            var exception = "Exception: \n\t" +
                            "Machine Name: " + Environment.MachineName + "\n\t" +
                            "Type: " + e.GetType() + "\n\t" +
                            "Message: " + e.Message + "\n\t" +
                            "Debug Trace: " + debugTrace + "\n\t" +
                            "Time: " + DateTime.Now + " (" + DateTime.UtcNow.Ticks + ")\n\t" +
                            "StackTrace: " + e.StackTrace + "\n";
            Logger.Instance.Log(exception);

            try
            {
                DrataRenExceptionForm.ShowException(exception);
            }
            catch (Exception)
            {
                // If the form cannot be shown, the caller gets a plain exception with no inner
                // cause, after the report has already been logged.
                throw new Exception("Word Exception could not be handled.");
            }
        }
    }
}
