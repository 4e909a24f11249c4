using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Galsator.Common.Helpers
{
    /// <summary>
    /// Add-in state, message boxes, error logging and the working folders.
    /// </summary>
    public static class Global
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Global));

        public enum AddinState
        {
            NotInitializedOrError,
            Initialized,
            NotApplicable,
            // The pane tests Connected where the module sets Initialized; both mean the add-in is
            // set up and logged in.
            Connected = Initialized
        }

        public const string HELP_FILE_LOCATION = "\\GalsatorOfficeLinkGuide.pdf";

        /// <summary>
        /// The Win32 code ERROR_FILE_NOT_FOUND.
        /// </summary>
        public const int WINDOWS_FILE_NOT_FOUND = 2;

        private const string WORKING_FOLDER = "Galsator Office Link";

        public static AddinState AddInState { get; set; } = AddinState.NotInitializedOrError;

        /// <summary>
        /// The user's folder for settings and downloaded documents, read from the environment on
        /// every call. Ends with a backslash.
        /// </summary>
        public static string WorkingPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + WORKING_FOLDER + "\\"; }
        }

        /// <summary>
        /// Downloaded copies, one folder per file Id. Ends with a backslash.
        /// </summary>
        public static string SessionDocumentsPath
        {
            get { return WorkingPath + "Session Documents\\"; }
        }

        /// <summary>
        /// The folder of this assembly, without a trailing separator.
        /// </summary>
        public static string getAssemblyPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Version text of the assembly that defines the type; "{plugin}" stands for the host kind.
        /// </summary>
        public static string getVersionString(Type type)
        {
            return "Galsator {plugin} Link version " + type.Assembly.GetName().Version;
        }

        public static void HandleError(Exception ex)
        {
            log.Error(ex.Message, ex);
        }

        public static void HandleError(string message)
        {
            log.Error(message);
        }

        public static void ShowError(string message, Exception ex = null)
        {
            log.Error(message, ex);
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowInfo(string message)
        {
            MessageBox.Show(message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
