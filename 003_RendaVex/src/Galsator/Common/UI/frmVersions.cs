/*
 * The constructor copies the pane's column headers after the two fixed columns and then fills the
 * list through loadVersions. Each row's Tag holds its version FileObject, which selectedVersion
 * reads back for both Open and Restore. Double-clicking a row runs the Open handler. After a
 * restore the list is rebuilt and reload is called with the stored node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using RendaVex;

namespace Galsator.Common.UI
{
    /// <summary>
    /// The version history of a document, newest first, with the version number and comment before
    /// the pane's columns. Open shows a read-only copy of the selected version; Restore makes it the
    /// newest version (check-out, then check-in of its content) and calls reload(node).
    /// </summary>
    public class frmVersions : Form
    {
        /// <summary>
        /// Its Id keys every service call, and its Name gives the title and the local file name.
        /// </summary>
        private FileObject file;
        private Action<TreeNode> reload;
        /// <summary>
        /// Passed unchanged to reload after a successful restore.
        /// </summary>
        private TreeNode node;
        private IOfficeService officeService;

        private ListView versionsListView;
        private ColumnHeader versionColumnHeader;
        private ColumnHeader commentColumnHeader;
        private Button openButton;
        private Button restoreButton;

        public frmVersions(FileObject file, ListView.ColumnHeaderCollection columns, Action<TreeNode> reload,
            TreeNode node, IOfficeService officeService)
        {
            this.file = file;
            this.reload = reload;
            this.node = node;
            this.officeService = officeService;
            InitializeComponent();
            Text = "Version History - " + file.Name;
            // Only text and width are copied, so the pane's columns start at index 2. A pane with
            // Name and Size gives four columns.
            foreach (ColumnHeader column in columns)
            {
                versionsListView.Columns.Add(column.Text, column.Width);
            }

            loadVersions();
        }

        private void loadVersions()
        {
            versionsListView.BeginUpdate();
            versionsListView.Items.Clear();
            foreach (FileObject version in officeService.GetVersions(file.Id))
            {
                var fields = new FileFieldDictionaryBuilder(version, versionsListView.Columns).Build();
                // A null version number shows as empty text, and a null comment shows as a single
                // space.
                var texts = new List<string> { version.VersionNumber.ToString(), version.VersionComment ?? " " };
                // Starts at 2 because the first two columns are filled directly from the version;
                // a field the builder did not produce shows as a space.
                for (int i = 2; i < versionsListView.Columns.Count; i++)
                {
                    string text;
                    texts.Add(fields.TryGetValue(versionsListView.Columns[i].Text, out text) ? text : " ");
                }

                ListViewItem item = new ListViewItem(texts.ToArray());
                item.Tag = version;
                versionsListView.Items.Add(item);
            }

            versionsListView.EndUpdate();
        }

        private FileObject selectedVersion()
        {
            if (versionsListView.SelectedItems.Count == 0)
            {
                Global.ShowWarning("Please select a version.");
                // A null return tells both callers to stop, since the warning is already shown.
                return null;
            }

            return (FileObject)versionsListView.SelectedItems[0].Tag;
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            FileObject version = selectedVersion();
            if (version == null)
            {
                return;
            }

            // For Id 42, version 3 and name "a.docx" this gives SessionDocumentsPath + "42\Version
            // 3\a.docx". GetFileName drops any directory part of the name.
            string path = Global.SessionDocumentsPath + file.Id + "\\Version " + version.VersionNumber + "\\" + Path.GetFileName(file.Name);
            // When that version's file is already open, it is brought to the front instead of
            // being downloaded again.
            if (Integration.activateIfOpen(path))
            {
                return;
            }

            // The catch covers the download, the directory creation and the file write.
            try
            {
                FileContent content = officeService.GetVersionContent(file.Id, version.VersionNumber.Value);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, content.Content);
            }
            catch (Exception ex)
            {
                Global.ShowError("The version could not be retrieved.", ex);
                return;
            }

            // Old versions always open read-only.
            Integration.openFile(path, true);
        }

        private void restoreButton_Click(object sender, EventArgs e)
        {
            FileObject version = selectedVersion();
            if (version == null)
            {
                return;
            }

            try
            {
                // The content is fetched before the check-out, so a failed download leaves the
                // document's check-out state untouched.
                FileContent content = officeService.GetVersionContent(file.Id, version.VersionNumber.Value);
                officeService.CheckOut(file);
                officeService.CheckIn(new FileCheckIn
                {
                    Content = new FileContent { FileId = file.Id, Content = content.Content },
                    Comments = "Restored version " + version.VersionNumber
                });
            }
            catch (Exception ex)
            {
                // Any failure shows a warning and skips both reloads.
                Global.HandleError(ex);
                Global.ShowWarning("The version could not be restored: " + ex.Message);
                return;
            }

            // The list is rebuilt so the new version appears, then reload updates the pane's node.
            loadVersions();
            reload(node);
        }

        private void InitializeComponent()
        {
            versionsListView = new ListView();
            versionColumnHeader = new ColumnHeader();
            commentColumnHeader = new ColumnHeader();
            openButton = new Button();
            restoreButton = new Button();
            SuspendLayout();
            // 
            // versionsListView
            // 
            versionsListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            versionsListView.Columns.AddRange(new[] { versionColumnHeader, commentColumnHeader });
            versionsListView.FullRowSelect = true;
            versionsListView.Location = new Point(12, 12);
            versionsListView.MultiSelect = false;
            versionsListView.Name = "versionsListView";
            versionsListView.Size = new Size(560, 250);
            versionsListView.TabIndex = 0;
            versionsListView.View = View.Details;
            versionsListView.ItemActivate += new EventHandler(openButton_Click);
            // 
            // versionColumnHeader
            // 
            versionColumnHeader.Text = "Version";
            versionColumnHeader.Width = 55;
            // 
            // commentColumnHeader
            // 
            commentColumnHeader.Text = "Comment";
            commentColumnHeader.Width = 160;
            // 
            // openButton
            // 
            openButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            openButton.Location = new Point(416, 270);
            openButton.Name = "openButton";
            openButton.Size = new Size(75, 23);
            openButton.TabIndex = 1;
            openButton.Text = "Open";
            openButton.Click += new EventHandler(openButton_Click);
            // 
            // restoreButton
            // 
            restoreButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            restoreButton.Location = new Point(497, 270);
            restoreButton.Name = "restoreButton";
            restoreButton.Size = new Size(75, 23);
            restoreButton.TabIndex = 2;
            restoreButton.Text = "Restore";
            restoreButton.Click += new EventHandler(restoreButton_Click);
            // 
            // frmVersions
            // 
            ClientSize = new Size(584, 305);
            Controls.Add(versionsListView);
            Controls.Add(openButton);
            Controls.Add(restoreButton);
            Name = "frmVersions";
            ShowInTaskbar = false;
            ResumeLayout(false);
        }
    }
}
