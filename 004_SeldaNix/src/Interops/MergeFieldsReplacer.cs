/*
 * Fills Word content controls from a key-to-value dictionary. Each control's title starts with a
 * bracketed key before a '~'; the key is looked up in the new data, and the title is rewritten as
 * "[key]~value". Plain text controls get the value as text. Rich text controls are cleared and get
 * a picture loaded from the value once markup is stripped. Other controls get only the new title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Word;
using SeldaNix.Helpers;

namespace SeldaNix.Interops
{
    public class MergeFieldsReplacer
    {
        private readonly List<ContentControl> _mergeFieldList;

        // Constructor
        public MergeFieldsReplacer(List<ContentControl> mergeFieldList)
        {
            _mergeFieldList = mergeFieldList;
        }

        /// <summary>
        ///     Method to replace the merge fields
        /// </summary>
        public void ReplaceMergeFields(Dictionary<string, string> newData)
        {
            try
            {
                // Null or empty data leaves every control untouched, titles included.
                if (newData == null || newData.Count == 0) return;

                var textContentControls =
                    _mergeFieldList.Where(x => x.Type == WdContentControlType.wdContentControlText).ToList();
                var imageContentControls =
                    _mergeFieldList.Where(x => x.Type == WdContentControlType.wdContentControlRichText).ToList();

                var dict = new Dictionary<string, string>();

                // loading all mergefields
                var mergeList = _mergeFieldList.Select(cc => cc.Title.Split('~'))
                    .Select(mergeFields => mergeFields[0].Replace("[", "").Replace("]", ""))
                    .ToList();
                // Keys missing from newData map to an empty string, and repeated keys are stored
                // once; for example, titles "[A]~1" and "[A]~2" both read key "A".
                foreach (var item in mergeList)
                {
                    if (!newData.TryGetValue(item, out string value)) value = string.Empty;

                    if (!dict.ContainsKey(item))
                        dict.Add(item, value);
                }

                var details = new Dictionary<ContentControl, ContentControlDetails>();

                foreach (var cc in _mergeFieldList)
                {
                    var tagData = cc.Title.Split('~');
                    // Every bracket in the segment is removed, not just the outer pair, so the key
                    // matches the one built for dict above.
                    var key = tagData[0].Replace("[", "").Replace("]", "");
                    var value = dict[key];

                    details.Add(cc, new ContentControlDetails {TagTitle = key, TagValue = value});
                }

                foreach (var key in details.Keys)
                {
                    var value = details[key].TagValue;
                    // Keeping the key in front of the '~' lets a later run find it again, while
                    // the part after the '~' records the value just written.
                    key.Title = "[" + details[key].TagTitle + "]~" + value;
                    if (textContentControls.Contains(key))
                    {
                        // Double bars in the value become line breaks in the control text.
                        key.Range.Text = value.Replace("||", "\n");
                    }
                    else if (imageContentControls.Contains(key))
                    {
                        key.Range.Text = "";
                        // Tags are stripped to leave a file name for AddPicture; for example, "<p>
                        // pic.png </p>" becomes "pic.png", and an empty result leaves the control
                        // empty.
                        var cleanImage = Regex.Replace(value, "<[^>]*>", string.Empty).Trim();
                        if (cleanImage == string.Empty) continue;
                        var newImage = key.Range.InlineShapes.AddPicture(cleanImage);
                        // Each picture is set to 200 by 400 points regardless of its own
                        // proportions.
                        newImage.Height = 200;
                        newImage.Width = 400;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure partway through leaves the controls handled before it already updated.
                DrataRenException.HandleException(ex, "MergeFieldsReplacer::ReplaceMergeFields()");
            }
        }
    }

    public class ContentControlDetails
    {
        public string TagTitle;
        public string TagValue;
    }
}
