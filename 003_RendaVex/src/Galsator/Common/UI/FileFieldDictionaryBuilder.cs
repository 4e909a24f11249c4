using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Galsator.Common.Rest.Model;

namespace Galsator.Common.UI
{
    /// <summary>
    /// The texts a document shows in the document list, keyed by column text, for the columns
    /// given. Dates read "yyyy-MM-dd HH:mm" and sizes whole kilobytes, so that they sort as text.
    /// Fields without a value are left out.
    /// </summary>
    public class FileFieldDictionaryBuilder
    {
        private FileObject file;
        private ListView.ColumnHeaderCollection columns;

        public FileFieldDictionaryBuilder(FileObject file, ListView.ColumnHeaderCollection columns)
        {
            this.file = file;
            this.columns = columns;
        }

        public Dictionary<string, string> Build()
        {
            var fields = new Dictionary<string, string>();
            foreach (ColumnHeader column in columns)
            {
                string value = fieldText(column.Text);
                if (value != null)
                {
                    fields[column.Text] = value;
                }
            }

            return fields;
        }

        private string fieldText(string columnText)
        {
            switch (columnText)
            {
                case "File Name":
                    return file.Name;
                case "Author":
                    return file.Author;
                case "Category":
                    return file.Category;
                case "Date Created":
                    return dateText(file.CreatedOn);
                case "Date Modified":
                    return dateText(file.ModifiedOn);
                case "File Size":
                    return Math.Ceiling(file.Size / 1024.0) + " KB";
                case "File Type":
                    string extension = Path.GetExtension(file.Name ?? "");
                    return extension.Length > 1 ? extension.Substring(1).ToUpper() : null;
                default:
                    return null;
            }
        }

        private static string dateText(DateTime? date)
        {
            return date?.ToString("yyyy-MM-dd HH:mm");
        }
    }
}
