using System;
using System.IO;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;

namespace Galsator.Common.Utility
{
    public class DocumentManager
    {
        private IOfficeService officeService;

        public DocumentManager(IOfficeService officeService)
        {
            this.officeService = officeService;
        }

        /// <summary>
        /// Uploads the local file into the folder. Only the file-name part of name is used. A
        /// refusal is shown with the server's reason.
        /// </summary>
        public void addToFolder(string localPath, FolderObject folder, string name)
        {
            var fileName = name.Substring(name.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            try
            {
                officeService.UploadFile(folder, fileName, File.ReadAllBytes(localPath));
            }
            catch (Exception e)
            {
                Global.ShowError(e.Message, e);
            }
        }

        /// <summary>
        /// Deletes the file on the server. A refusal throws with the server's message.
        /// </summary>
        public void remove(FileObject file)
        {
            officeService.DeleteFile(file.Id);
        }
    }
}
