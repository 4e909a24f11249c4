/*
 * Shows a folder's files as list view rows and opens a file when its row is activated. When
 * versioning is enabled, activation checks the file's version status and fetches a local copy. It
 * may check the file out, depending on the user's open style, and opens it read-only unless it is
 * checked out. Column reordering and width changes are written back into UserSettings.
 * loadDocuments fills one row per FileObject, with cells in column order and an icon chosen by
 * file extension.
 */
using Galsator.Common.Exceptions;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Common.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RendaVex
{
    [DesignerCategory("Code")]
    public class DocumentList : AbstractDocumentList
    {
        #region Properties

        /// <summary>
        /// Set only through initialize(Form); disposed after a file has been opened from the list.
        /// </summary>
        private Form form;
        private IOfficeService officeService;
        private string currentProjectID = string.Empty;
        private Dictionary<string, DateTime> timeStamp = new Dictionary<string, DateTime>();

        #endregion

        public FolderObject Folder { get; set; }

        #region Constructors

        /// <summary>
        /// Falls back to the shared office service instance, while the other constructor accepts a
        /// supplied service.
        /// </summary>
        public DocumentList() : this(OfficeServiceImpl.GetInstance()) { }

        public DocumentList(IOfficeService officeService)
        {
            this.officeService = officeService;
        }

        #endregion

        #region Functions

        protected override void OnItemActivate(EventArgs e)
        {
            UserSettings.savePaneSizeSettings(frmProjects.paneWidth);
            base.OnItemActivate(e);            

            // Only the first selected row is used, and rows whose Tag is not a FileObject do
            // nothing here.
            ListViewItem item = SelectedItems.Count > 0 ? SelectedItems[0] : null;
            if (item != null && item.Tag is FileObject)
            {
                FileObject file = (FileObject)item.Tag;
                // For example, SessionDocumentsPath plus id 42 and name a.docx gives that path
                // followed by 42\a.docx.
                string localPath = Global.SessionDocumentsPath + file.Id + "\\" + file.Name;

                if (officeService.GetSettings().VersionsEnabled == true)
                {
                    Status status = Version.getVersionStatus(officeService, file.Id, true);
                    

                    // A file checked out here reuses its local copy and downloads only when that
                    // copy is missing. Unversioned or missing files warn, reload the folder and
                    // stop without opening. Any other status downloads the latest version.
                    if (status == Status.CheckedOut)
                    {
                        //The document is checked out locally
                        if (!System.IO.File.Exists(localPath))
                        {
                            // Refresh the file
                            localPath = Version.retrieveDocument(officeService, file);
                        }
                    }
                    else if (status == Status.Unversioned || status == Status.NotExist)
                    {
                        // Show not found warning
                        Global.ShowWarning("This file could not be found in " + (officeService.GetSettings().SystemName?? "System") + ".");

                        // Reload current folder
                        loadCurrentFolder();
                        return;
                    }
                    else {
                        // The document is not checked out. Get the latest version
                        localPath = Version.retrieveDocument(officeService, file);
                    }

                    // An empty or whitespace path from retrieval is reported as the file being
                    // open in another application.
                    if (!string.IsNullOrWhiteSpace(localPath))
                    {
                        // Open style 0 asks before checking out, and 1 checks out without asking.
                        // Other values open the file without checking it out. A file checked out
                        // by someone else is never checked out here and only produces a notice.
                        switch (UserSettings.getInstance().OpenStyle)
                        {
                            //Prompt Checkout
                            case 0:
                                if (status == Status.CheckedOutByOther)
                                {
                                    MessageBox.Show("This document is checked out by a different user and will be opened in Read Only mode", "Open", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else if (status != Status.CheckedOut && MessageBox.Show("Would you like to check out this document before opening?", "Open", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    officeService.CheckOut(file);
                                    // Updating status matters because it decides below whether the
                                    // file opens read-only.
                                    status = Status.CheckedOut;
                                }
                                break;

                            //Auto Checkout
                            case 1:
                                if (status == Status.CheckedOutByOther)
                                {
                                    MessageBox.Show("This document is checked out by a different user and will be opened in Read Only mode", "Open", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else if (status != Status.CheckedOut)
                                {
                                    officeService.CheckOut(file);
                                    status = Status.CheckedOut;
                                }
                                break;

                            default:
                                break;
                        }

                        // Any status other than CheckedOut opens read-only, so declining the
                        // checkout prompt gives a read-only file.
                        Integration.openFile(localPath, status != Status.CheckedOut);
                        // Reloads the selected tree node's documents so the list reflects any
                        // checkout just made.
                        loadCurrentFolder();
                        if (form != null)
                        {
                            form.Dispose();
                        }
                    }
                    else
                    {
                        Global.ShowWarning("File is already opened by another application");
                        return;
                    }
                }
                else
                {
                    // Without versioning, an existing local copy is opened as-is and is not
                    // refreshed. The file always opens writable.
                    if (!System.IO.File.Exists(localPath))
                    {
                        // Refresh the file
                        localPath = Version.retrieveDocument(officeService, file);
                    }

                    if (!string.IsNullOrWhiteSpace(localPath))
                    {
                        Integration.openFile(localPath, false);
                    }
                    else
                    {
                        Global.ShowWarning("File cannot be retrieved.");
                    }

                    // Reload current folder
                    loadCurrentFolder();

                    if (form != null)
                    {
                        form.Dispose();
                    }
                }
            }
        }

        protected override int countNewDraggedFiles(IDataObject data)
        {
            // Non-file drag data counts as zero dropped files.
            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                var droppedFiles = data.GetData(DataFormats.FileDrop) as string[];
                return droppedFiles.Length;
            }
            return 0;
        }

        private void loadCurrentFolder()
        {
            // With no project node selected, nothing is reloaded.
            if (AddinModule.CurrentInstance.tvProject.SelectedNode != null)
            {
                AddinModule.CurrentInstance.frmProjects.loadDocuments(AddinModule.CurrentInstance.tvProject.SelectedNode);
            }
        }

        protected override void OnColumnReordered(ColumnReorderedEventArgs e)
        {
            base.OnColumnReordered(e);

            // Passes the header text with the old and new display positions so the saved column
            // order follows the drag.
            UserSettings.getInstance().adjustColumnIndices(e.Header.Text, e.OldDisplayIndex, e.NewDisplayIndex);
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            UserSettings userSettings = UserSettings.getInstance();
            ColumnHeaderExt columnHeader = Columns[e.ColumnIndex] as ColumnHeaderExt;
            // Widths are stored per header text and are written only when they actually changed.
            if (columnHeader.Width != userSettings.ColumnHeaders[columnHeader.Text].Width)
            {
                userSettings.ColumnHeaders[columnHeader.Text].Width = columnHeader.Width;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clears the hover highlight. The tooltip is hidden only when the cursor has really
            // left the hovered sub-item's bounds.
            if (previousHoveredItem != null)
            {
                previousHoveredItem.BackColor = Color.Empty;
            }
            if (previousHoveredSubItem != null)
            {
                Point cursor = Control.MousePosition;
                if (!previousHoveredSubItem.Bounds.Contains(PointToClient(cursor)))
                {
                    listViewTip.Hide(this);
                }

            }
        }

        public void initialize()
        {
            // Double buffering reduces flicker while rows are redrawn.
            DoubleBuffered = true;
        }


        /// <summary>
        /// Stores the form to dispose after opening a file, then does the same setup as
        /// initialize().
        /// </summary>
        public void initialize(Form form)
        {
            this.form = form;
            initialize();
        }

        public override void loadDocuments(List<FileObject> versions)
        {
            // BeginUpdate and EndUpdate bracket the rebuild so the list repaints once instead of
            // once per added row.
            BeginUpdate();
            Items.Clear();

            foreach (FileObject file in versions)
            {
                ext = System.IO.Path.GetExtension(file.Name);
                var fieldMap = new FileFieldDictionaryBuilder(file, Columns).Build();
                var lvsi = createLvsiList(fieldMap);
                // When the lowercased extension is not in the map, TryGetValue leaves iconIndex at
                // 0, so the first image is used.
                frmProjects.extensionIndex.TryGetValue(ext.ToLower(), out int iconIndex);

                ListViewItem lvi = new ListViewItem(lvsi.ToArray(), iconIndex);
                lvi.Tag = file;

                Items.Add(lvi);
            }

            // Sorts by whichever column the user currently sees first, not by Columns[0].
            var firstColumn = Columns.OfType<ColumnHeaderExt>().FirstOrDefault(c => c.DisplayIndex.Equals(0));
            sort(firstColumn.Index, true);

            EndUpdate();
        }

        /// <summary>
        /// Produces one cell per column in the Columns collection order, so sub-item positions
        /// match column indices. For example, columns Name and Size with only a Name field give the
        /// name followed by a single space.
        /// </summary>
        private List<string> createLvsiList(Dictionary<string, string> docFields)
        {
            var lvsi = new List<string>();
            foreach (ColumnHeaderExt col in Columns)
            {
                string item = null;
                if (docFields.ContainsKey(col.Text))
                {
                    item = docFields[col.Text];
                }
                else
                {
                    // A single space fills columns that have no value for this file.
                    item = " ";
                }

                lvsi.Add(item);
            }

            return lvsi;
        }

        #endregion
    }
}
