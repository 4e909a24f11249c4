/*
 * Installer run by the setup's custom actions. On Commit, it copies the URL and URL-editable
 * parameters given to the installer into the shared user settings and saves them, while empty
 * parameters keep the stored values.
 */
using Galsator.Common.Helpers;
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;


namespace SetupLibrary
{
    [RunInstaller(true)]
    public class SetupLibrary : System.Configuration.Install.Installer
    {
        public SetupLibrary()
        {
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            try
            {
                string url = this.Context.Parameters["urlValue"];
                string editUrl = this.Context.Parameters["urlEditValue"];

                UserSettings settings = UserSettings.getInstance();
                // If no URL was passed and none is stored, editing is forced on.
                if (string.IsNullOrEmpty(url) && string.IsNullOrEmpty(settings.Url))
                    editUrl = "True";

                settings.Url = string.IsNullOrEmpty(url) ? settings.Url : url;
                // Convert.ToBoolean accepts only "True" or "False" in any case, and other text
                // throws a FormatException that is caught below.
                settings.UrlEditable = string.IsNullOrEmpty(editUrl) ? settings.UrlEditable : Convert.ToBoolean(editUrl);
                settings.save(true);
            }
            catch (Exception ex)
            {
                // Errors are reported here and not rethrown, so Commit itself returns normally.
                Global.HandleError(ex);
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
        }
    }
}
