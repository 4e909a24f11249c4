using System;
using System.Windows.Forms;

namespace SeldaNix.Forms
{
    /// <summary>
    /// Shows the text of a handled exception; the same text is already in the log.
    /// </summary>
    public partial class DrataRenExceptionForm : Form
    {
        public DrataRenExceptionForm(string text)
        {
            InitializeComponent();
            txtException.Text = text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }

        public static void ShowException(string text)
        {
            new DrataRenExceptionForm(text).Show();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
