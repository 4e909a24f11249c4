// Stand-in for the valuation web service the add-in calls: login with GUID sessions that expire,
// per-session selections (company, report, data set), merge-field values and chart pictures per
// data set, and the add-in pages (merge-field tree, company and valuation date selection).
// An HttpListener bound to 127.0.0.1; all answers come from the seed data.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValuationServer
{
    public class Server : IDisposable
    {
        private const string PagePath = "/valuation/reports/valuationaddin/";
        private readonly Seed _seed;
        private readonly Dictionary<string, SessionState> _sessions = new Dictionary<string, SessionState>();
        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;

        public Server(Seed seed)
        {
            _seed = seed;
        }

        public int Port { get; private set; }

        public void Start(int port)
        {
            Port = port;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var path = request.Url.AbsolutePath.ToLowerInvariant();
                var query = request.QueryString;
                var guid = request.Headers["x-guid"] ?? query["GUID"] ?? "";
                Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);

                if (path == "/api/login" && request.HttpMethod == "POST")
                {
                    Login(response, JObject.Parse(body));
                    return;
                }
                if (path.StartsWith("/charts/"))
                {
                    var parts = path.Substring("/charts/".Length).Split('/');
                    var chart = parts.Length == 2 ? Chart(parts[0], Path.GetFileNameWithoutExtension(parts[1])) : null;
                    if (chart == null) Send(response, 404, "text/plain", "No such chart");
                    else Send(response, 200, "image/png", chart);
                    return;
                }

                var session = FindSession(guid);
                if (path == "/api/session/valid")
                {
                    Json(response, 200, session != null);
                    return;
                }
                if (session == null)
                {
                    if (path.StartsWith(PagePath))
                        Send(response, 200, "text/html", Page("Valuation Add-in Session", "<p>Your session has expired. Please log in again.</p>"));
                    else
                        Json(response, 401, new { ErrorMessage = "Session is not valid." });
                    return;
                }

                switch (path)
                {
                    case "/api/session":
                        if (request.HttpMethod == "POST") SetSelection(session, JObject.Parse(body));
                        Json(response, 200, Variables(session));
                        return;
                    case "/api/mergefield":
                        Json(response, 200, FieldValue(session, query["category"], query["field"], query["reportId"], query["dataSetId"], request.Url));
                        return;
                    case "/api/values":
                        Json(response, 200, AllValues(session, query["reportId"], query["dataSetId"], request.Url));
                        return;
                    case PagePath + "valuationreportmappingtree.aspx":
                        Send(response, 200, "text/html", TreePage(session));
                        return;
                    case PagePath + "companyselection.aspx":
                        Send(response, 200, "text/html", CompanyPage(session));
                        return;
                    case PagePath + "valuationdateselection.aspx":
                        Send(response, 200, "text/html", DatePage(session));
                        return;
                }
                Send(response, 404, "text/plain", "Not found");
            }
            catch (Exception ex)
            {
                Send(response, 500, "text/plain", ex.Message);
            }
        }

        private void Login(HttpListenerResponse response, JObject credentials)
        {
            var user = _seed.Users.FirstOrDefault(u => u.UserName == (string) credentials["UserName"] &&
                                                       u.Password == (string) credentials["Password"]);
            if (user == null)
            {
                Json(response, 401, new { ErrorMessage = "Invalid user name or password." });
                return;
            }
            var session = new SessionState
            {
                Guid = Guid.NewGuid().ToString(),
                User = user,
                Expires = DateTime.UtcNow.AddMinutes(_seed.SessionMinutes)
            };
            lock (_sessions) _sessions[session.Guid] = session;
            response.Headers.Add("Expires", session.Expires.ToString("R"));
            Json(response, 200, new
            {
                Guid = session.Guid,
                user.CustomerID,
                user.CustomersID,
                user.DataSharing,
                ErrorMessage = (string) null
            });
        }

        private SessionState FindSession(string guid)
        {
            lock (_sessions)
            {
                if (!_sessions.TryGetValue(guid, out var session)) return null;
                if (session.Expires > DateTime.UtcNow) return session;
                _sessions.Remove(guid);
                return null;
            }
        }

        private IEnumerable<Company> Companies(SessionState session)
        {
            return _seed.Companies.Where(c => c.CustomersID == session.User.CustomersID);
        }

        private Report FindReport(SessionState session, string reportId)
        {
            return _seed.Reports.FirstOrDefault(r => r.ReportID.ToString() == reportId &&
                                                     Companies(session).Any(c => c.ProfitEntitiesID == r.ProfitEntitiesID));
        }

        private DataSet FindDataSet(SessionState session, string reportId, string dataSetId)
        {
            return FindReport(session, reportId)?.DataSets.FirstOrDefault(d => d.DataSetID.ToString() == dataSetId);
        }

        private void SetSelection(SessionState session, JObject variables)
        {
            var companyKey = (string) variables["ProfitEntitiesID"] ?? "";
            var company = Companies(session).FirstOrDefault(c => c.ProfitEntitiesID.ToString() == companyKey ||
                                                                 string.Equals(c.Name, companyKey.Trim(), StringComparison.OrdinalIgnoreCase));
            session.ProfitEntitiesID = company?.ProfitEntitiesID.ToString() ?? "";
            session.EntityID = company?.EntityID.ToString() ?? "";

            var report = FindReport(session, (string) variables["ReportID"] ?? "");
            var dataSet = FindDataSet(session, (string) variables["ReportID"] ?? "", (string) variables["DataSetID"] ?? "");
            if (report == null || dataSet == null || report.ProfitEntitiesID.ToString() != session.ProfitEntitiesID)
            {
                session.ReportID = session.DataSetID = session.ValuationType = session.DataSessionType = "";
                return;
            }
            session.ReportID = report.ReportID.ToString();
            session.DataSetID = dataSet.DataSetID.ToString();
            session.ValuationType = Either((string) variables["ValuationType"], report.ValuationType);
            session.DataSessionType = Either((string) variables["DataSessionType"], dataSet.DataSessionType);
        }

        private static string Either(string given, string stored)
        {
            return string.IsNullOrEmpty(given) ? stored : given;
        }

        private static object Variables(SessionState session)
        {
            return new
            {
                session.ProfitEntitiesID,
                session.EntityID,
                session.ReportID,
                session.DataSetID,
                session.ValuationType,
                session.DataSessionType
            };
        }

        private string FieldValue(SessionState session, string category, string field, string reportId, string dataSetId, Uri url)
        {
            field = (field ?? "").Trim('[', ']');
            if (!_seed.Fields.Any(f => f.Category == category && f.Name == field)) return "";
            var dataSet = FindDataSet(session, reportId, dataSetId);
            return dataSet == null ? "" : Value(dataSet, field, url);
        }

        private Dictionary<string, string> AllValues(SessionState session, string reportId, string dataSetId, Uri url)
        {
            var dataSet = FindDataSet(session, reportId, dataSetId);
            if (dataSet == null) return new Dictionary<string, string>();
            return _seed.Fields.ToDictionary(f => f.Name, f => Value(dataSet, f.Name, url));
        }

        private static string Value(DataSet dataSet, string field, Uri url)
        {
            if (dataSet.Charts.ContainsKey(field))
                return "http://" + url.Authority + "/charts/" + dataSet.DataSetID + "/" + field + ".png";
            return dataSet.Values.TryGetValue(field, out var value) ? value : "";
        }

        private byte[] Chart(string dataSetId, string field)
        {
            var dataSet = _seed.Reports.SelectMany(r => r.DataSets).FirstOrDefault(d => d.DataSetID.ToString() == dataSetId);
            int[] bars = null;
            if (dataSet == null || !dataSet.Charts.TryGetValue(field, out bars) && !dataSet.Charts.TryGetValue(CaseOf(dataSet, field), out bars))
                return null;
            using (var bitmap = new Bitmap(40, 20))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                var max = Math.Max(1, bars.Max());
                var width = bitmap.Width / Math.Max(1, bars.Length);
                for (var i = 0; i < bars.Length; i++)
                {
                    var height = bars[i] * (bitmap.Height - 2) / max;
                    graphics.FillRectangle(Brushes.SteelBlue, i * width + 1, bitmap.Height - height, width - 2, height);
                }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static string CaseOf(DataSet dataSet, string field)
        {
            return dataSet.Charts.Keys.FirstOrDefault(k => string.Equals(k, field, StringComparison.OrdinalIgnoreCase)) ?? field;
        }

        private string TreePage(SessionState session)
        {
            var html = new StringBuilder();
            foreach (var category in _seed.Fields.GroupBy(f => f.Category))
            {
                html.Append("<h3>").Append(Encode(category.Key)).Append("</h3><ul>");
                foreach (var field in category)
                {
                    var link = "[" + field.Category + "~" + field.Name + "]";
                    html.Append("<li><a href=\"#/").Append(Encode(link)).Append("\" title=\"").Append(Encode(link))
                        .Append("\">").Append(Encode(field.Name)).Append("</a></li>");
                }
                html.Append("</ul>");
            }
            return Page("Valuation Merge Fields Tree", html.ToString());
        }

        private string CompanyPage(SessionState session)
        {
            var html = new StringBuilder("<input id=\"CompanySearchControl_SearchValue\" type=\"text\" value=\"\" />" +
                                         "<button id=\"CompanySelectButton\">Select</button><ul>");
            foreach (var company in Companies(session))
                html.Append("<li><a href=\"#\" value=\"").Append(company.ProfitEntitiesID).Append("\">")
                    .Append(Encode(company.Name)).Append("</a></li>");
            return Page("Valuation Company Selection", html.Append("</ul>").ToString());
        }

        private string DatePage(SessionState session)
        {
            var html = new StringBuilder("<select id=\"selValuationReport\">");
            foreach (var report in _seed.Reports.Where(r => r.ProfitEntitiesID.ToString() == session.ProfitEntitiesID))
                foreach (var dataSet in report.DataSets)
                    html.Append("<option value=\"").Append(report.ReportID).Append('|').Append(dataSet.DataSetID).Append("\">")
                        .Append(Encode(dataSet.ValuationDate + " " + report.ValuationType + " (" + dataSet.DataSessionType + ")"))
                        .Append("</option>");
            return Page("Valuation Date Selection", html.Append("</select><button id=\"DateSelectButton\">Select</button>").ToString());
        }

        private static string Encode(string text)
        {
            return HttpUtility.HtmlEncode(text);
        }

        private static string Page(string title, string body)
        {
            return "<!DOCTYPE html><html><head><title>" + title + "</title></head><body>" + body + "</body></html>";
        }

        private static void Json(HttpListenerResponse response, int status, object value)
        {
            Send(response, status, "application/json", JsonConvert.SerializeObject(value));
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, string text)
        {
            Send(response, status, contentType + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] data)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }
    }
}
