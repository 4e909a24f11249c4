using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using SeldaNix.Forms;
using SeldaNix.Panes;
using System.Text.RegularExpressions;

namespace SeldaNix.Helpers.Browser
{
    /// <summary>
    /// Routes clicks in the embedded browser forms to the matching add-in action, based on the form
    /// title.
    /// </summary>
    class MouseClickNavigator
    {

        /// <summary>
        /// redirect merge field forms web browser to actual merge field function
        /// </summary>
        /// <param name="title">The document title.</param>
        /// <param name="element">element selected from listbox.</param>
        /// <returns>void</returns>
        public static void RedirectForValuationMergeFieldFormsWebBrowser(string title, HtmlElement element)
        {
            try
            {
                var outerHtml = element.OuterHtml;

                // The alternation is not grouped, so the double-quoted branch stands alone. It
                // matches any double-quoted text anywhere in the markup, and the single-quote
                // branch only matches inside an anchor tag.
                var mergeValuationFieldPathRegex =
                    new Regex(@"<a [^>]*href=(?:'(?<href>.*?)')|(?:""(?<href>.*?)"")", RegexOptions.IgnoreCase);

                //elements[1] contains the window location path to the XHTML file

                var valuationMergeFieldPath = JsonConvert.DeserializeObject<string>(mergeValuationFieldPathRegex.Matches(outerHtml)[1].ToString());

                //if for some reason this hack doesn't work just do the original regex match as a possible fall back
                if (valuationMergeFieldPath == "false") valuationMergeFieldPath = JsonConvert.DeserializeObject<string>(mergeValuationFieldPathRegex.Matches(outerHtml)[2].ToString());

                // For example, the match "[Property~Address]" yields "Property" and "Address". Any
                // parts after the second are ignored.
                var valuationMergeFields = valuationMergeFieldPath.Replace("[", "").Replace("]", "").Split('~');

                //ensure valuationMergeFields has two elements on it
                if (valuationMergeFields.Length > 1)
                    RedirectForValuationMergeField(title, valuationMergeFields[0], valuationMergeFields[1]);
            }
            catch (Exception ex)
            {
                // An element with fewer than two regex matches throws ArgumentOutOfRangeException,
                // and that is handled here like any other failure.
                DrataRenException.HandleException(ex, "MouseClickNavigator::RedirectForValuationMergeFieldFormsWebBrowser(" + title + "," + element.Name + ")");
            }
        }

        /// <summary>
        /// redirect to actual merge field function for valuation merge field
        /// </summary>
        /// <param name="title">The document title.</param>
        /// <param name="category">valuation merge field category</param>
        /// <param name="mergeField">valuation merge field.</param>
        /// <returns>void</returns>
        /// 
        public static void RedirectForValuationMergeField(string title, string category, string mergeField)
        {
            try
            {
                // Only the "Valuation Merge Fields Tree" title does anything. Any other title is
                // silently ignored.
                switch (title)
                {
                    //valuation merge field control
                    case "Valuation Merge Fields Tree":
                        var srcValuationSidebar = ValuationAddInSideBar.Instance;
                        // Empty parts are skipped, so a value such as "~Field" inserts nothing.
                        if (mergeField != "" && category != "")
                            srcValuationSidebar.InsertValuationMergeField(category, mergeField);
                        break;
                }
            }
            catch (Exception ex)
            {
                DrataRenException.HandleException(ex, "RedirectForValuationMergeField(" + title + "," + category + "," + mergeField + ")");
            }
        }

        /// <summary>
        /// Goes to actual function to do something.
        /// </summary>
        /// <param name="parentForm">The parent form.</param>
        /// <param name="title">The document title.</param>
        /// <param name="element">The HTML element.</param>
        /// <param name="mergeField">The merge field.</param>
        /// <returns>void</returns>
        internal static void Redirect(Form parentForm, string title, HtmlElement element, string mergeField = "")
        {

            try
            {
                // The title has to match the form's title exactly, including case. Unmatched
                // titles do nothing.
                switch (title)
                {
                    case "Valuation Company Selection":
                        //get the element that was clicked on
                        var loadCompanyInformation = new LoadCompanyInformation();
                        // The clicked element's value attribute carries the selection. Elements
                        // without one are ignored, and the form stays open.
                        var value = element.GetAttribute("value");
                        if (!string.IsNullOrEmpty(value))
                        {
                            loadCompanyInformation.LoadSelectedCompany(value);

                            // The form closes only after the load returns. If the load throws, the
                            // catch runs instead and the form stays open.
                            parentForm?.Close();
                        }
                        break;
                    case "Valuation Date Selection":
                        //get the element that was clicked on
                        var loadValuationDate = new LoadValuationDate();
                        var dateString = element.GetAttribute("value");
                        if (!string.IsNullOrEmpty(dateString))
                        {
                            // The date text is passed on exactly as it appears in the markup. Any
                            // parsing happens inside LoadSelectedDate.
                            loadValuationDate.LoadSelectedDate(dateString);
                            parentForm?.Close();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // element.Name is read here too, so the element has to be non-null for this
                // message to be built.
                DrataRenException.HandleException(ex, "Redirect(" + title + "," + element.Name + "," + mergeField + ")");
            }
        }
    }
}
