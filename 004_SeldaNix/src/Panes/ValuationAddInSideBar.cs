/*
 * Word task pane that shows a web page for the active document and inserts merge field values into
 * that document as content controls. On load, the document's GUID property decides between showing
 * a login prompt label and sending a lazily created browser to a mapping tree page keyed by that
 * GUID; RefreshBrowser repeats that navigation later. Browser callbacks show a centred loading bar
 * when navigation is reported and hide it when the page completes. InsertValuationMergeField
 * fetches a field's value through BrimerexApi, using session variables read from the document
 * properties. It then adds either a picture or text inside a new content control at the selection.
 */
#region Namespaces

using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ObroVik.WD;
using SeldaNix.Browsers;
using SeldaNix.Helpers;
using SeldaNix.Helpers.api;
using SeldaNix.Helpers.Enumerations;
using SeldaNix.Interops;
using SeldaNix.Properties;
using Word = Microsoft.Office.Interop.Word;

#endregion

namespace SeldaNix.Panes
{
    public class ValuationAddInSideBar : ADXWordTaskPane
    {
        #region Private Members

        /// <summary>
        /// Backing field for Instance, built on its first read and reused afterwards.
        /// </summary>
        private static ValuationAddInSideBar _instance;
        /// <summary>
        /// Created on the first read of WebBrowser; LoadForm tests this field directly so that
        /// hiding the browser never creates one.
        /// </summary>
        private IWebBrowser _webBrowser;
        /// <summary>
        /// Holds the active document only while InsertValuationMergeField runs, whose finally block
        /// releases its COM reference.
        /// </summary>
        private Word.Document _document;
        /// <summary>
        /// Last GUID read from the document properties; LoadForm and RefreshBrowser append it to
        /// the page URL.
        /// </summary>
        private string _guid;
        private PictureBox loadingGif;
        private Label NotLoggedInLabel;

        public static ValuationAddInSideBar Instance
        {
            get { return _instance ?? (_instance = new ValuationAddInSideBar()); }
        }

        /// <summary>
        /// The active document's stored properties as session variables.
        /// </summary>
        internal AllSessionVariables SessionVariables
        {
            // Every read reloads the values from the active document's properties; when the
            // document has no GUID, the earlier values are kept.
            get
            {
                InitializeSessionVariables();
                return _allSessionVariables;
            }
        }

        private IWebBrowser WebBrowser
        {
            // Built once on first use; Use64 picks which kind of browser, and both kinds are given
            // this pane.
            get { return _webBrowser ?? (_webBrowser = Use64() ? NewFormsWebBrowser() : NewGeckoWebBrowser()); }
        }

        private IWebBrowser NewGeckoWebBrowser()
        {
            return new GeckoWebBrowser(this);
        }

        private IWebBrowser NewFormsWebBrowser()
        {
            return new FormsWebBrowser(this, new BrimerexReportsEditPaneScriptManager(this));
        }

        private static bool Use64()
        {
            return true;
        }

        #endregion

        #region Public Members

        private readonly AddinModule _module;
        /// <summary>
        /// One object kept for the pane's lifetime; InitializeSessionVariables overwrites its
        /// fields in place, and InsertValuationMergeField passes it to the API.
        /// </summary>
        private readonly AllSessionVariables _allSessionVariables;

        public ValuationAddInSideBar()
        {
            InitializeComponent();
            _module = AddinModule.CurrentInstance;
            _allSessionVariables = new AllSessionVariables();
        }

        #region Control Event Handlers

        /// <summary>
        /// Reads each stored document property through InteropUtils and copies the values into
        /// _allSessionVariables.
        /// </summary>
        private void InitializeSessionVariables()
        {
            var interopUtils = new InteropUtils();
            _guid = interopUtils.GetBrimerexProperty(_module,
                                                      DrataRenEnums.WdDocumentProperties.GUID);

            // An empty GUID means the document carries no stored session, so the previous values
            // are left untouched.
            if (_guid == string.Empty) return;

            string customerId = interopUtils.GetBrimerexProperty(_module,
                                                                  DrataRenEnums.WdDocumentProperties.CustomerID);

            int customersId;
            // An empty or unparsable value leaves the id at 0, e.g. both "" and "abc" give 0.
            int.TryParse(interopUtils.GetBrimerexProperty(_module,
                                                           DrataRenEnums.WdDocumentProperties.CustomersID), out customersId);

            int profitEntitiesId;
            int.TryParse(interopUtils.GetBrimerexProperty(_module,
                                                           DrataRenEnums.WdDocumentProperties.ProfitEntitiesID), out profitEntitiesId);
            int reportId;
            int.TryParse(interopUtils.GetBrimerexProperty(_module,
                                                           DrataRenEnums.WdDocumentProperties.ReportID), out reportId);

            int dataSetId;
            int.TryParse(interopUtils.GetBrimerexProperty(_module,
                                                           DrataRenEnums.WdDocumentProperties.DataSetID), out dataSetId);

            string valuationType = interopUtils.GetBrimerexProperty(_module,
                                                                     DrataRenEnums.WdDocumentProperties.ValuationType);

            string dataSharing = interopUtils.GetBrimerexProperty(_module,
                                                                   DrataRenEnums.WdDocumentProperties.DataSharing);

            string dataSessionType = interopUtils.GetBrimerexProperty(_module,
                                                                   DrataRenEnums.WdDocumentProperties.DataSessionType);

            _allSessionVariables.GUID = _guid;
            _allSessionVariables.CustomerId = customerId;
            _allSessionVariables.CustomersId = customersId;
            _allSessionVariables.ProfitEntitiesId = profitEntitiesId;
            _allSessionVariables.ReportId = reportId;
            _allSessionVariables.DataSetId = dataSetId;
            _allSessionVariables.DataSharing = dataSharing;
            _allSessionVariables.DataSessionType = dataSessionType;
            _allSessionVariables.ValuationType = valuationType;
            // Hands the module's CacheDictionary to the session variables on each reload.
            _allSessionVariables.CacheDictionary = _module.CacheDictionary;
        }

        /// <summary>
        /// Load handler of the pane; any error goes to the shared handler instead of escaping into
        /// Word.
        /// </summary>
        private void ValuationAddInSideBar_Load(object sender, EventArgs e)
        {
            try
            {
                LoadForm();
            }
            catch (Exception exception)
            {
                DrataRenException.HandleException(exception, "ValuationAddInSideBar::ValuationAddInSideBar_Load()");
            }
        }

        internal void LoadForm()
        {
            try
            {
                Invalidate();
                AutoScroll = false;
                VScroll = false;
                HScroll = false;
                var interopUtils = new InteropUtils();
                _guid = interopUtils.GetBrimerexProperty(_module,
                                                          DrataRenEnums.WdDocumentProperties.GUID);

                // With no GUID, the prompt label shows and the browser is not navigated; one left
                // from another document is hidden.
                if (_guid == string.Empty)
                {
                    NotLoggedInLabel.Visible = true;
                    if (_webBrowser != null) _webBrowser.Visible = false;
                    loadingGif.Hide();
                    return;
                }
                NotLoggedInLabel.Visible = false;

                // Session is set up from the module before the local session variables are
                // reloaded from the document.
                Session.SetSessionVariables(_module);
                InitializeSessionVariables();
                // The page path is appended directly to this setting, so the setting needs a
                // trailing slash to produce ".../valuation/reports/...?GUID=" followed by the
                // GUID.
                var workingUrl = ConfigurationManager.AppSettings["WorkingURL"];

                if (WebBrowser == null) return;

                // The callbacks are assigned rather than added, so calling LoadForm or
                // RefreshBrowser again replaces them instead of firing them twice.
                WebBrowser.OnNavigated = WebBrowserNavigated;
                WebBrowser.OnDocumentCompleted = WebBrowserDocumentCompleted;
                WebBrowser.OnDomClick = webBrowser_OnDomClick;

                workingUrl += "valuation/reports/valuationaddin/valuationreportmappingtree.aspx" +
                              "?GUID=" + _guid;

                WebBrowser.Navigate(workingUrl);

                // The browser is shown right after Navigate is called, before the page completes;
                // the loading bar covers the wait.
                WebBrowser.Visible = true;
            }
            catch (Exception exception)
            {
                DrataRenException.HandleException(exception, "ValuationAddInSideBar::LoadForm()");
            }
        }

        /// <summary>
        /// Shows the loading bar once the browser reports navigation; WebBrowserDocumentCompleted
        /// hides it again.
        /// </summary>
        private void WebBrowserNavigated()
        {
            try
            {
                ShowLoading();
            }
            catch (Exception exception)
            {
                DrataRenException.HandleException(exception, "ValuationAddInSideBar::WebBrowserNavigated()");
            }
        }

        /// <summary>
        /// Hides the bar that ShowLoading displayed, once the page has finished loading.
        /// </summary>
        private void WebBrowserDocumentCompleted()
        {
            try
            {
                loadingGif.Visible = false;
            }
            catch (Exception exception)
            {
                DrataRenException.HandleException(exception, "ValuationAddInSideBar::WebBrowserDocumentCompleted()");
            }
        }

        private void webBrowser_OnDomClick()
        {
            try
            {
            }
            catch (Exception exception)
            {
                DrataRenException.HandleException(exception, "ValuationAddInSideBar::webBrowser_OnDomClick()");
            }
        }

        #region Other Methods

        private void ShowLoading()
        {
            try
            {
                // Centres the bar horizontally: with the designer's client width of 224 and bar
                // width of 216, Left = 112 - 108 = 4.
                loadingGif.Left = ClientSize.Width/2 -
                                  (loadingGif.Width/2);
                loadingGif.Show();
            }
            catch (Exception exception)
            {
                DrataRenException.HandleException(exception, "ValuationAddInSideBar::ShowLoading()");
            }
        }

        #endregion

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Navigates again to the mapping tree page for the current document. Unlike LoadForm, it
        /// checks Session.IsGuidValid instead of testing for an empty GUID, and it never shows the
        /// prompt label.
        /// </summary>
        public void RefreshBrowser()
        {
            try
            {
                // Reloads _guid and the session variables before the validity check and before the
                // URL is built.
                InitializeSessionVariables();

                if (!Session.IsGuidValid())
                {
                    return;
                }
                var workingUrl = ConfigurationManager.AppSettings["WorkingURL"];
                workingUrl += "valuation/reports/valuationaddin/valuationreportmappingtree.aspx" +
                              "?GUID=" + _guid;

                if (WebBrowser == null)
                {
                    return;
                }

                WebBrowser.OnNavigated = WebBrowserNavigated;
                WebBrowser.OnDocumentCompleted = WebBrowserDocumentCompleted;
                WebBrowser.OnDomClick = webBrowser_OnDomClick;

                WebBrowser.Navigate(workingUrl);

                WebBrowser.Visible = true;

                NotLoggedInLabel.Visible = false;
            }
            catch (Exception exception)
            {
                DrataRenException.HandleException(exception, "ValuationAddInSideBar::RefreshBrowser()");
            }
        }

        /// <summary>
        /// Wraps the field name in brackets, asks BrimerexApi for its value, and inserts a content
        /// control at the current selection. Names starting with "Chart" get a rich text control
        /// holding a picture loaded from the returned location; all other names get a multiline
        /// text control holding the value as text.
        /// </summary>
        public void InsertValuationMergeField(string category, string mergeField)
        {
            try
            {
                // Example: "Chart1" becomes "[Chart1]", which takes the picture branch below.
                mergeField = "[" + mergeField + "]";

                Word.ContentControls cc = null;
                Word.ContentControl ctrl = null;
                Word.Selection currentSelection = null;
                Word.Range currentRange = null;

                try
                {
                    if (_module == null)
                    {
                        return;
                    }

                    _document = _module.WordApp.ActiveDocument;
                    currentSelection = _module.WordApp.Selection;
                    currentRange = currentSelection.Range;
                    cc = _document.ContentControls;

                    if (mergeField.StartsWith("[Chart"))
                    {
                        object range = currentRange;
                        // The control is created over the selection's range; "N/A" shows while the
                        // control is empty.
                        ctrl = cc.Add(Word.WdContentControlType.wdContentControlRichText, ref range);
                        ctrl.SetPlaceholderText(null, null, "N/A");
                        using (var brimerexApi = new BrimerexApi())
                        {
                            var resultUrl = brimerexApi.GetValueForInsertedMergeField(category,
                                                                                       mergeField, _allSessionVariables);

                            // Strips anything shaped like a tag, e.g. "<b>value</b>" becomes
                            // "value".
                            resultUrl = Regex.Replace(resultUrl, "<[^>]*>", string.Empty);

                            var content = mergeField + "~" + resultUrl;

                            // The title keeps the field and its value joined by "~", e.g.
                            // "[Chart1]~" followed by the returned location.
                            ctrl.Title = content;

                            // With an empty result the control remains, titled but holding only
                            // the placeholder.
                            if (resultUrl == string.Empty)
                            {
                                return;
                            }
                            var image = ctrl.Range.InlineShapes.AddPicture(resultUrl);

                            // Fixed size in points, whatever the picture's proportions.
                            image.Height = 200f;
                            image.Width = 400f;
                        }
                    }
                    else
                    {
                        object range = currentRange;
                        ctrl = cc.Add(Word.WdContentControlType.wdContentControlText, ref range);
                        ctrl.SetPlaceholderText(null, null, "N/A");
                        // Needed so the control accepts the line breaks produced from "||" below.
                        ctrl.MultiLine = true;
                        using (var brimerexApi = new BrimerexApi())
                        {
                            var result = brimerexApi.GetValueForInsertedMergeField(category,
                                                                                    mergeField, _allSessionVariables);
                            result = Regex.Replace(result, "<[^>]*>", string.Empty);
                            var content = mergeField + "~" + result;
                            ctrl.Title = content;
                            // "||" marks line breaks in the value, e.g. "a||b" becomes two lines.
                            if (result.Contains("||"))
                                result = result.Replace("||", "\n");
                            _module.WordApp.Selection.InsertAfter(result);
                            // Moves the selection start to one position past the end of the new
                            // control's range.
                            _module.WordApp.Application.Selection.Start = ctrl.Range.End + 1;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit, including the early return, and fully releases each COM
                    // reference obtained above.
                    if (currentRange != null && System.Runtime.InteropServices.Marshal.IsComObject(currentRange)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(currentRange);
                    if (currentSelection != null && System.Runtime.InteropServices.Marshal.IsComObject(currentSelection))
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(currentSelection);
                    if (ctrl != null && System.Runtime.InteropServices.Marshal.IsComObject(ctrl)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(ctrl);
                    if (cc != null && System.Runtime.InteropServices.Marshal.IsComObject(cc)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cc);
                    if (_document != null && System.Runtime.InteropServices.Marshal.IsComObject(_document)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_document);
                }
            }
            catch (Exception ex)
            {
                // This one Word error is matched by its exact message text and answered with a
                // message box; any other error goes to the shared handler along with the category
                // and field name.
                if (ex.Message ==
                    "This method or property is not available because the current selection partially covers a plain text content control.")
                {
                    MessageBox.Show(
                        @"Merge fields cannot be inserted inside of another merge field. Click outside the mergefield to insert a new field.");
                }
                else
                    DrataRenException.HandleException(ex,
                                                           "ValuationAddInSideBar::InsertValuationMergeField(Category:" +
                                                           category + "; MergeField:" + mergeField + ")");
            }
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Contained components are disposed only on an explicit Dispose call; the base class
            // then finishes its own cleanup.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValuationAddInSideBar));
            this.loadingGif = new System.Windows.Forms.PictureBox();
            this.NotLoggedInLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.loadingGif)).BeginInit();
            this.SuspendLayout();
            // 
            // loadingGif
            // 
            this.loadingGif.Image = global::SeldaNix.Properties.Resources.loadingbar;
            this.loadingGif.Location = new System.Drawing.Point(2, 275);
            this.loadingGif.Name = "loadingGif";
            this.loadingGif.Size = new System.Drawing.Size(216, 22);
            this.loadingGif.TabIndex = 6;
            this.loadingGif.TabStop = false;
            // 
            // NotLoggedInLabel
            // 
            this.NotLoggedInLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.NotLoggedInLabel.Font = new System.Drawing.Font("Garamond", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.NotLoggedInLabel.ForeColor = System.Drawing.Color.Black;
            this.NotLoggedInLabel.Location = new System.Drawing.Point(8, 151);
            this.NotLoggedInLabel.MaximumSize = new System.Drawing.Size(208, 47);
            this.NotLoggedInLabel.Name = "NotLoggedInLabel";
            this.NotLoggedInLabel.Size = new System.Drawing.Size(208, 47);
            this.NotLoggedInLabel.TabIndex = 15;
            this.NotLoggedInLabel.Text = "Please log in or download a Valuation Report from the website.";
            this.NotLoggedInLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.NotLoggedInLabel.Visible = false;
            // 
            // ValuationAddInSideBar
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(224, 663);
            this.Controls.Add(this.NotLoggedInLabel);
            this.Controls.Add(this.loadingGif);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximizeBox = false;
            this.Name = "ValuationAddInSideBar";
            this.Text = "Brimerex Valuation Merge Fields Panel";
            this.Load += new System.EventHandler(this.ValuationAddInSideBar_Load);
            ((System.ComponentModel.ISupportInitialize)(this.loadingGif)).EndInit();
            this.ResumeLayout(false);

        }

        private IContainer components;

        #endregion
    }

    #endregion
}
