/*
 * Turns a request to create a subfolder into a result code, passing the work to a Controller built
 * on the given office service. Exceptions are matched by their message text to a readable error
 * shown through Global.ShowError.
 */
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Utility;
using System;

namespace SolsaRio.Manager
{
    internal class FolderManager
    {
        /// <summary>
        /// The order of the values matters because createSubFolder casts the controller's integer
        /// result straight to this enum; a value outside 0 to 4 becomes an unnamed member.
        /// </summary>
        public enum CreateSubFolder
        {
            FAILED_NAME,        // 0
            FAILED_DELETED,     // 1
            FAILED_NO_RIGHTS,   // 2
            SUCCESS,            // 3
            CANCEL              // 4
        };

        private const string EMPTY_SUBJECT = "No Subject";
        private Controller controller;
        private Galsator.Common.Rest.Service.IOfficeService officeService;

        public FolderManager(Galsator.Common.Rest.Service.IOfficeService officeService)
        {
            this.officeService = officeService;
            controller = new Controller(officeService);
        }

        public CreateSubFolder createSubFolder(string name, FolderObject parentFolder)
        {
            try
            {
                // For example, a controller result of 3 comes back as SUCCESS.
                return (CreateSubFolder)controller.createSubFolder(name, parentFolder);
            }
            catch (Exception e)
            {
                if (e.Message.Contains("Illegal characters"))
                {
                    Global.ShowError("The following characters are not allowed in folder names: \\ / : * ? \" < > |", e);
                }
                else if (e.Message.Contains("not of a legal form."))
                {
                    Global.ShowError("Folder names cannot contain only space characters.", e);
                }
                else if (e.Message.Contains("less than 248 characters."))
                {
                    Global.ShowError("The specified path, file name, or both are too long.  The file name including the directory must be less than 260 characters, and the directory name must be less than 248 characters.", e);
                }
                else
                {
                    Global.ShowError(e.Message, e);
                }
                // Every exception, whatever its message, is reported as FAILED_NAME.
                return CreateSubFolder.FAILED_NAME;
            }
        }
    }
}
