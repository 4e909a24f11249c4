using SeldaNix.Helpers;
using SeldaNix.Helpers.api;
using SeldaNix.Helpers.Enumerations;
using SeldaNix.Interops;

namespace SeldaNix.Forms
{
    /// <summary>
    /// Stores the company chosen on the company selection page in the active document.
    /// </summary>
    internal class LoadCompanyInformation
    {
        /// <summary>
        /// Sends the chosen company to the service session, then writes the company and the
        /// logged-in customer into the document. A report chosen for another company is removed.
        /// </summary>
        /// <param name="value">The company's ProfitEntitiesID, or the text typed in the search box.</param>
        public void LoadSelectedCompany(string value)
        {
            using (var api = new BrimerexApi())
            {
                api.SetSessionVariables(value, "", "", "", "");
            }
            var variables = Session.GetDataSetAndValuationType();

            var module = AddinModule.CurrentInstance;
            var interopUtils = new InteropUtils();
            interopUtils.SetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ProfitEntitiesID, variables.ProfitEntitiesID);
            interopUtils.SetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.EntityID, variables.EntityID);
            interopUtils.SetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.GUID, Session.Instance.GUID);
            interopUtils.SetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.CustomerID, Session.Instance.GetProperty("CustomerID"));
            interopUtils.SetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.CustomersID, Session.Instance.GetProperty("CustomersID"));
            interopUtils.SetBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.DataSharing, Session.Instance.GetProperty("DataSharing"));

            interopUtils.DeleteBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ReportID);
            interopUtils.DeleteBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.DataSetID);
            interopUtils.DeleteBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.ValuationType);
            interopUtils.DeleteBrimerexProperty(module, DrataRenEnums.WdDocumentProperties.DataSessionType);
        }
    }
}
