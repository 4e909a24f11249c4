using System;
using System.IO;
using System.Net;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Rest.Proxy.Exceptions;

namespace Galsator.Common.Utility
{
    /// <summary>
    /// Folder actions that answer with a result code.
    /// </summary>
    public class Controller
    {
        public const int FAILED_NAME = 0;
        public const int FAILED_DELETED = 1;
        public const int FAILED_NO_RIGHTS = 2;
        public const int SUCCESS = 3;

        private static readonly char[] illegalCharacters = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        private IOfficeService officeService;

        public Controller(IOfficeService officeService)
        {
            this.officeService = officeService;
        }

        /// <summary>
        /// Creates the folder under parent. A name that is not a valid folder name throws with the
        /// framework's path messages; a name already taken throws InvalidNameException.
        /// </summary>
        public int createSubFolder(string name, FolderObject parent)
        {
            if (name.IndexOfAny(illegalCharacters) >= 0)
                throw new ArgumentException("Illegal characters in path.");
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("The path is not of a legal form.");
            if (name.Length >= 248)
                throw new PathTooLongException("The specified path, file name, or both are too long. The fully qualified file name must be less than 260 characters, and the directory name must be less than 248 characters.");
            if (parent.readOnly == true)
                return FAILED_NO_RIGHTS;

            try
            {
                return officeService.CreateFolder(parent, name) == null ? FAILED_DELETED : SUCCESS;
            }
            catch (RequestRefusedException e) when (e.StatusCode == HttpStatusCode.Forbidden)
            {
                return FAILED_NO_RIGHTS;
            }
        }
    }
}
