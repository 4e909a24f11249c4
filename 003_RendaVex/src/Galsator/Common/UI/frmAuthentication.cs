/*
 * A click on Login sends the trimmed user name and the password to the service. An exception or an
 * empty token keeps the dialog open and shows a message in the red label. A success saves the
 * token to the user settings, then gives the service that token with the stored URL and proxy
 * values, and closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Service;

namespace Galsator.Common.UI
{
    /// <summary>
    /// Logs in with user name and password. The token the server gives is stored in the user's
    /// settings and handed to the service; a refused login or Cancel leaves the token empty.
    /// </summary>
    public class frmAuthentication : Form
    {
        private IOfficeService officeService;

        private Label userLabel;
        private TextBox userTextBox;
        private Label passwordLabel;
        private TextBox passwordTextBox;
        private Label messageLabel;
        private Button loginButton;
        private Button cancelButton;

        public frmAuthentication(IOfficeService officeService)
        {
            this.officeService = officeService;
            InitializeComponent();
        }

        private void loginButton_Click(object sender, EventArgs e)
        {
            string token;
            try
            {
                // Only the user name is trimmed, so leading or trailing spaces in the password are
                // sent as typed.
                token = officeService.Login(userTextBox.Text.Trim(), passwordTextBox.Text);
            }
            catch (Exception ex)
            {
                // The return keeps the dialog open for another try; the exception text is shown as
                // it stands.
                Global.HandleError(ex);
                messageLabel.Text = ex.Message;
                return;
            }

            // A null token counts as a refused login too; the user name stays, only the password
            // is cleared.
            if (string.IsNullOrEmpty(token))
            {
                messageLabel.Text = "Invalid user name or password.";
                passwordTextBox.Clear();
                return;
            }

            var settings = UserSettings.getInstance();
            settings.AccessToken = token;
            settings.save(true);
            // The service gets the new token together with the stored server URL and proxy values.
            officeService.UpdateSettings(settings.AccessToken, settings.Url, settings.proxyParams);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            userLabel = new Label();
            userTextBox = new TextBox();
            passwordLabel = new Label();
            passwordTextBox = new TextBox();
            messageLabel = new Label();
            loginButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // userLabel
            // 
            userLabel.AutoSize = true;
            userLabel.Location = new Point(12, 15);
            userLabel.Name = "userLabel";
            userLabel.Text = "User name:";
            // 
            // userTextBox
            // 
            userTextBox.Location = new Point(90, 12);
            userTextBox.Name = "userTextBox";
            userTextBox.Size = new Size(200, 20);
            userTextBox.TabIndex = 0;
            // 
            // passwordLabel
            // 
            passwordLabel.AutoSize = true;
            passwordLabel.Location = new Point(12, 41);
            passwordLabel.Name = "passwordLabel";
            passwordLabel.Text = "Password:";
            // 
            // passwordTextBox
            // 
            passwordTextBox.Location = new Point(90, 38);
            passwordTextBox.Name = "passwordTextBox";
            passwordTextBox.Size = new Size(200, 20);
            passwordTextBox.TabIndex = 1;
            passwordTextBox.UseSystemPasswordChar = true;
            // 
            // messageLabel
            // 
            messageLabel.ForeColor = Color.Firebrick;
            messageLabel.Location = new Point(12, 66);
            messageLabel.Name = "messageLabel";
            messageLabel.Size = new Size(278, 30);
            // 
            // loginButton
            // 
            loginButton.Location = new Point(134, 102);
            loginButton.Name = "loginButton";
            loginButton.Size = new Size(75, 23);
            loginButton.TabIndex = 2;
            loginButton.Text = "Login";
            loginButton.Click += new EventHandler(loginButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(215, 102);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 3;
            cancelButton.Text = "Cancel";
            // 
            // frmAuthentication
            // 
            AcceptButton = loginButton;
            CancelButton = cancelButton;
            ClientSize = new Size(302, 137);
            Controls.Add(userLabel);
            Controls.Add(userTextBox);
            Controls.Add(passwordLabel);
            Controls.Add(passwordTextBox);
            Controls.Add(messageLabel);
            Controls.Add(loginButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmAuthentication";
            ShowInTaskbar = false;
            Text = "Login";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
