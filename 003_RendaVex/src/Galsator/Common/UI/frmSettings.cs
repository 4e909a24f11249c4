/*
 * The constructor copies the UserSettings singleton into the controls. Save validates the input,
 * writes the values back into that same instance and persists them with save(true). It then pushes
 * token, URL and proxy to officeService and, if asked, tests the connection. The service is
 * updated before the test, so the test uses the new values. Cancel only sets DialogResult.Cancel
 * and writes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Service;

namespace Galsator.Common.UI
{
    /// <summary>
    /// Edits the server URL (when the installer left it editable), the proxy and how documents
    /// open. Save stores the values, hands them to the service and, when testConnection is set,
    /// tries the server: the add-in is Initialized when it answers, otherwise NotInitializedOrError
    /// and the dialog stays open.
    /// </summary>
    public class frmSettings : Form
    {
        private IOfficeService officeService;
        /// <summary>
        /// When false, Save closes without contacting the server and leaves Global.AddInState as it
        /// was.
        /// </summary>
        private bool testConnection;

        private Label urlLabel;
        private TextBox urlTextBox;
        private CheckBox proxyCheckBox;
        private Label proxyHostLabel;
        private TextBox proxyHostTextBox;
        private Label proxyPortLabel;
        private NumericUpDown proxyPortUpDown;
        private Label proxyUserLabel;
        private TextBox proxyUserTextBox;
        private Label proxyPasswordLabel;
        private TextBox proxyPasswordTextBox;
        private Label openStyleLabel;
        private ComboBox openStyleComboBox;
        private Label messageLabel;
        private Button saveButton;
        private Button cancelButton;

        public frmSettings(IOfficeService officeService, bool testConnection)
        {
            this.officeService = officeService;
            this.testConnection = testConnection;
            InitializeComponent();

            var settings = UserSettings.getInstance();
            urlTextBox.Text = settings.Url;
            // A read-only URL is also ignored on save, because the URL is only written when
            // UrlEditable is true.
            urlTextBox.ReadOnly = !settings.UrlEditable;
            proxyCheckBox.Checked = settings.proxyParams.Enabled;
            proxyHostTextBox.Text = settings.proxyParams.Host;
            // Clamps to 0..65535, because NumericUpDown throws ArgumentOutOfRangeException for
            // values outside its range. A stored 70000 shows as 65535 and -1 shows as 0.
            proxyPortUpDown.Value = Math.Max(proxyPortUpDown.Minimum, Math.Min(proxyPortUpDown.Maximum, settings.proxyParams.Port));
            proxyUserTextBox.Text = settings.proxyParams.User;
            proxyPasswordTextBox.Text = settings.proxyParams.Password;
            // A stored 0 or 1 selects that item; any other value, such as -1 or 5, selects index
            // 2, "Do not check out".
            openStyleComboBox.SelectedIndex = settings.OpenStyle >= 0 && settings.OpenStyle <= 1 ? settings.OpenStyle : 2;
            // Called directly because CheckedChanged fires only when Checked changes, so an
            // unchecked box at start would otherwise leave the fields enabled.
            proxyCheckBox_CheckedChanged(null, EventArgs.Empty);
        }

        private void proxyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            proxyHostTextBox.Enabled = proxyCheckBox.Checked;
            proxyPortUpDown.Enabled = proxyCheckBox.Checked;
            proxyUserTextBox.Enabled = proxyCheckBox.Checked;
            proxyPasswordTextBox.Enabled = proxyCheckBox.Checked;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            string url = urlTextBox.Text.Trim();
            // The URL must be absolute, so "server/api" is rejected before anything is stored.
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                messageLabel.Text = "Please enter a valid URL.";
                return;
            }

            // The host is required only while the proxy is enabled.
            if (proxyCheckBox.Checked && string.IsNullOrWhiteSpace(proxyHostTextBox.Text))
            {
                messageLabel.Text = "Please enter the proxy host.";
                return;
            }

            var settings = UserSettings.getInstance();
            // A non-editable URL is validated but never written, and an unchanged URL keeps the
            // current token.
            if (settings.UrlEditable && url != settings.Url)
            {
                // A token belongs to the server that gave it.
                settings.Url = url;
                settings.AccessToken = "";
            }

            // Proxy values are stored even when the proxy is disabled, so they are still there
            // when it is enabled again.
            settings.proxyParams.Enabled = proxyCheckBox.Checked;
            settings.proxyParams.Host = proxyHostTextBox.Text.Trim();
            settings.proxyParams.Port = (int)proxyPortUpDown.Value;
            settings.proxyParams.User = proxyUserTextBox.Text;
            settings.proxyParams.Password = proxyPasswordTextBox.Text;
            settings.OpenStyle = openStyleComboBox.SelectedIndex;
            settings.save(true);
            officeService.UpdateSettings(settings.AccessToken, settings.Url, settings.proxyParams);

            if (testConnection)
            {
                // validProxy runs only when canConnect succeeds, and either failure marks the
                // add-in as in error.
                if (!officeService.canConnect() || !officeService.validProxy())
                {
                    Global.AddInState = Global.AddinState.NotInitializedOrError;
                    messageLabel.Text = settings.IsProxyEnabled
                        ? "The server could not be reached through the proxy. Please check the proxy settings."
                        : "The server could not be reached. Please check the URL.";
                    // The dialog stays open, but the settings have already been saved and applied
                    // to the service.
                    return;
                }

                Global.AddInState = Global.AddinState.Initialized;
            }

            // OK tells the caller that the settings were saved and, when tested, that the server
            // was reached.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            urlLabel = new Label();
            urlTextBox = new TextBox();
            proxyCheckBox = new CheckBox();
            proxyHostLabel = new Label();
            proxyHostTextBox = new TextBox();
            proxyPortLabel = new Label();
            proxyPortUpDown = new NumericUpDown();
            proxyUserLabel = new Label();
            proxyUserTextBox = new TextBox();
            proxyPasswordLabel = new Label();
            proxyPasswordTextBox = new TextBox();
            openStyleLabel = new Label();
            openStyleComboBox = new ComboBox();
            messageLabel = new Label();
            saveButton = new Button();
            cancelButton = new Button();
            ((System.ComponentModel.ISupportInitialize)proxyPortUpDown).BeginInit();
            SuspendLayout();
            // 
            // urlLabel
            // 
            urlLabel.AutoSize = true;
            urlLabel.Location = new Point(12, 15);
            urlLabel.Name = "urlLabel";
            urlLabel.Text = "Server URL:";
            // 
            // urlTextBox
            // 
            urlTextBox.Location = new Point(110, 12);
            urlTextBox.Name = "urlTextBox";
            urlTextBox.Size = new Size(330, 20);
            urlTextBox.TabIndex = 0;
            // 
            // proxyCheckBox
            // 
            proxyCheckBox.AutoSize = true;
            proxyCheckBox.Location = new Point(12, 44);
            proxyCheckBox.Name = "proxyCheckBox";
            proxyCheckBox.TabIndex = 1;
            proxyCheckBox.Text = "Use a proxy server";
            proxyCheckBox.CheckedChanged += new EventHandler(proxyCheckBox_CheckedChanged);
            // 
            // proxyHostLabel
            // 
            proxyHostLabel.AutoSize = true;
            proxyHostLabel.Location = new Point(28, 73);
            proxyHostLabel.Name = "proxyHostLabel";
            proxyHostLabel.Text = "Host:";
            // 
            // proxyHostTextBox
            // 
            proxyHostTextBox.Location = new Point(110, 70);
            proxyHostTextBox.Name = "proxyHostTextBox";
            proxyHostTextBox.Size = new Size(200, 20);
            proxyHostTextBox.TabIndex = 2;
            // 
            // proxyPortLabel
            // 
            proxyPortLabel.AutoSize = true;
            proxyPortLabel.Location = new Point(320, 73);
            proxyPortLabel.Name = "proxyPortLabel";
            proxyPortLabel.Text = "Port:";
            // 
            // proxyPortUpDown
            // 
            proxyPortUpDown.Location = new Point(360, 70);
            proxyPortUpDown.Maximum = new decimal(65535);
            proxyPortUpDown.Name = "proxyPortUpDown";
            proxyPortUpDown.Size = new Size(80, 20);
            proxyPortUpDown.TabIndex = 3;
            // 
            // proxyUserLabel
            // 
            proxyUserLabel.AutoSize = true;
            proxyUserLabel.Location = new Point(28, 99);
            proxyUserLabel.Name = "proxyUserLabel";
            proxyUserLabel.Text = "User name:";
            // 
            // proxyUserTextBox
            // 
            proxyUserTextBox.Location = new Point(110, 96);
            proxyUserTextBox.Name = "proxyUserTextBox";
            proxyUserTextBox.Size = new Size(200, 20);
            proxyUserTextBox.TabIndex = 4;
            // 
            // proxyPasswordLabel
            // 
            proxyPasswordLabel.AutoSize = true;
            proxyPasswordLabel.Location = new Point(28, 125);
            proxyPasswordLabel.Name = "proxyPasswordLabel";
            proxyPasswordLabel.Text = "Password:";
            // 
            // proxyPasswordTextBox
            // 
            proxyPasswordTextBox.Location = new Point(110, 122);
            proxyPasswordTextBox.Name = "proxyPasswordTextBox";
            proxyPasswordTextBox.Size = new Size(200, 20);
            proxyPasswordTextBox.TabIndex = 5;
            proxyPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // openStyleLabel
            // 
            openStyleLabel.AutoSize = true;
            openStyleLabel.Location = new Point(12, 159);
            openStyleLabel.Name = "openStyleLabel";
            openStyleLabel.Text = "On opening:";
            // 
            // openStyleComboBox
            // 
            openStyleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            openStyleComboBox.Items.AddRange(new object[]
            {
                "Ask before checking out", "Check out automatically", "Do not check out"
            });
            openStyleComboBox.Location = new Point(110, 156);
            openStyleComboBox.Name = "openStyleComboBox";
            openStyleComboBox.Size = new Size(200, 21);
            openStyleComboBox.TabIndex = 6;
            // 
            // messageLabel
            // 
            messageLabel.ForeColor = Color.Firebrick;
            messageLabel.Location = new Point(12, 188);
            messageLabel.Name = "messageLabel";
            messageLabel.Size = new Size(428, 30);
            // 
            // saveButton
            // 
            saveButton.Location = new Point(284, 224);
            saveButton.Name = "saveButton";
            saveButton.Size = new Size(75, 23);
            saveButton.TabIndex = 7;
            saveButton.Text = "Save";
            saveButton.Click += new EventHandler(saveButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(365, 224);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 8;
            cancelButton.Text = "Cancel";
            // 
            // frmSettings
            // 
            AcceptButton = saveButton;
            CancelButton = cancelButton;
            ClientSize = new Size(452, 259);
            Controls.Add(urlLabel);
            Controls.Add(urlTextBox);
            Controls.Add(proxyCheckBox);
            Controls.Add(proxyHostLabel);
            Controls.Add(proxyHostTextBox);
            Controls.Add(proxyPortLabel);
            Controls.Add(proxyPortUpDown);
            Controls.Add(proxyUserLabel);
            Controls.Add(proxyUserTextBox);
            Controls.Add(proxyPasswordLabel);
            Controls.Add(proxyPasswordTextBox);
            Controls.Add(openStyleLabel);
            Controls.Add(openStyleComboBox);
            Controls.Add(messageLabel);
            Controls.Add(saveButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSettings";
            ShowInTaskbar = false;
            Text = "Settings";
            ((System.ComponentModel.ISupportInitialize)proxyPortUpDown).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
