using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using SeldaNix.Helpers.Enumerations;
using SeldaNix.Helpers.Exceptions;
using SeldaNix.Interops;

namespace SeldaNix.Helpers.api
{
    /// <summary>
    /// Calls of the valuation web service. The session GUID goes in the x-guid header: the logged-in
    /// session's, else the one of the session variables when given, else the active document's.
    /// </summary>
    internal class BrimerexApi : IDisposable
    {
        private readonly BrimerexClient _client = new BrimerexClient();
        private bool _guidSet;

        internal LoginResponse Login(UserCredentials credentials, out long expirationTicks)
        {
            var response = _client.Post("login", Json(credentials));
            // Login reads the body whatever the status code, so a rejected login comes back as a
            // LoginResponse with its error message, not as an ApiException.
            var login = Read<LoginResponse>(response, false);
            var expires = response.Content.Headers.Expires;
            // With no Expires header, the session is treated as never expiring (DateTime.MaxValue
            // ticks). Otherwise the ticks are those of local time.
            expirationTicks = expires.HasValue ? expires.Value.LocalDateTime.Ticks : DateTime.MaxValue.Ticks;
            return login;
        }

        internal bool IsGuidValid()
        {
            return Read<bool>(Client(null).Get("session/valid"), true);
        }

        internal void SetSessionVariables(string profitEntitiesId, string reportId, string dataSetId,
                                          string valuationType, string dataSessionType)
        {
            var variables = new SessionVariables
            {
                ProfitEntitiesID = profitEntitiesId,
                ReportID = reportId,
                DataSetID = dataSetId,
                ValuationType = valuationType,
                DataSessionType = dataSessionType
            };
            Read<SessionVariables>(Client(null).Post("session", Json(variables)), true);
        }

        internal SessionVariables GetDataSetAndValuationType()
        {
            return Read<SessionVariables>(Client(null).Get("session"), true);
        }

        internal string GetValueForInsertedMergeField(string category, string mergeField, AllSessionVariables vars)
        {
            // Category and field are escaped. The report and data set ids go into the query as
            // given.
            var request = "mergefield?category=" + Uri.EscapeDataString(category) +
                          "&field=" + Uri.EscapeDataString(mergeField) +
                          "&reportId=" + vars.ReportId + "&dataSetId=" + vars.DataSetId;
            // A JSON null body gives an empty string here rather than null.
            return Read<string>(Client(vars.GUID).Get(request), true) ?? string.Empty;
        }

        internal Dictionary<string, string> GetAllData(AllSessionVariables vars)
        {
            var request = "values?reportId=" + vars.ReportId + "&dataSetId=" + vars.DataSetId;
            return Read<Dictionary<string, string>>(Client(vars.GUID).Get(request), true);
        }

        private BrimerexClient Client(string guid)
        {
            // The GUID is set on the client once per instance. Later calls keep it even when they
            // pass a different guid.
            if (_guidSet) return _client;
            if (Session.Instance.GUID != "") guid = Session.Instance.GUID;
            if (string.IsNullOrEmpty(guid) && AddinModule.CurrentInstance != null)
                guid = new InteropUtils().GetBrimerexProperty(AddinModule.CurrentInstance,
                                                              DrataRenEnums.WdDocumentProperties.GUID);
            _client.SetGuid(guid);
            _guidSet = true;
            return _client;
        }

        private static StringContent Json(object value)
        {
            return new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");
        }

        private static T Read<T>(HttpResponseMessage response, bool successOnly)
        {
            // The body is read before the status check so that its text can go into the exception
            // message. Result blocks the calling thread until the read ends.
            var body = response.Content.ReadAsStringAsync().Result;
            if (successOnly && !response.IsSuccessStatusCode)
                throw new ApiException("Valuation service answered " + (int) response.StatusCode + ": " + body);
            // With successOnly false, a failed status code still has its body deserialized as T.
            return JsonConvert.DeserializeObject<T>(body);
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
