using System.Collections.Generic;
using Galsator.Common.Rest.Model;

namespace Galsator.Common.Helpers
{
    /// <summary>
    /// The server's column flags keyed by their setting name (ViewFileName, ViewAuthor, ...). Flags
    /// the server leaves out are left out here; columnSettings is null without server settings.
    /// </summary>
    public class ServerSideSettings
    {
        public Dictionary<string, bool> columnSettings;

        public ServerSideSettings(Settings settings)
        {
            if (settings == null)
                return;
            columnSettings = new Dictionary<string, bool>();
            add("ViewFileName", settings.ViewFileName);
            add("ViewAuthor", settings.ViewAuthor);
            add("ViewCategory", settings.ViewCategory);
            add("ViewCreatedOn", settings.ViewCreatedOn);
            add("ViewLastModifiedOn", settings.ViewLastModifiedOn);
            add("ViewFileSize", settings.ViewFileSize);
            add("ViewType", settings.ViewType);
        }

        private void add(string key, bool? value)
        {
            if (value.HasValue)
                columnSettings[key] = value.Value;
        }
    }
}
