using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galsator.Common.UI;
using Newtonsoft.Json;

namespace Galsator.Common.Helpers
{
    /// <summary>
    /// The user's settings, one instance per process, kept in settings.json in the Galsator folder
    /// under Global.WorkingPath. The file is read on the first getInstance and written by save.
    /// </summary>
    public class UserSettings
    {
        private static UserSettings instance;

        private static readonly string[] columnTexts =
        {
            "File Name", "Author", "Category", "Date Created", "Date Modified", "File Size", "File Type"
        };

        public string Url { get; set; }
        public bool UrlEditable { get; set; } = true;
        public string AccessToken { get; set; }
        public ProxyParams proxyParams { get; set; } = new ProxyParams();

        /// <summary>
        /// 0 asks before checking out, 1 checks out without asking, other values never check out.
        /// </summary>
        public int OpenStyle { get; set; }

        public int PageSize { get; set; } = 25;
        public int SortDocColumn { get; set; }
        public int SortDocDirection { get; set; }

        /// <summary>
        /// The server's system name, kept for messages shown while the server cannot be reached.
        /// </summary>
        public string SystemName { get; set; }

        public int PaneWidth { get; set; } = -1;

        /// <summary>
        /// Width and display order of each document column, keyed by the column text.
        /// </summary>
        public List<ColumnState> Columns { get; set; } = new List<ColumnState>();

        [JsonIgnore]
        public Dictionary<string, ColumnHeaderExt> ColumnHeaders { get; private set; }

        [JsonIgnore]
        public bool IsProxyEnabled
        {
            get { return proxyParams != null && proxyParams.Enabled; }
        }

        public class ColumnState
        {
            public string Text { get; set; }
            public int Width { get; set; }
            public int DisplayIndex { get; set; }
        }

        private static string settingsFile
        {
            get { return Global.WorkingPath + "Galsator\\settings.json"; }
        }

        public static UserSettings getInstance()
        {
            if (instance == null)
            {
                instance = load();
            }
            return instance;
        }

        private static UserSettings load()
        {
            UserSettings settings = null;
            try
            {
                if (File.Exists(settingsFile))
                    settings = JsonConvert.DeserializeObject<UserSettings>(File.ReadAllText(settingsFile));
            }
            catch (Exception e)
            {
                Global.HandleError(e);
            }
            settings = settings ?? new UserSettings();
            if (settings.proxyParams == null)
                settings.proxyParams = new ProxyParams();
            settings.buildColumnHeaders();
            return settings;
        }

        private void buildColumnHeaders()
        {
            var headers = new List<ColumnHeaderExt>();
            for (int i = 0; i < columnTexts.Length; i++)
            {
                var state = Columns.FirstOrDefault(c => c.Text == columnTexts[i]);
                var header = new ColumnHeaderExt(columnTexts[i], state != null ? state.Width : 100);
                header.DisplayIndex = state != null ? state.DisplayIndex : i;
                headers.Add(header);
            }
            // Kept in display order: Mono's list view shows added columns in the order they come
            // and ignores a DisplayIndex set before.
            ColumnHeaders = headers.OrderBy(h => h.DisplayIndex).ToDictionary(h => h.Text);
        }

        /// <summary>
        /// Writes the settings file when writeFile is set.
        /// </summary>
        public void save(bool writeFile)
        {
            if (!writeFile)
                return;
            Columns = ColumnHeaders.Values
                .Select(h => new ColumnState { Text = h.Text, Width = h.Width, DisplayIndex = h.DisplayIndex })
                .ToList();
            Directory.CreateDirectory(Global.WorkingPath + "Galsator\\");
            File.WriteAllText(settingsFile, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        public string GetSystemName()
        {
            return SystemName;
        }

        /// <summary>
        /// Moves the column to newIndex in the display order and shifts the columns between.
        /// </summary>
        public void adjustColumnIndices(string text, int oldIndex, int newIndex)
        {
            if (!ColumnHeaders.ContainsKey(text))
                return;
            foreach (var header in ColumnHeaders.Values)
            {
                if (oldIndex < newIndex && header.DisplayIndex > oldIndex && header.DisplayIndex <= newIndex)
                    header.DisplayIndex--;
                else if (newIndex < oldIndex && header.DisplayIndex >= newIndex && header.DisplayIndex < oldIndex)
                    header.DisplayIndex++;
            }
            ColumnHeaders[text].DisplayIndex = newIndex;
        }

        public static void savePaneSizeSettings(int width)
        {
            var settings = getInstance();
            settings.PaneWidth = width;
            settings.save(true);
        }

        public static int getPaneSizeSettings()
        {
            return getInstance().PaneWidth;
        }
    }
}
