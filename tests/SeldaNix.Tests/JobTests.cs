/*
 * Exercises the Word add-in's jobs through a shared WordFixture: logging in and out, session
 * expiry, the side panel, inserting and refreshing merge-field content controls, writing document
 * properties and the error form. Tests log in through the fixture, create documents with custom
 * properties keyed by the P enumeration, press ribbon buttons found by caption or call page
 * handlers directly, then read back content controls, properties or open forms. Session.Instance
 * is a shared singleton, so tests that need a session log in or reset it first, and Dispose closes
 * whatever forms a test leaves open.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using ObroVik.MSO;
using SeldaNix.Browsers;
using SeldaNix.Classes;
using SeldaNix.Forms;
using SeldaNix.Helpers;
using SeldaNix.Helpers.api;
using SeldaNix.Helpers.Browser;
using SeldaNix.Interops;
using SeldaNix.Panes;
using Xunit;
using P = SeldaNix.Helpers.Enumerations.DrataRenEnums.WdDocumentProperties;
using Word = Microsoft.Office.Interop.Word;

namespace SeldaNix.Tests
{
    /// <summary>
    /// One test per job of the add-in, driven as Word and the user drive it.
    /// </summary>
    [Collection("Word")]
    public class JobTests : IDisposable
    {
        private readonly WordFixture _word;

        public JobTests(WordFixture word)
        {
            _word = word;
        }

        public void Dispose()
        {
            // xUnit builds and disposes a new instance for every test, so open forms such as login
            // or exception forms are closed after each one.
            WordFixture.CloseForms();
        }

        private ADXRibbonButton Button(string caption)
        {
            // Caption must match exactly; Single throws when no button or several buttons match.
            return _word.Module.GetContainer().Components.OfType<ADXRibbonButton>().Single(b => b.Caption == caption);
        }

        private static Word.ContentControl[] Controls(Word.Document document)
        {
            // Copies Word's 1-based COM collection into an array indexed from 0.
            return document.ContentControls.Cast<Word.ContentControl>().ToArray();
        }

        [Fact]
        public void LoginStoresTheSessionAndResumesTheAction_WrongPasswordShowsTheServiceMessage()
        {
            var wrong = _word.Login("analyst", "nope");
            // A refused login returns the login form, whose error label shows the service's
            // message.
            Assert.Equal("Invalid user name or password.", wrong.Controls["lblError"].Text);
            Assert.False(Session.Instance.IsLoggedIn);

            var resumed = false;
            // The callback is the resumed action and runs only after a successful login.
            _word.Login("analyst", "valuation1", () => resumed = true);
            Assert.True(resumed);
            Assert.True(Session.Instance.IsLoggedIn);
            Assert.Matches("^[0-9a-f-]{36}$", Session.Instance.GUID);
            // Expiry is kept as DateTime ticks in the session properties and must lie more than 25
            // minutes ahead.
            Assert.True(Utils.SafeLong(Session.Instance.Properties["ExpirationTicks"]) > DateTime.Now.AddMinutes(25).Ticks);
            Assert.False(_word.Module.LoginButton.Enabled);
            Assert.True(_word.Module.LogoutButton.Enabled);
        }

        [Fact]
        public void ASecondSessionGuidReplacesTheFirst()
        {
            _word.Login("analyst", "valuation1");
            using (var client = new BrimerexClient())
            {
                client.SetGuid(Guid.NewGuid().ToString());
                // A random GUID followed by the real one; the session request still succeeds, so
                // the later value replaces the earlier.
                client.SetGuid(Session.Instance.GUID);
                Assert.Equal(HttpStatusCode.OK, client.Get("session").StatusCode);
            }
        }

        [Fact]
        public void LogoutButtonEndsTheSession()
        {
            _word.Login("analyst", "valuation1");
            Button("Logout").Click();
            // Logout leaves an empty GUID rather than null and swaps which ribbon button is
            // enabled.
            Assert.Equal("", Session.Instance.GUID);
            Assert.True(_word.Module.LoginButton.Enabled);
            Assert.False(_word.Module.LogoutButton.Enabled);
        }

        [Fact]
        public void AnExpiredSessionAsksForTheLoginAgain()
        {
            _word.Login("analyst", "valuation1");
            // Puts the expiry one second in the past.
            Session.Instance.Properties["ExpirationTicks"] = DateTime.Now.AddSeconds(-1).Ticks;
            var ran = false;
            // An expired session makes CheckSession return false without running the action and
            // opens a single login form.
            Assert.False(Session.Instance.CheckSession(() => ran = true));
            Assert.False(ran);
            Assert.Single(WordFixture.OpenForms<LoginForm>());
        }

        [Fact]
        public void SidePanelPromptsWithoutGuidAndSendsTheDocumentsSelectionWithOne()
        {
            _word.Login("analyst", "valuation1");
            // A document without a GUID property makes the panel show its not-logged-in label.
            _word.NewDocument();
            Button("Side Panel").Click();
            var pane = ValuationAddInSideBar.Instance;
            Assert.True(pane.Visible);
            Assert.True(pane.Controls["NotLoggedInLabel"].Visible);

            // With the GUID and ids stored in the document the panel shows its browser; the entity
            // id 1001 and session type Draft are not in the document but still appear in the
            // session variables.
            _word.NewDocument((P.GUID, Session.Instance.GUID), (P.ProfitEntitiesID, "101"), (P.ReportID, "501"), (P.DataSetID, "9002"));
            Button("Side Panel").Click();
            Assert.Contains(pane.Controls.OfType<WebBrowser>(), b => b.Visible);
            Assert.False(pane.Controls["NotLoggedInLabel"].Visible);
            var variables = Session.GetDataSetAndValuationType();
            Assert.Equal(new[] {"101", "1001", "501", "9002", "Draft"},
                         new[] {variables.ProfitEntitiesID, variables.EntityID, variables.ReportID, variables.DataSetID, variables.DataSessionType});
        }

        [Fact]
        public void ClickingMergeFieldsInsertsTitledControlsWithTheServiceValues()
        {
            _word.Login("analyst", "valuation1");
            var document = _word.NewDocument((P.GUID, Session.Instance.GUID), (P.ProfitEntitiesID, "101"), (P.ReportID, "501"), (P.DataSetID, "9001"));
            Button("Side Panel").Click();

            MouseClickNavigator.RedirectForValuationMergeField("Valuation Merge Fields Tree", "Valuation", "Conclusion");
            // Moves the cursor to the end of the text so the second control follows the first.
            _word.Word.Selection.Start = document.Content().Length;
            MouseClickNavigator.RedirectForValuationMergeField("Valuation Merge Fields Tree", "Charts", "ChartRevenue");

            var controls = Controls(document);
            // A text field's title is [name]~value with line breaks written as ||, while the
            // control's range shows them as newlines.
            Assert.Equal("[Conclusion]~Income approach indicates $2.1M.||Weighted at 60%.", controls[0].Title);
            Assert.Equal("Income approach indicates $2.1M.\nWeighted at 60%.", controls[0].Range.Text);
            Assert.Equal(Word.WdContentControlType.wdContentControlRichText, controls[1].Type);
            // A chart becomes a rich-text control titled with the image address, holding only the
            // object replacement character of the inserted picture.
            Assert.EndsWith("/charts/9001/ChartRevenue.png", controls[1].Title);
            Assert.Equal("\uFFFC", controls[1].Range.Text);
        }

        [Fact]
        public void PressingTwoMouseButtonsOnThePageIsIgnored()
        {
            // HtmlElementEventArgs has no public constructor, so one is built non-publicly and its
            // pressed-buttons field set to left and right; the test passes if the handler, given a
            // null sender, does not throw.
            var args = (HtmlElementEventArgs) Activator.CreateInstance(typeof(HtmlElementEventArgs), true);
            typeof(HtmlElementEventArgs).GetField("mouse_buttons_pressed", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(args, MouseButtons.Left | MouseButtons.Right);
            typeof(FormsWebBrowser).GetMethod("Body_MouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new FormsWebBrowser(new Panel()), new object[] {null, args});
        }

        [Fact]
        public void SelectingCompanyAndDateWritesTheDocumentProperties()
        {
            _word.Login("analyst", "valuation1");
            _word.NewDocument((P.ReportID, "501"), (P.DataSetID, "9001"));

            // Selecting a company writes its ids, the session GUID, customer and sharing values,
            // and empties ReportID.
            new LoadCompanyInformation().LoadSelectedCompany("Contoso Partners");
            Assert.Equal(new[] {"102", "1002", Session.Instance.GUID, "ACME-01", "7", "Full", ""},
                         new[] {P.ProfitEntitiesID, P.EntityID, P.GUID, P.CustomerID, P.CustomersID, P.DataSharing, P.ReportID}.Select(_word.Property));

            // The selected value packs the report id and data set id around '|': "502|9101" writes
            // ReportID 502 and DataSetID 9101, along with valuation and session type.
            new LoadValuationDate().LoadSelectedDate("502|9101");
            Assert.Equal(new[] {"502", "9101", "Investment", "Final"},
                         new[] {P.ReportID, P.DataSetID, P.ValuationType, P.DataSessionType}.Select(_word.Property));
        }

        /// <summary>
        /// When the date page opens, the service session holds the document's company, whose dates
        /// the page lists, although the side panel was not opened after the login.
        /// </summary>
        [Fact]
        public void SelectValuationDateListsTheDatesOfTheDocumentsCompany()
        {
            _word.Login("analyst", "valuation1");
            _word.NewDocument((P.GUID, Session.Instance.GUID), (P.ProfitEntitiesID, "101"), (P.EntityID, "1001"), (P.ReportID, "501"));
            string company = null;
            EventHandler idle = null;
            // Idle fires while the modal date form runs its message loop; the handler unhooks
            // itself, reads the session's company and closes the form so Click can return.
            idle = (s, e) =>
            {
                var form = WordFixture.OpenForms<ValuationSelectionForm>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                Application.Idle -= idle;
                company = Session.GetDataSetAndValuationType().ProfitEntitiesID;
                form.Close();
            };
            Application.Idle += idle;
            try
            {
                Button("Select Valuation Date").Click();
            }
            finally
            {
                // Unhooks again in case the form never appeared, so the handler cannot reach later
                // tests.
                Application.Idle -= idle;
            }

            Assert.Equal("101", company);
        }

        [Fact]
        public void RefreshValuesReplacesEveryMergeFieldWithTheCurrentValues()
        {
            _word.Login("analyst", "valuation1");
            var document = _word.NewDocument((P.GUID, Session.Instance.GUID), (P.ProfitEntitiesID, "101"), (P.EntityID, "1001"),
                                             (P.ReportID, "501"), (P.DataSetID, "9001"), (P.ValuationType, "FairMarketValue"), (P.DataSessionType, "Final"));
            Button("Side Panel").Click();
            MouseClickNavigator.RedirectForValuationMergeField("Valuation Merge Fields Tree", "Financials", "Revenue");
            _word.Word.Selection.Start = document.Content().Length;
            MouseClickNavigator.RedirectForValuationMergeField("Valuation Merge Fields Tree", "Financials", "Ebitda");

            // Changes the fixture's seeded values so the refresh has new figures to fetch; the
            // finally block restores them because the seed is shared between tests.
            var values = _word.Seed.Reports[0].DataSets[0].Values;
            values["Revenue"] = "$1,250,000";
            values["Ebitda"] = "$333,000";
            try
            {
                Button("Refresh Values").Click();
            }
            finally
            {
                values["Revenue"] = "$1,200,000";
                values["Ebitda"] = "$310,000";
            }

            Assert.Equal(new[] {"$1,250,000", "$333,000"}, Controls(document).Select(c => c.Range.Text));
            // The title is rewritten together with the text.
            Assert.Equal("[Ebitda]~$333,000", Controls(document)[1].Title);
        }

        [Fact]
        public void AServiceErrorShowsTheExceptionFormAndIsLogged()
        {
            Session.Instance.Reset();
            // A reset session plus a random document GUID makes the service refuse the request.
            var document = _word.NewDocument((P.GUID, Guid.NewGuid().ToString()), (P.ReportID, "501"), (P.DataSetID, "9001"));
            object range = _word.Word.Selection.Range;
            document.ContentControls.Add(Word.WdContentControlType.wdContentControlText, ref range).Title = "[Revenue]~";

            // Calls the refresh directly with the side bar's session variables; the refusal is
            // shown in the exception form and written to logs/log.txt beside the assembly.
            new InteropUtils().ReplaceWithNewData(_word.Module, ValuationAddInSideBar.Instance.SessionVariables);

            var shown = WordFixture.OpenForms<DrataRenExceptionForm>().Single().Controls["txtException"].Text;
            Assert.Contains("Session is not valid.", shown);
            var log = File.ReadAllText(Path.Combine(Utils.AssemblyDirectory, "logs", "log.txt"));
            Assert.Contains("Session is not valid.", log);
        }
    }

    internal static class DocumentText
    {
        public static string Content(this Word.Document document)
        {
            // Text of the first story in the document's StoryRanges; tests use its length to place
            // the cursor at the end.
            return ((Word.Range) document.StoryRanges.Cast<object>().First()).Text;
        }
    }
}
