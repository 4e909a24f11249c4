using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using SeldaNix.Helpers;
using SeldaNix.Helpers.Enumerations;
using SeldaNix.Helpers.api;
using ContentControl = Microsoft.Office.Interop.Word.ContentControl;

namespace SeldaNix.Interops
{
    /// <summary>
    ///     Utility functions to be used to invoke Microsoft Office COM library methods
    /// </summary>
    internal class InteropUtils
    {
        /// <summary>
        ///     Gets value of Custom Doc Property from the word doc for the given property
        /// </summary>
        /// <param name="module"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        internal string GetBrimerexProperty(AddinModule module,
            DrataRenEnums.WdDocumentProperties property)
        {
            // Any failure, including a property that does not exist, yields an empty string.
            // Callers therefore cannot tell an unset property from an error.
            try
            {
                var doc = module.WordApp.ActiveDocument;
                //Get the Custom Document Properties
                var customProperties = doc.CustomDocumentProperties;
                Type oType = customProperties.GetType();

                // Now call Item on that object.
                try
                {
                    // The lookup name is the enum member name, the same name SetBrimerexProperty
                    // writes under.
                    object oIndex = property.ToString();
                    var myProperty = oType.InvokeMember("Item",
                        System.Reflection.BindingFlags.GetProperty,
                        null, customProperties, new[] { oIndex });

                    Type oType2 = myProperty.GetType();
                    // The value is converted with ToString; a null value throws and also ends in
                    // the empty result.
                    return oType2.InvokeMember("Value",
                        System.Reflection.BindingFlags.GetProperty,
                        null, myProperty, new object[] { }).ToString();
                }
                catch (Exception)
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        ///     Sets value for the Custom Doc property on Word Doc
        /// </summary>
        /// <param name="module"></param>
        /// <param name="property"></param>
        /// <param name="value"></param>
        internal void SetBrimerexProperty(AddinModule module, DrataRenEnums.WdDocumentProperties property,
            string value)
        {
            try
            {
                var doc = module.WordApp.ActiveDocument;
                var cdp = (DocumentProperties) doc.CustomDocumentProperties;

                //Delete the property if it already exist (fix for SW-3770)
                DeleteBrimerexProperty(module, property);

                //Add the Custom Doc Property
                cdp.Add(property.ToString(), false, MsoDocProperties.msoPropertyTypeString, value, Type.Missing);
            }
            catch (Exception ex)
            {
                // Errors are reported through the error form and not rethrown, so the caller
                // continues as if the property had been written.
                DrataRenException.HandleException(ex,
                    "InteropUtils::SetBrimerexProperty(" + module + ", " + property + ", " + value + ")");
            }
        }

        /// <summary>
        ///     Deletes the Custom Doc property on Word Doc
        /// </summary>
        /// <param name="module"></param>
        /// <param name="property"></param>
        internal void DeleteBrimerexProperty(AddinModule module, DrataRenEnums.WdDocumentProperties property)
        {
            try
            {
                var doc = module.WordApp.ActiveDocument;
                var cdp = (DocumentProperties) doc.CustomDocumentProperties;

                //If property already not exist, no need to delete
                if (ReadDocumentProperty(doc, property.ToString()) == null) return;

                //Delete the Custom Doc Property
                cdp[property.ToString()].Delete();
            }
            catch (Exception ex)
            {
                DrataRenException.HandleException(ex,
                    "InteropUtils::DeleteBrimerexProperty(" + module + ", " + property + ")");
            }
        }

        /// <summary>
        ///     Reads Custom property of Word Doc
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        internal string ReadDocumentProperty(_Document doc, string propertyName)
        {
            try
            {
                var customProperties = (DocumentProperties) doc.CustomDocumentProperties;
                // Linear scan for an exact name match. The first match's value is returned as a
                // string.
                foreach (DocumentProperty dp in customProperties)
                    if (dp.Name == propertyName)
                        return dp.Value.ToString();

                // Null means the document has no property of that name.
                return null;
            }
            catch (Exception ex)
            {
                DrataRenException.HandleException(ex,
                    "InteropUtils::ReadDocumentProperty(" + doc + ", " + propertyName + ")");
                // Failures also return null, so callers treat them the same as a missing property.
                return null;
            }
        }

        /// <summary>
        ///     Replaces merge field with new data for the current valuation date selected by user
        /// </summary>
        /// <param name="module"></param>
        /// <param name="allSessionVariables"></param>
        internal void ReplaceWithNewData(AddinModule module, AllSessionVariables allSessionVariables)
        {
            try
            {
                // A null list from a failed lookup throws at Count and is handled by the outer
                // catch.
                var contentControlList = GetContentControls(module);
                if (contentControlList.Count == 0) return;

                // Screen updating is off during replacement. Errors inside the lambda are handled
                // there, so Start returns and the setting is restored below.
                module.WordApp.ScreenUpdating = false;
                // The action runs synchronously; the progress display is shown around it.
                ProgressWorker.Instance.Start(() =>
                {
                    try
                    {
                        using (var api = new BrimerexApi())
                        {
                            var newValues = api.GetAllData(allSessionVariables);

                            var mergeFieldsReplacer = new MergeFieldsReplacer(contentControlList);
                            mergeFieldsReplacer.ReplaceMergeFields(newValues);
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        DrataRenException.HandleException(ex, "InteropUtils::ReplaceWithNewData(" + module + "," + allSessionVariables + ")");
                        return false;
                    }
                });
                module.WordApp.ScreenUpdating = true;
            }
            catch (Exception ex)
            {
                DrataRenException.HandleException(ex,
                    "InteropUtils::ReplaceWithNewData(" + module + ", " + allSessionVariables + ")");
            }
        }

        /// <summary>
        ///     Gets list of the Content Controls present in the Word doc
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        internal List<ContentControl> GetContentControls(AddinModule module)
        {
            try
            {
                var doc = module.WordApp.ActiveDocument;

                var headersList = new List<ContentControl>();
                // StoryRanges gives the first range of each story type; NextStoryRange walks the
                // linked ones, such as the headers of later sections.
                foreach (Range rg in doc.StoryRanges)
                {
                    var nextRG = rg;
                    do
                    {
                        // The Contains check keeps each control once, because MergeFieldsReplacer
                        // adds every control to a dictionary as a key.
                        foreach (ContentControl cc in nextRG.ContentControls)
                            if (!headersList.Contains(cc))
                                headersList.Add(cc);

                        nextRG = nextRG.NextStoryRange;
                    } while (nextRG != null);
                }

                return headersList;
            }
            catch (Exception ex)
            {
                DrataRenException.HandleException(ex, "InteropUtils::GetContentControls(" + module + ")");
                // Returns null on failure rather than an empty list.
                return null;
            }
        }

        /// <summary>
        ///     Verifies if Entity is already selected or not
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        internal bool IsEntitySet(AddinModule module)
        {
            try
            {
                int intTemp;
                // A failed parse leaves intTemp at 0, so a missing or non-numeric value counts as
                // not set, e.g. "" gives 0.
                int.TryParse(GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ProfitEntitiesID),
                    out intTemp);
                var profitEntityId = intTemp;

                int.TryParse(GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.EntityID),
                    out intTemp);
                var entityId = intTemp;

                return profitEntityId > 0 && entityId > 0;
            }
            catch (Exception ex)
            {
                DrataRenException.HandleException(ex, "InteropUtils::IsEntitySet(" + module + ")");
                return false;
            }
        }

        /// <summary>
        ///     Verifies if Valuation date verifications are already complete
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        internal bool IsValuationDateSet(AddinModule module)
        {
            try
            {
                int intTemp;
                int.TryParse(GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ReportID),
                    out intTemp);
                var reportId = intTemp;

                int.TryParse(
                    GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.DataSetID),
                    out intTemp);
                var dataSetId = intTemp;

                var valuationType = GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ValuationType);
                var dataSessionType =
                    GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.DataSessionType);

                // All four must be present: both IDs positive and both strings non-empty.
                return reportId > 0 && dataSetId > 0 && !string.IsNullOrEmpty(valuationType) &&
                       !string.IsNullOrEmpty(dataSessionType);
            }
            catch (Exception ex)
            {
                DrataRenException.HandleException(ex, "InteropUtils::IsValuationDateSet(" + module + ")");
                return false;
            }
        }
    }
}
