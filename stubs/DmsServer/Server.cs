// Stand-in for the document-management server that the RendaVex add-in (Galsator library) talks
// to: its REST interface. Serves http://127.0.0.1:<port>/Application/outlook-office/v1/~<alias>/...
// over HttpListener with JSON bodies, Bearer-token login, paging, folders, uploads, renames,
// moves, copies, deletes, check-out/check-in with versions, search and recent files per user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DmsServer
{
    public class Server : IDisposable
    {
        private const string PREFIX = "Application/outlook-office/v1";
        private static readonly char[] illegalNameCharacters = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        private class HttpError : Exception
        {
            public int Status { get; }

            public HttpError(int status, string message) : base(message)
            {
                Status = status;
            }
        }

        private class Request
        {
            public string Method;
            public string[] Path;
            public Dictionary<string, string> Query;
            public JObject Body;
            public UserRecord User;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly Store store;
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private Thread thread;

        public int Port { get; }

        /// <summary>
        /// The address the add-in's Url setting takes.
        /// </summary>
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/" + PREFIX + "/~DBAlias"; }
        }

        public Server(int port, string dataFile)
        {
            Port = port;
            store = Store.Load(dataFile);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(serve) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                handle(context);
            }
        }

        private void handle(HttpListenerContext context)
        {
            int status = 200;
            object answer;
            try
            {
                lock (store)
                    answer = dispatch(read(context.Request));
            }
            catch (HttpError e)
            {
                status = e.Status;
                answer = new { e.Message };
            }
            catch (Exception e)
            {
                status = 500;
                answer = new { e.Message };
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(answer == null ? "" : JsonConvert.SerializeObject(answer));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private Request read(HttpListenerRequest http)
        {
            var segments = http.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var prefix = PREFIX.Split('/');
            if (segments.Length < prefix.Length + 1 || !segments.Take(prefix.Length).SequenceEqual(prefix) ||
                !segments[prefix.Length].StartsWith("~"))
                throw new HttpError(404, "No such resource: " + http.Url.AbsolutePath);

            var request = new Request
            {
                Method = http.HttpMethod,
                Path = segments.Skip(prefix.Length + 1).ToArray(),
                Query = http.QueryString.AllKeys.Where(k => k != null).ToDictionary(k => k, k => http.QueryString[k])
            };
            using (var reader = new StreamReader(http.InputStream, Encoding.UTF8))
            {
                var text = reader.ReadToEnd();
                request.Body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
            }

            var header = http.Headers["Authorization"] ?? "";
            string userId;
            if (header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7), out userId))
                request.User = store.User(userId);
            return request;
        }

        #region Routing

        private object dispatch(Request r)
        {
            var p = r.Path;
            var route = string.Join("/", p.Select((s, i) => isParameter(p, i) ? "*" : s));

            if (route == "ping")
                return expect(r, "GET", () => new { Status = "OK" });
            if (route == "auth/login")
                return expect(r, "POST", () => login(r));
            if (r.User == null)
                throw new HttpError(401, "Invalid or missing access token.");

            switch (route)
            {
                case "users/me":
                    return expect(r, "GET", () => userJson(r.User));
                case "users/me/recent":
                    return expect(r, "GET", () => r.User.Recent.Select(store.File).Where(f => f != null).Select(f => fileJson(f, false)).ToList());
                case "users/me/checkedout":
                    return expect(r, "GET", () => store.Files.Where(f => f.CheckedOutById == r.User.Id).Select(f => fileJson(f, false)).ToList());
                case "settings":
                    return expect(r, "GET", () => store.Settings);
                case "matterTypes":
                    return expect(r, "GET", () => store.MatterTypes.Select(t => new { t.Id, t.Name }).ToList());
                case "matterTypes/*/filters":
                    return expect(r, "GET", () => store.MatterFilters.Where(f => f.TypeId == p[1]).Select(filterJson).ToList());
                case "matterTypes/*/filters/*/matters":
                    return expect(r, "GET", () => page(r, matterFilter(p[1], p[3]).MemberIds.Select(id => store.Matters.FirstOrDefault(m => m.Id == id)).Where(m => m != null).OrderBy(m => m.Name).ToList()));
                case "matterTypes/*/filters/*/matters/*":
                    return expect(r, "DELETE", () => removeMember(matterFilter(p[1], p[3]), p[5]));
                case "entityFilters":
                    return expect(r, "GET", () => store.EntityFilters.Select(filterJson).ToList());
                case "entityFilters/*/entities":
                    return expect(r, "GET", () => page(r, entityFilter(p[1]).MemberIds.Select(id => store.Entities.FirstOrDefault(e => e.Id == id)).Where(e => e != null).OrderBy(e => e.Name).ToList()));
                case "entityFilters/*/entities/*":
                    return expect(r, "DELETE", () => removeMember(entityFilter(p[1]), p[3]));
                case "folders/*":
                    return expect(r, "GET", () => folderJson(folder(p[1])));
                case "folders/*/folders":
                    if (r.Method == "POST")
                        return createFolder(r, folder(p[1]));
                    return expect(r, "GET", () => { var parent = folder(p[1]); return store.Folders.Where(f => f.ParentId == parent.Id).OrderBy(f => f.Name).Select(folderJson).ToList(); });
                case "folders/*/files":
                    if (r.Method == "POST")
                        return upload(r, folder(p[1]));
                    return expect(r, "GET", () => { var parent = folder(p[1]); return store.Files.Where(f => f.FolderId == parent.Id).OrderBy(f => f.Name).Select(f => fileJson(f, false)).ToList(); });
                case "files/*":
                    if (r.Method == "DELETE")
                        return delete(r, p[1]);
                    return expect(r, "GET", () => getFile(r, file(p[1])));
                case "files/*/content":
                    return expect(r, "PUT", () => updateContent(r, file(p[1])));
                case "files/*/name":
                    return expect(r, "PUT", () => rename(r, file(p[1])));
                case "files/*/copy":
                    return expect(r, "POST", () => copy(r, file(p[1]), false));
                case "files/*/move":
                    return expect(r, "POST", () => copy(r, file(p[1]), true));
                case "files/*/checkout":
                    return expect(r, "POST", () => checkOut(r, file(p[1])));
                case "files/*/checkin":
                    return expect(r, "POST", () => checkIn(r, file(p[1])));
                case "files/*/undocheckout":
                    return expect(r, "POST", () => undoCheckOut(r, file(p[1])));
                case "files/*/versions":
                    return expect(r, "GET", () => file(p[1]).Versions.OrderByDescending(v => v.Number).Select(v => versionJson(file(p[1]), v)).ToList());
                case "files/*/versions/*":
                    return expect(r, "GET", () => new { FileId = p[1], Content = version(file(p[1]), p[3]).Content });
                case "search/files":
                    return expect(r, "GET", () => search(r));
            }
            throw new HttpError(404, "No such resource: " + string.Join("/", p));
        }

        /// <summary>
        /// Ids sit at the odd positions of the resource paths (matterTypes/{id}/filters/{id}...),
        /// except under users/, search/ and auth/, whose paths hold no ids.
        /// </summary>
        private static bool isParameter(string[] path, int index)
        {
            return index % 2 == 1 && path[0] != "users" && path[0] != "search" && path[0] != "auth";
        }

        private static object expect(Request r, string method, Func<object> action)
        {
            if (r.Method != method)
                throw new HttpError(405, r.Method + " is not allowed here.");
            return action();
        }

        #endregion

        #region Lookups

        private FilterRecord matterFilter(string typeId, string filterId)
        {
            return store.MatterFilters.FirstOrDefault(f => f.TypeId == typeId && f.Id == filterId)
                ?? throw new HttpError(404, "No such entity: filter " + filterId);
        }

        private FilterRecord entityFilter(string filterId)
        {
            return store.EntityFilters.FirstOrDefault(f => f.Id == filterId)
                ?? throw new HttpError(404, "No such entity: filter " + filterId);
        }

        private FolderRecord folder(string id)
        {
            return store.Folder(id) ?? throw new HttpError(404, "No such entity: folder " + id);
        }

        private FileRecord file(string id)
        {
            return store.File(id) ?? throw new HttpError(404, "No such entity: document " + id);
        }

        private static VersionRecord version(FileRecord file, string number)
        {
            return file.Versions.FirstOrDefault(v => v.Number.ToString() == number)
                ?? throw new HttpError(404, "No such entity: version " + number + " of " + file.Id);
        }

        private string text(Request r, string name)
        {
            var value = (string)r.Body[name];
            if (value == null)
                throw new HttpError(400, name + " is required.");
            return value;
        }

        private string displayName(string userId)
        {
            return userId == null ? null : store.User(userId)?.DisplayName;
        }

        #endregion

        #region JSON

        private static object userJson(UserRecord u)
        {
            return new { u.Id, u.Name, u.DisplayName };
        }

        private static object filterJson(FilterRecord f)
        {
            return new { f.Id, f.Name, f.Removable };
        }

        private static object folderJson(FolderRecord f)
        {
            return new { f.Id, f.Name, f.ParentId, readOnly = f.ReadOnly };
        }

        private static string contentType(string name)
        {
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".docx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case ".xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case ".pptx": return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                case ".pdf": return "application/pdf";
                case ".txt": return "text/plain";
                default: return "application/octet-stream";
            }
        }

        private object fileJson(FileRecord f, bool withContent)
        {
            return new
            {
                f.Id,
                f.Name,
                f.FolderId,
                ContentType = contentType(f.Name),
                f.Author,
                f.Category,
                Size = f.Current.Content.Length,
                f.CreatedOn,
                ModifiedOn = f.Current.CreatedOn,
                CheckedOut = f.CheckedOutOn,
                CheckedOutBy = displayName(f.CheckedOutById),
                f.CheckedOutById,
                Content = withContent ? new { FileId = f.Id, f.Current.Content } : null
            };
        }

        private object versionJson(FileRecord f, VersionRecord v)
        {
            return new
            {
                f.Id,
                f.Name,
                f.FolderId,
                ContentType = contentType(f.Name),
                Author = v.CreatedBy,
                f.Category,
                Size = v.Content.Length,
                f.CreatedOn,
                ModifiedOn = v.CreatedOn,
                VersionNumber = v.Number,
                VersionComment = v.Comment
            };
        }

        #endregion

        #region Actions

        private object login(Request r)
        {
            var userName = (string)r.Body["UserName"];
            var password = (string)r.Body["Password"];
            var user = store.Users.FirstOrDefault(u => u.Name == userName && u.Password == password)
                ?? throw new HttpError(401, "Wrong user name or password.");
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = user.Id;
            return new { Token = token };
        }

        private object page<T>(Request r, List<T> items)
        {
            int pageSize, page;
            if (!int.TryParse(r.Query.ContainsKey("pageSize") ? r.Query["pageSize"] : "", out pageSize) || pageSize < 1 ||
                !int.TryParse(r.Query.ContainsKey("page") ? r.Query["page"] : "", out page) || page < 1)
                throw new HttpError(400, "pageSize and page must be positive numbers.");
            return new { Items = items.Skip((page - 1) * pageSize).Take(pageSize).ToList(), Total = items.Count };
        }

        private object removeMember(FilterRecord filter, string memberId)
        {
            if (!filter.Removable)
                throw new HttpError(403, "Items cannot be removed from " + filter.Name + ".");
            if (!filter.MemberIds.Remove(memberId))
                throw new HttpError(404, "No such entity: " + memberId + " in " + filter.Name);
            return null;
        }

        private void checkName(string name, string kind)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(illegalNameCharacters) >= 0)
                throw new HttpError(400, "'" + name + "' is not a valid " + kind + " name.");
        }

        private void checkWritable(FolderRecord folder, UserRecord user)
        {
            if (folder.ReadOnly)
                throw new HttpError(403, "User " + user.Name + " is not allowed to change folder " + folder.Name + ".");
        }

        private void checkNotHeldByOther(FileRecord file, UserRecord user)
        {
            if (file.CheckedOutById != null && file.CheckedOutById != user.Id)
                throw new HttpError(423, file.Name + " is checked out by " + displayName(file.CheckedOutById) + ".");
        }

        private bool fileNameTaken(string folderId, string name, string exceptId = null)
        {
            return store.Files.Any(f => f.FolderId == folderId && f.Id != exceptId &&
                string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private object createFolder(Request r, FolderRecord parent)
        {
            var name = text(r, "Name");
            if (!store.Flag("CanCreateFolders"))
                throw new HttpError(405, "Creating folders is switched off.");
            checkWritable(parent, r.User);
            checkName(name, "folder");
            if (store.Folders.Any(f => f.ParentId == parent.Id && string.Equals(f.Name, name.Trim(), StringComparison.OrdinalIgnoreCase)))
                throw new HttpError(409, "A folder named " + name.Trim() + " already exists in " + parent.Name + ".");
            var folder = new FolderRecord { Id = store.NewId("FOLD_"), Name = name.Trim(), ParentId = parent.Id };
            store.Folders.Add(folder);
            return folderJson(folder);
        }

        private FileRecord addFile(FolderRecord folder, string name, byte[] content, UserRecord user, string category)
        {
            var now = DateTime.Now;
            var file = new FileRecord
            {
                Id = store.NewId("DOCU_"),
                Name = name,
                FolderId = folder.Id,
                Author = user.DisplayName,
                Category = category,
                CreatedOn = now
            };
            file.Versions.Add(new VersionRecord { Number = 1, Content = content, CreatedBy = user.DisplayName, CreatedOn = now });
            store.Files.Add(file);
            return file;
        }

        private object upload(Request r, FolderRecord folder)
        {
            var name = text(r, "Name");
            checkName(name, "file");
            checkWritable(folder, r.User);
            if (fileNameTaken(folder.Id, name))
                throw new HttpError(409, "A file named " + name + " already exists in " + folder.Name + ".");
            var content = r.Body["Content"]?.ToObject<byte[]>() ?? new byte[0];
            return fileJson(addFile(folder, name, content, r.User, null), false);
        }

        private object getFile(Request r, FileRecord file)
        {
            var withContent = r.Query.ContainsKey("content") && r.Query["content"] == "true";
            if (withContent)
            {
                r.User.Recent.Remove(file.Id);
                r.User.Recent.Insert(0, file.Id);
                if (r.User.Recent.Count > 20)
                    r.User.Recent.RemoveAt(20);
            }
            return fileJson(file, withContent);
        }

        private object updateContent(Request r, FileRecord file)
        {
            checkNotHeldByOther(file, r.User);
            checkWritable(store.Folder(file.FolderId), r.User);
            var current = file.Current;
            current.Content = r.Body["Content"]?.ToObject<byte[]>() ?? new byte[0];
            current.CreatedBy = r.User.DisplayName;
            current.CreatedOn = DateTime.Now;
            return null;
        }

        private object rename(Request r, FileRecord file)
        {
            var name = text(r, "Name");
            checkName(name, "file");
            checkNotHeldByOther(file, r.User);
            checkWritable(store.Folder(file.FolderId), r.User);
            if (fileNameTaken(file.FolderId, name, file.Id))
                throw new HttpError(409, "A file named " + name + " already exists in this folder.");
            file.Name = name;
            return fileJson(file, false);
        }

        private object delete(Request r, string id)
        {
            var file = store.File(id) ?? throw new HttpError(404, "No such entity: document " + id);
            if (!store.Flag("DocumentDeleteEnabled") || store.Folder(file.FolderId).ReadOnly)
                throw new HttpError(403, "User " + r.User.Name + " is not allowed to delete " + file.Name + ".");
            checkNotHeldByOther(file, r.User);
            store.Files.Remove(file);
            return null;
        }

        private object copy(Request r, FileRecord file, bool move)
        {
            var target = folder(text(r, "FolderId"));
            checkWritable(target, r.User);
            if (!move)
            {
                var name = file.Name;
                var stem = Path.GetFileNameWithoutExtension(file.Name);
                var extension = Path.GetExtension(file.Name);
                for (int n = 2; fileNameTaken(target.Id, name); n++)
                    name = stem + " (" + n + ")" + extension;
                var copied = addFile(target, name, file.Current.Content, r.User, file.Category);
                return fileJson(copied, false);
            }
            if (!store.Flag("DocumentCutEnabled"))
                throw new HttpError(405, "Moving documents is switched off.");
            checkNotHeldByOther(file, r.User);
            checkWritable(store.Folder(file.FolderId), r.User);
            if (fileNameTaken(target.Id, file.Name, file.Id))
                throw new HttpError(409, "A file named " + file.Name + " already exists in " + target.Name + ".");
            file.FolderId = target.Id;
            return fileJson(file, false);
        }

        private object checkOut(Request r, FileRecord file)
        {
            if (!store.Flag("VersionsEnabled"))
                throw new HttpError(405, "Versioning is switched off.");
            checkNotHeldByOther(file, r.User);
            if (file.CheckedOutById == null)
            {
                file.CheckedOutById = r.User.Id;
                file.CheckedOutOn = DateTime.Now;
            }
            return null;
        }

        private void checkHeldByUser(FileRecord file, UserRecord user)
        {
            checkNotHeldByOther(file, user);
            if (file.CheckedOutById == null)
                throw new HttpError(423, file.Name + " is not checked out.");
        }

        private object checkIn(Request r, FileRecord file)
        {
            checkHeldByUser(file, r.User);
            var comment = (string)r.Body["Comments"];
            if (store.Flag("VersionCommentRequired") && string.IsNullOrWhiteSpace(comment))
                throw new HttpError(400, "A version comment is required.");
            file.Versions.Add(new VersionRecord
            {
                Number = file.Current.Number + 1,
                Content = r.Body["Content"]?.ToObject<byte[]>() ?? new byte[0],
                Comment = comment,
                CreatedBy = r.User.DisplayName,
                CreatedOn = DateTime.Now
            });
            file.CheckedOutById = null;
            file.CheckedOutOn = null;
            return null;
        }

        private object undoCheckOut(Request r, FileRecord file)
        {
            checkHeldByUser(file, r.User);
            file.CheckedOutById = null;
            file.CheckedOutOn = null;
            return null;
        }

        private object search(Request r)
        {
            var name = r.Query.ContainsKey("name") ? r.Query["name"] : "";
            if (string.IsNullOrWhiteSpace(name))
                throw new HttpError(400, "Enter a name to search for.");
            return store.Files.Where(f => f.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(f => f.Name).Select(f => fileJson(f, false)).ToList();
        }

        #endregion
    }
}
