/*
 * Wraps the WinForms WebBrowser control behind IWebBrowser so callers can get plain callbacks and
 * read element attributes without handling the control's events. The constructor wires the
 * Navigated and DocumentCompleted events to private handlers that forward to the caller-assigned
 * Action properties. Each completed document also gets a MouseDown hook on its body. On a left
 * click, that hook decides from the clicked element's id, or from the page title, whether to pass
 * the click to MouseClickNavigator.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Markup;
using Gecko.DOM;
using SeldaNix.Helpers.Browser;

#endregion

namespace SeldaNix.Browsers
{
    internal class FormsWebBrowser : WebBrowser, IWebBrowser
    {
        /// <summary>
        /// Docks the control to fill the parent and gives the page an optional ObjectForScripting
        /// host. The fixed size only matters until docking lays the control out.
        /// </summary>
        public FormsWebBrowser(Control parent, object objectForScripting = null)
        {
            Parent = parent;
            Dock = DockStyle.Fill;
            ObjectForScripting = objectForScripting;

            Size = new Size(500, 2000);

            // Navigated and DocumentCompleted call OnNavigated and OnDocumentCompleted with no
            // null check, so callers must assign both before the first navigation.
            Navigated += webBrowser_Navigated;
            DocumentCompleted += webBrowser_DocumentCompleted;
            // Both DocumentCompleted handlers run in subscription order, so the caller's callback
            // runs before the body click hook is attached.
            DocumentCompleted += browser_DocumentCompleted;
        }

        /// <summary>
        /// Each completed document has a new body, so the MouseDown hook is attached again each
        /// time rather than once in the constructor.
        /// </summary>
        void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (Document == null) return;

            if (Document.Body != null)
                Document.Body.MouseDown += Body_MouseDown;
        }

        /// <summary>
        /// Returns null when no document is loaded or no element has the given id; otherwise it
        /// returns whatever GetAttribute yields for that name.
        /// </summary>
        public string GetDocumentElementAttribute(string elementId, string attributeId)
        {
            if (Document == null)
                return null;

            var e = Document.GetElementById(elementId);
            if (e == null)
                return null;

            return e.GetAttribute(attributeId);
        }


        public Action OnNavigated { get; set; }
        public Action OnDocumentCompleted { get; set; }
        public Action OnSubmit { get; set; }
        public Action OnDomClick { get; set; }
        public Action OnNavigating { get; set; }

        /// <summary>
        /// Refresh reloads the current page, and the method returns true whatever the outcome.
        /// </summary>
        public bool Reload()
        {
            Refresh();
            return true;
        }

        /// <summary>
        /// Explicit interface members forward to the inherited Control.Visible and
        /// WebBrowser.Navigate, so IWebBrowser callers reach the same behaviour as direct users of
        /// the control.
        /// </summary>
        bool IWebBrowser.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        void IWebBrowser.Navigate(string url)
        {
            Navigate(url);
        }

        private void webBrowser_Navigated(object sender, EventArgs e)
        {
            OnNavigated();
        }

        private void webBrowser_DocumentCompleted(object sender, EventArgs e)
        {
            OnDocumentCompleted();
        }

        private void Body_MouseDown(object sender, HtmlElementEventArgs e)
        {
            // FindForm returns null when the control is not on a form, and that null is passed on
            // to the redirects.
            var parentForm = FindForm();

            switch (e.MouseButtonsPressed)
            {
                    // Only the left button triggers any action; the other cases break without
                    // doing anything.
                    case MouseButtons.Left:
                    if (Document != null)
                    {
                        // Finds the element under the click in client coordinates, which may be a
                        // child of the button or link rather than the element itself.
                        var target = Document.GetElementFromPoint(e.ClientMousePosition);

                        if (target != null)
                        {
                            // These id checks are separate ifs, not else-ifs, but an element has
                            // one id, so at most one of the two id branches runs.
                            if (target.Id == "CompanySelectButton")
                            {
                                var valueElement = Document.GetElementById("CompanySearchControl_SearchValue");
                                if (valueElement != null)
                                {
                                    MouseClickNavigator.Redirect(parentForm, Document.Title, valueElement, "");
                                }
                            }

                            if (target.Id == "DateSelectButton")
                            {
                                var valueElement = Document.GetElementById("selValuationReport");
                                if (valueElement != null)
                                {
                                    MouseClickNavigator.Redirect(parentForm, Document.Title, valueElement, "");
                                }
                            }

                            // An anchor with no id is recognised by its lower-cased outer HTML
                            // starting with "<a", so "<A HREF" also matches. The page title then
                            // picks the redirect.
                            if (target.Id == null && target.OuterHtml.ToLower().StartsWith("<a") && Document.Title == "Valuation Merge Fields Tree")
                            {
                                MouseClickNavigator.RedirectForValuationMergeFieldFormsWebBrowser(Document.Title, target);
                            }

                            if (target.Id == null && target.OuterHtml.ToLower().StartsWith("<a") && Document.Title == "Valuation Company Selection")
                            {
                                MouseClickNavigator.Redirect(parentForm, Document.Title, target, "");
                            }
                        }
                    }
                    break;
                    case MouseButtons.None:
                    break;
                    case MouseButtons.Right:
                    break;
                    case MouseButtons.Middle:
                    break;
                    case MouseButtons.XButton1:
                    break;
                    case MouseButtons.XButton2:
                    break;
                    default:
                    break;
            }
        }
    }
}
