/*
 * Works as an in-place rename box: the window has no border and is sized to the given width and
 * the text box's height. The document comes from the first selected list item, if there is one.
 * When shown, the box takes focus and selects only the base name. Enter renames when a document
 * was found and the trimmed text is non-empty and new, and closes in every case.
 */
using System;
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
    /// A borderless name box laid over the selected document of the list, width pixels wide, at
    /// the Location the caller sets. Enter renames the document on the server and calls
    /// reload(node); Escape or leaving the box drops the edit.
    /// </summary>
    public class frmLabelEdit : Form
    {
        private FileObject file;
        private Action<TreeNode> reload;
        private TreeNode node;
        private IOfficeService officeService;

        private TextBox nameTextBox;

        public frmLabelEdit(ProjectTree tree, int width, DocumentList documentList, Action<TreeNode> reload,
            TreeNode node, IOfficeService officeService)
        {
            this.reload = reload;
            this.node = node;
            this.officeService = officeService;
            InitializeComponent();
            // Manual placement keeps the Location the caller sets instead of letting Windows
            // choose one.
            StartPosition = FormStartPosition.Manual;
            // The form is exactly one text box high, so only the box shows over the list.
            ClientSize = new Size(width, nameTextBox.Height);
            if (documentList.SelectedItems.Count > 0)
            {
                // The as cast leaves file null when the Tag is not a FileObject; rename then does
                // nothing and just closes.
                file = documentList.SelectedItems[0].Tag as FileObject;
            }

            nameTextBox.Text = file?.Name;
        }

        private void frmLabelEdit_Shown(object sender, EventArgs e)
        {
            nameTextBox.Focus();
            // For "report.final.docx" the first 12 characters, "report.final", are selected, so
            // typing keeps the extension.
            nameTextBox.Select(0, Path.GetFileNameWithoutExtension(nameTextBox.Text).Length);
        }

        private void nameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Suppressing the key keeps Enter and Escape from reaching the text box.
                e.SuppressKeyPress = true;
                rename();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.SuppressKeyPress = true;
                Close();
            }
        }

        private void rename()
        {
            string name = nameTextBox.Text.Trim();
            if (file != null && name.Length > 0 && name != file.Name)
            {
                try
                {
                    officeService.RenameFile(file.Id, name);
                    // The reload runs only after the server accepted the rename.
                    reload(node);
                }
                catch (Exception ex)
                {
                    Global.HandleError(ex);
                    Global.ShowWarning("The document could not be renamed: " + ex.Message);
                }
            }

            // The box also closes after a failed rename, once the warning has been shown.
            Close();
        }

        private void frmLabelEdit_Deactivate(object sender, EventArgs e)
        {
            // Clicking anywhere else drops the edit without renaming.
            Close();
        }

        private void InitializeComponent()
        {
            nameTextBox = new TextBox();
            SuspendLayout();
            // 
            // nameTextBox
            // 
            nameTextBox.Dock = DockStyle.Fill;
            nameTextBox.Name = "nameTextBox";
            nameTextBox.TabIndex = 0;
            nameTextBox.KeyDown += new KeyEventHandler(nameTextBox_KeyDown);
            // 
            // frmLabelEdit
            // 
            Controls.Add(nameTextBox);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmLabelEdit";
            ShowInTaskbar = false;
            TopMost = true;
            Deactivate += new EventHandler(frmLabelEdit_Deactivate);
            Shown += new EventHandler(frmLabelEdit_Shown);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
