using SeldaNix.Helpers;
using SeldaNix.Helpers.api;
using SeldaNix.Helpers.Enumerations;
using SeldaNix.Interops;
using SeldaNix.Panes;

namespace SeldaNix.Forms
{
    /// <summary>
    /// Stores the valuation date chosen on the date selection page in the active document and
    /// refreshes the merge fields with that date's values.
    /// </summary>
    internal class LoadValuationDate
    {
        /// <param name="dateString">The option value of selValuationReport: "ReportID|DataSetID".</param>
        public void LoadSelectedDate(string dateString)
        {
            var parts = dateString.Split('|');
            var module = AddinModule.CurrentInstance;
            var interopUtils = new InteropUtils();
            var profitEntitiesId = interopUtils.GetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ProfitEntitiesID);

            using (var api = new BrimerexApi())
            {
                api.SetSessionVariables(profitEntitiesId, parts[0], parts.Length > 1 ? parts[1] : "", "", "");
            }
            var variables = Session.GetDataSetAndValuationType();

            interopUtils.SetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ReportID, variables.ReportID);
            interopUtils.SetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.DataSetID, variables.DataSetID);
            interopUtils.SetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ValuationType, variables.ValuationType);
            interopUtils.SetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.DataSessionType, variables.DataSessionType);

            interopUtils.ReplaceWithNewData(module, ValuationAddInSideBar.Instance.SessionVariables);
        }
    }
}
