/*
 * Nests two enums under one class: document property identifiers and add-in function names.
 */
namespace SeldaNix.Helpers.Enumerations
{
    public class DrataRenEnums
    {
        /// <summary>
        /// Members take implicit values from zero in declared order, so reordering changes each
        /// member's integer value.
        /// </summary>
        internal enum WdDocumentProperties
        {
            GUID,
            CustomerID,
            CustomersID,
            ProfitEntitiesID,
            EntityID,
            ReportID,
            DataSetID,
            DataSharing,
            DataSessionType,
            ValuationType
        }

        public enum SeldaNixFunction
        {
            WordLogin,
            ReplaceCreditMemoMergeFields,
            ReplaceValuationMergeFields
        }
    }
}
