/*
 * Init stores one shared instance holding connection data and failure handlers, and GetInstance
 * hands it out. Each endpoint builds a path from escaped ids and goes through call, which makes
 * the request with createRequest, writes an optional JSON body, reads the whole answer as text and
 * deserializes it into the requested type. A WebException goes to fail, which reads the server's
 * message, invokes the handler that matches the status and returns the exception that call throws.
 * Settings and matter and entity pages are cached in fields; UpdateSettings and the remove methods
 * empty those caches, so the next read asks the server again. Login keeps the token it receives,
 * so later requests carry it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Galsator.Common.Exceptions;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Exceptions;
using Galsator.Common.Rest.Model;
using Galsator.Rest.Proxy.Exceptions;
using Newtonsoft.Json;

namespace Galsator.Common.Rest.Service
{
    /// <summary>
    /// IOfficeService over HTTP with JSON bodies. Requests carry the token as a Bearer header and
    /// the user agent given to Init, and go through the proxy when it is enabled. An unreachable
    /// server, 401, 405, 403, 404 and 400 first call their handler, then throw.
    /// </summary>
    public class OfficeServiceImpl : IOfficeService
    {
        /// <summary>
        /// Chooses how a 404 is treated: Handler calls the notFound handler and throws, Null
        /// returns default(T) with no handler and no throw, and Throw throws NotFoundException
        /// without calling the handler.
        /// </summary>
        private enum NotFound
        {
            Handler,
            Null,
            Throw
        }

        /// <summary>
        /// Shape of an error answer's JSON; only Message is read, and it becomes the text of the
        /// thrown exception.
        /// </summary>
        private class ErrorBody
        {
            public string Message { get; set; }
        }

        /// <summary>
        /// Each Init replaces this with a new object whose caches start empty; callers that still
        /// hold the old object keep using its token and caches.
        /// </summary>
        private static OfficeServiceImpl instance;

        /// <summary>
        /// Set by Init, UpdateSettings and a successful Login; createRequest adds it to the request
        /// only when it is not empty.
        /// </summary>
        private string token;
        private string url;
        /// <summary>
        /// When this is null or disabled, createRequest sets the request's Proxy to null, so no
        /// proxy is used at all.
        /// </summary>
        private ProxyParams proxy;
        private string userAgent;
        /// <summary>
        /// Any handler may be null; fail invokes each one with ?. before it returns the exception.
        /// </summary>
        private ServiceUnavailableHandler serviceUnavailable;
        private AuthenticationFailureHandler authenticationFailure;
        private MethodNotAllowedHandler methodNotAllowed;
        private ForbiddenExceptionHandler forbidden;
        private NotFoundExceptionHandler notFound;
        private BadRequestExceptionHandler badRequest;

        /// <summary>
        /// Null means not yet fetched, cleared, or the last fetch failed or returned an empty body.
        /// </summary>
        private Settings settings;
        /// <summary>
        /// Pages keyed "typeId|filterId|pageSize|page", e.g. "T1|F2|50|3"; emptied by ClearMatters,
        /// UpdateSettings and removeMatter.
        /// </summary>
        private Dictionary<string, Page<Matter>> matters = new Dictionary<string, Page<Matter>>();
        /// <summary>
        /// Pages keyed "filterId|pageSize|page"; emptied by ClearEntities, UpdateSettings and
        /// removeEntity.
        /// </summary>
        private Dictionary<string, Page<Entity>> entities = new Dictionary<string, Page<Entity>>();

        #region Construction

        /// <summary>
        /// Must run before GetInstance is used; the new instance starts with no cached settings or
        /// pages.
        /// </summary>
        public static void Init(string token, string url, ProxyParams proxy, string userAgent,
            ServiceUnavailableHandler serviceUnavailable, AuthenticationFailureHandler authenticationFailure,
            MethodNotAllowedHandler methodNotAllowed, ForbiddenExceptionHandler forbidden,
            NotFoundExceptionHandler notFound, BadRequestExceptionHandler badRequest)
        {
            instance = new OfficeServiceImpl
            {
                token = token,
                url = url,
                proxy = proxy,
                userAgent = userAgent,
                serviceUnavailable = serviceUnavailable,
                authenticationFailure = authenticationFailure,
                methodNotAllowed = methodNotAllowed,
                forbidden = forbidden,
                notFound = notFound,
                badRequest = badRequest
            };
        }

        /// <summary>
        /// Null until Init has run.
        /// </summary>
        public static IOfficeService GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The caches are emptied so that the next reads ask the server at the new address with the
        /// new token; the user agent and handlers stay as Init set them.
        /// </summary>
        public void UpdateSettings(string token, string url, ProxyParams proxy)
        {
            this.token = token;
            this.url = url;
            this.proxy = proxy;
            ClearSettings();
            ClearMatters();
            ClearEntities();
        }

        #endregion

        #region Connection

        public bool canConnect()
        {
            try
            {
                // GetResponse throws for an error status, so any failure goes to
                // Global.HandleError and returns false without passing through fail or its
                // handlers; a 2xx answer other than 200, such as 204, also returns false.
                using (var response = (HttpWebResponse)createRequest("GET", "ping").GetResponse())
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                Global.HandleError(e);
                return false;
            }
        }

        /// <summary>
        /// True when no proxy is enabled, or when the server answers through the proxy.
        /// </summary>
        public bool validProxy()
        {
            if (proxy == null || !proxy.Enabled)
                return true;
            return canConnect();
        }

        /// <summary>
        /// The request carries the current token, if any. A 401 returns null without calling any
        /// handler, and other WebExceptions go through fail as usual. An answer without a "Token"
        /// key throws KeyNotFoundException, which is not caught here.
        /// </summary>
        public string Login(string userName, string password)
        {
            try
            {
                var request = createRequest("POST", "auth/login");
                writeBody(request, new { UserName = userName, Password = password });
                var answer = JsonConvert.DeserializeObject<Dictionary<string, string>>(readResponse(request));
                // Stored before returning, so every later request carries it.
                token = answer["Token"];
                return token;
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Closed because the error response is never read, so it does not keep holding its
                // connection.
                e.Response.Close();
                return null;
            }
            catch (WebException e)
            {
                throw fail(e, NotFound.Handler);
            }
        }

        public User GetCurrentUser()
        {
            return call<User>("GET", "users/me");
        }

        /// <summary>
        /// Fetched once and kept until ClearSettings. The system name is also stored in the user's
        /// settings. Null when the server could not be asked.
        /// </summary>
        public Settings GetSettings()
        {
            if (settings == null)
            {
                try
                {
                    // A failure here has already run fail's handler before the catch below reports
                    // it.
                    settings = call<Settings>("GET", "settings");
                }
                catch (Exception e)
                {
                    Global.HandleError(e);
                    // A login from the 401 handler may have fetched them meanwhile.
                    return settings;
                }
                var userSettings = UserSettings.getInstance();
                // call returns null for an empty body; settings then stays null and the next
                // GetSettings asks the server again. The user's settings are saved only when the
                // name differs: a stored "A" with a server "B" saves, while "B" with "B" does not.
                if (settings != null && userSettings.SystemName != settings.SystemName)
                {
                    userSettings.SystemName = settings.SystemName;
                    userSettings.save(true);
                }
            }
            return settings;
        }

        public void ClearSettings()
        {
            settings = null;
        }

        #endregion

        #region Matters and entities

        public List<MatterType> GetMatterTypes()
        {
            return call<List<MatterType>>("GET", "matterTypes");
        }

        public List<Filter> GetMatterFilters(MatterType matterType)
        {
            // matterType is dereferenced, so it must not be null.
            return call<List<Filter>>("GET", "matterTypes/" + escape(matterType.Id) + "/filters");
        }

        public List<Filter> GetEntityFilters()
        {
            return call<List<Filter>>("GET", "entityFilters");
        }

        /// <summary>
        /// Pages are kept until ClearMatters.
        /// </summary>
        public Page<Matter> GetMatters(MatterType matterType, Filter filter, int pageSize, int page)
        {
            // The keys join the raw ids, not the escaped ones. The server is asked only on a miss,
            // and a null page from an empty answer is cached as well.
            var key = matterType.Id + "|" + filter.Id + "|" + pageSize + "|" + page;
            if (!matters.ContainsKey(key))
                matters[key] = call<Page<Matter>>("GET", "matterTypes/" + escape(matterType.Id) + "/filters/" +
                    escape(filter.Id) + "/matters?pageSize=" + pageSize + "&page=" + page);
            return matters[key];
        }

        public Page<Entity> GetEntities(Filter filter, int pageSize, int page)
        {
            var key = filter.Id + "|" + pageSize + "|" + page;
            if (!entities.ContainsKey(key))
                entities[key] = call<Page<Entity>>("GET", "entityFilters/" + escape(filter.Id) +
                    "/entities?pageSize=" + pageSize + "&page=" + page);
            return entities[key];
        }

        public void ClearMatters()
        {
            matters.Clear();
        }

        public void ClearEntities()
        {
            entities.Clear();
        }

        public void removeMatter(string typeId, string filterId, string matterId)
        {
            // The whole matter cache is emptied, not only this filter's pages, so no cached page
            // still lists the removed matter or an old Total.
            call<object>("DELETE", "matterTypes/" + escape(typeId) + "/filters/" + escape(filterId) + "/matters/" + escape(matterId));
            ClearMatters();
        }

        public void removeEntity(string filterId, string entityId)
        {
            call<object>("DELETE", "entityFilters/" + escape(filterId) + "/entities/" + escape(entityId));
            ClearEntities();
        }

        #endregion

        #region Folders

        public FolderObject GetFolder(string folderId)
        {
            // A 404 here calls the notFound handler and throws NotFoundException, whereas GetFiles
            // and GetFile answer null.
            return call<FolderObject>("GET", "folders/" + escape(folderId));
        }

        public List<FolderObject> GetSubFolders(FolderObject parent)
        {
            return call<List<FolderObject>>("GET", "folders/" + escape(parent.Id) + "/folders");
        }

        /// <summary>
        /// Returns null when the parent folder no longer exists. A name already taken throws
        /// InvalidNameException.
        /// </summary>
        public FolderObject CreateFolder(FolderObject parent, string name)
        {
            // The name travels inside the JSON body and needs no escaping, unlike the parent id in
            // the path.
            return call<FolderObject>("POST", "folders/" + escape(parent.Id) + "/folders", new { Name = name }, NotFound.Null);
        }

        #endregion

        #region Files

        /// <summary>
        /// Files without content; null when the folder no longer exists.
        /// </summary>
        public List<FileObject> GetFiles(FolderObject folder)
        {
            return call<List<FileObject>>("GET", "folders/" + escape(folder.Id) + "/files", null, NotFound.Null);
        }

        public FileObject GetFile(string id, bool withContent)
        {
            // withContent becomes the literal query value "true" or "false"; the null on a 404
            // comes from NotFound.Null, so no handler runs.
            return call<FileObject>("GET", "files/" + escape(id) + "?content=" + (withContent ? "true" : "false"), null, NotFound.Null);
        }

        public FileObject UploadFile(FolderObject folder, string name, byte[] content)
        {
            // Json.NET writes the byte array as a base64 string in the JSON body.
            return call<FileObject>("POST", "folders/" + escape(folder.Id) + "/files", new { Name = name, Content = content });
        }

        public void UpdateFile(FileObject file)
        {
            // file.Content is the whole JSON body; when it is null, call sends an empty PUT with
            // ContentLength 0.
            call<object>("PUT", "files/" + escape(file.Id) + "/content", file.Content);
        }

        public FileObject RenameFile(string fileId, string name)
        {
            return call<FileObject>("PUT", "files/" + escape(fileId) + "/name", new { Name = name });
        }

        /// <summary>
        /// A file that no longer exists throws NotFoundException with the server's message.
        /// </summary>
        public void DeleteFile(string fileId)
        {
            // NotFound.Throw keeps the notFound handler from running while the exception is still
            // thrown.
            call<object>("DELETE", "files/" + escape(fileId), null, NotFound.Throw);
        }

        public FileObject CopyFile(string fileId, FolderObject target)
        {
            // Copy and move send only the target folder's Id, as FolderId in the JSON body.
            return call<FileObject>("POST", "files/" + escape(fileId) + "/copy", new { FolderId = target.Id });
        }

        public FileObject MoveFile(string fileId, FolderObject target)
        {
            return call<FileObject>("POST", "files/" + escape(fileId) + "/move", new { FolderId = target.Id });
        }

        public void CheckOut(FileObject file)
        {
            call<object>("POST", "files/" + escape(file.Id) + "/checkout");
        }

        public void CheckIn(FileCheckIn checkIn)
        {
            // Anonymous-type members take the names of the members they read, so the JSON holds
            // Content and Comments.
            call<object>("POST", "files/" + escape(checkIn.Content.FileId) + "/checkin",
                new { checkIn.Content.Content, checkIn.Comments });
        }

        public void UndoCheckOut(string fileId)
        {
            call<object>("POST", "files/" + escape(fileId) + "/undocheckout");
        }

        public List<FileObject> GetVersions(string fileId)
        {
            return call<List<FileObject>>("GET", "files/" + escape(fileId) + "/versions");
        }

        public FileContent GetVersionContent(string fileId, int versionNumber)
        {
            // versionNumber goes into the path as decimal text; 3 gives ".../versions/3".
            return call<FileContent>("GET", "files/" + escape(fileId) + "/versions/" + versionNumber);
        }

        public List<FileObject> SearchFiles(string name)
        {
            // Escaping turns a space into %20 and "&" into %26, so the name cannot split the
            // query.
            return call<List<FileObject>>("GET", "search/files?name=" + escape(name));
        }

        public List<FileObject> GetRecentFiles()
        {
            return call<List<FileObject>>("GET", "users/me/recent");
        }

        public List<FileObject> GetCheckedOutFiles()
        {
            return call<List<FileObject>>("GET", "users/me/checkedout");
        }

        #endregion

        #region HTTP

        private static string escape(string value)
        {
            // Null becomes "", so a null id yields an empty path segment instead of an exception;
            // "a/b" becomes "a%2Fb" and stays a single segment.
            return Uri.EscapeDataString(value ?? "");
        }

        private HttpWebRequest createRequest(string method, string path)
        {
            // Trailing slashes on the base are trimmed, so a base with or without a final "/"
            // gives the same address.
            var request = (HttpWebRequest)WebRequest.Create(url.TrimEnd('/') + "/" + path);
            request.Method = method;
            request.UserAgent = userAgent;
            request.Accept = "application/json";
            if (!string.IsNullOrEmpty(token))
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
            if (proxy != null && proxy.Enabled)
            {
                var webProxy = new WebProxy(proxy.Host, proxy.Port);
                if (!string.IsNullOrEmpty(proxy.User))
                    webProxy.Credentials = new NetworkCredential(proxy.User, proxy.Password);
                request.Proxy = webProxy;
            }
            else
            {
                // Null makes the request go direct instead of using the system's default proxy.
                request.Proxy = null;
            }
            return request;
        }

        private static void writeBody(HttpWebRequest request, object body)
        {
            // ContentLength is set before GetRequestStream and counts UTF-8 bytes, not characters:
            // "é" counts as 2.
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            request.ContentType = "application/json; charset=utf-8";
            request.ContentLength = bytes.Length;
            using (var stream = request.GetRequestStream())
                stream.Write(bytes, 0, bytes.Length);
        }

        private static string readResponse(HttpWebRequest request)
        {
            // GetResponse throws WebException for error statuses, which call and Login catch; the
            // response and the reader are disposed on every path.
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private T call<T>(string method, string path, object body = null, NotFound notFoundMode = NotFound.Handler)
        {
            try
            {
                var request = createRequest(method, path);
                // With no body, a POST or PUT is sent with ContentLength 0, so the request
                // declares an empty body; GET and DELETE get no length.
                if (body != null)
                    writeBody(request, body);
                else if (method != "GET" && method != "DELETE")
                    request.ContentLength = 0;
                var text = readResponse(request);
                // An empty answer gives default(T), which is null for the class and list types
                // used here, without parsing.
                return string.IsNullOrEmpty(text) ? default(T) : JsonConvert.DeserializeObject<T>(text);
            }
            catch (WebException e)
            {
                // Only a 404 in Null mode is answered here: the response is closed and default(T)
                // returned without fail, so no handler runs.
                if (notFoundMode == NotFound.Null && (e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                {
                    e.Response.Close();
                    return default(T);
                }
                throw fail(e, notFoundMode);
            }
        }

        /// <summary>
        /// Calls the handler for the failure and returns the exception to throw.
        /// </summary>
        private Exception fail(WebException e, NotFound notFoundMode)
        {
            // A WebException without a response means the server was not reached, e.g. a refused
            // connection or a failed name lookup.
            var response = e.Response as HttpWebResponse;
            if (response == null)
            {
                serviceUnavailable?.Invoke();
                return new ServiceNotAvailableException("The service at " + url + " is unavailable.", e);
            }

            string message;
            // Disposing here means callers never need to close the response after fail.
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                var text = reader.ReadToEnd();
                try
                {
                    // A body that is not JSON, or JSON without Message, falls back to the status
                    // description, e.g. "Not Found" for a bare 404.
                    message = JsonConvert.DeserializeObject<ErrorBody>(text)?.Message;
                }
                catch (JsonException)
                {
                    message = null;
                }
                message = string.IsNullOrEmpty(message) ? response.StatusDescription : message;
            }

            // 401 and 404 return at once with their own exceptions. 405, 403 and 400 only call
            // their handler, then fall through to RequestRefusedException, as any other status
            // does. 409 calls no handler.
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    authenticationFailure?.Invoke();
                    return new AuthenticationFailureException(message);
                case HttpStatusCode.MethodNotAllowed:
                    methodNotAllowed?.Invoke();
                    break;
                case HttpStatusCode.Forbidden:
                    forbidden?.Invoke();
                    break;
                case HttpStatusCode.NotFound:
                    // Null mode never reaches this point with a 404, since call answers it first.
                    if (notFoundMode == NotFound.Handler)
                        notFound?.Invoke();
                    return new NotFoundException(message);
                case HttpStatusCode.BadRequest:
                    badRequest?.Invoke();
                    break;
                case HttpStatusCode.Conflict:
                    return new InvalidNameException(message);
            }
            return new RequestRefusedException(response.StatusCode, message);
        }

        #endregion
    }
}
