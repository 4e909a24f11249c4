/*
 * Holds the add-in's login state as a singleton created on first use. It carries a property bag,
 * the target domain, and a logged-in flag that drives the ribbon's login and logout buttons. The
 * Instance getter replaces a logged-in session with a fresh one once its ExpirationTicks value has
 * passed. Static helpers forward calls to a BrimerexApi that is disposed after each call.
 * CheckSession opens the login form when no GUID is held.
 */
using System;
using System.Collections.Generic;
using SeldaNix.Helpers.api;
using SeldaNix.Helpers.Enumerations;
using SeldaNix.Interops;

namespace SeldaNix.Helpers
{
    public class Session
    {
        private static Session _instance;
        public Dictionary<string, object> Properties;
        public Domain Domain;
        private bool _isLoggedIn;

        public static Session Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Session();
                }
                else if (_instance.IsLoggedIn)
                {
                    // Reset instance if ticks are greater than ticks
                    var now = DateTime.Now.Ticks;
                    // Without ExpirationTicks a logged-in session does not expire; otherwise the
                    // stored value is compared with local DateTime.Now ticks, so it must use the
                    // same units.
                    if (!_instance.Properties.ContainsKey("ExpirationTicks")) return _instance;
                    var ticks = Utils.SafeLong(_instance.Properties["ExpirationTicks"]);
                    if (now > ticks)
                        _instance = new Session();
                }
                return _instance;
            }
        }

        internal static bool IsGuidValid()
        {
            using (var api = new BrimerexApi())
            {
                return api.IsGuidValid();
            }
        }

        /// <summary>
        /// Reads five custom properties of the active Word document, each empty when missing, and
        /// sends them to the API in one call.
        /// </summary>
        internal static void SetSessionVariables(AddinModule module)
        {
            var iu = new InteropUtils();
            var profitEntitiesId =
                iu.GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ProfitEntitiesID);
            var reportId = iu.GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ReportID);
            var dataSetId = iu.GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.DataSetID);
            var valuationType =
                iu.GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ValuationType);
            var dataSessionType =
                iu.GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.DataSessionType);

            using (var api = new BrimerexApi())
            {
                api.SetSessionVariables(profitEntitiesId, reportId, dataSetId, valuationType, dataSessionType);
            }
        }

        internal static SessionVariables GetDataSetAndValuationType()
        {
            using (var api = new BrimerexApi())
            {
                return api.GetDataSetAndValuationType();
            }
        }

        /// <summary>
        /// Empty whenever the session is logged out, even if Properties still holds a GUID.
        /// </summary>
        public string GUID => !IsLoggedIn ? "" : GetProperty("GUID");

        public string GetProperty(string property)
        {
            return Properties.TryGetValue(property, out object value) ? value.ToString() : "";
        }

        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set
            {
                // Logging out clears properties and domain before the flag changes, while logging
                // in keeps them; either way the buttons are refreshed, and any failure there
                // surfaces as a DrataRenException.
                if (!value) ResetDefaults();
                _isLoggedIn = value;
                UpdateLoggedInStatus();
            }
        }

        // Automatic default constructor
        public Session()
        {
            // Leaves _isLoggedIn false, so every new session starts logged out.
            ResetDefaults();
        }

        private void ResetDefaults()
        {
            Properties = new Dictionary<string, object>();
            Domain = Domain.WWW;
        }

        internal void UpdateLoggedInStatus()
        {
            try
            {
                AddinModule.CurrentInstance.LoginButton.Enabled = !IsLoggedIn;
                AddinModule.CurrentInstance.LogoutButton.Enabled = IsLoggedIn;
            }
            catch (Exception ex)
            {
                throw new DrataRenException(ex, "UpdateLoggedInStatus()");
            }
        }

        internal void Logout()
        {
            IsLoggedIn = false;
        }

        internal string GetBaseUrl()
        {
            // The base URL is the description attached to the current Domain value, which is WWW
            // after a reset.
            return Utils.GetDescription(Domain);
        }

        internal bool CheckSession(AddinModule.RibbonClickDelegate delegateFn)
        {
            try
            {
                // Show returns at once, so false tells the caller to stop; the delegate is handed
                // to the form.
                if (GUID != "") return true;
                var loginForm = new Forms.LoginForm(delegateFn);
                loginForm.Show();
                return false;
            }
            catch (Exception ex)
            {
                throw new DrataRenException(ex, "CheckSession()");
            }
        }

        public void Reset()
        {
            // The next Instance access builds a fresh logged-out session, while existing
            // references keep the old object.
            _instance = null;
        }
    }
}
