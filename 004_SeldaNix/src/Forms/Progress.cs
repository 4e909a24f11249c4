using System.Windows.Forms;
using SeldaNix.Helpers;

namespace SeldaNix.Forms
{
    /// <summary>
    /// Small window shown while merge-field values are being replaced.
    /// </summary>
    public partial class Progress : Form
    {
        public QueryProgressEventArgs EventArgs { get; set; }

        public Progress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the window and paints it at once; the work runs right after on the same thread.
        /// </summary>
        public void Start()
        {
            Show();
            Refresh();
        }

        public void End()
        {
            Hide();
        }
    }
}
