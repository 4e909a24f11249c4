/*
 * The constructor stores the file, tree, pane and service but sets none of the fields; the code
 * that opens the dialog fills them. Project, type and size are read-only and the dates disabled,
 * so Save reads the name alone. Save trims the name and refuses an empty one. It calls the service
 * only when the name differs from the current one, and reloads the pane after a successful rename.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Model;
using RendaVex;

namespace Galsator.Common.UI
{
    /// <summary>
    /// Shows a document's metadata, which the pane fills in. The name may be changed: Save renames
    /// the document on the server and reloads the pane's list.
    /// </summary>
    public class frmDocumentEdit : Form
    {
        private FileObject file;
        private ProjectTree tree;
        private frmProjects projects;
        private IOfficeService officeService;

        /// <summary>
        /// These are public so the opening code can fill them; only nameField is read back.
        /// </summary>
        public TextBox nameField;
        public TextBox projectField;
        public TextBox typeField;
        public TextBox sizeField;
        public DateTimePicker modifiedOnPicker;
        public DateTimePicker createdOnPicker;
        private Label nameLabel;
        private Label projectLabel;
        private Label typeLabel;
        private Label sizeLabel;
        private Label modifiedOnLabel;
        private Label createdOnLabel;
        private Button saveButton;
        private Button cancelButton;

        public frmDocumentEdit(FileObject file, ProjectTree tree, List<FileType> fileTypes, frmProjects projects,
            IOfficeService officeService)
        {
            this.file = file;
            this.tree = tree;
            this.projects = projects;
            this.officeService = officeService;
            InitializeComponent();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            string name = nameField.Text.Trim();
            if (name.Length == 0)
            {
                Global.ShowWarning("Please enter a name.");
                return;
            }

            // The comparison is exact and case-sensitive, so a change of letter case alone still
            // renames. An unchanged name just closes.
            if (name != file.Name)
            {
                try
                {
                    officeService.RenameFile(file.Id, name);
                }
                catch (Exception ex)
                {
                    // On failure the dialog stays open with the typed name, and the list is not
                    // reloaded.
                    Global.HandleError(ex);
                    Global.ShowWarning("The document could not be renamed: " + ex.Message);
                    return;
                }

                // This reloads the tree's currently selected node, which is not taken from the
                // document itself.
                projects.loadDocuments(tree.SelectedNode);
            }

            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            nameLabel = new Label();
            nameField = new TextBox();
            projectLabel = new Label();
            projectField = new TextBox();
            typeLabel = new Label();
            typeField = new TextBox();
            sizeLabel = new Label();
            sizeField = new TextBox();
            modifiedOnLabel = new Label();
            modifiedOnPicker = new DateTimePicker();
            createdOnLabel = new Label();
            createdOnPicker = new DateTimePicker();
            saveButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // nameLabel
            // 
            nameLabel.AutoSize = true;
            nameLabel.Location = new Point(12, 15);
            nameLabel.Name = "nameLabel";
            nameLabel.Text = "Name:";
            // 
            // nameField
            // 
            nameField.Location = new Point(100, 12);
            nameField.Name = "nameField";
            nameField.Size = new Size(260, 20);
            nameField.TabIndex = 0;
            // 
            // projectLabel
            // 
            projectLabel.AutoSize = true;
            projectLabel.Location = new Point(12, 41);
            projectLabel.Name = "projectLabel";
            projectLabel.Text = "Project:";
            // 
            // projectField
            // 
            projectField.Location = new Point(100, 38);
            projectField.Name = "projectField";
            projectField.ReadOnly = true;
            projectField.Size = new Size(260, 20);
            projectField.TabStop = false;
            // 
            // typeLabel
            // 
            typeLabel.AutoSize = true;
            typeLabel.Location = new Point(12, 67);
            typeLabel.Name = "typeLabel";
            typeLabel.Text = "Type:";
            // 
            // typeField
            // 
            typeField.Location = new Point(100, 64);
            typeField.Name = "typeField";
            typeField.ReadOnly = true;
            typeField.Size = new Size(260, 20);
            typeField.TabStop = false;
            // 
            // sizeLabel
            // 
            sizeLabel.AutoSize = true;
            sizeLabel.Location = new Point(12, 93);
            sizeLabel.Name = "sizeLabel";
            sizeLabel.Text = "Size:";
            // 
            // sizeField
            // 
            sizeField.Location = new Point(100, 90);
            sizeField.Name = "sizeField";
            sizeField.ReadOnly = true;
            sizeField.Size = new Size(100, 20);
            sizeField.TabStop = false;
            // 
            // modifiedOnLabel
            // 
            modifiedOnLabel.AutoSize = true;
            modifiedOnLabel.Location = new Point(12, 119);
            modifiedOnLabel.Name = "modifiedOnLabel";
            modifiedOnLabel.Text = "Modified on:";
            // 
            // modifiedOnPicker
            // 
            modifiedOnPicker.Enabled = false;
            modifiedOnPicker.Location = new Point(100, 116);
            modifiedOnPicker.Name = "modifiedOnPicker";
            modifiedOnPicker.Size = new Size(200, 20);
            // 
            // createdOnLabel
            // 
            createdOnLabel.AutoSize = true;
            createdOnLabel.Location = new Point(12, 145);
            createdOnLabel.Name = "createdOnLabel";
            createdOnLabel.Text = "Created on:";
            // 
            // createdOnPicker
            // 
            createdOnPicker.Enabled = false;
            createdOnPicker.Location = new Point(100, 142);
            createdOnPicker.Name = "createdOnPicker";
            createdOnPicker.Size = new Size(200, 20);
            // 
            // saveButton
            // 
            saveButton.Location = new Point(204, 176);
            saveButton.Name = "saveButton";
            saveButton.Size = new Size(75, 23);
            saveButton.TabIndex = 1;
            saveButton.Text = "Save";
            saveButton.Click += new EventHandler(saveButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.Location = new Point(285, 176);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "Cancel";
            cancelButton.Click += new EventHandler(cancelButton_Click);
            // 
            // frmDocumentEdit
            // 
            AcceptButton = saveButton;
            CancelButton = cancelButton;
            ClientSize = new Size(372, 211);
            Controls.Add(nameLabel);
            Controls.Add(nameField);
            Controls.Add(projectLabel);
            Controls.Add(projectField);
            Controls.Add(typeLabel);
            Controls.Add(typeField);
            Controls.Add(sizeLabel);
            Controls.Add(sizeField);
            Controls.Add(modifiedOnLabel);
            Controls.Add(modifiedOnPicker);
            Controls.Add(createdOnLabel);
            Controls.Add(createdOnPicker);
            Controls.Add(saveButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmDocumentEdit";
            ShowInTaskbar = false;
            Text = "Document Properties";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
