/*
 * Tests for configuration, logging, content-control merge fields, document properties and the
 * remembered login, run in the "Word" collection so they share one WordFixture with its Word
 * instance, module and test settings file. Several tests change that shared state (appSettings,
 * the console writer, user settings) and restore it in a finally block, because later tests read
 * the same state. After each test, Dispose closes the add-in forms a test left open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using SeldaNix.Forms;
using SeldaNix.Helpers;
using SeldaNix.Helpers.log;
using SeldaNix.Interops;
using SeldaNix.Properties;
using Xunit;
using Cfg = SeldaNix.Helpers.configuration;
using P = SeldaNix.Helpers.Enumerations.DrataRenEnums.WdDocumentProperties;
using Word = Microsoft.Office.Interop.Word;

namespace SeldaNix.Tests
{
    /// <summary>
    /// The rules the jobs rest on: configuration, merge-field replacement, document properties and
    /// the remembered login.
    /// </summary>
    [Collection("Word")]
    public class RuleTests : IDisposable
    {
        /// <summary>
        /// Shared by every test in the collection; the tests that use Word call NewDocument first
        /// so they work on a fresh active document.
        /// </summary>
        private readonly WordFixture _word;

        public RuleTests(WordFixture word)
        {
            _word = word;
        }

        /// <summary>
        /// xUnit disposes each test's instance after that test, so every add-in form except the
        /// side bar is closed before the next test runs.
        /// </summary>
        public void Dispose()
        {
            WordFixture.CloseForms();
        }

        [Fact]
        public void ConfigurationIsReadFromAppSettingsAndBadValuesAreRefused()
        {
            // These are the values in the test assembly's config file: LogLevel Warn and no proxy
            // URI.
            var config = Cfg.ConfigurationManager.LoadConfig();
            Assert.Equal(LogLevel.Warn, config.LogLevel);
            Assert.Null(config.ProxyInfo.Uri);
            try
            {
                WordFixture.SetSettings(("ProxyInfoUri", "http://127.0.0.1:3128/"), ("ProxyInfoUsername", "proxyuser"));
                config = Cfg.ConfigurationManager.LoadConfig();
                Assert.Equal(new Uri("http://127.0.0.1:3128/"), config.ProxyInfo.Uri);
                Assert.Equal("proxyuser", config.ProxyInfo.Username);

                // A non-numeric RetryCount must be refused; the next line restores it to 3, so the
                // lowercase LogLevel "warn" is the only bad value left and must be refused on its
                // own.
                WordFixture.SetSettings(("RetryCount", "many"));
                Assert.Throws<Cfg.ConfigurationException>(() => Cfg.ConfigurationManager.LoadConfig());
                WordFixture.SetSettings(("RetryCount", "3"), ("LogLevel", "warn"));
                Assert.Throws<Cfg.ConfigurationException>(() => Cfg.ConfigurationManager.LoadConfig());
            }
            finally
            {
                // Restores the shared config file, with null removing the username key, so later
                // tests again read Warn and no proxy.
                WordFixture.SetSettings(("ProxyInfoUri", ""), ("ProxyInfoUsername", null), ("RetryCount", "3"), ("LogLevel", "Warn"));
                Cfg.ConfigurationManager.LoadConfig();
            }
        }

        [Fact]
        public void ConfigurationSummaryListsTheValuesWithTheKeyRedacted()
        {
            var summary = Cfg.ConfigurationManager.LoadConfig().GetSummary();
            Assert.Contains("LogLevel=Warn", summary);
            Assert.Contains("EncryptionKey=--redacted--", summary);
        }

        [Fact]
        public void SetLevelAlsoAppliesToFormattedMessages()
        {
            var logger = new ActualLogger();
            logger.SetLevel(LogLevel.Info);
            var console = Console.Out;
            // The assertion reads the logger's console output, so Console.Out is redirected only
            // around the call and restored even if Info throws.
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                logger.Info("value {0}", 42);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("[Info] value 42", output.ToString());
        }

        private Word.ContentControl Add(Word.WdContentControlType type, string title)
        {
            // Moves the selection to the end of the document so that each new control follows the
            // last one; Add takes the range by ref as an object, hence the local.
            _word.Word.Selection.Start = int.MaxValue;
            object range = _word.Word.Selection.Range;
            var control = _word.Word.ActiveDocument.ContentControls.Add(type, ref range);
            control.Title = title;
            return control;
        }

        [Fact]
        public void MergeFieldsTakeTheirValueByTitleAndMissingOnesAreEmptied()
        {
            _word.NewDocument();
            // Titles take the form "[Name]~value": the bracketed name is the dictionary key and
            // the text after the tilde is the last value written.
            var text = Add(Word.WdContentControlType.wdContentControlText, "[Conclusion]~old");
            var unknown = Add(Word.WdContentControlType.wdContentControlText, "[Retired]~old");
            var chart = Add(Word.WdContentControlType.wdContentControlRichText, "[ChartRevenue]~old");
            var controls = new List<Word.ContentControl> {text, unknown, chart};

            new MergeFieldsReplacer(controls).ReplaceMergeFields(null);
            Assert.Equal("[Conclusion]~old", text.Title);

            // Here "A||B" becomes a line break in the text while the title keeps the raw value,
            // "Retired" is missing from the dictionary so its text and value are emptied, and the
            // rich-text chart control takes the empty string.
            new MergeFieldsReplacer(controls).ReplaceMergeFields(new Dictionary<string, string> {{"Conclusion", "A||B"}, {"ChartRevenue", ""}});
            Assert.Equal("A\nB", text.Range.Text);
            Assert.Equal("[Conclusion]~A||B", text.Title);
            Assert.Equal(new[] {"", "[Retired]~"}, new[] {unknown.Range.Text, unknown.Title});
            Assert.Equal("", chart.Range.Text);
        }

        [Fact]
        public void DocumentPropertiesAreReplacedNotDuplicated()
        {
            var document = _word.NewDocument();
            var interopUtils = new InteropUtils();
            Assert.Equal("", _word.Property(P.ReportID));

            // Setting ReportID twice must leave a single custom property holding the later value,
            // 502.
            interopUtils.SetBrimerexProperty(_word.Module, P.ReportID, "501");
            interopUtils.SetBrimerexProperty(_word.Module, P.ReportID, "502");
            Assert.Equal("502", _word.Property(P.ReportID));
            Assert.Single(((DocumentProperties) document.CustomDocumentProperties).Cast<DocumentProperty>());

            interopUtils.SetBrimerexProperty(_word.Module, P.DataSetID, "9101");
            interopUtils.SetBrimerexProperty(_word.Module, P.ValuationType, "Investment");
            // DataSetID and ValuationType alone are not enough; the check passes only once
            // DataSessionType is also set.
            Assert.False(interopUtils.IsValuationDateSet(_word.Module));
            interopUtils.SetBrimerexProperty(_word.Module, P.DataSessionType, "Final");
            Assert.True(interopUtils.IsValuationDateSet(_word.Module));
        }

        [Fact]
        public void RememberedLoginIsStoredEncryptedAndFillsTheLoginForm()
        {
            try
            {
                LoginMemory.SetLoginInfo("analyst", "valuation1");
                Assert.True(Settings.Default.Remember);
                // The stored password must differ from the plain text, yet GetPassword must give
                // back "valuation1".
                Assert.NotEqual("valuation1", Settings.Default.Password);
                Assert.Equal("valuation1", LoginMemory.GetPassword());

                // A login form built with no callback fills its user name and check box from the
                // remembered settings.
                var form = new LoginForm(null);
                Assert.Equal("analyst", form.Controls["txtUserName"].Text);
                Assert.True(((CheckBox) form.Controls["chkRemember"]).Checked);
            }
            finally
            {
                // Reset runs in finally so no later test starts with a remembered login; the lines
                // after it check that Remember is off and the user name is empty.
                LoginMemory.Reset();
            }
            Assert.False(Settings.Default.Remember);
            Assert.Equal("", LoginMemory.GetUsername());
        }
    }
}
