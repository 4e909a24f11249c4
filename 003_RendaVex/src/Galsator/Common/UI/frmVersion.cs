/*
 * OK's enabled state is set in the constructor and recalculated on each text change. The click
 * handler repeats the required-comment check before accepting. The caller reads versionText after
 * an OK result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galsator.Common.UI
{
    /// <summary>
    /// Asks for the comment of the version a check-in creates. When the server requires a comment,
    /// OK stays disabled until one is typed.
    /// </summary>
    public class frmVersion : Form
    {
        /// <summary>
        /// Stays null unless OK is accepted, and then holds the trimmed comment.
        /// </summary>
        public string versionText;
        private bool commentRequired;

        private Label commentLabel;
        private TextBox commentTextBox;
        private Button okButton;
        private Button cancelButton;

        public frmVersion(bool commentRequired)
        {
            this.commentRequired = commentRequired;
            InitializeComponent();
            okButton.Enabled = !commentRequired;
        }

        private void commentTextBox_TextChanged(object sender, EventArgs e)
        {
            // A whitespace-only comment does not enable OK while a comment is required.
            okButton.Enabled = !commentRequired || !string.IsNullOrWhiteSpace(commentTextBox.Text);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (commentRequired && string.IsNullOrWhiteSpace(commentTextBox.Text))
            {
                return;
            }

            versionText = commentTextBox.Text.Trim();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            commentLabel = new Label();
            commentTextBox = new TextBox();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // commentLabel
            // 
            commentLabel.AutoSize = true;
            commentLabel.Location = new Point(12, 12);
            commentLabel.Name = "commentLabel";
            commentLabel.Text = "Version comment:";
            // 
            // commentTextBox
            // 
            commentTextBox.Location = new Point(12, 32);
            commentTextBox.Multiline = true;
            commentTextBox.Name = "commentTextBox";
            commentTextBox.ScrollBars = ScrollBars.Vertical;
            commentTextBox.Size = new Size(360, 80);
            commentTextBox.TabIndex = 0;
            commentTextBox.TextChanged += new EventHandler(commentTextBox_TextChanged);
            // 
            // okButton
            // 
            okButton.Location = new Point(216, 124);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = "OK";
            okButton.Click += new EventHandler(okButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(297, 124);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "Cancel";
            // 
            // frmVersion
            // 
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(384, 159);
            Controls.Add(commentLabel);
            Controls.Add(commentTextBox);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmVersion";
            ShowInTaskbar = false;
            Text = "Check In";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
