using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using SeldaNix;
using SeldaNix.Forms;
using SeldaNix.Helpers;
using SeldaNix.Helpers.Enumerations;
using SeldaNix.Interops;
using SeldaNix.Panes;
using ValuationServer;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace SeldaNix.Tests
{
    /// <summary>
    /// The valuation service stand-in on a free loopback port, the add-in's settings pointing at it
    /// (the test assembly's own config file), and the module connected to a stand-in Word.
    /// </summary>
    public sealed class WordFixture : IDisposable
    {
        public readonly Seed Seed;
        public readonly Server Server;
        public readonly Word.Application Word = new Word.Application();
        public readonly AddinModule Module;

        public WordFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            Seed = Seed.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));
            Server = new Server(Seed);
            Server.Start(port);
            SetSettings(("WorkingURL", "http://127.0.0.1:" + port + "/"), ("BaseUrl", "http://127.0.0.1:" + port + "/api/"));

            Module = new AddinModule();
            Module.Connect(Word, progId => null);
        }

        /// <summary>
        /// Writes appSettings into the config file this AppDomain reads (the test assembly's) and
        /// reloads it; a null value removes the key. Mono ignores RefreshSection once the file has
        /// been read, so its cached configuration is dropped as well.
        /// </summary>
        public static void SetSettings(params (string Key, string Value)[] settings)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (var (key, value) in settings)
            {
                if (value == null) config.AppSettings.Settings.Remove(key);
                else if (config.AppSettings.Settings[key] == null) config.AppSettings.Settings.Add(key, value);
                else config.AppSettings.Settings[key].Value = value;
            }
            config.Save(ConfigurationSaveMode.Full);
            ConfigurationManager.RefreshSection("appSettings");
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
            system?.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(system, null);
        }

        /// <summary>
        /// A new active document, its window active in the module, with the given properties.
        /// </summary>
        internal Word.Document NewDocument(params (DrataRenEnums.WdDocumentProperties, string)[] properties)
        {
            var document = Word.Documents.Add();
            Module.ActivateWindow(document.ActiveWindow.Form.Handle);
            document.ActiveWindow.Form.Show();
            foreach (var (property, value) in properties)
                new InteropUtils().SetBrimerexProperty(Module, property, value);
            return document;
        }

        internal string Property(DrataRenEnums.WdDocumentProperties property)
        {
            return new InteropUtils().GetBrimerexProperty(Module, property);
        }

        /// <summary>
        /// Logs in through the login form, as the ribbon's Login button does.
        /// </summary>
        public LoginForm Login(string user, string password, AddinModule.RibbonClickDelegate after = null)
        {
            Session.Instance.Reset();
            var form = new LoginForm(after);
            form.Controls["txtUserName"].Text = user;
            form.Controls["txtPassword"].Text = password;
            ((CheckBox) form.Controls["chkRemember"]).Checked = false;
            form.Show();
            ((Button) form.Controls["btnLogin"]).PerformClick();
            return form;
        }

        public static T[] OpenForms<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().ToArray();
        }

        public static void CloseForms()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToArray())
                if (form.GetType().Namespace.StartsWith("SeldaNix") && !(form is ValuationAddInSideBar)) form.Close();
        }

        public void Dispose()
        {
            CloseForms();
            Server.Dispose();
        }
    }

    [CollectionDefinition("Word")]
    public class WordCollection : ICollectionFixture<WordFixture>
    {
    }
}
