using System;
using System.Configuration;
using System.Windows.Forms;
using SeldaNix.Browsers;
using SeldaNix.Helpers;

namespace SeldaNix.Classes
{
    /// <summary>
    /// Hosts the service's company or valuation date selection page. A click on the page is routed
    /// by its title (MouseClickNavigator.Redirect), which closes this form once the choice is stored.
    /// </summary>
    public partial class ValuationSelectionForm : Form
    {
        internal const string CompanySelectionPage = "companyselection.aspx";
        internal const string DateSelectionPage = "valuationdateselection.aspx";

        private readonly FormsWebBrowser _webBrowser;

        public ValuationSelectionForm(string page)
        {
            InitializeComponent();
            _webBrowser = new FormsWebBrowser(this)
            {
                OnNavigated = () => { },
                OnDocumentCompleted = () => Text = _webBrowser.DocumentTitle
            };
            Url = ConfigurationManager.AppSettings["WorkingURL"] + "valuation/reports/valuationaddin/" + page +
                  "?GUID=" + Session.Instance.GUID;
            _webBrowser.Navigate(Url);
        }

        public string Url { get; }
    }
}
