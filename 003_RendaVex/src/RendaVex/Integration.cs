/*
 * Keeps one Integration object per add-in process, tied to the host Office application, and
 * provides static helpers that branch on the add-in's current host type (Word, Excel or
 * PowerPoint) to open, save, close and activate documents. A createInstance overload must run
 * first: its constructor stores the host application in the object and in TCDataStore, touches the
 * cache singleton, and creates the working folders. getTeamConnectURL turns the URL in user
 * settings into a login or record address, and openTeamConnect launches that address. A static map
 * caches the record key for each document path, taken from the parent folder name or set directly.
 */
using ObroVik.MSO;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Interop.Word;
using Galsator.Common.Helpers;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;

namespace RendaVex
{
    using System.ComponentModel;
    using System;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using log4net;

    internal class Integration
    {
        /// <summary>
        /// Hands the same application reference to TCDataStore so other code can reach it without
        /// this object. The CacheManager result is discarded. initializeInstance runs last, after
        /// the host is stored.
        /// </summary>
        private Integration(Microsoft.Office.Interop.Word._Application application)
        {
            this.applicationWord = application;
            TCDataStore.applicationWord = application;
            CacheManager.getInstance();
            this.initializeInstance();
        }

        private Integration(Microsoft.Office.Interop.Excel._Application application)
        {
            this.applicationExcel = application;
            TCDataStore.applicationExcel = application;
            CacheManager.getInstance();
            this.initializeInstance();
        }

        private Integration(Microsoft.Office.Interop.PowerPoint._Application application)
        {
            this.applicationPpt = application;
            TCDataStore.applicationPpt = application;
            CacheManager.getInstance();
            this.initializeInstance();
        }

        /// <summary>
        /// Returns null until one of the createInstance overloads has run, and openTeamConnect
        /// dereferences the result without a check.
        /// </summary>
        public static Integration getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Only the first call creates the instance. Any later call, for any host type, is ignored,
        /// so the stored application never changes after that.
        /// </summary>
        public static void createInstance(Microsoft.Office.Interop.Word._Application application)
        {
            if (instance == null)
            {
                instance = new Integration(application);
            }
        }

        public static void createInstance(Microsoft.Office.Interop.Excel._Application application)
        {
            if (instance == null)
            {
                instance = new Integration(application);
            }
        }

        public static void createInstance(Microsoft.Office.Interop.PowerPoint._Application application)
        {
            if (instance == null)
            {
                instance = new Integration(application);
            }
        }

        /// <summary>
        /// Reads the live host from AddinModule rather than the stored field. The "as" cast yields
        /// null when the host is another application, so callers switch on HostType first.
        /// </summary>
        public static Microsoft.Office.Interop.Word.Application ApplicationWord()
        {
            return AddinModule.CurrentInstance.HostApplication as Microsoft.Office.Interop.Word.Application;
        }

        public static Microsoft.Office.Interop.Excel.Application ApplicationExcel()
        {
            return AddinModule.CurrentInstance.HostApplication as Microsoft.Office.Interop.Excel.Application;
        }

        public static Microsoft.Office.Interop.PowerPoint.Application ApplicationPpt()
        {
            return AddinModule.CurrentInstance.HostApplication as Microsoft.Office.Interop.PowerPoint.Application;
        }

        /// <summary>
        /// Failures are reported to the user and never thrown. A null URL from getTeamConnectURL
        /// means the Url setting is empty.
        /// </summary>
        public static void openTeamConnect(string projectKey)
        {
            string url = getInstance().getTeamConnectURL(projectKey);
            if (url != null)
            {
                try
                {                    
                    // Every "//" but the scheme's is collapsed.
                    if (url.Contains(@"//"))
                    {
                        url = System.Text.RegularExpressions.Regex.Replace(url, @"(?<!:)//", @"/");
                    }
                    Process.Start(url);
                }
                catch (Win32Exception w32e)
                {
                    // Only a Win32 error matching WINDOWS_FILE_NOT_FOUND is shown. Any other
                    // Win32Exception is caught and ignored without a message.
                    if (w32e.ErrorCode == Galsator.Common.Helpers.Global.WINDOWS_FILE_NOT_FOUND)
                    {
                        Galsator.Common.Helpers.Global.ShowError(w32e.Message);
                    }
                }
                catch (Exception e)
                {
                    Galsator.Common.Helpers.Global.ShowError(e.Message);
                }
            }
            else
            {
                Galsator.Common.Helpers.Global.ShowError("A valid System URL has not been provided. Please review your settings and try again.");
            }
        }
              
        /// <summary>
        /// directoryState counts the folders created so far, and the catch uses it to choose its
        /// message. If the home folder already existed and creating the second folder fails, the
        /// count is still 0, so the first message is shown. Errors are not rethrown: the add-in
        /// state becomes NotApplicable and construction carries on.
        /// </summary>
        private void initializeWorkingDirectories()
        {
            int directoryState = 0;
            try
            {
                string homeDirectory = Galsator.Common.Helpers.Global.WorkingPath;

                if (!Directory.Exists(homeDirectory))
                {
                    Directory.CreateDirectory(homeDirectory);
                    directoryState++;
                }

                // Joined by plain concatenation, so the separator must already end WorkingPath.
                // For example, "C:\Data\" gives "C:\Data\Galsator".
                string tcDirectory = Galsator.Common.Helpers.Global.WorkingPath + "Galsator";

                if (!Directory.Exists(tcDirectory))
                {
                    Directory.CreateDirectory(tcDirectory);
                    directoryState++;
                }
            }
            catch (Exception e)
            {
                string messageString = string.Empty;
                switch (directoryState)
                {
                    case 0:
                        messageString = "Folder could not be created in User's Home directory.";
                        break;

                    case 1:
                        messageString = "Settings folder could not be created in User's Home directory.";
                        break;
                }

                Galsator.Common.Helpers.Global.AddInState = Galsator.Common.Helpers.Global.AddinState.NotApplicable;
                Galsator.Common.Helpers.Global.ShowError(messageString + "\n" + e.Message);
            }
        }

        private void initializeInstance()
        {
            initializeWorkingDirectories();
        }

        public string getTeamConnectURL(string projectKey = null)
        {
            string teamConnectURL = UserSettings.getInstance().Url;
            if ((projectKey != null) && teamConnectURL.Length > 0)
            {
                if (teamConnectURL.Contains("login"))
                {
                    // Replace changes every occurrence of "login" in the URL, not just the last
                    // path segment.
                    teamConnectURL = teamConnectURL.Replace("login", "entityrecord\\");
                }
                else
                {
                    teamConnectURL += "entityrecord\\";
                }
                // An empty, non-null key still takes this branch, which leaves the URL ending in
                // "entityrecord\".
                teamConnectURL += projectKey;
            }
            else if (teamConnectURL.Length > 0)
            {
                // If the Url ends in "/", this produces "//login", which openTeamConnect later
                // collapses to a single slash.
                if (!teamConnectURL.Contains("login")) teamConnectURL += "/login";
            }
            else
            {
                teamConnectURL = null;
            }
            return teamConnectURL;
        }

        /// <summary>
        /// Path.GetExtension includes the dot, which matches the entries in extensionMap.
        /// List.Contains compares case-sensitively, so ".DOCX" is rejected. A host with no entry in
        /// the map always gives false.
        /// </summary>
        public static bool isApplicableExtension(string fileExtension)
        {
            List<string> allowedExtensions;
            extensionMap.TryGetValue(AddinModule.CurrentInstance.HostType, out allowedExtensions);
            return (allowedExtensions != null && allowedExtensions.Contains(fileExtension));
        }

        /// <summary>
        /// A file with an unlisted extension is skipped without any message. Errors raised while
        /// opening are shown rather than thrown.
        /// </summary>
        public static void openFile(string filePath, bool readOnly = true)
        {
            if (isApplicableExtension(Path.GetExtension(filePath)))
            {
                try
                {
                    switch (AddinModule.CurrentInstance.HostType)
                    {
                        case ADXOfficeHostApp.ohaWord:
                            ApplicationWord().Documents.Open(filePath, ReadOnly: readOnly);
                            break;

                        case ADXOfficeHostApp.ohaExcel:
                            ApplicationExcel().Workbooks.Open(filePath, ReadOnly: readOnly);
                            break;

                        case ADXOfficeHostApp.ohaPowerPoint:
                            // The PowerPoint arguments are positional: read-only, then Untitled
                            // set to false, then WithWindow set to true so the presentation gets a
                            // window.
                            ApplicationPpt().Presentations.Open(filePath, readOnly ? MsoTriState.msoTrue : MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
                            break;

                        default:
                            throw new InvalidOperationException();
                    }
                }
                catch (Exception e)
                {
                    Galsator.Common.Helpers.Global.ShowError(e.Message);
                }
            }
        }

        /// <summary>
        /// Any failure, such as having no active document, returns the empty string, and callers
        /// treat that as "no current document".
        /// </summary>
        public static string getCurrentDocumentFullName()
        {
            try
            {
                switch (AddinModule.CurrentInstance.HostType)
                {
                    case ADXOfficeHostApp.ohaWord:
                        return ApplicationWord().ActiveDocument.FullName;

                    case ADXOfficeHostApp.ohaExcel:
                        return ApplicationExcel().ActiveWorkbook.FullName;

                    case ADXOfficeHostApp.ohaPowerPoint:
                        return ApplicationPpt().ActivePresentation.FullName;

                    default:
                        throw new InvalidOperationException();
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string getUniqueKeyFromFullPath(string fullPath)
        {
            // The record key is the name of the file's immediate parent folder:
            // "C:\Work\Galsator\12345\brief.docx" gives "12345".
            return Directory.GetParent(fullPath).Name;
        }

        /// <summary>
        /// The first key stored for a path wins, so a key set earlier through addPathToKeyMapping
        /// takes priority over the folder-derived one. The ?? covers a null key stored through that
        /// method.
        /// </summary>
        public static string getUniqueKeyForCurrentDocument()
        {
            string path = getCurrentDocumentFullName();
            // Returns before touching the map, so the empty path is never cached.
            if (path.Length == 0)
                return string.Empty;
            string currentDocumentKey = null;
            if (!pathToKeyMap.ContainsKey(path))
                pathToKeyMap.Add(path, getUniqueKeyFromFullPath(path));
            pathToKeyMap.TryGetValue(path, out currentDocumentKey);
            return currentDocumentKey ?? string.Empty;
        }

        /// <summary>
        /// Inserts a new entry or overwrites an existing one. Paths match as exact, case-sensitive
        /// strings, so the same file spelled with different letter case gets two entries.
        /// </summary>
        public static void addPathToKeyMapping(string path, string uniqueKey)
        {
            if (pathToKeyMap.ContainsKey(path))
            {
                pathToKeyMap[path] = uniqueKey;
                return;
            }
            pathToKeyMap.Add(path, uniqueKey);
        }

        /// <summary>
        /// Unlike openFile, this method lets host exceptions propagate, including the
        /// InvalidOperationException thrown for an unknown host.
        /// </summary>
        public static void saveCurrentDocument()
        {
            switch (AddinModule.CurrentInstance.HostType)
            {
                case ADXOfficeHostApp.ohaWord:
                    ApplicationWord().ActiveDocument.Save();
                    break;

                case ADXOfficeHostApp.ohaExcel:
                    ApplicationExcel().ActiveWorkbook.Save();
                    break;

                case ADXOfficeHostApp.ohaPowerPoint:
                    ApplicationPpt().ActivePresentation.Save();
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

        public static void closeCurrentDocument()
        {
            switch (AddinModule.CurrentInstance.HostType)
            {
                case ADXOfficeHostApp.ohaWord:
                    // Marking the document as saved before Close stops the host from prompting, so
                    // any unsaved changes are discarded. The same applies in the Excel and
                    // PowerPoint branches.
                    ApplicationWord().ActiveDocument.Saved = true;
                    ApplicationWord().ActiveDocument.Close();
                    break;

                case ADXOfficeHostApp.ohaExcel:
                    ApplicationExcel().ActiveWorkbook.Saved = true;
                    ApplicationExcel().ActiveWorkbook.Close();
                    break;

                case ADXOfficeHostApp.ohaPowerPoint:
                    ApplicationPpt().ActivePresentation.Saved = MsoTriState.msoTrue;
                    ApplicationPpt().ActivePresentation.Close();
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The path must equal FullName exactly. The Word and Excel branches do not mark the
        /// document as saved, so the host may still prompt before closing.
        /// </summary>
        public static void closeIfOpen(string path)
        {
            switch (AddinModule.CurrentInstance.HostType)
            {
                case ADXOfficeHostApp.ohaWord:
                    Document document = ApplicationWord().Documents.OfType<Document>().FirstOrDefault(d => d.FullName == path);
                    if (document != null)
                        document.Close();
                    break;

                case ADXOfficeHostApp.ohaExcel:
                    Workbook workbook = ApplicationExcel().Workbooks.OfType<Workbook>().FirstOrDefault(w => w.FullName == path);
                    if (workbook != null)
                        workbook.Close();
                    break;

                case ADXOfficeHostApp.ohaPowerPoint:
                    // PowerPoint is searched by window rather than by presentation, and only the
                    // first window showing a matching presentation is closed.
                    DocumentWindow window = ApplicationPpt().Windows.OfType<DocumentWindow>().FirstOrDefault(w => w.Presentation.FullName == path);
                    if (window != null)
                        window.Close();
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Returns true only when a matching document was found and activated. It returns false
        /// when nothing matches, and throws for an unknown host.
        /// </summary>
        public static bool activateIfOpen(string path)
        {
            switch (AddinModule.CurrentInstance.HostType)
            {
                case ADXOfficeHostApp.ohaWord:
                    Document document = ApplicationWord().Documents.OfType<Document>().FirstOrDefault(d => d.FullName == path);
                    if (document != null)
                    {
                        document.Activate();
                        return true;
                    }
                    break;

                case ADXOfficeHostApp.ohaExcel:
                    Workbook workbook = ApplicationExcel().Workbooks.OfType<Workbook>().FirstOrDefault(w => w.FullName == path);
                    if (workbook != null)
                    {
                        workbook.Activate();
                        return true;
                    }
                    break;

                case ADXOfficeHostApp.ohaPowerPoint:
                    DocumentWindow window = ApplicationPpt().Windows.OfType<DocumentWindow>().FirstOrDefault(w => w.Presentation.FullName == path);
                    if (window != null)
                    {
                        window.Activate();
                        return true;
                    }
                    break;

                default:
                    throw new InvalidOperationException();
            }
            return false;
        }

        private static Integration instance = null;

        private static readonly ILog log = LogManager.GetLogger(typeof(Integration));

        /// <summary>
        /// Gives the extensions that isApplicableExtension accepts for each host. Entries are
        /// lowercase and include the leading dot.
        /// </summary>
        private static Dictionary<ADXOfficeHostApp, List<string>> extensionMap = new Dictionary<ADXOfficeHostApp, List<string>>
        {
            { ADXOfficeHostApp.ohaWord, new List<string> { ".doc", ".docx", ".rtf" } },
            { ADXOfficeHostApp.ohaExcel, new List<string> { ".xls", ".xlsx", ".csv" } },
            { ADXOfficeHostApp.ohaPowerPoint, new List<string> { ".ppt", ".pptx" } }
        };

        /// <summary>
        /// Being static, this map is shared across the whole process and keeps entries until the
        /// process ends. Nothing shown here removes entries.
        /// </summary>
        private static Dictionary<string, string> pathToKeyMap = new Dictionary<string, string>();
        public static System.Windows.Forms.Form form;
        /// <summary>
        /// Each constructor sets only the field for its own host type, so the other two fields stay
        /// null.
        /// </summary>
        public Microsoft.Office.Interop.Word._Application applicationWord;
        public Microsoft.Office.Interop.Excel._Application applicationExcel;
        public Microsoft.Office.Interop.PowerPoint._Application applicationPpt;
    }
}
