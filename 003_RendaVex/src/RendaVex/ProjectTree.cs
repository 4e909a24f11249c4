/*
 * Shows the project hierarchy in a Windows Forms tree view that draws its own nodes, highlights
 * hovered and search-matched text, and accepts dropped documents. initialize must run first: it
 * takes the cache manager, projects form and document list either from the add-in's existing tree
 * or from the given form, then rebuilds the nodes through TreeBuilder. Node tags decide behaviour:
 * Matter and Entity tags resolve to their server folder, FolderObject tags are folders themselves,
 * and FileObject tags open on double-click. Drops either move documents dragged as a list or
 * upload files from disk, then reload the target node's folders and documents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Galsator.Common;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Common.UI;
using Galsator.Common.Utility;

namespace RendaVex
{
    public class ProjectTree : TreeView
    {
        /// <summary>
        /// Win32 tree view messages and the extended style bit that OnHandleCreated uses to switch
        /// on native double buffering.
        /// </summary>
        private const int TVM_SETEXTENDEDSTYLE = 0x112C;
        private const int TVM_GETEXTENDEDSTYLE = 0x112D;
        private const int TVS_EX_DOUBLEBUFFER = 0x00000004;
        /// <summary>
        /// Image list indexes handed to TreeBuilder when it creates the matter and entity type
        /// folders; both type groups share index 16.
        /// </summary>
        private const int mattersImageIndex = 16;
        private const int entitiesImageIndex = 16;
        private const int searchImageIndex = 17;
        private const int folderImageIndex = 18;
        /// <summary>
        /// Static brushes shared by every instance: Peru fills the part of a node's text that
        /// matches searchText, and LightBlue fills the whole row of the node under a drag.
        /// </summary>
        private static Brush highlightBrush = new SolidBrush(Color.Peru);
        private static Brush hoveredBrush = new SolidBrush(Color.LightBlue);
        private static TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
        private static TextFormatFlags noPaddingFlags = flags | TextFormatFlags.NoPadding;
        /// <summary>
        /// Horizontal padding in pixels; OnDrawNode uses half of it, 4 by integer division, to line
        /// the search highlight up with the drawn text.
        /// </summary>
        private static int padding = 9;
        public static string selected;

        public static List<string> expanded = new List<string>();
        private CacheManager cacheManager;
        private frmProjects projectsForm;
        private DocumentList documentListView;
        private string searchText;
        /// <summary>
        /// Set by OnDragOver to the node that will accept a drop and cleared on drag leave or drop;
        /// OnDrawNode paints it with the hover brush.
        /// </summary>
        public TreeNode hoveredNode;
        public Dictionary<string, TreeNode> searchNodes;
        private IOfficeService officeService;
        private SettingsManager settings;

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        /// <summary>
        /// Sends TVM_SETEXTENDEDSTYLE with the double-buffer bit as both mask and value once the
        /// native handle exists, so the control repaints without flicker during drags and Refresh
        /// calls.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            SendMessage(Handle, TVM_SETEXTENDEDSTYLE, (IntPtr) TVS_EX_DOUBLEBUFFER, (IntPtr) TVS_EX_DOUBLEBUFFER);
            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Uses the shared office service instance; the second constructor takes any IOfficeService
        /// and builds the settings manager from it.
        /// </summary>
        public ProjectTree() : this(OfficeServiceImpl.GetInstance())
        {
        }
        public ProjectTree(IOfficeService officeService)
        {
            this.officeService = officeService;
            settings = new SettingsManager(officeService);
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // The hover fill goes first so the search highlight and the text are painted over it.
            if (hoveredNode != null && e.Node == hoveredNode) e.Graphics.FillRectangle(hoveredBrush, e.Bounds);

            // Matching lowercases the node text but not searchText, and only the first occurrence
            // is highlighted. Example: text "Smith Matter" with searchText "matter" gives i = 6,
            // pre "Smith " and highlighted "Matter".
            if (!string.IsNullOrWhiteSpace(searchText) && e.Node.Text.ToLower().Contains(searchText))
            {
                var text = e.Node.Text;
                var bounds = e.Bounds;
                var i = text.ToLower().IndexOf(searchText);
                var pre = text.Remove(i);
                var highlighted = text.Substring(i, searchText.Length);

                // With text before the match, the highlight starts at the measured width of that
                // text minus 4; with a match at the start it begins 2 pixels into the bounds. The
                // width is measured with NoPadding so the fill covers only the matched characters.
                var start = bounds.Left + (pre.Length > 0 ? TextRenderer.MeasureText(e.Graphics, pre, Font, bounds.Size, flags).Width - padding / 2 : padding / 2 - 2);
                var width = TextRenderer.MeasureText(e.Graphics, highlighted, Font, bounds.Size, noPaddingFlags).Width;
                var rect = new Rectangle(start, bounds.Top, width, bounds.Height);

                e.Graphics.FillRectangle(highlightBrush, rect);
            }

            Int32 ampCount = e.Node.Text.Count(f => f == '&');
            Rectangle newbounds = e.Bounds;
            // The text is drawn with NoPrefix, so every '&' shows as a character; each one widens
            // the bounds by 6 pixels, so a name with two ampersands gets 12 extra pixels.
            if (ampCount > 0)
            {
                newbounds = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width + (ampCount * 6), e.Bounds.Height); //make room for extra pixels due to mnemonic
            }
            else
            {
                newbounds = e.Bounds;
            }
            TextRenderer.DrawText(e.Graphics, e.Node.Text, Font, newbounds,
                SystemColors.WindowText, Color.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

            base.OnDrawNode(e);
        }

        /// <summary>
        /// TreeBuilder decides whether the node under the cursor can take a drop; read-only nodes
        /// refuse it and lose the hover fill. Refresh repaints so the new hovered node shows at
        /// once.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            var node = GetNodeAt(PointToClient(new Point(e.X, e.Y)));

            if (new TreeBuilder(officeService).isNodeReadOnly(node))
            {
                hoveredNode = null;
                e.Effect = DragDropEffects.None;
            }
            else
            {
                hoveredNode = node;
                e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
            }

            Refresh();
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);

            hoveredNode = null;
        }

        /// <summary>
        /// Uploads one file from disk into the folder through DocumentManager, passing the path as
        /// both source and name argument; a null folder makes the call do nothing.
        /// </summary>
        private void processDocumentItem(string documentPath, FolderObject targetFolder)
        {
            if (targetFolder != null)
            {
                DocumentManager documentManager = new DocumentManager(officeService);
                
                documentManager.addToFolder(documentPath, targetFolder,documentPath);
            }
        }
        /// <summary>
        /// Maps a node to its server folder: Matter and Entity tags look up their FolderId through
        /// the service, a FolderObject tag is returned as is, and a null node or any other tag
        /// gives null.
        /// </summary>
        public FolderObject GetFolderForNode(TreeNode node)
        {
            FolderObject targetFolder = null;
            if (node != null)
            {
                dynamic tag = node.Tag;
                if (tag is Matter)
                {
                    targetFolder = officeService.GetFolder((tag as Matter).FolderId);
                }
                else if (tag is Entity)
                {
                    targetFolder = officeService.GetFolder((tag as Entity).FolderId);
                }
                else if (tag is FolderObject)
                {
                    targetFolder = tag as FolderObject;
                }
            }

            return targetFolder;
        }
        /// <summary>
        /// Loads the document list for the given node, or for the selected node when none is
        /// passed. Only files whose extension Integration accepts are shown; a missing folder or a
        /// null file list clears the view. documentListView comes from initialize, so that must run
        /// first.
        /// </summary>
        public void refreshDocumentListView(TreeNode node = null)
        {
            var targetFolder = GetFolderForNode(node ?? this.SelectedNode);
                                                    

            if (targetFolder != null && officeService.GetFiles(targetFolder) != null)
            {
                List<FileObject> documents = officeService.GetFiles(targetFolder).Where(d => Integration.isApplicableExtension(System.IO.Path.GetExtension(d.Name))).ToList();
                documentListView.loadDocuments(documents);
                
            }
            else
            {
                documentListView.Items.Clear();
            }
        }

        /// <summary>
        /// Only nodes tagged with a FileObject respond. The status is read with refresh set, so the
        /// server is queried each time rather than the cache.
        /// </summary>
        protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseDoubleClick(e);
            if (e.Node.Tag is FileObject)
            {
                FileObject file = (FileObject)e.Node.Tag;
                Status status = Version.getVersionStatus(officeService, file.Id, true);

                // The same per-file folder and file name that Version.retrieveDocument writes to,
                // so a copy already on disk can be reused.
                string documentPath = Global.SessionDocumentsPath + file.Id + "\\" + System.IO.Path.GetFileName(file.Name);
                // A file the user has checked out opens from the local copy when one exists;
                // Unversioned or None stops with a warning; any other status downloads a fresh
                // copy.
                if (status == Status.CheckedOut)
                {
                    if (!System.IO.File.Exists(documentPath))
                    {
                        documentPath = Version.retrieveDocument(this.officeService,file);
                    }
                }
                else if (status == Status.Unversioned || status == Status.None)
                {
                    Global.ShowWarning("This file could not be found in " + (this.officeService.GetSettings().SystemName ?? "System"));
                    return;
                }
                else
                {
                    documentPath = Version.retrieveDocument(this.officeService,file);
                }
                if (!string.IsNullOrWhiteSpace(documentPath))
                {
                    // OpenStyle 0 asks before checking out and 1 checks out without asking; any
                    // other value opens the file with its current status. A document held by
                    // another user opens read-only in both styles.
                    switch (UserSettings.getInstance().OpenStyle)
                    {
                        case 0:
                            if (status == Status.CheckedOutByOther)
                            {
                                MessageBox.Show("This document is checked out by a different user and will be opened in Read Only mode", "Open", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            else if (status != Status.CheckedOut)
                            {
                                if (MessageBox.Show("Would you like to check out this document before opening?", "Open", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    officeService.CheckOut(file);
                                    status = Status.CheckedOut;
                                }
                            }
                            break;

                        case 1:
                            if (status == Status.CheckedOutByOther)
                            {
                                MessageBox.Show("This document is checked out by a different user and will be opened in Read Only mode", "Open", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            else if (status != Status.CheckedOut)
                            {
                                officeService.CheckOut(file);
                                status = Status.CheckedOut;
                            }
                            break;
                    }

                    if (AddinModule.CurrentInstance.tvProject.SelectedNode != null)
                    {
                        AddinModule.CurrentInstance.frmProjects.loadDocuments(SelectedNode);
                    }
                    // The file opens read-only unless its status ended as CheckedOut, including a
                    // check-out made just above.
                    Integration.openFile(documentPath, status != Status.CheckedOut);
                }
                else
                {
                    // retrieveDocument returns an empty string when writing the file fails, which
                    // this message reports.
                    Global.ShowWarning("File is already opened by another application");
                }
            }
        }

        /// <summary>
        /// When the add-in's main tree already has a cache manager, this tree shares that tree's
        /// projects form, cache manager and document list instead of the ones on form. Either way
        /// it sorts with NodeSorter, falls back to the shared service and rebuilds the nodes.
        /// </summary>
        public void initialize(frmProjects form)
        {
            if (!(AddinModule.CurrentInstance.tvProject.cacheManager == null))
            {
                this.projectsForm = AddinModule.CurrentInstance.frmProjects;
                this.cacheManager = AddinModule.CurrentInstance.tvProject.cacheManager;
                this.documentListView = AddinModule.CurrentInstance.tvProject.documentListView;
                this.TreeViewNodeSorter = new NodeSorter();
            }
            else
            {
                this.projectsForm = form;
                this.cacheManager = form.cacheManager;
                this.documentListView = form.documentListView;
                this.TreeViewNodeSorter = new NodeSorter();
            }

            if (this.officeService == null)
            {
                officeService = OfficeServiceImpl.GetInstance();
            }

            reloadTree();
        }

        /// <summary>
        /// Reads node.Tag straight away, so a node must lie under the drop point. The target folder
        /// is resolved as in GetFolderForNode.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);

            var node = GetNodeAt(PointToClient(new Point(e.X, e.Y)));

            FolderObject targetFolder = null;
            bool doLoad = false;
            if (node.Tag is Matter)
            {
                targetFolder = officeService.GetFolder((node.Tag as Matter).FolderId);
            }
            else if (node.Tag is Entity)
            {
                targetFolder = officeService.GetFolder((node.Tag as Entity).FolderId);
            }
            else if (node.Tag is FolderObject)
            {
                targetFolder = node.Tag as FolderObject;
            }

            // Documents dragged from inside the add-in arrive under a data format whose name
            // contains the generic List type name; files dragged from disk use the FileDrop
            // format.
            var listFormat = e.Data.GetFormats().FirstOrDefault(f => f.Contains("System.Collections.Generic.List"));
            if (!string.IsNullOrWhiteSpace(listFormat))
            {
                var draggedFiles = e.Data.GetData(listFormat);

                var documents = new List<FileObject>();



                if (draggedFiles is List<FileObject>)
                {
                    bool foundError = false;
                    // A failure while collecting the dragged documents stops the loop, shows a
                    // message and reloads the selected node's documents in place of a move.
                    foreach (var file in draggedFiles as List<FileObject>)
                    {
                        try
                        {
                            documents.Add(file);
                        }
                        catch
                        {
                            foundError = true;
                            break;
                        }
                    }

                    if (foundError)
                    {
                        MessageBox.Show("One or more of the selected documents no longer exists. The folder will be refreshed. Please select from the updated list.");
                        e.Effect = DragDropEffects.None;
                        projectsForm.loadDocuments(SelectedNode);
                    }
                    else
                    {
                        // DocumentMover gets projectsForm.loadDocuments and the node to reload
                        // when it finishes, so doLoad stops the same list being loaded again at
                        // the end.
                        new DocumentMover().moveDocuments(officeService, documents, targetFolder, false, projectsForm.loadDocuments, node, true);
                        e.Effect = DragDropEffects.None;
                        doLoad = true;
                    }
                }




            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop) && targetFolder != null)
            {
                var documents = (string[])e.Data.GetData(DataFormats.FileDrop);
                // The progress step is 100 divided by the file count with integer division: four
                // files give 25 each, and more than 100 files give 0.
                frmTransferProgress frm = new frmTransferProgress("Uploading Files...", FormStartPosition.CenterScreen, 100 / documents.Length);
                foreach (var document in documents)
                {
                    frm.update(document);
                    processDocumentItem(document, targetFolder);
                    
                }
                frm.close();
            }

            // The drop target becomes the selection and its children are cleared, then the
            // projects form reloads its folders and, unless the mover already did it, its
            // documents.
            SelectedNode = node;
            SelectedNode.Nodes.Clear();
            projectsForm.loadFolders(node);
            if (doLoad == false)
                projectsForm.loadDocuments(node);
            hoveredNode = null;
        }

        /// <summary>
        /// Suspends painting while the nodes are rebuilt and sets the cache manager flag so
        /// projects are fetched again; cacheManager must be set by initialize first.
        /// </summary>
        public void reloadTree()
        {
            BeginUpdate();

            cacheManager.refreshProjects = true;

            // Load project nodes
            createTypeNodes();

            EndUpdate();
        }

        /// <summary>
        /// Checks the node, then each ancestor through recursion. Each recursive call checks the
        /// parent, so the loop runs at most once per level.
        /// </summary>
        private void checkParents(TreeNode node)
        {
            node.Checked = true;
            while (node.Parent != null && !node.Parent.Checked)
            {
                checkParents(node.Parent);
            }
        }

       
        /// <summary>
        /// Clears every node and lets TreeBuilder add the matter type folders first, then the
        /// entity type folders.
        /// </summary>
        public void createTypeNodes()
        {
            Nodes.Clear();


            var treeBuilder = new TreeBuilder(officeService);
            treeBuilder.CreateMatterTypeFolders(this, mattersImageIndex);
            treeBuilder.CreateEntityTypeFolders(this, entitiesImageIndex);
            Refresh();
        }

        /// <summary>
        ///     Helper for sorting treenodes
        /// </summary>
        public class NodeSorter : IComparer
        {
            /// <summary>
            /// Both arguments are cast with as, so they must be tree nodes.
            /// </summary>
            public int Compare(object tn1, object tn2)
            {
                var t1 = tn1 as TreeNode;
                var t2 = tn2 as TreeNode;

                var x = 0;

                // A folder on the left gives -1 and a folder on the right adds 1. Folders
                // therefore sort before other nodes, and two folders compare equal. A page's
                // "previous" node sorts first and its "next" node last.
                if (t1.Tag is FolderObject)
                    x = -1;

                if (t2.Tag is FolderObject)
                    x += 1;

                // A node named next or previous, in any case, overrides the folder result.
                // Example: "Next" against a folder gives 1 - 0 = 1, so Next sorts after it; two
                // "next" nodes give 0.
                if (t1.Text.ToLower() == "next" || t2.Text.ToLower() == "next")
                {
                    x = (t1.Text.ToLower() == "next" ? 1 : 0) - (t2.Text.ToLower() == "next" ? 1 : 0);

                }
                else if (t1.Text.ToLower() == "previous" || t2.Text.ToLower() == "previous")
                {
                    // The sign is reversed from the next case: "Previous" against any other node
                    // gives 0 - 1 = -1, so it sorts first.
                    x = (t2.Text.ToLower() == "previous" ? 1 : 0) - (t1.Text.ToLower() == "previous" ? 1 : 0);
                }

                return x;
            }
        }
        /// <summary>
        /// Helper class for natural sorting strings
        /// </summary>
        internal static class StringLogicalCompare
        {
            /// <summary>
            /// Windows natural string comparison, which treats runs of digits as numbers, so
            /// "file2" sorts before "file10".
            /// </summary>
            [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
            public static extern int StrCmpLogicalW(string psz1, string psz2);
        }
    }
}
