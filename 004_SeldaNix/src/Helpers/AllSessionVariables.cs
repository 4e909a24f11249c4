/*
 * Plain holder of session identifiers, type strings and a string-to-string cache, with public
 * fields and no logic; InteropUtils hands it to the API data fetch.
 */
using System.Collections.Generic;

namespace SeldaNix.Helpers
{
    public class AllSessionVariables
    {
        public string GUID;
        public string CustomerId;
        public int CustomersId;
        public int ProfitEntitiesId;
        public int ReportId;
        public int DataSetId;
        public string DataSessionType;
        public string ValuationType;
        public string DataSharing;
        public IDictionary<string, string> CacheDictionary;
    }
}
