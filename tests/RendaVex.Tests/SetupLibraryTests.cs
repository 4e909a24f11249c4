/*
 * Runs the setup installer's Install and Commit with parameters written straight into its
 * InstallContext, then checks what it leaves in UserSettings and the settings file. store first
 * saves a known URL and edit flag, so each test starts from a set file, and install returns the
 * singleton after commit.
 */
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Galsator.Common.Helpers;
using Xunit;

namespace RendaVex.Tests
{
    /// <summary>
    /// Shares the settings collection with the forms tests, since both write the same settings
    /// file.
    /// </summary>
    [Collection("Galsator settings")]
    public class SetupLibraryTests
    {
        private static string settingsFile
        {
            get { return Global.WorkingPath + "Galsator\\settings.json"; }
        }

        /// <summary>
        /// Parameters go straight into the context: Mono's command-line parser lowercases whole
        /// arguments, values included.
        /// </summary>
        private static UserSettings install(params string[] parameters)
        {
            var installer = new SetupLibrary.SetupLibrary { Context = new InstallContext() };
            foreach (var parameter in parameters)
                installer.Context.Parameters[parameter.Split('=')[0]] = parameter.Substring(parameter.IndexOf('=') + 1);
            var state = new Hashtable();
            installer.Install(state);
            installer.Commit(state);
            return UserSettings.getInstance();
        }

        private static void store(string url, bool editable)
        {
            TestHome.Use();
            var settings = UserSettings.getInstance();
            settings.Url = url;
            settings.UrlEditable = editable;
            settings.save(true);
        }

        [Fact]
        public void CommitStoresUrlAndEditing()
        {
            store(null, true);
            var settings = install("urlValue=http://127.0.0.1:8085/Application/outlook-office/v1/~DBAlias", "urlEditValue=False");
            Assert.Equal("http://127.0.0.1:8085/Application/outlook-office/v1/~DBAlias", settings.Url);
            Assert.False(settings.UrlEditable);
            Assert.Contains("~DBAlias", File.ReadAllText(settingsFile));
        }

        [Fact]
        public void EmptyUrlKeepsTheStoredOne()
        {
            store("http://127.0.0.1:1/kept", true);
            // An empty URL keeps the stored one, yet the edit flag is still applied.
            var settings = install("urlValue=", "urlEditValue=False");
            Assert.Equal("http://127.0.0.1:1/kept", settings.Url);
            Assert.False(settings.UrlEditable);
        }

        [Fact]
        public void NoUrlAtAllForcesEditing()
        {
            store(null, false);
            // With no stored URL and none given, editing is switched on despite
            // urlEditValue=False.
            Assert.True(install("urlEditValue=False").UrlEditable);
        }

        [Fact]
        public void BadEditValueSavesNothing()
        {
            store("http://127.0.0.1:1/before", true);
            // An edit value that is not a boolean stops the save, so the file still holds the
            // earlier URL.
            install("urlValue=http://127.0.0.1:1/after", "urlEditValue=maybe");
            Assert.Contains("/before", File.ReadAllText(settingsFile));
            Assert.DoesNotContain("/after", File.ReadAllText(settingsFile));
        }
    }
}
