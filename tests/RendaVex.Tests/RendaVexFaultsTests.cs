/*
 * Loads the add-in assembly into a Host built for Word, logged in against the local server a
 * DmsSession started. The tests drive the add-in's pane, toolbar buttons, drag and drop and
 * internal helpers. StartWord must fill in the user settings before the Host is built. Tests that
 * start a Host end with Quit, so the add-in shuts down before the session disposes its server.
 * Members that are not public are reached by name through Call and Version. Modal dialogs opened
 * during an action are answered from Application.Idle by Answer, so the action can return.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Common.UI;
using OfficeHost;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace RendaVex.Tests
{
    /// <summary>
    /// The first commit's slips that stopped the pane, check-in, the checked-out list and entity
    /// folders, each followed through the add-in as the stand-in Word host loads it.
    /// </summary>
    [Collection("Galsator settings")]
    public class RendaVexFaultsTests
    {
        /// <summary>
        /// Covers public and non-public, static and instance members, so lookups reach the add-in's
        /// private handlers and internal helpers.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Picks the one method with the given name and parameter count whose parameters accept
        /// each argument; a null argument matches any parameter type. Single throws if no method,
        /// or more than one, fits. The inner exception is rethrown so Assert.Throws sees the
        /// add-in's own exception type, not the reflection wrapper.
        /// </summary>
        private static object Call(Type type, object target, string method, params object[] args)
        {
            try
            {
                return type.GetMethods(Any).Single(m => m.Name == method && m.GetParameters().Length == args.Length &&
                    m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(x => x)).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// The Version type is looked up by name in the add-in assembly; the target is null, so
        /// only its static methods can be called this way.
        /// </summary>
        private static object Version(string method, params object[] args)
        {
            return Call(typeof(AddinModule).Assembly.GetType("RendaVex.Version"), null, method, args);
        }

        /// <summary>
        /// Depth-first walk that yields each matching control at any nesting level, a parent before
        /// its own children.
        /// </summary>
        private static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T) yield return (T)c;
                foreach (var inner in All<T>(c)) yield return inner;
            }
        }

        /// <summary>
        /// Word loads the add-in with alice's stored token and the stand-in server's address.
        /// </summary>
        private static Host StartWord(DmsSession session)
        {
            // UserSettings is process-wide, so the server URL and the token from a fresh login
            // must be in place before the Host is built and loads the add-in.
            var settings = UserSettings.getInstance();
            settings.Url = session.Server.BaseUrl;
            settings.AccessToken = session.Service.Login("alice", "alice-pass");
            return new Host("word", typeof(AddinModule).Assembly);
        }

        /// <summary>
        /// Closes every document; the host then shuts the add-in down.
        /// </summary>
        private static void Quit(Host host)
        {
            var word = (Word.Application)host.Application;
            // With no document open, closing documents cannot end the host, so shutdown is begun
            // directly.
            if (word.Documents.Count == 0)
            {
                host.Module.BeginShutdown();
                return;
            }
            // Each Close removes one document. Application.Run then pumps the host's message loop
            // until its context ends.
            while (word.Documents.Count > 0)
                host.Close();
            Application.Run(host.Context);
        }

        private static string NewDocument(string name)
        {
            // Each file gets its own GUID-named folder, so two files with the same name, such as
            // two copies of Statement of Claim.docx, can exist in one run.
            var folder = Path.Combine(TestHome.Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, "");
            return path;
        }

        /// <summary>
        /// Runs act, answering the modal dialog of type T that it shows.
        /// </summary>
        private static void Answer<T>(Action act, Action<T> answer) where T : Form
        {
            // The handler does nothing until a visible modal T is open. It then unsubscribes
            // before answering, so it answers one dialog only. act blocks while the dialog runs
            // its own loop, and that loop raises the idle events. The finally unhooks the handler
            // when no dialog ever appeared.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
                if (form == null) return;
                Application.Idle -= idle;
                answer(form);
            };
            Application.Idle += idle;
            try
            {
                act();
            }
            finally
            {
                Application.Idle -= idle;
            }
        }

        private static ToolStripButton CheckInButton(Host host)
        {
            var form = ((Word.Application)host.Application).ActiveDocument.ActiveWindow.Form;
            // The button is found by its text on the active window's form; Single fails if there
            // is none or more than one.
            return All<ToolStrip>(form).SelectMany(t => t.Items.OfType<ToolStripButton>()).Single(b => b.Text == "Check In");
        }

        [Fact]
        public void PaneLoadsTheTreeAfterLogin()
        {
            using (var session = new DmsSession())
            {
                var host = StartWord(session);
                host.Open(NewDocument("notes.docx"));
                var pane = AddinModule.CurrentInstance.frmProjects;

                // With the token StartWord stored, opening a document leaves the pane's tree
                // enabled and filled.
                Assert.True(pane.tvProject.Enabled);
                Assert.NotEmpty(pane.tvProject.Nodes);
                Quit(host);
            }
        }

        [Fact]
        public void StatusTellsOwnCheckOutsSoCheckInRunsAndCleanUpKeepsThem()
        {
            using (var session = new DmsSession())
            {
                var host = StartWord(session);
                var service = OfficeServiceImpl.GetInstance();
                // DOCU_4 is held by another seeded user, so it reads CheckedOutByOther; an id the
                // server lacks reads Unversioned.
                Assert.Equal(Status.CheckedOutByOther, Version("getVersionStatus", service, "DOCU_4", true));
                Assert.Equal(Status.Unversioned, Version("getVersionStatus", service, "DOCU_404", true));
                service.CheckOut(service.GetFile("DOCU_1", false));
                // The files are fetched after the check-out, so DOCU_1 is cached as the user's own
                // check-out and DOCU_2 as versioned but free. For DOCU_1, both flag values then
                // give CheckedOut.
                Version("cacheStatus", new List<FileObject> { service.GetFile("DOCU_1", false), service.GetFile("DOCU_2", false) });
                Assert.Equal(Status.CheckedOut, Version("getVersionStatus", service, "DOCU_1", false));
                Assert.Equal(Status.Versioned, Version("getVersionStatus", service, "DOCU_2", false));
                Assert.Equal(Status.CheckedOut, Version("getVersionStatus", service, "DOCU_1", true));

                var path = (string)Version("retrieveDocument", service, "DOCU_1");
                var free = (string)Version("retrieveDocument", service, "DOCU_2");
                // cleanUp deletes the retrieved copy of the free document but keeps the copy of
                // the one still checked out.
                Version("cleanUp", service);
                Assert.True(File.Exists(path));
                Assert.False(File.Exists(free));

                host.Open(path);
                Assert.True(CheckInButton(host).Enabled);
                // The Check In button opens frmVersion modally. The answer fills its single text
                // box and presses OK, which checks the document in with that comment.
                Answer<frmVersion>(CheckInButton(host).PerformClick, dialog =>
                {
                    All<TextBox>(dialog).Single().Text = "Signed copy";
                    All<Button>(dialog).Single(b => b.Text == "OK").PerformClick();
                });

                Assert.Null(service.GetFile("DOCU_1", false).CheckedOutBy);
                Assert.Equal("Signed copy", service.GetVersions("DOCU_1").First().VersionComment);
                // Once the document is checked in, the button is disabled for it.
                Assert.False(CheckInButton(host).Enabled);
                Quit(host);
            }
        }

        [Fact]
        public void CheckedOutListHoldsTheUsersCheckOutsAndMatchesTheirNames()
        {
            using (var session = new DmsSession())
            {
                var service = session.LogIn();
                service.CheckOut(service.GetFile("DOCU_5", false));

                var listed = (List<FileObject>)Version("getCheckedOutDocuments", service);
                // Only the user's own check-outs are listed: DOCU_4, held by another user, is
                // absent.
                Assert.Equal(new[] { "DOCU_5" }, listed.Select(f => f.Id));
                // Matching is by file name alone: a new local file in an unrelated folder, bearing
                // DOCU_5's name, yields DOCU_5's id.
                Assert.Equal("DOCU_5", Version("checkForMatchingFilename", service, NewDocument("Statement of Claim.docx")));
            }
        }

        [Fact]
        public void AddinStartCreatesTheIntegrationAndItsWorkingFolders()
        {
            using (var session = new DmsSession())
            {
                // A started Office process has no Integration yet; earlier tests here made one.
                var integration = typeof(AddinModule).Assembly.GetType("RendaVex.Integration");
                integration.GetField("instance", Any).SetValue(null, null);
                // The working folder is removed as well, so the folder check below passes only if
                // starting the add-in recreated it.
                if (Directory.Exists(Global.WorkingPath))
                    Directory.Delete(Global.WorkingPath, true);

                var host = StartWord(session);

                Assert.NotNull(Call(integration, null, "getInstance"));
                Assert.Same(host.Application, TCDataStore.applicationWord);
                // WorkingPath is joined to the folder name by plain concatenation, so it is
                // expected to end with a path separator.
                Assert.True(Directory.Exists(Global.WorkingPath + "Galsator"));
                Quit(host);
            }
        }

        [Fact]
        public void VersionHistoryIsEnabledAgainWhenOneDocumentIsSelected()
        {
            using (var session = new DmsSession())
            {
                var host = StartWord(session);
                host.Open(NewDocument("history.docx"));
                var pane = AddinModule.CurrentInstance.frmProjects;
                var history = pane.cmsDocumentListview.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "View Document Version History");
                var item = pane.documentListView.Items.Add("Engagement Letter.docx");
                item.Tag = OfficeServiceImpl.GetInstance().GetFile("DOCU_1", false);

                // The Opening handler is called directly, as the menu would call it: with nothing
                // selected the history item is disabled, and with one item selected it is enabled.
                Call(typeof(frmProjects), pane, "cmsDocumentListview_Opening", pane.cmsDocumentListview, new CancelEventArgs());
                Assert.False(history.Enabled);
                item.Selected = true;
                Call(typeof(frmProjects), pane, "cmsDocumentListview_Opening", pane.cmsDocumentListview, new CancelEventArgs());
                Assert.True(history.Enabled);
                Quit(host);
            }
        }

        [Fact]
        public void EntityNodeTakesSubFoldersAndPastedDocuments()
        {
            using (var session = new DmsSession())
            {
                var host = StartWord(session);
                host.Open(NewDocument("entity.docx"));
                var pane = AddinModule.CurrentInstance.frmProjects;
                var service = OfficeServiceImpl.GetInstance();
                // The hand-made node is tagged with the entity itself rather than a folder; the
                // checks below look in the folder named by its FolderId.
                var entity = service.GetEntities(service.GetEntityFilters().Single(), 10, 1).Items.Single(e => e.Name == "Acme Corp");
                var node = pane.tvProject.Nodes.Add("Acme Corp");
                node.Tag = entity;
                pane.tvProject.SelectedNode = node;

                pane.copiedFiles.Add(service.GetFile("DOCU_1", false));
                // Ctrl+V in the document list pastes copiedFiles into the selected entity node.
                Call(typeof(frmProjects), pane, "documentListView_OnKeyDown", pane.documentListView, new KeyEventArgs(Keys.Control | Keys.V));
                // The new-folder dialog is a plain Form: the name is typed into its only text box,
                // then its first OK button is pressed.
                Answer<Form>(() => Call(typeof(frmProjects), pane, "createNewFolderStripMenuItem_Click", null, EventArgs.Empty), dialog =>
                {
                    All<TextBox>(dialog).Single().Text = "Minutes";
                    All<Button>(dialog).First(b => b.Text == "OK").PerformClick();
                });

                var folder = service.GetFolder(entity.FolderId);
                Assert.Contains("Engagement Letter.docx", service.GetFiles(folder).Select(f => f.Name));
                Assert.Contains("Minutes", service.GetSubFolders(folder).Select(f => f.Name));
                Quit(host);
            }
        }

        /// <summary>
        /// Files dropped from outside on a folder node are uploaded to it; documents dragged from
        /// the list are moved there.
        /// </summary>
        [Fact]
        public void DropOnAFolderUploadsFilesAndMovesDocuments()
        {
            using (var session = new DmsSession())
            {
                var host = StartWord(session);
                host.Open(NewDocument("drop.docx"));
                var tree = AddinModule.CurrentInstance.frmProjects.tvProject;
                var service = OfficeServiceImpl.GetInstance();
                var drafts = service.GetFolder("FOLD_M1_P_D");
                var node = tree.Nodes.Add("Drafts");
                node.Tag = drafts;
                Action<IDataObject> drop = data =>
                {
                    // Two pixels inside the node's bounds, converted to screen coordinates,
                    // because DragEventArgs carries screen positions.
                    var at = tree.PointToScreen(new System.Drawing.Point(node.Bounds.X + 2, node.Bounds.Y + 2));
                    Call(typeof(ProjectTree), tree, "OnDragDrop", new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.Copy));
                };

                drop(new DataObject(DataFormats.FileDrop, new[] { NewDocument("Witness Statement.docx") }));
                var dragged = new DataObject();
                // SetData without a format stores the list under its type's full name, the form in
                // which documents dragged from the list are passed.
                dragged.SetData(new List<FileObject> { service.GetFile("DOCU_1", false) });
                drop(dragged);

                Assert.Contains("Witness Statement.docx", service.GetFiles(drafts).Select(f => f.Name));
                // The dragged document's own folder id changed, so it was moved, not copied.
                Assert.Equal("FOLD_M1_P_D", service.GetFile("DOCU_1", false).FolderId);
                Quit(host);
            }
        }

        /// <summary>
        /// A file the server refuses is reported with its reason; the files after it are still
        /// uploaded and the progress window closes.
        /// </summary>
        [Fact]
        public void DropReportsARefusedFileAndUploadsTheRest()
        {
            using (var session = new DmsSession())
            {
                var host = StartWord(session);
                host.Open(NewDocument("refused.docx"));
                var tree = AddinModule.CurrentInstance.frmProjects.tvProject;
                var pleadings = OfficeServiceImpl.GetInstance().GetFolder("FOLD_M1_P");
                var node = tree.Nodes.Add("Pleadings");
                node.Tag = pleadings;
                var at = tree.PointToScreen(new System.Drawing.Point(node.Bounds.X + 2, node.Bounds.Y + 2));
                // A Statement of Claim.docx already exists in Pleadings, so the first file is
                // refused; Defence.docx comes after it and must still be uploaded.
                var files = new DataObject(DataFormats.FileDrop, new[] { NewDocument("Statement of Claim.docx"), NewDocument("Defence.docx") });
                string shown = null;
                Answer<Form>(() => Call(typeof(ProjectTree), tree, "OnDragDrop", new DragEventArgs(files, 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.Copy)),
                    box =>
                    {
                        // Mono's message box keeps its text in this field.
                        shown = box.Text + ": " + box.GetType().GetField("msgbox_text", Any).GetValue(box);
                        box.Close();
                    });

                // shown joins the box's caption and text as "caption: text", so the caption here
                // is "Error".
                Assert.StartsWith("Error: A file named Statement of Claim.docx already exists", shown);
                Assert.Contains("Defence.docx", OfficeServiceImpl.GetInstance().GetFiles(pleadings).Select(f => f.Name));
                // No frmTransferProgress is left open after the refusal.
                Assert.Empty(Application.OpenForms.OfType<frmTransferProgress>());
                Quit(host);
            }
        }

        /// <summary>
        /// Opening a local file named as one of the user's check-outs offers to link it to that
        /// document; the opened file, not the one before it, is the one offered.
        /// </summary>
        [Fact]
        public void OpeningAFileNamedAsACheckOutOffersToAssociateIt()
        {
            using (var session = new DmsSession())
            {
                var host = StartWord(session);
                var service = OfficeServiceImpl.GetInstance();
                service.CheckOut(service.GetFile("DOCU_5", false));
                string offer = null;
                // Opening the file raises a Yes/No box captioned "Filename match". Yes links the
                // open document to DOCU_5, which then becomes the current document's key.
                Answer<Form>(() => host.Open(NewDocument("Statement of Claim.docx")), box =>
                {
                    offer = box.Text;
                    All<Button>(box).Single(b => b.Text == "Yes").PerformClick();
                });

                Assert.Equal("Filename match", offer);
                Assert.Equal("DOCU_5", Call(typeof(AddinModule).Assembly.GetType("RendaVex.Integration"), null, "getUniqueKeyForCurrentDocument"));
                Quit(host);
            }
        }

        /// <summary>
        /// Word gives back the backslash path the add-in opened, so Save finds the session folder in it.
        /// </summary>
        [Fact]
        public void SaveUploadsAnEditedSessionDocumentWhenVersioningIsOff()
        {
            // With versioning off in the seed, the content check below shows that Save writes the
            // edited text to DOCU_1 itself.
            using (var session = new DmsSession(seed => seed["Settings"]["VersionsEnabled"] = false))
            {
                var host = StartWord(session);
                var service = OfficeServiceImpl.GetInstance();
                host.Open((string)Version("retrieveDocument", service, "DOCU_1"));
                var word = (Word.Application)host.Application;
                word.Selection.InsertAfter("Signed.");
                var form = word.ActiveDocument.ActiveWindow.Form;
                var save = All<ToolStrip>(form).SelectMany(t => t.Items.OfType<ToolStripButton>()).Single(b => b.Text == "Save to Galsator");
                // The save dialog is only closed, and the upload of the edited text still takes
                // place.
                Answer<frmSaveToTC>(save.PerformClick, dialog => dialog.Close());

                Assert.Contains("Signed.", System.Text.Encoding.UTF8.GetString(service.GetFile("DOCU_1", true).Content.Content));
                Quit(host);
            }
        }

        /// <summary>
        /// The pane's form sits inside the pane's border, so the width it saves is the pane's own.
        /// </summary>
        [Fact]
        public void PaneWidthSavedIsThePanesWidth()
        {
            using (var session = new DmsSession())
            {
                var host = StartWord(session);
                host.Open(NewDocument("wide.docx"));
                var pane = (ObroVik.MSO.ADXTaskPane)typeof(AddinModule).GetField("moduleProjects", Any).GetValue(AddinModule.CurrentInstance);
                // Two widths in a row: the saved value must follow the last one, 400, not the
                // first.
                pane.Width = 380;
                pane.Width = 400;

                Assert.Equal(400, frmProjects.paneWidth);
                Quit(host);
            }
        }

        /// <summary>
        /// A document is saved under its extensionless name; one the server no longer holds gives
        /// the deleted-file message.
        /// </summary>
        [Fact]
        public void RetrieveSavesExtensionlessNamesAndReportsDeletedFiles()
        {
            using (var session = new DmsSession())
            {
                var host = StartWord(session);
                var service = OfficeServiceImpl.GetInstance();
                // After the rename, the name has no extension, so the retrieved file's path ends
                // in the bare name.
                service.RenameFile("DOCU_2", "Notes");
                var path = (string)Version("retrieveDocument", service, "DOCU_2");
                Assert.True(File.Exists(path) && path.EndsWith("Notes"));

                string shown = null;
                // For an id the server lacks, a message box appears and retrieveDocument returns
                // an empty string.
                Answer<Form>(() => path = (string)Version("retrieveDocument", service, "DOCU_404"), box =>
                {
                    shown = (string)box.GetType().GetField("msgbox_text", Any).GetValue(box);
                    box.Close();
                });
                Assert.Equal("", path);
                Assert.StartsWith("This file may have been deleted", shown);
                Quit(host);
            }
        }

        [Fact]
        public void NoActiveDocumentHasAnEmptyKey()
        {
            using (var session = new DmsSession())
            {
                var host = StartWord(session);
                // With no document open, the current document's key is an empty string rather than
                // null.
                Assert.Equal("", Call(typeof(AddinModule).Assembly.GetType("RendaVex.Integration"), null, "getUniqueKeyForCurrentDocument"));
                Quit(host);
            }
        }

        [Fact]
        public void PagingNodesSortPreviousFirstAndNextLastFromEitherSide()
        {
            var sorter = new ProjectTree.NodeSorter();
            var matter = new TreeNode("Smith v Jones") { Tag = new Matter() };
            var next = new TreeNode("next");
            var previous = new TreeNode("previous");

            // Both argument orders are checked, so "next" sorts after a matter and "previous"
            // before it whichever side each is on.
            Assert.True(sorter.Compare(next, matter) > 0 && sorter.Compare(matter, next) < 0);
            Assert.True(sorter.Compare(previous, matter) < 0 && sorter.Compare(matter, previous) > 0);
        }

        [Fact]
        public void DeletedStoreIsReadFromItsOwnFile()
        {
            var store = TCDataStore.getInstance();
            var deleted = NewDocument("deleted.txt");
            File.WriteAllText(deleted, "DOCU_7\n");
            // The store's file locations are private fields. They are pointed at files in the
            // temporary folder, so loadDeletedStore reads a file holding only DOCU_7.
            typeof(TCDataStore).GetField("deletedStoreLocation", Any).SetValue(store, deleted);
            typeof(TCDataStore).GetField("dataStoreLocation", Any).SetValue(store, NewDocument("index.txt"));
            store.loadDeletedStore();

            Assert.True(store.isDeleted("DOCU_7"));
        }
    }
}
