/*
 * Tracks each server file's check-out status in a static cache keyed by file id and writes
 * downloaded content to a per-file folder under the session documents path. cacheStatus fills the
 * cache from a list of files, while getVersionStatus fills it one file at a time on demand.
 * retrieveDocument refetches a file when its content is absent, keeps the written path inside that
 * file's folder, and returns an empty string on failure. cleanUp uses cached statuses to delete
 * the local folders of files the current user has not checked out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Common.Utility;

namespace RendaVex
{
    internal class Version
    {
        /// <summary>
        /// Static, so every caller shares the same entries for the life of the process.
        /// </summary>
        private static Dictionary<string, Status> statusCache = new Dictionary<string, Status>();
        public static void cacheStatus(List<FileObject> documents)
        {
            if (documents == null || documents.Count == 0) return;
            // The current user's id is read once and compared with each document's CheckedOutById.
            string userId = OfficeServiceImpl.GetInstance().GetCurrentUser().Id;
              
            
            foreach (var document in documents)
            {
                Status status;
                string id = document.Id;
                // A document with no CheckedOut value counts as Versioned, one the current user
                // holds as CheckedOut, and any other is recorded as CheckedOutByOther.
                if (document == null)

                    status = Status.Unversioned;
                
                else if (!document.CheckedOut.HasValue)
                    status = Status.Versioned;
                else if (document.CheckedOutById == userId)
                    status = Status.CheckedOut;
                else
                    status = Status.CheckedOutByOther;

                
                // A later call overwrites an existing entry for the same id, so the newest list
                // wins.
                if (statusCache.ContainsKey(id))
                    statusCache[id] = status;
                else
                    statusCache.Add(id, status);
                
            }
        }

        /// <summary>
        /// Returns the CheckedOutBy value of the file, or an empty string when the service returns
        /// no file.
        /// </summary>
        public static string getCheckedOutByDisplayName(IOfficeService officeService, string fileId)
        {
            FileObject file = officeService.GetFile(fileId, false);
            if (file != null)
                return file.CheckedOutBy;
            else
                return "";
        }

        public static Status getVersionStatus(IOfficeService officeService, string uniqueKey, bool refresh = false)
        {
            Status status;
            // The cached entry is used unless refresh is set or no entry exists. A file the
            // server does not hold is cached as Unversioned. Any other exception leaves the cache
            // unchanged and reaches the caller.
            if (!statusCache.ContainsKey(uniqueKey) | refresh)
            {
                try
                {
                    FileObject file = officeService.GetFile(uniqueKey, false);
                    if (file == null)
                    {
                        status = Status.Unversioned;
                    }
                    else if (file.CheckedOutBy == null)
                    {
                        status = Status.Versioned;
                    }
                    else if (file.CheckedOutById == officeService.GetCurrentUser().Id)
                    {
                        status = Status.CheckedOut;
                    }
                    else
                    {
                        status = Status.CheckedOutByOther;
                    }
                }
                catch (Galsator.Common.Rest.Exceptions.NotFoundException)
                {
                    status = Status.Unversioned;
                }

                if (statusCache.ContainsKey(uniqueKey))
                    statusCache[uniqueKey] = status;
                else
                    statusCache.Add(uniqueKey, status);
            }

            // Reads back the entry just stored or the one already cached.
            statusCache.TryGetValue(uniqueKey, out status);

            return status;
        }

        /// <summary>
        /// Fetches the file with the content flag set, then writes it through the overload below.
        /// </summary>
        public static string retrieveDocument(IOfficeService officeService, string fileId)
        {
            return retrieveDocument(officeService, officeService.GetFile(fileId, true));
        }
        public static string retrieveDocument(IOfficeService officeService, FileObject file)
        {
            // A file passed in without content is fetched again with content before writing.
            if (file != null && file.Content == null)
                file = officeService.GetFile(file.Id, true);

            Settings settings = null;
            if (file != null)
            {
                string documentFolder = Global.SessionDocumentsPath + file.Id + "\\";
                try
                {
                    settings = officeService.GetSettings();
                    // Stops a file id carrying relative segments, such as ..\, from placing the
                    // folder outside the session documents path.
                    if (!isInsideFolder(Global.SessionDocumentsPath, documentFolder))
                        throw new IOException("Invalid document folder: " + file.Id);
                    Directory.CreateDirectory(documentFolder);

                    string filePath = documentFolder;
                    string fileName = Path.GetFileName(file.Name);
                    string ext = Path.GetExtension(fileName);
                    int extLength = ext.Length;

                    //Add the name of the file
                    if (string.IsNullOrWhiteSpace(Path.GetFileNameWithoutExtension(fileName)))
                    {
                        filePath += "UntitledDocument" + ext;
                    }
                    else
                    {
                        filePath += fileName;
                    }

                    // Paths of 200 characters or more are cut to 199 while the extension is kept.
                    // Example: a 250-character path ending in ".docx" keeps its first 194
                    // characters and adds ".docx".
                    if (filePath.Length >= 200)
                    {
                        filePath = filePath.Substring(0, 199 - extLength) + ext;
                    }

                    // A second check that the final name, after truncation, still lies in the
                    // file's own folder.
                    if (!isInsideFolder(documentFolder, filePath))
                        throw new IOException("Invalid document name: " + file.Name);

                    // Any open copy is closed first so the new content can replace the file.
                    Integration.closeIfOpen(filePath);

                    File.WriteAllBytes(filePath, file.Content.Content);
                    return filePath;
                }
                catch (Exception e)
                {
                    // Any failure is reported through Global.HandleError and gives an empty path,
                    // which callers treat as a failed download.
                    Global.HandleError(e);
                    return string.Empty;
                }
                finally
                {
                    // Runs on success and on failure: the file object is disposed and a collection
                    // is forced once the content has been written or abandoned.
                    file.Dispose();
                    file = null;
                    GC.Collect();
                }
            }
            else
            {
                if (settings != null)
                    MessageBox.Show("This file may have been deleted from the " + (settings.SystemName ?? "System") + " database. Please refresh your " + (settings.SystemName ?? "System") + " view.");
                else
                    MessageBox.Show("This file may have been deleted from the System database. Please refresh your System view.");
                return string.Empty;
            }
        }
        /// <summary>
        /// Adds a trailing separator to the full base path before the prefix test, so C:\docs does
        /// not accept C:\docs2\a.txt. An empty base stands for the current directory, and case is
        /// ignored.
        /// </summary>
        private static bool isInsideFolder(string basePath, string path)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Looks only at top-level folders whose names contain DOCU_, treating each folder name as
        /// a file id. Status comes from the cache when present, and every folder not CheckedOut is
        /// deleted with its contents. A failure is reported and the loop moves on.
        /// </summary>
        public static void cleanUp(IOfficeService officeService)
        {
            if (!Directory.Exists(Global.SessionDocumentsPath)) return;
            var directories = Directory.GetDirectories(Global.SessionDocumentsPath, "*DOCU_*", SearchOption.TopDirectoryOnly);

            foreach (var directory in directories)
            {
                try
                {

                    if (getVersionStatus(officeService, new DirectoryInfo(directory).Name) != Status.CheckedOut)
                        Directory.Delete(directory, true);
                }
                catch
                {
                    Global.HandleError("Couldn't delete directory " + directory);
                }
            }
        }

        public static List<FileObject> getCheckedOutDocuments(IOfficeService officeService)
        {
            return officeService.GetCheckedOutFiles();
        }

        /// <summary>
        /// Compares file names exactly and case-sensitively against the user's checked-out files;
        /// it returns an id only when exactly one matches, and null for none or several.
        /// </summary>
        public static string checkForMatchingFilename(IOfficeService officeService, string fullName)
        {
            var fileInfo = new FileInfo(fullName);
            var matchingDocuments = getCheckedOutDocuments(officeService).Where(d => d.Name.Equals(fileInfo.Name)).ToList();
            if (matchingDocuments.Count == 1)
                return matchingDocuments[0].Id;
            
            return null;
        }

       

    }
}
