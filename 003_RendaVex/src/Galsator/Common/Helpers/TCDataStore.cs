/*
 * Keeps one shared store of lookup tables: a set of deleted keys read from a file, one key per
 * line, and an entry-ID index. It also holds static Word, Excel and PowerPoint application
 * handles. Callers get the store through getInstance, call loadDeletedStore to fill the deleted
 * set, then query it with isDeleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Interop.Word;

namespace Galsator.Common.Helpers
{
    public class TCDataStore
    {
        private string dataStoreLocation;
        private Dictionary<string, string> entryIDIndex = new Dictionary<string, string>();

        private string deletedStoreLocation;
        /// <summary>
        /// Used as a set: each key maps to itself.
        /// </summary>
        private Dictionary<string, string> deleted = new Dictionary<string, string>();

        private static TCDataStore instance = null;
        public static Microsoft.Office.Interop.Word._Application applicationWord = null;
        public static Microsoft.Office.Interop.Excel._Application applicationExcel = null;
        public static Microsoft.Office.Interop.PowerPoint._Application applicationPpt = null;

        public bool isDeleted(string uniqueKey)
        {
            bool exists = false;
            try
            {
                // A null key makes ContainsKey throw, and the catch turns that into false.
                exists = deleted.ContainsKey(uniqueKey);
            }
            catch
            {
                exists = false;
            }

            return exists;
        }

        public void loadDeletedStore()
        {
            deleted = new Dictionary<string, string>();

            // Opened outside the try, so a failure to open the file reaches the caller; read
            // errors go to Global.HandleError and the reader is still closed.
            StreamReader sr = new StreamReader(deletedStoreLocation);
            try
            {
                string s = sr.ReadLine();
                while (s != null)
                {
                    // Assigning through the indexer lets a repeated line overwrite its entry
                    // instead of throwing.
                    deleted[s] = s;
                    s = sr.ReadLine();
                }
            }
            catch (Exception e)
            {
                Global.HandleError(e);
            }
            sr.Close();
        }

        public static TCDataStore getInstance()
        {
            if (instance == null)
            {
                instance = new TCDataStore();
            }
            return instance;
        }

        public string readEntryIDIndex(string entryID)
        {
            string s = null;
            try
            {
                // A missing or null entryID throws here, and the catch returns null instead.
                s = entryIDIndex[entryID];
            }
            catch
            {
                s = null;
            }
            return s;
        }
    }
}
