/*
 * Drives the add-in's Windows Forms dialogs and list controls by reading their private controls
 * and calling their private handlers through reflection. Field fetches a named control from a
 * form, Call climbs the type hierarchy to find and invoke a declared method, and Click invokes a
 * click handler. Server-backed tests open a DmsSession in a using block and point the shared
 * UserSettings singleton at its base URL. Tests then assert on what the server holds afterwards,
 * such as names, contents and versions, as well as on the form's own state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.UI;
using Xunit;

namespace RendaVex.Tests
{
    /// <summary>
    /// Same collection name as the setup tests, so xUnit never runs the two classes in parallel;
    /// both read and write the one UserSettings singleton and its settings file.
    /// </summary>
    [Collection("Galsator settings")]
    public class RendaVexFormsTests
    {
        /// <summary>
        /// Matches public and non-public instance members, so designer fields are found whatever
        /// their access modifier; static members are left out.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Returns the named field's value cast to T; a misspelt name makes GetField return null so
        /// GetValue throws NullReferenceException, and a wrong T throws InvalidCastException.
        /// </summary>
        private static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, Private).GetValue(form);
        }

        /// <summary>
        /// With DeclaredOnly each type is searched on its own, because a base class's private
        /// methods are not reachable from the derived type; the loop climbs BaseType until a type
        /// declares the method, so the most derived declaration wins, and a name declared nowhere
        /// runs type down to null.
        /// </summary>
        private static void Call(object target, string method, params object[] args)
        {
            Type type = target.GetType();
            while (type.GetMethod(method, Private | BindingFlags.DeclaredOnly) == null)
                type = type.BaseType;
            type.GetMethod(method, Private | BindingFlags.DeclaredOnly).Invoke(target, args);
        }

        private static void Click(Form form, string handler)
        {
            // Sender is null and args are EventArgs.Empty, matching the (object, EventArgs)
            // handler signature.
            Call(form, handler, null, EventArgs.Empty);
        }

        [Fact]
        public void LoginStoresTheTokenAndARefusedLoginLeavesItEmpty()
        {
            using (var session = new DmsSession())
            {
                var settings = UserSettings.getInstance();
                settings.Url = session.Server.BaseUrl;
                // Clearing the token first lets the next assertion prove a refused login writes no
                // token, rather than finding one left by an earlier test.
                settings.AccessToken = "";
                var form = new frmAuthentication(session.Service);
                Field<TextBox>(form, "userTextBox").Text = "alice";
                Field<TextBox>(form, "passwordTextBox").Text = "wrong";
                Click(form, "loginButton_Click");
                Assert.True(string.IsNullOrEmpty(settings.AccessToken));
                Assert.Equal("Invalid user name or password.", Field<Label>(form, "messageLabel").Text);

                Field<TextBox>(form, "passwordTextBox").Text = "alice-pass";
                Click(form, "loginButton_Click");
                Assert.False(string.IsNullOrEmpty(settings.AccessToken));
                Assert.Equal(DialogResult.OK, form.DialogResult);
                // A successful login must also reach disk: the settings file under
                // Global.WorkingPath contains the same token.
                Assert.Contains(settings.AccessToken, System.IO.File.ReadAllText(Global.WorkingPath + "Galsator\\settings.json"));
                // The service handed to the form is now authenticated, so asking it for the
                // current user returns the account's display name.
                Assert.Equal("Alice Archer", session.Service.GetCurrentUser().DisplayName);
            }
        }

        [Fact]
        public void SettingsSaveTheUrlAndSetTheStateFromTheConnection()
        {
            using (var session = new DmsSession())
            {
                var settings = UserSettings.getInstance();
                settings.UrlEditable = true;
                var form = new frmSettings(session.Service, true);
                var url = Field<TextBox>(form, "urlTextBox");
                // A port reported as free, so nothing answers at this URL; saving leaves the
                // add-in in its error state and the dialog without an OK result.
                url.Text = "http://127.0.0.1:" + DmsSession.FreePort() + "/nothing";
                Click(form, "saveButton_Click");
                Assert.Equal(Global.AddinState.NotInitializedOrError, Global.AddInState);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);

                url.Text = session.Server.BaseUrl;
                // Combo box index 1 is stored unchanged as OpenStyle 1.
                Field<ComboBox>(form, "openStyleComboBox").SelectedIndex = 1;
                Click(form, "saveButton_Click");
                Assert.Equal(Global.AddinState.Initialized, Global.AddInState);
                Assert.Equal(session.Server.BaseUrl, settings.Url);
                Assert.Equal(1, settings.OpenStyle);
                Assert.True(session.Service.canConnect());
            }
        }

        [Fact]
        public void VersionCommentIsNeededOnlyWhenRequired()
        {
            // Passing true requires a comment: OK starts disabled and its handler does not set an
            // OK result while the box is empty.
            var form = new frmVersion(true);
            var ok = Field<Button>(form, "okButton");
            Assert.False(ok.Enabled);
            Click(form, "okButton_Click");
            Assert.NotEqual(DialogResult.OK, form.DialogResult);
            // The spaces around the text stay in the box but are trimmed from versionText.
            Field<TextBox>(form, "commentTextBox").Text = " Fixed the dates ";
            Assert.True(ok.Enabled);
            Click(form, "okButton_Click");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal("Fixed the dates", form.versionText);

            // Without the requirement OK is enabled from the start.
            Assert.True(Field<Button>(new frmVersion(false), "okButton").Enabled);
        }

        [Fact]
        public void LabelEditRenamesOnTheServerAndReloads()
        {
            using (var session = new DmsSession())
            {
                var service = session.LogIn();
                var list = new DocumentList(service);
                // Reading Handle creates the native list control before the item is added and
                // selected.
                Assert.NotEqual(IntPtr.Zero, list.Handle);
                // The item's Tag carries the server's file object for DOCU_1, which the renamed
                // name is checked against below.
                list.Items.Add(new ListViewItem("Engagement Letter.docx") { Tag = service.GetFile("DOCU_1", false) });
                list.Items[0].Selected = true;
                var node = new TreeNode("Acme");
                TreeNode reloaded = null;
                // Arguments are no owner, a width of 150, the list, a reload callback that records
                // the node it gets, the node to reload and the service; the form is placed
                // manually and the width becomes its client width.
                var form = new frmLabelEdit(null, 150, list, n => reloaded = n, node, service);
                Assert.Equal(FormStartPosition.Manual, form.StartPosition);
                Assert.Equal(150, form.ClientSize.Width);

                var box = Field<TextBox>(form, "nameTextBox");
                Assert.Equal("Engagement Letter.docx", box.Text);
                box.Text = "Signed Engagement Letter.docx";
                // Enter in the name box commits the edit: the server's file takes the new name and
                // the callback receives the very TreeNode passed in.
                Call(form, "nameTextBox_KeyDown", box, new KeyEventArgs(Keys.Enter));
                Assert.Equal("Signed Engagement Letter.docx", service.GetFile("DOCU_1", false).Name);
                Assert.Same(node, reloaded);
            }
        }

        [Fact]
        public void SearchListsTheDocumentsWhoseNameMatches()
        {
            using (var session = new DmsSession())
            {
                var form = new frmSearch(session.LogIn(), false, () => { });
                // An uppercase query against mixed-case names, so the match ignores case; the two
                // hits come back in this order.
                Field<TextBox>(form, "searchTextBox").Text = "LETTER";
                Click(form, "searchButton_Click");
                var names = Field<ListView>(form, "resultsListView").Items.Cast<ListViewItem>().Select(i => i.Text);
                Assert.Equal(new[] { "Engagement Letter.docx", "Letter to Opposing Counsel.docx" }, names);
            }
        }

        [Fact]
        public void RecentlyViewedListsOpenedDocumentsAndThrowsWhenThereAreNone()
        {
            using (var session = new DmsSession())
            {
                var service = session.LogIn("bob", "bob-pass");
                // Before this user has opened anything the constructor throws
                // ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => new frmRecentlyViewed(service));
                // Fetching the file with its content (second argument true) makes it the only
                // entry in the list.
                service.GetFile("DOCU_7", true);
                var form = new frmRecentlyViewed(service);
                Assert.Equal("Will.docx", Field<ListView>(form, "documentsListView").Items.Cast<ListViewItem>().Single().Text);
            }
        }

        [Fact]
        public void VersionsListTheHistoryAndRestoreAnOldVersion()
        {
            using (var session = new DmsSession())
            {
                var service = session.LogIn();
                var file = service.GetFile("DOCU_5", false);
                // Bytes of version 1, compared after the restore.
                var first = service.GetFile("DOCU_5", true).Content.Content;
                service.CheckOut(file);
                // Check-out followed by check-in with new bytes and a comment creates version 2.
                service.CheckIn(new FileCheckIn { Content = new FileContent { FileId = "DOCU_5", Content = Encoding.UTF8.GetBytes("second") }, Comments = "Second draft" });

                var pane = new ListView();
                // Pane columns are appended after the form's own Version and Comment columns, as
                // the header assertion shows.
                pane.Columns.Add(new ColumnHeaderExt("File Name", 100));
                pane.Columns.Add(new ColumnHeaderExt("Author", 100));
                var node = new TreeNode();
                TreeNode reloaded = null;
                var form = new frmVersions(file, pane.Columns, n => reloaded = n, node, service);
                var versions = Field<ListView>(form, "versionsListView");
                Assert.NotEqual(IntPtr.Zero, versions.Handle);
                Assert.Equal(new[] { "Version", "Comment", "File Name", "Author" }, versions.Columns.Cast<ColumnHeader>().Select(c => c.Text));
                // Row 0 is the newest version, with its comment and the pane's column values.
                Assert.Equal(new[] { "2", "Second draft", "Statement of Claim.docx", "Alice Archer" }, versions.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

                // Row 1 is version 1; restoring it adds a third version whose bytes equal the
                // first, whose comment names the restored number, and the list reloads to three
                // rows.
                versions.Items[1].Selected = true;
                Click(form, "restoreButton_Click");
                Assert.Equal(first, service.GetFile("DOCU_5", true).Content.Content);
                Assert.Equal("Restored version 1", service.GetVersions("DOCU_5")[0].VersionComment);
                Assert.Equal(3, versions.Items.Count);
                Assert.Same(node, reloaded);
            }
        }

        /// <summary>
        /// Logs alice in, stores her token and loads the add-in into a stand-in Word, as Office does.
        /// </summary>
        private static Microsoft.Office.Interop.Word.Application ConnectWord(DmsSession session)
        {
            var settings = UserSettings.getInstance();
            settings.Url = session.Server.BaseUrl;
            // The token returned by the session's service is stored, so the add-in finds a
            // logged-in user when it connects.
            settings.AccessToken = session.Service.Login("alice", "alice-pass");
            // The folder must exist because later tests write documents into it.
            System.IO.Directory.CreateDirectory(TestHome.Folder);
            var word = new Microsoft.Office.Interop.Word.Application();
            // Connect receives a resolver that returns null for every ProgID.
            new AddinModule().Connect(word, progId => null);
            return word;
        }

        [Fact]
        public void CheckedOutListOpensTheDocumentEditable()
        {
            using (var session = new DmsSession())
            {
                var word = ConnectWord(session);
                // The add-in's singleton service is used here instead of session.Service.
                var service = Galsator.Common.Rest.Service.OfficeServiceImpl.GetInstance();
                service.CheckOut(service.GetFile("DOCU_5", false));
                var form = new frmCheckedOut(service.GetCheckedOutFiles());
                var list = Field<ListView>(form, "documentsListView");
                Assert.NotEqual(IntPtr.Zero, list.Handle);
                list.Items[0].Selected = true;
                // Activating the selected entry opens it in Word writable, because the file is
                // checked out.
                Click(form, "documentsListView_ItemActivate");
                Assert.Equal("Statement of Claim.docx", word.ActiveDocument.Name);
                Assert.False(word.ActiveDocument.ReadOnly);
            }
        }

        [Fact]
        public void SaveToSystemUploadsTheActiveDocumentAndDocumentEditRenamesIt()
        {
            using (var session = new DmsSession())
            {
                var word = ConnectWord(session);
                var path = System.IO.Path.Combine(TestHome.Folder, "Brief.docx");
                System.IO.File.WriteAllText(path, "Draft brief");
                word.Documents.Open(path);
                var service = Galsator.Common.Rest.Service.OfficeServiceImpl.GetInstance();
                var pane = new frmProjects(service);

                var form = new frmSaveToTC(service, pane);
                var tree = Field<TreeView>(form, "folderTreeView");
                // Each loadChildren call fills one level; two calls expand the tree deep enough
                // for the target folder node to exist.
                Call(form, "loadChildren", tree.Nodes[0], 1);
                Call(form, "loadChildren", tree.Nodes[0].Nodes[0], 1);
                // The third-level node with this text is the target; the upload lands in FOLD_M2,
                // as the lookup below shows.
                tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Carter Estate");
                // Name and extension are set separately and joined into the uploaded name, "Brief
                // copy" plus ".docx" giving "Brief copy.docx".
                form.fileNameTextBox.Text = "Brief copy";
                form.extensionLabel.Text = ".docx";
                Click(form, "saveButton_Click");
                var file = service.GetFiles(service.GetFolder("FOLD_M2")).Single(f => f.Name == "Brief copy.docx");
                // The uploaded bytes equal the file Word opened from disk.
                Assert.Equal(System.IO.File.ReadAllBytes(path), service.GetFile(file.Id, true).Content.Content);

                // A node tagged with the target folder is added and selected in the pane's project
                // tree before the editor is built from that tree.
                pane.tvProject.Nodes.Add(new TreeNode("Carter Estate") { Tag = service.GetFolder("FOLD_M2") });
                pane.tvProject.SelectedNode = pane.tvProject.Nodes[pane.tvProject.Nodes.Count - 1];
                var editor = new frmDocumentEdit(file, pane.tvProject, new List<Galsator.Model.FileType>(), pane, service);
                editor.nameField.Text = "Final brief.docx";
                Click(editor, "saveButton_Click");
                Assert.Equal("Final brief.docx", service.GetFile(file.Id, false).Name);
            }
        }

        [Fact]
        public void TransferProgressShowsItselfAdvancesAndCloses()
        {
            // The constructor shows the form itself, as the Visible assertion confirms.
            var form = new frmTransferProgress("Uploading Files...", FormStartPosition.CenterScreen, 40);
            Assert.True(form.Visible);
            form.update("a.docx");
            form.update("b.docx");
            form.update("c.docx");
            // Three updates fill the bar to 100 and the label keeps the last item name.
            Assert.Equal(100, Field<ProgressBar>(form, "progressBar").Value);
            Assert.Equal("c.docx", Field<Label>(form, "itemLabel").Text);
            form.close();
            // close disposes the form instead of only hiding it.
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void FieldBuilderGivesTheDisplayTextOfEachColumn()
        {
            var list = new ListView();
            foreach (var text in new[] { "File Name", "Author", "Category", "Date Created", "Date Modified", "File Size", "File Type" })
                list.Columns.Add(new ColumnHeaderExt(text, 50));
            // Size 1025 bytes is displayed as 2 KB, so sizes round up to whole kilobytes (1025 /
            // 1024 ≈ 1.001 becomes 2); the extension becomes the uppercase type DOCX.
            var file = new FileObject { Name = "Brief.docx", Author = "Alice", Size = 1025, CreatedOn = new DateTime(2024, 3, 1, 9, 5, 0) };
            var fields = new FileFieldDictionaryBuilder(file, list.Columns).Build();
            Assert.Equal("Brief.docx", fields["File Name"]);
            Assert.Equal("Alice", fields["Author"]);
            // CreatedOn is formatted as year-month-day and 24-hour hour:minute.
            Assert.Equal("2024-03-01 09:05", fields["Date Created"]);
            Assert.Equal("2 KB", fields["File Size"]);
            Assert.Equal("DOCX", fields["File Type"]);
            // Columns with no value on the file are left out of the dictionary rather than mapped
            // to empty text.
            Assert.False(fields.ContainsKey("Category") || fields.ContainsKey("Date Modified"));
        }

        [Fact]
        public void DocumentListSortsByTheClickedColumnAndRecordsIt()
        {
            var settings = UserSettings.getInstance();
            settings.SortDocColumn = 0;
            // Starting at column 0 ascending makes the first load sort by name: a, b, c.
            settings.SortDocDirection = (int)SortOrder.Ascending;
            // A null service suffices because only loading and sorting run.
            var list = new DocumentList(null);
            Assert.NotEqual(IntPtr.Zero, list.Handle);
            list.Columns.Add(new ColumnHeaderExt("File Name", 100));
            list.Columns.Add(new ColumnHeaderExt("File Size", 100));
            list.loadDocuments(new List<FileObject>
            {
                new FileObject { Name = "b.docx", Size = 100 * 1024 },
                new FileObject { Name = "c.docx", Size = 9 * 1024 },
                new FileObject { Name = "a.docx", Size = 12 * 1024 }
            });
            Func<string> order = () => string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal("a.docx,b.docx,c.docx", order());

            // A click on a new column sorts by it ascending without toggling: 9, 12 and 100 KB
            // give c, a, b, which also shows sizes compare as numbers, since as text "100 KB"
            // would come first.
            Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
            Assert.Equal("c.docx,a.docx,b.docx", order());
            Assert.Equal(1, settings.SortDocColumn);
            Assert.Equal((int)SortOrder.Ascending, settings.SortDocDirection);

            // A second click on the same column reverses the direction: b, a, c.
            Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
            Assert.Equal("b.docx,a.docx,c.docx", order());
            Assert.Equal((int)SortOrder.Descending, settings.SortDocDirection);
        }

        /// <summary>
        /// A header drag under Mono raises ColumnReordered itself, with the column's collection
        /// index as the old position; the stored order must still follow the drag.
        /// </summary>
        [Fact]
        public void DraggedColumnOrderIsStoredAndRestored()
        {
            var settings = UserSettings.getInstance();
            var list = new DocumentList(null);
            int i = 0;
            // Numbers the stored headers 0, 1, 2 in their current order and adds a matching column
            // for each, so collection index and display index start equal.
            foreach (var header in settings.ColumnHeaders.Values)
            {
                header.DisplayIndex = i++;
                list.Columns.Add(new ColumnHeaderExt(header.Text, 100));
            }
            var drag = typeof(ListView).GetMethod("ReorderColumn", BindingFlags.Instance | BindingFlags.NonPublic);
            // Columns[1] is the Author column, dragged to position 0, giving the display order
            // Author, File Name, Category.
            drag.Invoke(list, new object[] { list.Columns[1], 0, true });
            Assert.Equal(0, settings.ColumnHeaders["Author"].DisplayIndex);
            // Columns[1] still refers to Author by collection index; moving it to 2 shifts File
            // Name down to 0 and Category to 1.
            drag.Invoke(list, new object[] { list.Columns[1], 2, true });
            Assert.Equal(new[] { 0, 1, 2 }, new[] { "File Name", "Category", "Author" }.Select(t => settings.ColumnHeaders[t].DisplayIndex));

            settings.save(true);
            // Clearing the private static instance forces getInstance to reload from the saved
            // file, whose header keys come back in the stored display order.
            typeof(UserSettings).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Assert.Equal(new[] { "File Name", "Category", "Author" }, UserSettings.getInstance().ColumnHeaders.Keys.Take(3));
        }
    }
}
