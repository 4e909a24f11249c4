/*
 * The constructor builds only the top-level matter-type and entity-type folders. A deeper level
 * loads when its node is expanded: loadChildren picks the builder method by the node's Name or its
 * Tag type. Filter nodes load matters or entities in pages of the user's PageSize, and pages keeps
 * each filter node's current page. Save checks the folder, its read-only flag, the name and the
 * document's file on disk, in that order, and shows the first failure in the red label. It then
 * saves the document, reads the file, uploads it under the name plus extension and maps the path
 * to the new id. Last, it reloads the pane and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Galsator.Common.Exceptions;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Common.Utility;
using RendaVex;

namespace Galsator.Common.UI
{
    /// <summary>
    /// Saves the active document into the system as a new file: the user picks a matter, entity or
    /// folder in a tree built as the pane builds its own, and a name (the extension is fixed). The
    /// document is saved, uploaded, linked to the new file and the pane's list reloaded. A document
    /// never saved to disk must first be saved there.
    /// </summary>
    public class frmSaveToTC : Form
    {
        private IOfficeService officeService;
        private frmProjects projects;
        private TreeBuilder treeBuilder;
        private int pageSize;
        /// <summary>
        /// Written each time a filter node loads a page, and read back by next and previous.
        /// </summary>
        private Dictionary<TreeNode, int> pages = new Dictionary<TreeNode, int>();

        public TextBox fileNameTextBox;
        public Label extensionLabel;
        private TreeView folderTreeView;
        private Label fileNameLabel;
        private Label messageLabel;
        private Button saveButton;
        private Button cancelButton;

        public frmSaveToTC(IOfficeService officeService, frmProjects projects)
        {
            this.officeService = officeService;
            this.projects = projects;
            treeBuilder = new TreeBuilder(officeService);
            pageSize = UserSettings.getInstance().PageSize;
            InitializeComponent();
            treeBuilder.CreateMatterTypeFolders(folderTreeView, -1);
            treeBuilder.CreateEntityTypeFolders(folderTreeView, -1);
        }

        private void folderTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Only a node whose single child has empty text is loaded; nodes with any other
            // children expand without a server call.
            if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Text == "")
            {
                loadChildren(e.Node, 1);
            }
        }

        private void loadChildren(TreeNode node, int page)
        {
            if (node.Name == TreeBuilder.ENTITIES_PARENT)
            {
                treeBuilder.CreateEntityFilterNodes(node, -1);
            }
            else if (node.Tag is MatterType)
            {
                treeBuilder.CreateMatterFilterNodes(node, -1);
            }
            else if (node.Tag is Filter)
            {
                pages[node] = page;
                // Matter and entity filters both carry a Filter tag, so the parent's Name decides
                // which list to load.
                if (node.Parent.Name == TreeBuilder.ENTITIES_PARENT)
                {
                    treeBuilder.CreateEntityNodes(node, pageSize, page, -1);
                }
                else
                {
                    treeBuilder.CreateMatterNodes(node, pageSize, page, -1);
                }
            }
            else if (node.Tag is Matter)
            {
                treeBuilder.CreateMatterFolderNodes(node, -1);
            }
            else if (node.Tag is Entity)
            {
                treeBuilder.CreateEntityFolderNodes(node, -1);
            }
            else if (node.Tag is FolderObject)
            {
                treeBuilder.CreateChildFolderNodes(node, (FolderObject)node.Tag, -1);
            }
        }

        private void folderTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Text == "next" || e.Node.Text == "previous")
            {
                TreeNode filterNode = e.Node.Parent;
                // A next node under a filter on page 2 reloads it at page 3; previous gives page
                // 1.
                loadChildren(filterNode, pages[filterNode] + (e.Node.Text == "next" ? 1 : -1));
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // The pane's tree helper resolves this dialog's selected node; null means nothing
            // usable was picked.
            FolderObject folder = projects.tvProject.GetFolderForNode(folderTreeView.SelectedNode);
            string name = fileNameTextBox.Text.Trim();
            string path = Integration.getCurrentDocumentFullName();
            if (folder == null)
            {
                messageLabel.Text = "Please choose a matter, entity or folder.";
                return;
            }

            if (folder.readOnly == true)
            {
                messageLabel.Text = "The selected folder is read only.";
                return;
            }

            if (name.Length == 0)
            {
                messageLabel.Text = "Please enter a file name.";
                return;
            }

            // The upload reads the file from this path, so the document must exist on disk.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                messageLabel.Text = "Please save the document on this computer first.";
                return;
            }

            try
            {
                // Saving first puts the latest edits into the bytes read below.
                Integration.saveCurrentDocument();
                byte[] content;
                // FileShare.ReadWrite lets the file be opened even while another handle holds it
                // for writing.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    content = memory.ToArray();
                }

                // For example, "memo" with a label of ".docx" is uploaded as "memo.docx".
                FileObject uploaded = officeService.UploadFile(folder, name + extensionLabel.Text, content);
                // This links the local path to the new server id.
                Integration.addPathToKeyMapping(path, uploaded.Id);
            }
            catch (InvalidNameException ex)
            {
                messageLabel.Text = ex.Message;
                return;
            }
            catch (Exception ex)
            {
                Global.HandleError(ex);
                messageLabel.Text = "The document could not be saved: " + ex.Message;
                return;
            }

            // This reloads the pane's own selected node, which may differ from the folder just
            // saved into.
            if (projects.tvProject.SelectedNode != null)
            {
                projects.loadDocuments(projects.tvProject.SelectedNode);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            folderTreeView = new TreeView();
            fileNameLabel = new Label();
            fileNameTextBox = new TextBox();
            extensionLabel = new Label();
            messageLabel = new Label();
            saveButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // folderTreeView
            // 
            folderTreeView.HideSelection = false;
            folderTreeView.Location = new Point(12, 12);
            folderTreeView.Name = "folderTreeView";
            folderTreeView.Size = new Size(360, 260);
            folderTreeView.TabIndex = 0;
            folderTreeView.BeforeExpand += new TreeViewCancelEventHandler(folderTreeView_BeforeExpand);
            folderTreeView.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(folderTreeView_NodeMouseDoubleClick);
            // 
            // fileNameLabel
            // 
            fileNameLabel.AutoSize = true;
            fileNameLabel.Location = new Point(12, 283);
            fileNameLabel.Name = "fileNameLabel";
            fileNameLabel.Text = "File name:";
            // 
            // fileNameTextBox
            // 
            fileNameTextBox.Location = new Point(80, 280);
            fileNameTextBox.Name = "fileNameTextBox";
            fileNameTextBox.Size = new Size(230, 20);
            fileNameTextBox.TabIndex = 1;
            // 
            // extensionLabel
            // 
            extensionLabel.AutoSize = true;
            extensionLabel.Location = new Point(312, 283);
            extensionLabel.Name = "extensionLabel";
            // 
            // messageLabel
            // 
            messageLabel.ForeColor = Color.Firebrick;
            messageLabel.Location = new Point(12, 306);
            messageLabel.Name = "messageLabel";
            messageLabel.Size = new Size(360, 30);
            // 
            // saveButton
            // 
            saveButton.Location = new Point(216, 340);
            saveButton.Name = "saveButton";
            saveButton.Size = new Size(75, 23);
            saveButton.TabIndex = 2;
            saveButton.Text = "Save";
            saveButton.Click += new EventHandler(saveButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(297, 340);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 3;
            cancelButton.Text = "Cancel";
            // 
            // frmSaveToTC
            // 
            AcceptButton = saveButton;
            CancelButton = cancelButton;
            ClientSize = new Size(384, 375);
            Controls.Add(folderTreeView);
            Controls.Add(fileNameLabel);
            Controls.Add(fileNameTextBox);
            Controls.Add(extensionLabel);
            Controls.Add(messageLabel);
            Controls.Add(saveButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSaveToTC";
            ShowInTaskbar = false;
            Text = "Save to System";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
