/*
 * Common contract for the WinForms and Gecko browser wrappers: visibility, navigation, reload,
 * element attribute lookup, and Action callbacks that implementations raise from their own control
 * events.
 */
#region

using System;
using System.Windows.Forms;
using Gecko.DOM;

#endregion

namespace SeldaNix.Browsers
{
    /// <summary>
    /// Inherits IDisposable so callers can release the underlying browser control through the
    /// interface.
    /// </summary>
    internal interface IWebBrowser : IDisposable
    {
        bool Visible { get; set; }

        string GetDocumentElementAttribute(string elementId, string attributeId);


        Action OnNavigated { get; set; }
        Action OnDocumentCompleted { get; set; }
        Action OnSubmit { get; set; }
        Action OnDomClick { get; set; }
        Action OnNavigating { get; set; }


        /// <summary>
        ///     Navigate to specified url
        /// </summary>
        void Navigate(string url);

        /// <summary>
        ///     Reload current page.
        /// </summary>
        bool Reload();
    }
}
