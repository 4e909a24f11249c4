/*
 * The constructor fetches the recent files itself and throws before building any controls, so
 * callers must catch that. Each row shows the name and the modification time (a space when null),
 * with the FileObject in its Tag. Activating a row reads the version status, then always downloads
 * a fresh copy without looking for a local one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using RendaVex;

namespace Galsator.Common.UI
{
    /// <summary>
    /// The documents the user opened last, newest first. A double-click downloads the document and
    /// opens it, editable only when the user holds its check-out. Throws ArgumentNullException when
    /// there are none.
    /// </summary>
    public class frmRecentlyViewed : Form
    {
        private IOfficeService officeService;

        private ListView documentsListView;
        private ColumnHeader nameColumnHeader;
        private ColumnHeader modifiedColumnHeader;

        public frmRecentlyViewed(IOfficeService officeService)
        {
            this.officeService = officeService;
            List<FileObject> documents = officeService.GetRecentFiles();
            if (documents == null || documents.Count == 0)
            {
                // An empty list throws this as well, not only a null one.
                throw new ArgumentNullException("documents");
            }

            InitializeComponent();
            foreach (FileObject document in documents)
            {
                var item = new ListViewItem(new[] { document.Name, document.ModifiedOn?.ToString("yyyy-MM-dd HH:mm") ?? " " });
                item.Tag = document;
                documentsListView.Items.Add(item);
            }
        }

        private void documentsListView_ItemActivate(object sender, EventArgs e)
        {
            if (documentsListView.SelectedItems.Count == 0)
            {
                return;
            }

            FileObject document = (FileObject)documentsListView.SelectedItems[0].Tag;
            // The status is read before the download; any status other than CheckedOut opens the
            // file read-only.
            bool ownCheckOut = RendaVex.Version.getVersionStatus(officeService, document.Id, true) == Status.CheckedOut;
            string localPath = RendaVex.Version.retrieveDocument(officeService, document.Id);
            if (!string.IsNullOrWhiteSpace(localPath))
            {
                // The second argument is true for read-only, the reverse of ownCheckOut.
                Integration.openFile(localPath, !ownCheckOut);
            }
        }

        private void InitializeComponent()
        {
            documentsListView = new ListView();
            nameColumnHeader = new ColumnHeader();
            modifiedColumnHeader = new ColumnHeader();
            SuspendLayout();
            // 
            // documentsListView
            // 
            documentsListView.Columns.AddRange(new[] { nameColumnHeader, modifiedColumnHeader });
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
            // modifiedColumnHeader
            // 
            modifiedColumnHeader.Text = "Date Modified";
            modifiedColumnHeader.Width = 120;
            // 
            // frmRecentlyViewed
            // 
            ClientSize = new Size(400, 300);
            Controls.Add(documentsListView);
            Name = "frmRecentlyViewed";
            ShowInTaskbar = false;
            Text = "Recently Viewed";
            ResumeLayout(false);
        }
    }
}
