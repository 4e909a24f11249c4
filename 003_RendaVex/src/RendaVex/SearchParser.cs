/*
 * Maps search modifier keywords to field names: name and note to text fields, modifiedon to a date
 * field.
 */
using System.Collections.Generic;

namespace RendaVex
{
    internal static class SearchParser
    {
        private static Dictionary<string, string> stringModifiers = new Dictionary<string, string> { { "name", "name" }, { "note", "note_NoteText" } };
        private static Dictionary<string, string> dateModifiers = new Dictionary<string, string> { { "modifiedon", "modifiedOn" } };
    }
}
