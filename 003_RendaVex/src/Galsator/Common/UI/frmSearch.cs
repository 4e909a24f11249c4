/*
 * Search runs against the server through officeService when Search is clicked or Enter is pressed,
 * since the button is the form's AcceptButton. Each result becomes one list row that carries its
 * FileObject in Tag, and activating a row reads that object back. Opening first asks
 * RendaVex.Version for the status and a local copy, then passes the path to Integration.openFile.
 * The opened flag is the only state shared between the activation handler and the FormClosed
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using RendaVex;

namespace Galsator.Common.UI
{
    /// <summary>
    /// Finds documents whose name contains the text typed. A double-click opens the document,
    /// editable only when the user holds its check-out, and closes the dialog when closeOnOpen is
    /// set. Once a document was opened, closing the dialog calls refresh so the pane shows the
    /// server's current state.
    /// </summary>
    public class frmSearch : Form
    {
        /// <summary>
        /// Used for the search and passed to the RendaVex.Version status and retrieval calls.
        /// </summary>
        private IOfficeService officeService;
        private bool closeOnOpen;
        private Action refresh;
        /// <summary>
        /// Set after the first successful open and never reset, so refresh runs once at close
        /// however many documents were opened.
        /// </summary>
        private bool opened;

        private TextBox searchTextBox;
        private Button searchButton;
        private ListView resultsListView;
        private ColumnHeader nameColumnHeader;
        private ColumnHeader modifiedColumnHeader;
        private Label messageLabel;

        public frmSearch(IOfficeService officeService, bool closeOnOpen, Action refresh)
        {
            this.officeService = officeService;
            this.closeOnOpen = closeOnOpen;
            this.refresh = refresh;
            InitializeComponent();
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            // Blank or whitespace-only input stops here before any server call, and the previous
            // results stay in the list.
            if (string.IsNullOrWhiteSpace(searchTextBox.Text))
            {
                messageLabel.Text = "Please enter a name to search for.";
                return;
            }

            List<FileObject> documents;
            try
            {
                // The text is trimmed, so "  report " searches for "report".
                documents = officeService.SearchFiles(searchTextBox.Text.Trim());
            }
            catch (Exception ex)
            {
                // On failure the list keeps its earlier rows and the label shows the exception
                // message.
                Global.HandleError(ex);
                messageLabel.Text = ex.Message;
                return;
            }

            // Clear makes each search replace the earlier results, and BeginUpdate/EndUpdate avoid
            // a repaint per added row.
            resultsListView.BeginUpdate();
            resultsListView.Items.Clear();
            foreach (FileObject document in documents)
            {
                // The date shows in 24-hour form to the minute, and a null ModifiedOn becomes a
                // single space.
                var item = new ListViewItem(new[] { document.Name, document.ModifiedOn?.ToString("yyyy-MM-dd HH:mm") ?? " " });
                item.Tag = document;
                resultsListView.Items.Add(item);
            }

            resultsListView.EndUpdate();
            // One result gives "1 document found."; zero gives "0 documents found."
            messageLabel.Text = documents.Count == 1 ? "1 document found." : documents.Count + " documents found.";
        }

        private void resultsListView_ItemActivate(object sender, EventArgs e)
        {
            // The handler returns without action when no row is selected.
            if (resultsListView.SelectedItems.Count == 0)
            {
                return;
            }

            FileObject document = (FileObject)resultsListView.SelectedItems[0].Tag;
            // The document opens read-only unless the status lookup returns CheckedOut.
            bool ownCheckOut = RendaVex.Version.getVersionStatus(officeService, document.Id, true) == Status.CheckedOut;
            string localPath = RendaVex.Version.retrieveDocument(officeService, document.Id);
            // A blank path means nothing was retrieved, so nothing opens, opened stays false and
            // the dialog stays open.
            if (!string.IsNullOrWhiteSpace(localPath))
            {
                Integration.openFile(localPath, !ownCheckOut);
                opened = true;
                if (closeOnOpen)
                {
                    // Close raises FormClosed, which calls refresh because opened was just set.
                    Close();
                }
            }
        }

        private void frmSearch_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (opened)
            {
                refresh();
            }
        }

        private void InitializeComponent()
        {
            searchTextBox = new TextBox();
            searchButton = new Button();
            resultsListView = new ListView();
            nameColumnHeader = new ColumnHeader();
            modifiedColumnHeader = new ColumnHeader();
            messageLabel = new Label();
            SuspendLayout();
            // 
            // searchTextBox
            // 
            searchTextBox.Location = new Point(12, 12);
            searchTextBox.Name = "searchTextBox";
            searchTextBox.Size = new Size(295, 20);
            searchTextBox.TabIndex = 0;
            // 
            // searchButton
            // 
            searchButton.Location = new Point(313, 10);
            searchButton.Name = "searchButton";
            searchButton.Size = new Size(75, 23);
            searchButton.TabIndex = 1;
            searchButton.Text = "Search";
            searchButton.Click += new EventHandler(searchButton_Click);
            // 
            // resultsListView
            // 
            resultsListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            resultsListView.Columns.AddRange(new[] { nameColumnHeader, modifiedColumnHeader });
            resultsListView.FullRowSelect = true;
            resultsListView.Location = new Point(12, 40);
            resultsListView.MultiSelect = false;
            resultsListView.Name = "resultsListView";
            resultsListView.Size = new Size(376, 220);
            resultsListView.TabIndex = 2;
            resultsListView.View = View.Details;
            resultsListView.ItemActivate += new EventHandler(resultsListView_ItemActivate);
            // 
            // nameColumnHeader
            // 
            nameColumnHeader.Text = "File Name";
            nameColumnHeader.Width = 240;
            // 
            // modifiedColumnHeader
            // 
            modifiedColumnHeader.Text = "Date Modified";
            modifiedColumnHeader.Width = 120;
            // 
            // messageLabel
            // 
            messageLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            messageLabel.Location = new Point(12, 266);
            messageLabel.Name = "messageLabel";
            messageLabel.Size = new Size(376, 20);
            // 
            // frmSearch
            // 
            AcceptButton = searchButton;
            ClientSize = new Size(400, 292);
            Controls.Add(searchTextBox);
            Controls.Add(searchButton);
            Controls.Add(resultsListView);
            Controls.Add(messageLabel);
            Name = "frmSearch";
            ShowInTaskbar = false;
            Text = "Search Documents";
            FormClosed += new FormClosedEventHandler(frmSearch_FormClosed);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
