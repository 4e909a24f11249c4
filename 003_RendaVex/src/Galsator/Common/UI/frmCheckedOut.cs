/*
 * Fills one row per given document, showing the name and the check-out time (a single space when
 * that time is null), and keeps the FileObject in the row's Tag. Activating a row first looks for
 * a local copy under the session documents folder, in a subfolder named by the document id. It
 * downloads the document only when that file is missing, and opens nothing when no path comes
 * back.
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
    /// The documents the user holds checked out. A double-click opens the document editable, from
    /// the local copy when one is kept in the session folder, otherwise downloaded.
    /// </summary>
    public class frmCheckedOut : Form
    {
        private ListView documentsListView;
        private ColumnHeader nameColumnHeader;
        private ColumnHeader checkedOutColumnHeader;

        public frmCheckedOut(List<FileObject> documents)
        {
            InitializeComponent();
            foreach (FileObject document in documents)
            {
                var item = new ListViewItem(new[] { document.Name, document.CheckedOut?.ToString("yyyy-MM-dd HH:mm") ?? " " });
                item.Tag = document;
                documentsListView.Items.Add(item);
            }
        }

        private void documentsListView_ItemActivate(object sender, EventArgs e)
        {
            // MultiSelect is off, so index 0 is the one selected row.
            if (documentsListView.SelectedItems.Count == 0)
            {
                return;
            }

            FileObject document = (FileObject)documentsListView.SelectedItems[0].Tag;
            // For example, id 42 and name "sub\a.docx" give SessionDocumentsPath + "42\a.docx". No
            // separator is added before the id, so SessionDocumentsPath must end with one.
            string localPath = Global.SessionDocumentsPath + document.Id + "\\" + Path.GetFileName(document.Name);
            if (!File.Exists(localPath))
            {
                localPath = RendaVex.Version.retrieveDocument(OfficeServiceImpl.GetInstance(), document.Id);
            }

            // The download may give null or blank, and then nothing is opened.
            if (!string.IsNullOrWhiteSpace(localPath))
            {
                Integration.openFile(localPath, false);
            }
        }

        private void InitializeComponent()
        {
            documentsListView = new ListView();
            nameColumnHeader = new ColumnHeader();
            checkedOutColumnHeader = new ColumnHeader();
            SuspendLayout();
            // 
            // documentsListView
            // 
            documentsListView.Columns.AddRange(new[] { nameColumnHeader, checkedOutColumnHeader });
            documentsListView.Dock = DockStyle.Fill;
            documentsListView.FullRowSelect = true;
            documentsListView.MultiSelect = false;
            documentsListView.Name = "documentsListView";
            documentsListView.View = View.Details;
            documentsListView.ItemActivate += new EventHandler(documentsListView_ItemActivate);
            // 
            // nameColumnHeader
            // 
            nameColumnHeader.Text = "File Name";
            nameColumnHeader.Width = 260;
            // 
            // checkedOutColumnHeader
            // 
            checkedOutColumnHeader.Text = "Checked Out";
            checkedOutColumnHeader.Width = 120;
            // 
            // frmCheckedOut
            // 
            ClientSize = new Size(400, 300);
            Controls.Add(documentsListView);
            Name = "frmCheckedOut";
            ShowInTaskbar = false;
            Text = "Checked Out Documents";
            ResumeLayout(false);
        }
    }
}
