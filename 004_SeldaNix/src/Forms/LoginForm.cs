using System;
using System.Windows.Forms;
using SeldaNix.Helpers;
using SeldaNix.Helpers.api;
using SeldaNix.Properties;

namespace SeldaNix.Forms
{
    /// <summary>
    /// Logs the user in to the valuation service, then resumes the ribbon action that asked for
    /// the login.
    /// </summary>
    public partial class LoginForm : Form
    {
        private readonly AddinModule.RibbonClickDelegate _delegateFn;

        public LoginForm(AddinModule.RibbonClickDelegate delegateFn)
        {
            InitializeComponent();
            _delegateFn = delegateFn;

            // Only a saved Remember setting fills in the stored user name and password. Otherwise
            // the fields start empty and the box unchecked.
            if (!Settings.Default.Remember) return;
            txtUserName.Text = LoginMemory.GetUsername();
            txtPassword.Text = LoginMemory.GetPassword();
            chkRemember.Checked = true;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                LoginResponse response;
                long expirationTicks;
                using (var api = new BrimerexApi())
                {
                    response = api.Login(new UserCredentials {UserName = txtUserName.Text, Password = txtPassword.Text},
                                         out expirationTicks);
                }

                // An empty or missing Guid means the login failed. The service's message is shown
                // and the form stays open for another try.
                if (string.IsNullOrEmpty(response.Guid))
                {
                    lblError.Text = response.ErrorMessage;
                    lblError.Visible = true;
                    return;
                }

                var session = Session.Instance;
                session.Properties["GUID"] = response.Guid;
                session.Properties["ExpirationTicks"] = expirationTicks;
                session.Properties["CustomerID"] = response.CustomerID;
                session.Properties["CustomersID"] = response.CustomersID;
                session.Properties["DataSharing"] = response.DataSharing;
                session.IsLoggedIn = true;

                // Unchecking the box also clears any user name and password saved earlier.
                if (chkRemember.Checked)
                    LoginMemory.SetLoginInfo(txtUserName.Text, txtPassword.Text);
                else
                    LoginMemory.Reset();

                // Close comes before the delegate, so the resumed ribbon action runs with the
                // session already marked logged in and this form closed.
                Close();
                _delegateFn?.Invoke();
            }
            catch (Exception ex)
            {
                // When the call throws, Close is never reached and the form stays open.
                DrataRenException.HandleException(ex, "LoginForm::btnLogin_Click()");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
