/*
 * Hosts a Gecko browser behind IWebBrowser, starting the XPCOM runtime from AddinModule.XulPath
 * before the control takes its parent. Navigation and load events are forwarded to caller-assigned
 * Action callbacks. DOM clicks on the merge-fields tree page are turned into a redirect built from
 * the browser's status text.
 */
#region

using System;
using System.Linq;
using System.Windows.Forms;
using Gecko;
using Gecko.DOM;
using Gecko.Events;
using SeldaNix.Helpers.Browser;

#endregion

namespace SeldaNix.Browsers
{
    internal class GeckoWebBrowser : Gecko.GeckoWebBrowser, IWebBrowser
    {
        public GeckoWebBrowser(Control parent)
        {
            // The runtime is initialized in every constructor, before Parent is set, so the
            // control is never attached to a form without it.
            Xpcom.Initialize(AddinModule.XulPath);
            Parent = parent;
            Size = new System.Drawing.Size(500, 1800);

            // OnNavigated and OnDocumentCompleted are invoked without a null check, so callers
            // must set them before navigating.
            Navigated += webBrowser_Navigated;
            DocumentCompleted += webBrowser_DocumentCompleted;
            DocumentTitleChanged += webBrowser_DocumentTitleChanged;
            DomClick += webBrowser_OnDomClick;
        }

        public string GetDocumentElementAttribute(string elementId, string attributeId)
        {
            var e = Document?.GetElementById(elementId);
            return e?.GetAttribute(attributeId);
        }

        public Action OnNavigated { get; set; }
        public Action OnDocumentCompleted { get; set; }
        public Action OnSubmit { get; set; }
        public Action OnDomClick { get; set; }
        public Action OnDocumentTitleChanged { get; set; }
        public Action OnNavigating { get; set; }

        private void webBrowser_Navigated(object sender, EventArgs e)
        {
            OnNavigated();
        }

        private void webBrowser_DocumentCompleted(object sender, EventArgs e)
        {
            OnDocumentCompleted();
        }

        private void webBrowser_DocumentTitleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Ignores clicks on any page other than the merge-fields tree. The value is read from the
        /// status text of the sender, not the event target. For example, status "a/b/[x~y]" gives
        /// last segment "[x~y]", then "x~y", then parts "x" and "y".
        /// </summary>
        private void webBrowser_OnDomClick(object sender, DomMouseEventArgs e)
        {
            var pageTitle = Document.Title;


            if (pageTitle != "Valuation Merge Fields Tree") return;

            var lastSegment = ((GeckoWebBrowser) sender).StatusText.Split('/').Last();
            var parts = lastSegment.Replace("[", "").Replace("]", "").Split('~');
            // A segment without "~" gives a single part, so the click is ignored.
            if (parts.Length < 2) return;

            MouseClickNavigator.RedirectForValuationMergeField(Document.Title, parts[0], parts[1]);
        }


        bool IWebBrowser.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }
    }
}
