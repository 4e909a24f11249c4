/*
 * Exposes a COM-visible object, bound at construction to one sidebar pane, whose public Submit
 * method COM callers can invoke.
 */
using System.Runtime.InteropServices;
using SeldaNix.Classes;

namespace SeldaNix.Panes
{
    [ComVisible(true)]
    public class BrimerexReportsEditPaneScriptManager
    {
        /// <summary>
        /// Set once in the constructor and never reassigned.
        /// </summary>
        private readonly ValuationAddInSideBar _pane;

        public BrimerexReportsEditPaneScriptManager(ValuationAddInSideBar pane)
        {
            _pane = pane;
        }

        public void Submit()
        {
        }
    }
}
