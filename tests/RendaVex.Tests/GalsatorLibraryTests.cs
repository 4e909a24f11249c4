/*
 * Exercises the office service library against a local HTTP server loaded from a JSON seed file.
 * DmsSession starts that server on a free loopback port and initialises the process-wide service
 * against its base URL, with one recording callback for each kind of failure. Each test then
 * drives reads, document jobs, refused changes, failure handling, tree building or folder creation
 * through that service. It checks both the results and which callbacks fired. TestHome's static
 * constructor must run before any settings are read, so each session touches it first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Galsator.Common.Exceptions;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Exceptions;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Common.Utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RendaVex.Tests
{
    /// <summary>
    /// Points the user's working folder (ApplicationData, which Mono reads from XDG_CONFIG_HOME)
    /// at a temporary folder before any settings are read, so the user's own file is untouched.
    /// </summary>
    internal static class TestHome
    {
        /// <summary>
        /// A GUID in "N" format adds 32 hex digits with no dashes, so each test run gets its own
        /// folder and picks up no settings from earlier runs.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "rendavex-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs once, on the first access to any TestHome member; APPDATA is the variable Windows
        /// builds ApplicationData from.
        /// </summary>
        static TestHome()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            Environment.SetEnvironmentVariable("APPDATA", Folder);
        }

        /// <summary>
        /// Has no body: calling it makes the runtime run the static constructor first, which is the
        /// only effect a caller needs.
        /// </summary>
        public static void Use()
        {
        }
    }

    /// <summary>
    /// Starts the stand-in server on a free loopback port with the seed data (optionally changed)
    /// and initialises the service against it, recording which handlers were called.
    /// </summary>
    public sealed class DmsSession : IDisposable
    {
        public readonly DmsServer.Server Server;
        /// <summary>
        /// Labels of the failure callbacks given to Init, appended in the order the service invokes
        /// them; tests compare it with an expected sequence or assert that it stays empty.
        /// </summary>
        public readonly List<string> Handled = new List<string>();
        public IOfficeService Service;

        /// <summary>
        /// With no changeSeed, the server reads seed.json from the test assembly's folder. With
        /// one, the seed is parsed, changed by the callback and written to a new file under
        /// TestHome.Folder, so the shared seed file is left as it is. The service starts with a
        /// null token, so calls need LogIn first.
        /// </summary>
        public DmsSession(Action<JObject> changeSeed = null)
        {
            TestHome.Use();
            var seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            if (changeSeed != null)
            {
                var data = JObject.Parse(File.ReadAllText(seed));
                changeSeed(data);
                // A fresh name per session keeps two edited seeds from overwriting each other.
                seed = Path.Combine(TestHome.Folder, Guid.NewGuid().ToString("N") + ".json");
                // TestHome does not create its folder, so it is made here before the write.
                Directory.CreateDirectory(TestHome.Folder);
                File.WriteAllText(seed, data.ToString());
            }
            Server = new DmsServer.Server(FreePort(), seed);
            Server.Start();
            Init(null, Server.BaseUrl);
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback port. The listener is stopped at
        /// once so the port can be handed to the server, or used as an address nothing listens on,
        /// as FailuresReachTheirHandlers does.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Re-initialises the static service with the given token and URL, then replaces Service
        /// with the new instance. The six callbacks follow Init's parameter order: first an
        /// unavailable service, then the 401, 405, 403, 404 and 400 cases. Each one only adds its
        /// label to Handled.
        /// </summary>
        public void Init(string token, string url)
        {
            OfficeServiceImpl.Init(token, url, new ProxyParams(), "galsator-office",
                () => Handled.Add("unavailable"), () => Handled.Add("401"), () => Handled.Add("405"),
                () => Handled.Add("403"), () => Handled.Add("404"), () => Handled.Add("400"));
            Service = OfficeServiceImpl.GetInstance();
        }

        /// <summary>
        /// Asserts that login returned a non-null value, which StartWord in RendaVexFaultsTests
        /// stores as the access token. It returns the same service so calls can be chained.
        /// </summary>
        public IOfficeService LogIn(string user = "alice", string password = "alice-pass")
        {
            Assert.NotNull(Service.Login(user, password));
            return Service;
        }

        /// <summary>
        /// Only the server is stopped; the service singleton stays initialised until the next
        /// session calls Init.
        /// </summary>
        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// Shares its collection name with RendaVexFaultsTests, so xUnit runs none of these tests in
    /// parallel with each other. This matters because they all re-initialise one static service and
    /// read one settings singleton.
    /// </summary>
    [Collection("Galsator settings")]
    public class GalsatorLibraryTests
    {
        [Fact]
        public void ServiceReadsWhatTheServerHolds()
        {
            using (var session = new DmsSession())
            {
                var service = session.Service;
                Assert.True(service.canConnect());
                // A wrong password gives null rather than an exception and fires no callback, as
                // the empty Handled at the end confirms.
                Assert.Null(service.Login("alice", "wrong"));
                session.LogIn();

                Assert.Equal("Alice Archer", service.GetCurrentUser().DisplayName);
                var settings = service.GetSettings();
                Assert.Equal("Galsator", settings.SystemName);
                Assert.True(settings.VersionCommentRequired);
                Assert.False(new ServerSideSettings(settings).columnSettings["ViewCategory"]);
                // The system name fetched by GetSettings is also visible through the UserSettings
                // singleton.
                Assert.Equal("Galsator", UserSettings.getInstance().GetSystemName());

                var type = service.GetMatterTypes().Single();
                Assert.Equal(new[] { "All Matters", "My Matters" }, service.GetMatterFilters(type).Select(f => f.Name));
                // Arguments are page size, then page number. With size 2 and the filter's 3
                // matches, page 2 holds only the third match, so Items has one entry while Total
                // stays 3.
                var page = service.GetMatters(type, service.GetMatterFilters(type)[1], 2, 2);
                Assert.Equal(3, page.Total);
                Assert.Equal("Echo Lease Review", page.Items.Single().Name);
                var entities = service.GetEntities(service.GetEntityFilters().Single(), 10, 1);
                Assert.Equal(3, entities.Items.Count);

                var folder = service.GetFolder("FOLD_M1");
                Assert.Equal(new[] { "Archive", "Correspondence", "Pleadings" }, service.GetSubFolders(folder).Select(f => f.Name));
                Assert.Equal(3, service.GetFiles(folder).Count);
                // DOCU_4 is checked out by another seeded user; false asks for metadata only, so
                // Content is null.
                var held = service.GetFile("DOCU_4", false);
                Assert.Equal("Bob Baker", held.CheckedOutBy);
                Assert.True(held.CheckedOut.HasValue);
                Assert.Null(held.Content);
                Assert.Equal("Engagement letter for Acme Corp.", Encoding.UTF8.GetString(service.GetFile("DOCU_1", true).Content.Content));
                Assert.Equal("DOCU_1", service.GetRecentFiles().Single().Id);
                // An unknown id returns null instead of throwing, and no 404 callback is recorded
                // for it.
                Assert.Null(service.GetFile("DOCU_404", false));
                Assert.Empty(session.Handled);
            }
        }

        [Fact]
        public void DocumentJobsChangeTheServer()
        {
            using (var session = new DmsSession())
            {
                var service = session.LogIn();
                var drafts = service.GetFolder("FOLD_M1_P_D");
                var local = Path.Combine(TestHome.Folder, "Brief.docx");
                Directory.CreateDirectory(TestHome.Folder);
                File.WriteAllText(local, "draft one");
                // addToFolder uploads the local file into Drafts under its file name, so Drafts
                // then holds exactly that one document.
                new DocumentManager(service).addToFolder(local, drafts, local);
                var uploaded = service.GetFiles(drafts).Single();
                Assert.Equal("Brief.docx", uploaded.Name);

                service.RenameFile(uploaded.Id, "Brief v1.docx");
                var pleadings = service.GetFolder("FOLD_M1_P");
                var reloaded = new List<TreeNode>();
                // Each call reports one reloaded node through the callback, hence the count of
                // two. Afterwards Drafts holds a single file with a " (2)" suffix, and Pleadings
                // holds Brief v1.docx. So the move into the file's own folder left a numbered
                // duplicate, and the call with the extra true argument put the renamed document
                // into Pleadings.
                new DocumentMover().moveDocuments(service, new List<FileObject> { uploaded }, drafts, false, reloaded.Add, null);
                new DocumentMover().moveDocuments(service, new List<FileObject> { uploaded }, pleadings, false, reloaded.Add, null, true);
                Assert.Equal(2, reloaded.Count);
                Assert.Equal("Brief v1 (2).docx", service.GetFiles(drafts).Single().Name);
                Assert.Equal(new[] { "Brief v1.docx", "Statement of Claim.docx" }, service.GetFiles(pleadings).Select(f => f.Name));

                service.CheckOut(uploaded);
                var mine = service.GetFile(uploaded.Id, false);
                Assert.Equal(service.GetCurrentUser().Id, mine.CheckedOutById);
                Assert.Equal(uploaded.Id, service.GetCheckedOutFiles().Single().Id);
                service.CheckIn(new FileCheckIn
                {
                    Content = new FileContent { FileId = uploaded.Id, Content = Encoding.UTF8.GetBytes("draft two") },
                    Comments = "second draft"
                });
                var versions = service.GetVersions(uploaded.Id);
                // Check-in adds version 2. Versions come back newest first, and version 1 still
                // returns the uploaded text.
                Assert.Equal(new int?[] { 2, 1 }, versions.Select(v => v.VersionNumber));
                Assert.Equal("second draft", versions[0].VersionComment);
                Assert.Equal("draft one", Encoding.UTF8.GetString(service.GetVersionContent(uploaded.Id, 1).Content));
                Assert.Null(service.GetFile(uploaded.Id, false).CheckedOutBy);

                service.CheckOut(uploaded);
                service.UndoCheckOut(uploaded.Id);
                Assert.Empty(service.GetCheckedOutFiles());
                // Search ignores case and matches inside names: "brief V1" finds both "Brief
                // v1.docx" and "Brief v1 (2).docx".
                Assert.Equal(2, service.SearchFiles("brief V1").Count);

                new DocumentManager(service).remove(uploaded);
                Assert.Null(service.GetFile(uploaded.Id, false));
                Assert.Empty(session.Handled);
            }
        }

        [Fact]
        public void RefusedChangesCarryTheServersReason()
        {
            using (var session = new DmsSession())
            {
                var service = session.LogIn();
                var manager = new DocumentManager(service);
                var held = service.GetFile("DOCU_4", false);
                // Removing a document another user has checked out throws with the server's
                // message, which mentions the check-out.
                Assert.Contains("checked out", Assert.ThrowsAny<Exception>(() => manager.remove(held)).Message);
                Assert.ThrowsAny<Exception>(() => service.CheckOut(held));
                // An unknown id surfaces as NotFoundException carrying the server's text, yet no
                // 404 callback is recorded here.
                Assert.Contains("No such entity", Assert.Throws<NotFoundException>(() => manager.remove(new FileObject { Id = "DOCU_404" })).Message);
                var folder = service.GetFolder("FOLD_M1");
                // The name differs from the seeded engagement letter's only in case, and the
                // upload is refused as an invalid name.
                Assert.Throws<InvalidNameException>(() => service.UploadFile(folder, "engagement letter.DOCX", new byte[1]));
                Assert.Empty(session.Handled);
            }
        }

        [Fact]
        public void FailuresReachTheirHandlers()
        {
            using (var session = new DmsSession(seed => seed["Settings"]["VersionsEnabled"] = false))
            {
                // The session has not logged in yet, so this first call is rejected as
                // unauthenticated.
                Assert.Throws<AuthenticationFailureException>(() => session.Service.GetMatterTypes());
                var service = session.LogIn();
                Assert.Throws<NotFoundException>(() => service.GetFolder("FOLD_404"));
                Assert.ThrowsAny<Exception>(() => service.CheckOut(new FileObject { Id = "DOCU_1" }));
                Assert.ThrowsAny<Exception>(() => service.removeMatter("MT1", "F1", "M1"));
                Assert.ThrowsAny<Exception>(() => service.GetMatters(new MatterType { Id = "MT1" }, new Filter { Id = "F1" }, 0, 1));
                // One callback per failing call, in call order. No login gives 401, the missing
                // folder 404 and check-out with versioning off 405. Removing a matter gives 403,
                // and asking for page 0 gives 400.
                Assert.Equal(new[] { "401", "404", "405", "403", "400" }, session.Handled);

                // A fresh free port has no listener, so every request to this URL fails to
                // connect.
                session.Init("token", "http://127.0.0.1:" + DmsSession.FreePort() + "/Application/outlook-office/v1/~DBAlias");
                Assert.False(session.Service.canConnect());
                Assert.Throws<ServiceNotAvailableException>(() => session.Service.GetMatterTypes());
                // GetSettings returns null where GetMatterTypes throws; the last recorded callback
                // is the unavailable one.
                Assert.Null(session.Service.GetSettings());
                Assert.Equal("unavailable", session.Handled.Last());
            }
        }

        [Fact]
        public void TreeBuilderBuildsTypesFiltersPagesAndFolders()
        {
            using (var session = new DmsSession())
            {
                var builder = new TreeBuilder(session.LogIn());
                var tree = new TreeView();
                builder.CreateMatterTypeFolders(tree, 16);
                builder.CreateEntityTypeFolders(tree, 16);
                Assert.Equal(new[] { "Matters", "Entities" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.IsType<MatterType>(tree.Nodes[0].Tag);
                Assert.Equal("EntitiesParent", tree.Nodes[1].Name);
                // Each type node starts with one child with empty text; CreateMatterFilterNodes
                // replaces it, leaving only the filter nodes.
                Assert.Equal("", tree.Nodes[0].Nodes[0].Text);

                builder.CreateMatterFilterNodes(tree.Nodes[0], 17);
                var all = tree.Nodes[0].Nodes[0];
                Assert.Equal(new[] { "All Matters", "My Matters" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Page size 3 over seven matters. Page 1 shows three and a "next" node; page 2
                // puts "previous" before its three and "next" after them. Page 3 shows the last
                // matter after "previous", with no "next". Each call replaces the node's children.
                builder.CreateMatterNodes(all, 3, 1, 18);
                Assert.Equal(new[] { "Acme Corp v. Beta Ltd", "Carter Estate", "Delta Merger", "next" }, texts(all));
                Assert.Equal("matters", all.LastNode.Tag);
                builder.CreateMatterNodes(all, 3, 2, 18);
                Assert.Equal(new[] { "previous", "Echo Lease Review", "Foxtrot Patent Dispute", "Gamma Employment Claim", "next" }, texts(all));
                builder.CreateMatterNodes(all, 3, 3, 18);
                Assert.Equal(new[] { "previous", "Harbor Construction Contract" }, texts(all));
                builder.CreateEntityFilterNodes(tree.Nodes[1], 17);
                // Page size 2, page 2 of the three entities: only "previous" and the third entity.
                builder.CreateEntityNodes(tree.Nodes[1].Nodes[0], 2, 2, 18);
                Assert.Equal(new[] { "previous", "Carter Family Trust" }, texts(tree.Nodes[1].Nodes[0]));
                Assert.Equal("entities", tree.Nodes[1].Nodes[0].FirstNode.Tag);

                // Size 10 fits all seven matters on one page with no paging nodes, so index 0 is
                // the first matter, M1.
                builder.CreateMatterNodes(all, 10, 1, 18);
                var acme = all.Nodes[0];
                builder.CreateMatterFolderNodes(acme, 18);
                Assert.Equal(new[] { "Archive", "Correspondence", "Pleadings" }, texts(acme));
                var pleadings = acme.Nodes[2];
                builder.CreateChildFolderNodes(pleadings, (FolderObject)pleadings.Tag, 18);
                Assert.Equal("Drafts", pleadings.Nodes[0].Text);
                // No second node with the Drafts node's Name exists anywhere in the tree, so
                // building child folders added it once.
                Assert.Equal(1, tree.Nodes.Cast<TreeNode>().Descendants().Count(n => n.Name == pleadings.Nodes[0].Name));

                // A folder under a matter and the filter node are read-only; the matter node is
                // not. findParent climbs from Drafts to the matter node.
                Assert.True(builder.isNodeReadOnly(acme.Nodes[0]));
                Assert.False(builder.isNodeReadOnly(acme));
                Assert.True(builder.isNodeReadOnly(all));
                Assert.Same(acme, builder.findParent(pleadings.Nodes[0]));
                Assert.Equal("M1", builder.findMatter(pleadings.Nodes[0]).Id);
                // The first matter under My Matters can be purged; the first under All Matters
                // cannot.
                Assert.False(builder.nodeCanPurge(acme));
                var mine = tree.Nodes[0].Nodes[1];
                builder.CreateMatterNodes(mine, 10, 1, 18);
                Assert.True(builder.nodeCanPurge(mine.Nodes[0]));
            }
        }

        private static string[] texts(TreeNode node)
        {
            return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        [Fact]
        public void ControllerAnswersWithSubFolderResults()
        {
            using (var session = new DmsSession())
            {
                var service = session.LogIn();
                var controller = new Controller(service);
                var matter = service.GetFolder("FOLD_M2");
                // Bad names throw with a message: illegal characters, a blank name, and a name of
                // 248 characters, because the limit is fewer than 248.
                Assert.Contains("Illegal characters", Assert.ThrowsAny<Exception>(() => controller.createSubFolder("a:b", matter)).Message);
                Assert.Contains("not of a legal form.", Assert.ThrowsAny<Exception>(() => controller.createSubFolder("   ", matter)).Message);
                Assert.Contains("less than 248 characters.", Assert.ThrowsAny<Exception>(() => controller.createSubFolder(new string('a', 248), matter)).Message);
                // Other refusals come back as result codes: FOLD_E3 gives the no-rights code, and
                // an unknown folder id counts as deleted.
                Assert.Equal(Controller.FAILED_NO_RIGHTS, controller.createSubFolder("Notes", service.GetFolder("FOLD_E3")));
                Assert.Equal(Controller.FAILED_DELETED, controller.createSubFolder("Notes", new FolderObject { Id = "FOLD_404" }));
                Assert.Equal(Controller.SUCCESS, controller.createSubFolder("Notes", matter));
                Assert.Equal("Notes", service.GetSubFolders(matter).Single().Name);
                // A second name that differs only in case throws InvalidNameException instead of
                // returning a code.
                Assert.Throws<InvalidNameException>(() => controller.createSubFolder("notes", matter));
                Assert.Empty(session.Handled);
            }
        }

        [Fact]
        public void SettingsFetchedByTheLoginThatA401StartsAreReturned()
        {
            using (var session = new DmsSession())
            {
                // Declared before Init so the 401 callback can capture it; it is assigned before
                // any call can fire that callback.
                IOfficeService service = null;
                // Starts with a stale token, so the first GetSettings gets a 401. Its callback
                // logs in again and fetches settings while that call is still being handled. The
                // outer call must then return those settings rather than null.
                OfficeServiceImpl.Init("stale", session.Server.BaseUrl, new ProxyParams(), "galsator-office",
                    () => { }, () => { service.Login("alice", "alice-pass"); service.GetSettings(); },
                    () => { }, () => { }, () => { }, () => { });
                service = OfficeServiceImpl.GetInstance();
                Assert.Equal("Galsator", service.GetSettings()?.SystemName);
            }
        }

        [Fact]
        public void MouseOutsideTheDocumentListIsNoHit()
        {
            // Reading Handle creates the native window. OnMouseMove is protected, so it is invoked
            // through reflection at x 5, y -4, a point above the list. The test passes if no
            // exception escapes.
            var list = new Galsator.Common.UI.AbstractDocumentList();
            Assert.NotEqual(IntPtr.Zero, list.Handle);
            typeof(Control).GetMethod("OnMouseMove", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(list, new object[] { new MouseEventArgs(MouseButtons.None, 0, 5, -4, 0) });
        }
    }
}
