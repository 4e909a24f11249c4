// Stand-in for the Gecko browser engine's WinForms control (Geckofx-Winforms): the members the
// add-in calls, as a plain Control without an engine. Navigate records the address and raises the
// navigation events; no page is loaded, so Document stays empty.
using System;
using System.Windows.Forms;
using Gecko.DOM;
using Gecko.Events;

namespace Gecko
{
    public static class Xpcom
    {
        public static string ProfileDirectory { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Initialize(string xulPath)
        {
            ProfileDirectory = xulPath;
            IsInitialized = true;
        }
    }

    public class GeckoWebBrowser : Control
    {
        public event EventHandler Navigated;
        public event EventHandler DocumentCompleted;
        public event EventHandler DocumentTitleChanged;
        public event EventHandler<DomMouseEventArgs> DomClick;

        public string Url { get; private set; }

        public string StatusText { get; set; } = string.Empty;

        public GeckoDomDocument Document { get; } = new GeckoDomDocument();

        public void Navigate(string url)
        {
            Url = url;
            Navigated?.Invoke(this, EventArgs.Empty);
            DocumentCompleted?.Invoke(this, EventArgs.Empty);
        }

        public bool Reload()
        {
            if (Url == null) return false;
            Navigate(Url);
            return true;
        }

        protected virtual void OnDocumentTitleChanged(EventArgs e)
        {
            DocumentTitleChanged?.Invoke(this, e);
        }

        protected virtual void OnDomClick(DomMouseEventArgs e)
        {
            DomClick?.Invoke(this, e);
        }
    }
}
