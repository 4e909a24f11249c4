using System.Drawing;
using System.Windows.Forms;

namespace Galsator.Common.UI
{
    /// <summary>
    /// Progress of a transfer that runs on the UI thread: the window shows itself when created,
    /// each update names the item and advances the bar by the step, and close ends it. With a step
    /// of 0 (more than 100 items) the bar only shows that work goes on.
    /// </summary>
    public class frmTransferProgress : Form
    {
        private int stepPercent;

        private Label itemLabel;
        private ProgressBar progressBar;

        public frmTransferProgress(string caption, FormStartPosition position, int stepPercent)
        {
            this.stepPercent = stepPercent;
            InitializeComponent();
            Text = caption;
            StartPosition = position;
            if (stepPercent <= 0)
            {
                progressBar.Style = ProgressBarStyle.Marquee;
            }

            Show();
            Refresh();
        }

        public void update(string item)
        {
            itemLabel.Text = item;
            if (stepPercent > 0)
            {
                progressBar.Value = System.Math.Min(progressBar.Maximum, progressBar.Value + stepPercent);
            }

            Refresh();
        }

        public void close()
        {
            Close();
            Dispose();
        }

        private void InitializeComponent()
        {
            itemLabel = new Label();
            progressBar = new ProgressBar();
            SuspendLayout();
            // 
            // itemLabel
            // 
            itemLabel.AutoEllipsis = true;
            itemLabel.Location = new Point(12, 12);
            itemLabel.Name = "itemLabel";
            itemLabel.Size = new Size(360, 18);
            // 
            // progressBar
            // 
            progressBar.Location = new Point(12, 36);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(360, 23);
            // 
            // frmTransferProgress
            // 
            ClientSize = new Size(384, 71);
            ControlBox = false;
            Controls.Add(itemLabel);
            Controls.Add(progressBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "frmTransferProgress";
            ShowInTaskbar = false;
            ResumeLayout(false);
        }
    }
}
