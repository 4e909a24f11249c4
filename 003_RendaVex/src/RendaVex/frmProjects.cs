/*
 * Runs a task pane with a tree of matter types, entities, filters, matters and folders, loaded as
 * needed, above a list of the selected folder's documents. It offers folder creation and removal,
 * plus delete, cut/copy/paste, save to disk, drag-out, metadata editing and version history for
 * documents. Expanding a node clears its children and calls loadFolders, which has TreeBuilder
 * rebuild them by the node's Tag type and then fills the list through loadDocuments and
 * populateDocumentPanel. Context-menu handlers use state recorded earlier: mouseLocation when the
 * document menu opens, eMouse on each list click, and rightClickNode, copiedFiles and cutAction
 * between commands. refresh clears the service's cached matters, entities and settings and
 * rebuilds the tree and columns, and Load does the one-time setup only while the add-in is
 * connected.
 */
#region

using Galsator.Common;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Common.UI;
using Galsator.Common.Utility;
using Galsator.Model;
using Galsator.Rest.Proxy;
using RendaVex.Properties;
using SolsaRio.Manager;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using static Galsator.Common.Helpers.Global.AddinState;
using static SolsaRio.Manager.FolderManager.CreateSubFolder;
using MatterType = Galsator.Common.Rest.Model.MatterType;
using BorderStyle = System.Windows.Forms.BorderStyle;
using Filter = Galsator.Common.Rest.Model.Filter;


#endregion

namespace RendaVex
{
    /// <summary>
    /// Custom task pane hosting the project tree and the document list; most of its work is done by
    /// event handlers wired in InitializeComponent.
    /// </summary>
    public class frmProjects : ObroVik.MSO.ADXCustomTaskPane
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(frmProjects));
        /// <summary>
        /// Set once frmProjects_Load or nothing else has completed setup while connected; refresh
        /// checks it to decide whether the service, tree builder and tree still need initializing.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Shared cache singleton, fetched again in Load so the field holds the instance current
        /// when the pane first connects.
        /// </summary>
        public CacheManager cacheManager;

        /// <summary>
        /// Native uxtheme call; Load passes "explorer" for the tree's handle so the tree takes the
        /// Explorer visual style.
        /// </summary>
        [DllImport("uxtheme.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern int SetWindowTheme(IntPtr hWnd, string appName,
            string partList);

        /// <summary>
        /// Width other code can read for this pane, set from SizeChanged as the pane width plus
        /// frmModuleOffset.
        /// </summary>
        public static int paneWidth { get; private set; }

        /// <summary>
        /// Parameterless form used by the hosting framework; it delegates to the main constructor
        /// with the service singleton.
        /// </summary>
        public frmProjects() : this(OfficeServiceImpl.GetInstance())
        {
        }

        /// <summary>
        /// Maps a lower-cased file extension to an index in iconImageList, so 9 is "ppt.gif", 6
        /// "icon_file_xls16.gif", 5 "email.gif", 7 "icon_file_image.gif", 8 "pdf.gif", 10
        /// "txt.gif", 11 "word.gif" and 12 "xml.gif". Both ".html" and ".xml" share index 12. An
        /// extension not listed here falls back to index 0, "document.png", in
        /// populateDocumentPanel.
        /// </summary>
        public static Dictionary<string, int> extensionIndex = new Dictionary<string, int>
        {
            {".pptx", 9},
            {".ppt", 9},
            {".odp", 9},

            {".xlsx", 6},
            {".xls", 6},
            {".ods", 6},
            {".csv", 6},

            {".eml", 5},
            {".msg", 5},

            {".img", 7},
            {".png", 7},
            {".jpeg", 7},
            {".jpg", 7},
            {".gif", 7},
            {".tiff", 7},
            {".raw", 7},
            {".bmp", 7},

            {".pdf", 8},

            {".txt", 10},
            {".html", 12},

            {".doc", 11},
            {".docx", 11},
            {".odt", 11},
            {".rtf", 11},

            {".xml", 12}
        };

        private const string searchBoxWatermark = "Search projects";

        /// <summary>
        /// Last mouse click on the document list, stored by documentListView_MouseClick and
        /// hit-tested in BeforeLabelEdit to find the clicked cell.
        /// </summary>
        public MouseEventArgs eMouse;
        /// <summary>
        /// Screen position of the pointer when the document context menu opened; the menu handlers
        /// test it against each control's screen rectangle to tell which control the menu was
        /// opened over.
        /// </summary>
        private Point mouseLocation;
        /// <summary>
        /// A tree node holding a FileObject that cut, copy, delete and save act on instead of the
        /// list selection. Each of those commands sets it back to null once it has used it.
        /// </summary>
        public TreeNode rightClickNode;
        /// <summary>
        /// Whether the files in copiedFiles were cut rather than copied; passed to DocumentMover on
        /// paste.
        /// </summary>
        private bool cutAction;
        /// <summary>
        /// Tree node selected at the time of the last cut or copy.
        /// </summary>
        private TreeNode previous;
        private TreeBuilder treeBuilder;
        private IOfficeService officeService;
        /// <summary>
        /// Counts SizeChanged events only up to one, so the first event is ignored and every later
        /// one updates paneWidth.
        /// </summary>
        private int sizeChangeCount;
        public string currentProjectID = String.Empty;
        private string ext = string.Empty;
        /// <summary>
        /// Indexes into iconImageList: 16 is "project.png", 17 "search.png" and 18 "folder.png".
        /// </summary>
        private const int projectImageIndex = 16;
        private const int entityImageIndex = 16;
        private const int folderImageIndex = 18;
        private const int filterImageIndex = 17;
        /// <summary>
        /// Number of matters or entities requested per page, read from user settings in the
        /// constructor.
        /// </summary>
        private int pageSize;

        /// <summary>
        /// Files held for the next paste. Each cut or copy replaces the list's contents rather than
        /// adding to it.
        /// </summary>
        public List<FileObject> copiedFiles = new List<FileObject>();
        /// <summary>
        /// Added to Width to give paneWidth; a 300-pixel pane reports 306.
        /// </summary>
        private readonly int frmModuleOffset = 6;
        /// <summary>
        /// One-based page of matters or entities shown under a filter node; reset to 1 when a
        /// filter is loaded and moved by the "next" and "previous" nodes.
        /// </summary>
        private int currentPage = 1;

        private IContainer components;
        private ToolStrip projectToolStrip;
        private ImageList iconImageList;
        private ToolStripButton cbRefresh;
        private ToolStripSeparator projectToolStripSeparator1;
        private ToolStripButton cbHelp;
        private ToolStripButton cbSearch;
        private ToolStripMenuItem createNewFolderStripMenuItem;
        private ToolStripMenuItem deleteStripMenuItem;
        private ToolStripMenuItem cutStripMenuItem;
        private ToolStripMenuItem saveStripMenuItem;
        private ToolStripLabel loadingLabel;
        private ToolStripSeparator projectToolStripSeparator3;
        private SplitContainer splitContainer1;
        private FolderBrowserDialog folderBrowserDialog1;
        private TableLayoutPanel projectTableLayoutPanel;
        public ContextMenuStrip cmsDocumentListview;
        public DocumentList documentListView;
        public ContextMenuStrip cmsTeamConnect;
        public ProjectTree tvProject;
        private ToolStripButton cbVersion;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem editDocumentMetadataToolStripMenuItem;
        private ToolStripMenuItem viewDocumentVersionHistoryToolStripMenuItem;
        private ImageList stateIconImageList;
        private ToolStripMenuItem removeFolderToolStripMenuItem;

        /// <summary>
        /// Builds the controls before reading tvProject, then registers this pane and its tree on
        /// the add-in module. Each of the two is set only if still null, so the first pane created
        /// keeps both slots.
        /// </summary>
        public frmProjects(IOfficeService officeService)
        {
            this.officeService = officeService;
            treeBuilder = new TreeBuilder(officeService);
            cacheManager = CacheManager.getInstance();
            // Must run before tvProject is handed to AddinModule below, since InitializeComponent
            // creates the tree.
            InitializeComponent();
            var userSettings = UserSettings.getInstance();
            pageSize = userSettings.PageSize;
            if (AddinModule.CurrentInstance.tvProject == null)
            {
                AddinModule.CurrentInstance.tvProject = this.tvProject;
            }

            if (AddinModule.CurrentInstance.frmProjects == null)
            {
                AddinModule.CurrentInstance.frmProjects = this;
            }
        }

        /// <summary>
        /// Keeps ProjectTree.expanded in step with the tree so loadNode does not re-expand a node
        /// the user collapsed, and selects the collapsed node.
        /// </summary>
        private void tvProject_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            //check if the node is actually in the expanded list
            if (ProjectTree.expanded.Contains(e.Node.Name))
            {
                ProjectTree.expanded.Remove(e.Node.Name);
            }

            tvProject.SelectedNode = e.Node;
        }

        /// <summary>
        /// Defaults to the tree's current selection and does nothing when there is none.
        /// Control.Invoke runs loadFolders on the control's UI thread and waits for it to finish.
        /// </summary>
        private void loaderFunction(TreeNode selectedNode = null)
        {
            if (selectedNode == null)
            {
                selectedNode = tvProject.SelectedNode;
            }

            if (selectedNode != null)
            {
                Invoke(new LoadFoldersDelegate(loadFolders), selectedNode);
            }
        }

        public delegate void LoadFoldersDelegate(TreeNode selectedNode);

        public delegate void LoadProjectDocumentFoldersDelegate(TreeNode node, string projectKey, string id);

        /// <summary>
        /// Fills in a node's children if it has none yet, choosing the TreeBuilder call from the
        /// Tag type, then shows the node's documents. Children count as missing when there are none
        /// or the first child has empty text.
        /// </summary>
        public void loadFolders(TreeNode selectedNode)
        {
            log.Debug("selectedNode is null: " + (selectedNode == null));
            log.Debug("selectedNode.Tag is null: " + (selectedNode.Tag == null));
            // Only the selected node is loaded; tvProject_AfterExpand selects the node before
            // calling in so expansion always passes this test.
            if (selectedNode.IsSelected)
            {
                if (selectedNode.Nodes.Count <= 0 ||
                    (selectedNode.Nodes.Count > 0 && selectedNode.Nodes[0].Text == ""))
                {
                    // With several filters, all are shown as children. With one filter, the page
                    // is reset, the filter node is added, and that node (the last child) is
                    // expanded, which loads its matters through AfterExpand. With none, nothing is
                    // added.
                    if (selectedNode.Tag is MatterType)
                    {
                        var matterTypeList = officeService.GetMatterTypes();
                        var filterList = new List<Filter>();
                        if (matterTypeList.Count > 0)
                        {
                            // Only the first matter type's filters are fetched to decide how many
                            // filter nodes to expect.
                            filterList = officeService.GetMatterFilters(matterTypeList[0]);
                        }
                        else
                        {
                            log.Debug("Matter Types List doesn't have any elements");
                        }

                        if (filterList.Count > 1)
                        {
                            treeBuilder.CreateMatterFilterNodes(selectedNode, filterImageIndex);
                        }
                        else if (filterList.Count == 1)
                        {
                            currentPage = 1;
                            treeBuilder.CreateMatterFilterNodes(selectedNode, filterImageIndex);
                            var matterFilterNode = selectedNode.LastNode;
                            if (matterFilterNode.Text != null)
                            {
                                matterFilterNode.Expand();
                            }
                        }
                        else
                        {
                            log.Debug("Matter Filters List doesn't have any elements");
                        }
                    }

                    else if (selectedNode.Tag is Filter)
                    {
                        currentPage = 1;
                        // A filter under the "EntitiesParent" node pages entities; any other
                        // filter pages matters. Both start at page 1.
                        if (selectedNode.Parent.Name.Equals("EntitiesParent"))
                        {
                            treeBuilder.CreateEntityNodes(selectedNode, pageSize, currentPage, folderImageIndex);
                        }
                        else
                        {
                            treeBuilder.CreateMatterNodes(selectedNode, pageSize, currentPage, folderImageIndex);
                        }
                    }

                    else if (selectedNode.Tag is Matter)
                    {
                        treeBuilder.CreateMatterFolderNodes(selectedNode, folderImageIndex);
                    }

                    else if (selectedNode.Tag is Entity)
                    {
                        treeBuilder.CreateEntityFolderNodes(selectedNode, folderImageIndex);
                    }

                    else if (selectedNode.Tag is FolderObject)
                    {
                        FolderObject folder = (FolderObject)selectedNode.Tag;
                        treeBuilder.CreateChildFolderNodes(selectedNode, folder, folderImageIndex);
                    }

                    else if (selectedNode.Name.Equals("EntitiesParent"))
                    {
                        var filterList = officeService.GetEntityFilters();
                        if (filterList.Count > 1)
                        {
                            treeBuilder.CreateEntityFilterNodes(selectedNode, filterImageIndex);
                        }
                        else if (filterList.Count == 1)
                        {
                            currentPage = 1;
                            treeBuilder.CreateEntityFilterNodes(selectedNode, filterImageIndex);
                            var entityFilterNode = selectedNode.LastNode;
                            if (entityFilterNode.Text != null)
                            {
                                entityFilterNode.Expand();
                            }
                        }
                        else
                        {
                            log.Debug("Entity filters does not contain any data");
                        }
                    }
                }

                // Runs whether or not children were rebuilt, so the document list always follows
                // the selected node.
                loadDocuments(selectedNode);
            }
        }

        /// <summary>
        /// Resolves the node to a folder and lists it. A Matter or Entity is fetched by its
        /// FolderId, and a FolderObject tag is used as it is. Any other tag, or a fetch that
        /// returns null, leaves the list unchanged.
        /// </summary>
        public void loadDocuments(TreeNode node)
        {
            if (node.Tag is Matter || node.Tag is Entity ||
                node.Tag is FolderObject)
            {
                FolderObject folderObject = null;
                if (node.Tag is Matter)
                {
                    folderObject = officeService.GetFolder(((Matter)node.Tag).FolderId);
                }
                else if (node.Tag is Entity)
                {
                    folderObject = officeService.GetFolder(((Entity)node.Tag).FolderId);
                }
                else if (node.Tag is FolderObject)
                {
                    folderObject = (FolderObject)node.Tag;
                }

                if (folderObject != null)
                {
                    List<FileObject> files = officeService.GetFiles(folderObject);
                    populateDocumentPanel(files, folderObject);
                }
            }
        }

        /// <summary>
        /// Clears the list and shows a loading label, painted at once by Refresh, then adds one row
        /// per file whose extension Integration accepts. Each row has one cell per visible column,
        /// an extension icon, and the FileObject as its Tag.
        /// </summary>
        private void populateDocumentPanel(List<FileObject> files, FolderObject folder)
        {
            documentListView.Items.Clear();
            loadingLabel.Text = "Loading...please wait.";
            loadingLabel.Visible = true;
            Refresh();
            documentListView.Folder = folder;
            foreach (var doc in from d in files
                                where Integration.isApplicableExtension(Path.GetExtension(d.Name))
                                select d)
            {
                ext = Path.GetExtension(doc.Name);
                // Builds the field map by column, which createLvsiList then orders to match the
                // column positions.
                var fileFields = new FileFieldDictionaryBuilder(doc, documentListView.Columns).Build();
                var lvsiList = createLvsiList(fileFields);

                var imageIndex = 0;
                // TryGetValue leaves imageIndex at 0 on a miss, so "photo.webp" gets
                // "document.png" and "Report.DOCX" gets "word.gif" after ToLower.
                extensionIndex.TryGetValue(ext.ToLower(), out imageIndex);
                var lvi = new ListViewItem(lvsiList.ToArray(), imageIndex);
                lvi.Tag = doc;
                documentListView.Items.Add(lvi);
            }

            //apply sort
            int sortOrder = UserSettings.getInstance().SortDocDirection;
            int column = UserSettings.getInstance().SortDocColumn;
            // A saved sort column beyond the current columns falls back to the first column, so
            // with 5 columns a saved 7 becomes 0.
            if (column > documentListView.Columns.Count - 1)
            {
                column = 0;
            }

            documentListView.ListViewItemSorter = new ListViewItemComparer(column, sortOrder);
            loadingLabel.Visible = false;
        }

        /// <summary>
        /// Restores the tree's saved state by expanding every descendant whose name is in
        /// ProjectTree.expanded and selecting the one named in ProjectTree.selected. Each Expand
        /// triggers AfterExpand, which reloads that node's children.
        /// </summary>
        private void loadNode()
        {
            if (ProjectTree.expanded.Count > 0)
            {
                foreach (TreeNode node in tvProject.Nodes.OfType<TreeNode>().Descendants())
                {
                    if (ProjectTree.expanded.Contains(node.Name))
                    {
                        node.Expand();
                    }

                    if (ProjectTree.selected == node.Name)
                    {
                        tvProject.SelectedNode = node;
                    }
                }
            }

            // The document list is refreshed even when there was nothing to restore.
            tvProject.refreshDocumentListView(null);
        }

        /// <summary>
        /// Clearing the children first makes loadFolders see zero nodes and rebuild them, so each
        /// expansion fetches current data instead of reusing old children.
        /// </summary>
        private void tvProject_AfterExpand(object sender, TreeViewEventArgs e)
        {
            e.Node.Nodes.Clear();
            // Selection is needed because loadFolders ignores nodes that are not selected.
            if (e.Node != tvProject.SelectedNode)
            {
                tvProject.SelectedNode = e.Node;
            }

            loaderFunction(tvProject.SelectedNode);
        }

        /// <summary>
        /// Double-clicking a "next" or "previous" paging node moves currentPage by one and rebuilds
        /// its parent's list for that page. The node's Tag text, "matters" or "entities", picks
        /// which list. Going from page 2 with "previous" rebuilds page 1.
        /// </summary>
        private void tvProject_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var pageResult = false;
            var pagedListType = string.Empty;
            if (e.Node.Text.ToLower() == "next" || e.Node.Text.ToLower() == "previous")
            {
                currentPage = e.Node.Text.ToLower() == "next" ? currentPage + 1 : currentPage - 1;
                pagedListType = e.Node.Tag.ToString();
                pageResult = true;
            }

            if (pageResult)
            {
                if (pagedListType == "matters")
                {
                    treeBuilder.CreateMatterNodes(e.Node.Parent, pageSize, currentPage, folderImageIndex);
                }
                else if (pagedListType == "entities")
                {
                    treeBuilder.CreateEntityNodes(e.Node.Parent, pageSize, currentPage, folderImageIndex);
                }
            }
        }

        /// <summary>
        /// Opens the version-history window for the first selected list item if the menu was opened
        /// over the list, or else for a FileObject tree node if it was opened over the tree. Either
        /// way it passes loadDocuments so the window can refresh the list afterwards. Anything else
        /// gets a warning.
        /// </summary>
        private void viewDocumentVersionHistoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var selectedItemCollection = documentListView.SelectedItems;
            if (selectedItemCollection.Count > 0)
            {
                if (selectedItemCollection[0].Tag is FileObject)
                {
                    // The control's top-left corner in screen coordinates plus its size gives a
                    // screen rectangle comparable with mouseLocation, which is also in screen
                    // coordinates.
                    var windowLocation = documentListView.PointToScreen(new Point(0, 0));
                    var rect = documentListView.Bounds;
                    rect = new Rectangle(windowLocation, rect.Size);
                    //Validation to ensure that the menu is from the box
                    if (rect.Contains(mouseLocation))
                    {
                        var versionsForm = new frmVersions((FileObject)selectedItemCollection[0].Tag,
                            documentListView.Columns, loadDocuments, tvProject.SelectedNode,
                            officeService);
                        versionsForm.StartPosition = FormStartPosition.CenterScreen;
                        versionsForm.Show();
                        return;
                    }
                }
            }

            if (tvProject.SelectedNode.Tag is FileObject)
            {
                var windowLocation = tvProject.PointToScreen(new Point(0, 0));
                var rect = tvProject.Bounds;
                rect = new Rectangle(windowLocation, rect.Size);
                //Validation to ensure that the menu is from the box
                if (rect.Contains(mouseLocation))
                {
                    var versionsForm = new frmVersions((FileObject)tvProject.SelectedNode.Tag,
                        documentListView.Columns, loadDocuments, tvProject.SelectedNode, officeService);
                    versionsForm.StartPosition = FormStartPosition.CenterScreen;
                    versionsForm.Show();
                    return;
                }
            }

            Global.ShowWarning("Please ensure a document is selected for version history.");
        }

        /// <summary>
        /// Stores each click so BeforeLabelEdit can find the cell that was clicked.
        /// </summary>
        private void documentListView_MouseClick(object sender, MouseEventArgs e)
        {
            eMouse = e;
        }

        //Handling reading the selected cell of document list view to trigger 'label edit'
        private void documentListView_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
            // The built-in edit is always cancelled and replaced by a floating frmLabelEdit. That
            // form only opens when the last click hit the item's first cell, whose text equals the
            // item text.
            e.CancelEdit = true;
            ListViewHitTestInfo info = documentListView.HitTest(eMouse.X, eMouse.Y);
            if (info.Item.Text.Equals(info.SubItem.Text))
            {
                // Editor width is the pane width minus 25 and the item's X offset; a 300-pixel
                // pane with an item at X 40 gives 235. The editor is placed 16 pixels right of the
                // item's position.
                var width = Width - 25 - info.Item.Position.X;

                var p = new Point(info.Item.Position.X + 16, info.Item.Position.Y);
                var loc = documentListView.PointToScreen(p);
                var frmEdit = new frmLabelEdit(tvProject, width, documentListView,
                    loadDocuments, tvProject.SelectedNode, officeService);
                frmEdit.Location = loc;
                frmEdit.Show();
            }
        }

        /// <summary>
        /// The folder menu opens only for a right-click on a node that resolves to a folder. The
        /// node is selected first, because the menu's handlers act on the selected node.
        /// </summary>
        private void tvProject_OnNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var folderObject = tvProject.GetFolderForNode(e.Node);
            if (e.Button == MouseButtons.Right && folderObject != null)
            {
                tvProject.SelectedNode = e.Node;
                cmsTeamConnect.Show(Control.MousePosition);
            }
        }

        /// <summary>
        /// Initializes the tree, list, theme and columns the first time the pane loads while the
        /// add-in is connected, hiding folder creation when the server's settings forbid it. When
        /// not connected, or when already initialized, the else branch shows "Not connected." and
        /// disables the controls.
        /// </summary>
        private void frmProjects_Load(object sender, EventArgs e)
        {
            if (!isInitialized && Global.AddInState == Connected)
            {
                if (officeService == null)
                {
                    officeService = OfficeServiceImpl.GetInstance();
                }

                if (!officeService.GetSettings().CanCreateFolders.Value)
                {
                    createNewFolderStripMenuItem.Visible = false;
                }

                cacheManager = CacheManager.getInstance();
                SetWindowTheme(tvProject.Handle, "explorer", null);
                tvProject.initialize(this);
                documentListView.initialize();
                // Server column permissions must be applied to the user's headers before
                // createColumnHeaders copies the visible ones into the list.
                getServerSideColumnSettings();
                createColumnHeaders();
                loadingLabel.Visible = false;
                documentListView.Enabled = true;
                tvProject.Enabled = true;
                isInitialized = true;
            }
            else
            {
                loadingLabel.Text = "Not connected.";
                loadingLabel.Visible = true;
                documentListView.Enabled = false;
                tvProject.Enabled = false;
                cbSearch.Enabled = false;
                cbRefresh.Enabled = false;
            }

            // When earlier tree state exists, it is restored and then a full refresh reloads the
            // tree.
            if (ProjectTree.expanded.Count != 0)
            {
                loadNode();
                refresh();
            }
        }

        /// <summary>
        /// The first SizeChanged, which comes from initial layout, is skipped. Later events set
        /// paneWidth to the new width plus frmModuleOffset.
        /// </summary>
        private void frmProjects_SizeChanged(object sender, EventArgs e)
        {
            if (sizeChangeCount == 0)
            {
                sizeChangeCount++;
                return;
            }

            paneWidth = Width + frmModuleOffset;
        }

        /// <summary>
        /// Same routing as the version-history command: the first selected list item if the menu
        /// was opened over the list, otherwise a FileObject tree node if it was opened over the
        /// tree, otherwise a warning.
        /// </summary>
        private void editDocumentMetadataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var selectedItems = documentListView.SelectedItems;
            if (selectedItems.Count > 0)
            {
                if (selectedItems[0].Tag is FileObject)
                {
                    var windowLocation = documentListView.PointToScreen(new Point(0, 0));
                    var rect = documentListView.Bounds;
                    rect = new Rectangle(windowLocation, rect.Size);
                    //Validation to ensure that the menu is from the box
                    if (rect.Contains(mouseLocation))
                    {
                        buildMetaDataForm((FileObject)selectedItems[0].Tag);
                        return;
                    }
                }
            }

            if (tvProject.SelectedNode.Tag is FileObject)
            {
                var windowLocation = tvProject.PointToScreen(new Point(0, 0));
                var rect = tvProject.Bounds;
                rect = new Rectangle(windowLocation, rect.Size);
                //Validation to ensure that the menu is from the box
                if (rect.Contains(mouseLocation))
                {
                    buildMetaDataForm((FileObject)tvProject.SelectedNode.Tag);
                    return;
                }
            }

            Global.ShowWarning("Please ensure an item is selected for metadata editing.");
        }

        /// <summary>
        /// Fetches the document again without content. If the fetch returns null, it shows an error
        /// and reloads the list; otherwise it fills the editor's fields and shows it. The project
        /// name comes from the selected node, or from its ancestor found by findParent when a
        /// folder node is selected.
        /// </summary>
        public void buildMetaDataForm(FileObject doc)
        {
            doc = officeService.GetFile(doc.Id, false);
            if (doc != null)
            {
                var editor = new frmDocumentEdit(doc, tvProject, new List<FileType>(), this, officeService);
                editor.StartPosition = FormStartPosition.CenterScreen;

                //Set meta data field
                editor.nameField.Text = doc.Name;
                var builder = new TreeBuilder(officeService);
                var node = tvProject.SelectedNode;
                if (node.Tag is FolderObject)
                {
                    node = builder.findParent(tvProject.SelectedNode);
                }

                if (node.Tag is Matter)
                {
                    var matter = (Matter)node.Tag;
                    editor.projectField.Text = matter.Name;
                }
                else if (node.Tag is Entity)
                {
                    var entity = (Entity)node.Tag;
                    editor.projectField.Text = entity.Name;
                }

                editor.typeField.Text = doc.ContentType;
                // Size is shown in kilobytes by dividing by 1024, so 2048 bytes display as "2KB".
                editor.sizeField.Text = (doc.Size / 1024).ToString() + "KB";
                if (doc.ModifiedOn != null)
                {
                    editor.modifiedOnPicker.Value = doc.ModifiedOn.Value;
                }

                if (doc.CreatedOn != null)
                {
                    editor.createdOnPicker.Value = doc.CreatedOn.Value;
                }

                editor.Show();
            }
            else
            {
                Global.ShowError("The document selected has been deleted from the database. " +
                                 "Unable to load document information.", null);
                loadDocuments(tvProject.SelectedNode);
            }
        }

        private void copyStripMenuItem_Click(object sender, EventArgs e)
        {
            cutCopyItems(false);
        }

        /// <summary>
        /// Replaces copiedFiles with the pending rightClickNode file, or else with every FileObject
        /// in the list selection, and records whether this was a cut. Using rightClickNode clears
        /// it, so the next command falls back to the list selection.
        /// </summary>
        public void cutCopyItems(bool cut)
        {
            cutAction = cut;
            if (rightClickNode != null)
            {
                var file = rightClickNode.Tag as FileObject;
                rightClickNode = null;
                copiedFiles.Clear();
                copiedFiles.Add(file);
            }
            else
            {
                var list = documentListView.SelectedItems;
                if (copiedFiles.Count != 0)
                {
                    copiedFiles.Clear();
                }

                foreach (ListViewItem item in list)
                {
                    if (item.Tag is FileObject)
                    {
                        var file = (FileObject)item.Tag;
                        copiedFiles.Add(file);
                    }
                }
            }

            previous = tvProject.SelectedNode;
        }

        /// <summary>
        /// Pastes copiedFiles into the folder behind the selected tree node, a Matter or Entity by
        /// its FolderId or a FolderObject directly. DocumentMover receives cutAction, the target
        /// node and loadDocuments so it can move or copy and then refresh.
        /// </summary>
        private void pasteStripMenuItem_Click(object sender, EventArgs e)
        {
            var target = tvProject.SelectedNode;
            FolderObject targetFolder = null;

            if (target.Tag is Matter)
            {
                targetFolder = officeService.GetFolder(((Matter)target.Tag).FolderId);
            }
            else if (target.Tag is Entity)
            {
                targetFolder = officeService.GetFolder(((Entity)target.Tag).FolderId);
            }
            else if (target.Tag is FolderObject)
            {
                targetFolder = (FolderObject)target.Tag;
            }

            new DocumentMover().moveDocuments(officeService, copiedFiles, targetFolder, cutAction,
                loadDocuments, target);
        }

        private void cutStripMenuItem_Click(object sender, EventArgs e)
        {
            cutCopyItems(true);
        }


        /// <summary>
        /// On a right-click with nothing selected, the item under the pointer is selected first so
        /// the menu acts on it. The menu then opens at the pointer in any case.
        /// </summary>
        private void documentListView_OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var info = documentListView.HitTest(e.X, e.Y);

                if (documentListView.SelectedItems.Count == 0 && info.Item != null)
                {
                    info.Item.Selected = true;
                }

                cmsDocumentListview.Show(Control.MousePosition);
            }
        }

        /// <summary>
        /// Delete removes the selection; Ctrl+C, Ctrl+X and Ctrl+V copy, cut and paste. Each
        /// shortcut compares Modifiers with Keys.Control exactly, so Ctrl+Shift+C does nothing.
        /// </summary>
        private void documentListView_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                deleteDocuments();
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C)
            {
                cutCopyItems(false);
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.X)
            {
                cutCopyItems(true);
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V)
            {
                // Paste does nothing until something has been cut or copied.
                if (copiedFiles.Count != 0)
                {
                    FolderObject folder = null;
                    var node = tvProject.SelectedNode;
                    // A Matter is resolved through its FolderId, and any other tag as the tree
                    // resolves it, so an Entity gives its folder.
                    if (node.Tag is Matter)
                    {
                        folder = officeService.GetFolder(((Matter)node.Tag).FolderId);
                    }
                    else
                    {
                        folder = tvProject.GetFolderForNode(node);
                    }

                    new DocumentMover().moveDocuments(officeService, copiedFiles, folder, cutAction, loadDocuments, node);
                }
            }
        }

        private void deleteStripMenuItem_Click(object sender, EventArgs e)
        {
            deleteDocuments();
        }

        private void refresh_Click(object sender, EventArgs e)
        {
            refresh();
        }
        /// <summary>
        /// Rebuilds everything from the server while connected: it initializes the service, builder
        /// and tree if Load has not, clears the service's cached matters, entities and settings,
        /// reloads the tree, and reapplies column permissions and headers. When disconnected it
        /// only disables the controls and shows "Not connected.".
        /// </summary>
        public void refresh()
        {
            if (Global.AddInState == Connected)
            {
                if (!isInitialized)
                {
                    officeService = OfficeServiceImpl.GetInstance();
                    treeBuilder = new TreeBuilder(officeService);
                    tvProject.initialize(this);
                }

                loadingLabel.Text = "Loading...please wait.";
                loadingLabel.Visible = true;
                // Refresh paints the loading label before the slow reload starts.
                Refresh();
                officeService.ClearMatters();
                officeService.ClearEntities();
                officeService.ClearSettings();
                tvProject.reloadTree();
                getServerSideColumnSettings();
                createColumnHeaders();
                loadingLabel.Visible = false;
                documentListView.Enabled = true;
                cbSearch.Enabled = true;
                cbRefresh.Enabled = true;
                tvProject.Enabled = true;
            }
            else
            {
                loadingLabel.Text = "Not connected.";
                loadingLabel.Visible = true;
                Refresh();
                documentListView.Enabled = false;
                tvProject.Enabled = false;
                cbSearch.Enabled = false;
                cbRefresh.Enabled = false;
            }
        }
        /// <summary>
        /// Calls Version.getVersionStatus for each file in the given node's folder, or the selected
        /// node's folder when none is given. Only files with an accepted extension are checked, and
        /// a folder that cannot be resolved or returns no file list is skipped.
        /// </summary>
        private void refreshDocumentVersion(TreeNode node = null)
        {
            var selectedFolderObject = tvProject.GetFolderForNode(node ?? tvProject.SelectedNode);
            if (selectedFolderObject != null)
            {
                var docs = officeService.GetFiles(selectedFolderObject);
                if (docs != null)
                {
                    var filteredDocs = from d in docs
                                       where Integration.isApplicableExtension(Path.GetExtension(d.Name))
                                       select d;
                    foreach (var doc in filteredDocs.ToList())
                    {
                        Version.getVersionStatus(officeService, doc.Id, true);
                    }
                }
            }
        }

        private void createNewFolderStripMenuItem_Click(object sender, EventArgs e)
        {
            createNewFolder(tvProject.SelectedNode);
        }

        /// <summary>
        /// Paging nodes hide both folder commands. Any other node shows "Remove Folder", enabled
        /// only when TreeBuilder says the node can be purged.
        /// </summary>
        private void cmsTeamConnect_Opening(object sender, EventArgs e)
        {
            TreeNode node = tvProject.SelectedNode;
            if (node.Text.ToLower() == "next" || node.Text.ToLower() == "previous")
            {
                createNewFolderStripMenuItem.Visible = false;
                removeFolderToolStripMenuItem.Visible = false;
            }
            else
            {
                var builder = new TreeBuilder(officeService);
                var nodeCanPurge = builder.nodeCanPurge(tvProject.SelectedNode);
                if (nodeCanPurge)
                {
                    removeFolderToolStripMenuItem.Visible = true;
                    removeFolderToolStripMenuItem.Enabled = true;
                }
                else
                {
                    removeFolderToolStripMenuItem.Visible = true;
                    removeFolderToolStripMenuItem.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Records the pointer position used by the menu commands to tell list from tree. With
        /// nothing selected and no pending node, cut and delete are hidden and save is disabled;
        /// otherwise delete and cut follow the server settings. Metadata editing and version
        /// history need exactly one selected item or a pending node, and history also needs
        /// versions enabled on the server.
        /// </summary>
        private void cmsDocumentListview_Opening(object sender, CancelEventArgs e)
        {
            var serverSettings = officeService.GetSettings();
            mouseLocation = Control.MousePosition;
            if (documentListView.SelectedItems.Count == 0 && rightClickNode == null)
            {
                cutStripMenuItem.Visible = false;
                cutStripMenuItem.Enabled = false;
                deleteStripMenuItem.Enabled = false;
                deleteStripMenuItem.Visible = false;
                saveStripMenuItem.Enabled = false;
            }
            else
            {
                saveStripMenuItem.Enabled = true;
                if (Convert.ToBoolean(serverSettings.DocumentDeleteEnabled))
                {
                    deleteStripMenuItem.Visible = true;
                    deleteStripMenuItem.Enabled = true;
                }
                else
                {
                    deleteStripMenuItem.Enabled = false;
                    deleteStripMenuItem.Visible = false;
                }

                if (Convert.ToBoolean(serverSettings.DocumentCutEnabled.Value))
                {
                    cutStripMenuItem.Enabled = true;
                    cutStripMenuItem.Visible = true;
                }
                else
                {
                    cutStripMenuItem.Enabled = false;
                    cutStripMenuItem.Visible = false;
                }
            }

            if (documentListView.SelectedItems.Count == 1 || rightClickNode != null)
            {
                editDocumentMetadataToolStripMenuItem.Enabled = true;
                viewDocumentVersionHistoryToolStripMenuItem.Enabled = true;
                if (Convert.ToBoolean(serverSettings.VersionsEnabled))
                {
                    viewDocumentVersionHistoryToolStripMenuItem.Visible = true;
                }
                else
                {
                    viewDocumentVersionHistoryToolStripMenuItem.Visible = false;
                }
            }
            else
            {
                editDocumentMetadataToolStripMenuItem.Enabled = false;
                viewDocumentVersionHistoryToolStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Menu entry point for Save; after the same list-or-tree check as the other commands, it
        /// hands off to the overload below, which repeats the check before saving.
        /// </summary>
        private void saveStripMenuItem_Click(object sender, EventArgs e)
        {
            if (documentListView.SelectedItems.Count > 0)
            {
                var windowLocation = documentListView.PointToScreen(new Point(0, 0));
                var rect = documentListView.Bounds;
                rect = new Rectangle(windowLocation, rect.Size);
                //Validation to ensure that the menu is from the box
                if (rect.Contains(mouseLocation))
                {
                    saveStripMenuItem_Click(); //We are in the document view
                    return;
                }
            }

            if (tvProject.SelectedNode.Tag is FileObject)
            {
                var windowLocation = tvProject.PointToScreen(new Point(0, 0));
                var rect = tvProject.Bounds;
                rect = new Rectangle(windowLocation, rect.Size);
                //Validation to ensure that the menu is from the box
                if (rect.Contains(mouseLocation))
                {
                    saveStripMenuItem_Click();
                    return;
                }
            }

            Global.ShowWarning("Please ensure an item is selected to save.");
        }

        /// <summary>
        /// Applies the server's per-column flags to the user's column headers. A column whose flag
        /// is false is marked not accessible and hidden, and one whose flag is true is marked
        /// accessible with its visibility left unchanged. So {"ViewAuthor": false} hides "Author".
        /// Keys matchColText does not know are ignored, and any exception goes to
        /// Global.HandleError.
        /// </summary>
        private void getServerSideColumnSettings()
        {
            try
            {
                var colSettings = new ServerSideSettings(officeService.GetSettings()).columnSettings;
                var colsToText = matchColText(colSettings);
                if (colSettings != null)
                {
                    foreach (string colProp in colSettings.Keys)
                    {
                        var userSettings = UserSettings.getInstance();
                        if (colsToText.ContainsKey(colProp))
                        {
                            var column = userSettings.ColumnHeaders[colsToText[colProp]];
                            column.Accessible = colSettings[colProp];
                            if (!colSettings[colProp])
                                column.Visible = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Global.HandleError(e);
            }
        }

        /// <summary>
        /// Maps each known server setting key to the header text used as a key in
        /// UserSettings.ColumnHeaders; keys not listed here are left out of the result.
        /// </summary>
        private Dictionary<string, string> matchColText(Dictionary<string, bool> colSettings)
        {
            var result = new Dictionary<string, string>();
            if (colSettings != null)
            {
                foreach (string colProp in colSettings.Keys)
                {
                    switch (colProp)
                    {
                        case "ViewFileName":
                            result[colProp] = "File Name";
                            break;
                        case "ViewAuthor":
                            result[colProp] = "Author";
                            break;
                        case "ViewCategory":
                            result[colProp] = "Category";
                            break;
                        case "ViewCreatedOn":
                            result[colProp] = "Date Created";
                            break;
                        case "ViewLastModifiedOn":
                            result[colProp] = "Date Modified";
                            break;
                        case "ViewFileSize":
                            result[colProp] = "File Size";
                            break;
                        case "ViewType":
                            result[colProp] = "File Type";
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Prompts for a name, starting with "New Folder", and asks FolderManager to create it
        /// under the node's folder. While the result is FAILED_NAME it prompts again, offering the
        /// last name tried. An empty answer ends the loop as CANCEL; the VisualBasic InputBox
        /// returns an empty string when cancelled.
        /// </summary>
        private void createNewFolder(TreeNode node)
        {
            var manager = new FolderManager(officeService);
            var parent = tvProject.GetFolderForNode(node);
            var nameTxt = "New Folder";
            var done = FAILED_NAME;
            while (done == FAILED_NAME)
            {
                var name = Microsoft.VisualBasic.Interaction
                    .InputBox("Please enter a folder name.", "Name Required", nameTxt);
                if (name.Length > 0)
                {
                    nameTxt = name;
                    if (parent != null)
                        done = manager.createSubFolder(name, parent);
                }
                else
                {
                    done = CANCEL;
                }
            }
        }


        /// <summary>
        /// Deletes the pending rightClickNode file, or else every FileObject in the list selection,
        /// after confirmation. Each failure is turned into a readable reason and collected, and the
        /// remaining documents are still attempted. Afterwards one warning lists all failures and
        /// the list is reloaded.
        /// </summary>
        public void deleteDocuments()
        {
            var failedDeletions = "";

            var documents = new List<FileObject>();

            if (rightClickNode != null)
            {
                documents.Add(rightClickNode.Tag as FileObject);
                rightClickNode = null;
            }
            else
            {
                documents.AddRange(from ListViewItem item in documentListView.SelectedItems select item.Tag into tag where tag is FileObject select (FileObject)tag);
            }

            if (documents.Count != 0)
            {
                var optionTxt = "";
                if (documents.Count > 1)
                {
                    optionTxt = "Are you sure you wish to delete the " + documents.Count + " selected items?";
                }
                else
                {
                    optionTxt = "Are you sure you wish to delete the selected item?";
                }

                if (MessageBox.Show(optionTxt, "Confirm Deletion", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    frmTransferProgress transferProgress = new frmTransferProgress("Deleting Document(s)...",
                        FormStartPosition.CenterScreen, 100 / documents.Count);
                    var documentManager = new DocumentManager(officeService);
                    Cursor.Current = Cursors.WaitCursor;

                    foreach (var d in documents)
                    {
                        try
                        {
                            documentManager.remove(d);
                        }
                        catch (Exception ex)
                        {
                            Global.HandleError(ex);

                            var failureReason = "";
                            // Reasons are picked by substrings of the exception message; anything
                            // unmatched shows the raw message.
                            if (ex.Message.Contains("is not allowed to delete") || ex.Message.Contains("PermissionDeniedException"))
                            {
                                failureReason = "You do not have permission to delete " + d.Name + ".";
                            }
                            else if (ex.Message.Contains("checked out"))
                            {
                                failureReason = d.Name + " is checked out by another user.";
                            }
                            else if (ex.Message.Contains("No such entity"))
                            {
                                failureReason = d.Name + " does not exist.";
                            }
                            else
                            {
                                failureReason = ex.Message;
                            }

                            failedDeletions += "- " + d.Name + " - " + failureReason + "\n\n";
                        }

                        transferProgress.update(d.Name);
                    }

                    if (failedDeletions != "")
                    {
                        Global.ShowWarning("The following documents could not be deleted:\n\n" + failedDeletions);
                    }

                    transferProgress.close();
                    loadDocuments(tvProject.SelectedNode);
                }
            }
            else
            {
                Global.ShowWarning("Please select items for deletion.");
            }

            // Reached on every path, so the wait cursor set before deletion is reset even when
            // nothing was deleted.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Called from the menu handler; checks again that the menu was opened over the list with a
        /// selection or over the tree with a file node, then saves.
        /// </summary>
        private void saveStripMenuItem_Click()
        {
            if (documentListView.SelectedItems.Count > 0)
            {
                var windowLocation = documentListView.PointToScreen(new Point(0, 0));
                var rect = documentListView.Bounds;
                rect = new Rectangle(windowLocation, rect.Size);
                //Validation to ensure that the menu is from the box
                if (rect.Contains(mouseLocation))
                {
                    saveSelectedDocuments();
                    return;
                }
            }

            if (tvProject.SelectedNode.Tag is FileObject)
            {
                var windowLocation = tvProject.PointToScreen(new Point(0, 0));
                var rect = tvProject.Bounds;
                rect = new Rectangle(windowLocation, rect.Size);
                //Validation to ensure that the menu is from the box
                if (rect.Contains(mouseLocation))
                {
                    saveSelectedDocuments();
                    return;
                }
            }

            Global.ShowWarning("Please ensure an item is selected to save.");
        }

        /// <summary>
        /// Gathers the documents to save, asks for a destination folder and downloads into it, then
        /// compares how many were selected with how many files were written. List items are fetched
        /// again by Id, so documents deleted on the server are dropped and make the counts differ,
        /// which shows the warning. Cancelling the folder dialog returns without any message.
        /// </summary>
        private void saveSelectedDocuments()
        {
            var documents = new List<FileObject>();
            var selectedCount = documentListView.SelectedItems.Count;
            var downloadedCount = 0;
            if (rightClickNode != null)
            {
                documents.Add(rightClickNode.Tag as FileObject);
                rightClickNode = null;
            }
            else
            {
                if (selectedCount > 0)
                {
                    foreach (ListViewItem item in documentListView.SelectedItems)
                    {
                        var doc = officeService.GetFile(((FileObject)item.Tag).Id, false);
                        if (doc != null)
                        {
                            documents.Add(doc);
                        }
                    }
                }
            }

            var f = new FolderBrowserDialog();
            if (documentListView.SelectedItems.Count == 1)
            {
                f.Description = "Choose destination for saved file";
            }
            else
            {
                f.Description = "Choose destination for saved files";
            }

            f.ShowNewFolderButton = true;
            if (f.ShowDialog() == DialogResult.OK)
            {
                // The trailing backslash is needed because downloadDocumentsToFolder joins the
                // directory and file name by plain concatenation.
                downloadedCount = downloadDocumentsToFolder(documents, f.SelectedPath + @"\", true).Count;
            }
            else
            {
                return;
            }

            if (selectedCount == downloadedCount && selectedCount > 0)
            {
                MessageBox.Show("Documents downloaded successfully");
            }
            else if (selectedCount > downloadedCount)
            {
                MessageBox.Show(
                    "Some documents may not have been downloaded correctly, " +
                    "try again later or check with your system administrator.",
                    "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Starts a drag of the selected files as a List of FileObject. A name that would make a
        /// session-documents path of 260 or more characters is cut to 259, keeping the extension: a
        /// 300-character path ending ".docx" keeps its first 254 characters plus ".docx". The
        /// shortened name is written back into the FileObject held in the item's Tag.
        /// </summary>
        public void documentListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            var objects = new List<FileObject>();
            if (documentListView.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in documentListView.SelectedItems)
                {
                    //Fill out FileObject using info in ResultListView
                    var file = (FileObject)item.Tag;

                    var outputPath = Global.SessionDocumentsPath + file.Name;
                    if (outputPath.Length >= 260)
                    {
                        var fileExt = outputPath.Substring(outputPath.LastIndexOf('.'));
                        var lengthExt = fileExt.Length;
                        outputPath = outputPath.Substring(0, 259 - lengthExt) + fileExt;
                        file.Name = outputPath.Substring(outputPath.LastIndexOf('\\') + 1);
                    }

                    objects.Add(file);
                }
            }

            var dragData = new DataObject();
            dragData.SetData(objects);
            documentListView.DoDragDrop(dragData, DragDropEffects.All);
        }

        /// <summary>
        /// Writes each document into the directory, or into the session documents folder when none
        /// is given (creating it if missing), and returns the paths written. Content already on the
        /// object is written directly; otherwise the full file is fetched with content. Documents
        /// that are null or have no content set a flag that shows one warning and reloads the list.
        /// </summary>
        private StringCollection downloadDocumentsToFolder(List<FileObject> documents, string directory = null
            , bool canCancel = false)
        {
            Galsator.Common.Rest.Model.Settings serverSettings = officeService.GetSettings();
            var result = new StringCollection();
            var custom = false;
            var documentMissing = false;
            frmTransferProgress transferProgress = null;
            if (documents.Count > 0)
            {
                transferProgress = new frmTransferProgress("Downloading Documents...",
                    FormStartPosition.CenterScreen, 100 / documents.Count);
            }

            if (directory == null)
            {
                directory = Global.SessionDocumentsPath;
                if (!Directory.Exists(Global.SessionDocumentsPath))
                {
                    Directory.CreateDirectory(Global.SessionDocumentsPath);
                }

                custom = false;
            }
            else
            {
                custom = true;
            }

            foreach (var doc in documents)
            {
                if (doc != null)
                {
                    var filteredName = doc.Name;
                    var invalids = new string(Path.GetInvalidFileNameChars());
                    var invalidCharPattern =
                        new Regex(string.Format("[{0}]", Regex.Escape(invalids)));
                    // Characters not allowed in file names are removed from the name first; the
                    // next step removes characters not allowed in paths from the joined path.
                    filteredName = invalidCharPattern.Replace(filteredName, "");

                    transferProgress.update(doc.Name);
                    var outputPath = directory + filteredName;
                    //removing all invalid characters again after appning the directory destination
                    invalids = new string(Path.GetInvalidPathChars());
                    invalidCharPattern = new Regex(string.Format("[{0}]", Regex.Escape(invalids)));
                    outputPath = invalidCharPattern.Replace(outputPath, "");

                    var fileExt = Path.GetExtension(outputPath);
                    var lengthExt = fileExt.Length;
                    // Long paths are cut to 239 characters keeping the extension; a 250-character
                    // path ending ".pdf" keeps 235 characters plus ".pdf".
                    if (outputPath.Length >= 240)
                    {
                        outputPath = outputPath.Substring(0, 239 - lengthExt) + fileExt;
                    }

                    // Only a folder the user chose gets a "(n)" suffix to avoid overwriting; the
                    // session folder is overwritten because FileMode.Create truncates an existing
                    // file.
                    if (custom)
                    {
                        outputPath = appendFileName(outputPath);
                    }

                    FileStream fileStream = null;
                    BinaryWriter fWriter = null;
                    try
                    {
                        fileStream = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.Read);
                        fWriter = new BinaryWriter(fileStream);

                        if (doc.ContentType != null && doc.Content != null)
                        {
                            fWriter.Write(doc.Content.Content);
                            result.Add(outputPath);
                        }
                        else if (doc.Content == null)
                        {
                            var completeDoc = officeService.GetFile(doc.Id, true);
                            if (completeDoc != null)
                            {
                                doc.Content = completeDoc.Content;
                            }


                            if (doc.Content != null)
                            {
                                fWriter.Write(doc.Content.Content);
                                result.Add(outputPath);
                            }

                            else
                            {
                                documentMissing = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Global.HandleError(e);
                    }
                    finally
                    {
                        if (fileStream != null)
                        {
                            fileStream.Close();
                            fileStream = null;
                        }

                        if (fWriter != null)
                        {
                            fWriter.Close();
                            fWriter = null;
                        }
                    }
                }
                else
                {
                    documentMissing = true;
                }
            }

            if (transferProgress != null)
            {
                transferProgress.close();
            }

            if (documentMissing)
            {
                Global.ShowWarning("One or more of the selected documents is no longer present in " +
                                   "the " + (serverSettings.SystemName ?? "System") + " database. " +
                                   "Please refresh your " + (serverSettings.SystemName ?? "System") + " view.");
                loadDocuments(tvProject.SelectedNode);
            }

            return result;
        }

        /// <summary>
        /// Returns the first name that does not exist on disk by inserting "(n)" before the last
        /// dot, or at the end when there is no dot. If "a.docx" exists it tries "a(1).docx", then
        /// swaps in "(2)" for "(1)", and so on. An existing name that is not taken is returned
        /// unchanged.
        /// </summary>
        public string appendFileName(string fileName)
        {
            var candidateFile = new FileInfo(fileName);
            var copyNumber = 1;
            var numberInserted = false;
            var fileNameDotIndex = fileName.LastIndexOf('.');
            while (candidateFile.Exists)
            {
                if (!numberInserted)
                {
                    if (fileNameDotIndex != -1)
                    {
                        fileName = fileName.Insert(fileNameDotIndex, "(" + copyNumber + ")");
                        numberInserted = true;
                    }
                    else
                    {
                        fileNameDotIndex = fileName.Length;
                        fileName = fileName + "(" + copyNumber + ")";
                        numberInserted = true;
                    }
                }
                else
                {
                    // The previous suffix is removed using its exact length, so going from "(9)"
                    // to "(10)" still removes three characters before inserting four.
                    fileName = fileName.Remove(fileNameDotIndex, ("(" + (copyNumber - 1) + ")").Length);
                    fileName = fileName.Insert(fileNameDotIndex, "(" + copyNumber + ")");
                }

                copyNumber++;
                candidateFile = new FileInfo(fileName);
            }

            return fileName;
        }

        /// <summary>
        /// Rebuilds the list's columns from the user's header settings, cloning each visible header
        /// and keeping its display order. ListView.Clear also removes all items, so documents must
        /// be loaded again after this.
        /// </summary>
        public void createColumnHeaders()
        {
            documentListView.Clear();
            var settings = UserSettings.getInstance();
            var visColumnHeaders = new List<ColumnHeaderExt>();
            foreach (var header in settings.ColumnHeaders.Values)
            {
                if (header.Visible)
                {
                    var copyCol = header.Clone() as ColumnHeaderExt;
                    copyCol.DisplayIndex = header.DisplayIndex;
                    visColumnHeaders.Add(copyCol);
                }
            }

            documentListView.Columns.AddRange(visColumnHeaders.ToArray());
        }

        /// <summary>
        /// Shows the assembly's version text with the "{plugin}" placeholder replaced by "Office".
        /// </summary>
        private void cbVersion_Click(object sender, EventArgs e)
        {
            MessageBox.Show(Global.getVersionString(GetType())
                .Replace("{plugin}", "Office"));
        }

        /// <summary>
        /// Opens the help file beside the assembly with its default program. A Win32Exception is
        /// shown only when its code equals Global.WINDOWS_FILE_NOT_FOUND; any other exception is
        /// shown with its message.
        /// </summary>
        private void cbHelp_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(Global.getAssemblyPath() + Global.HELP_FILE_LOCATION);
            }
            catch (Win32Exception ex)
            {
                if (ex.ErrorCode == Global.WINDOWS_FILE_NOT_FOUND)
                {
                    Global.ShowError(ex.Message);
                }
            }
            catch (Exception ex)
            {
                Global.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the search dialog modally and passes refresh so the dialog can rebuild the pane.
        /// </summary>
        private void CbSearch_Click(object sender, EventArgs e)
        {
            var searchForm = new frmSearch(officeService, false, refresh);
            searchForm.ShowDialog();
        }

        //Sets the strings within an LVSI list to match with the ListView Columns in position and descriptor name
        private List<string> createLvsiList(Dictionary<string, string> docFields)
        {
            // Gives one string per list column in column order, taking the field whose key matches
            // the column text and a single space otherwise. With columns "File Name", "Author" and
            // fields holding only "File Name" = "a.pdf", the result is {"a.pdf", " "}.
            var lvsiList = new List<string>();
            foreach (ColumnHeaderExt column in documentListView.Columns)
            {
                string value = null;
                if (docFields.ContainsKey(column.Text))
                {
                    value = docFields[column.Text];
                }
                else
                {
                    value = " ";
                }

                lvsiList.Add(value);
            }

            return lvsiList;
        }

        private void removeFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            removeFolder(tvProject.SelectedNode);
        }

        /// <summary>
        /// Removes a Matter or Entity node from its parent filter on the server, using the filter
        /// in the parent node's Tag, then removes the node and reloads the whole tree with refresh.
        /// Nodes with any other tag are left alone.
        /// </summary>
        private void removeFolder(TreeNode node)
        {
            if (node.Tag is Matter)
            {
                var builder = new TreeBuilder(officeService);
                var matter = builder.findMatter(node);
                var filter = (Filter)node.Parent.Tag;

                officeService.removeMatter(matter.TypeId, filter.Id, matter.Id);

                tvProject.Nodes.Remove(node);

                refresh();
            }
            else if (node.Tag is Entity)
            {
                var builder = new TreeBuilder(officeService);
                var entity = builder.findEntity(node);
                var filter = (Filter)node.Parent.Tag;

                officeService.removeEntity(filter.Id, entity.Id);

                tvProject.Nodes.Remove(node);

                refresh();
            }
        }

        /// <summary>
        /// Frees the designer container, which owns the image lists and context menus, before the
        /// base pane is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the toolbar, the two context menus, and the split container with
        /// the tree above the document list, and wires their events to the handlers in this class.
        /// The order of the iconImageList key names sets the indices used by extensionIndex and the
        /// image-index constants, so adding or reordering images shifts every icon. The state image
        /// list supplies the two checked-out icons used for list items.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(frmProjects));
            iconImageList = new ImageList(components);
            projectToolStrip = new ToolStrip();
            cbRefresh = new ToolStripButton();
            projectToolStripSeparator1 = new ToolStripSeparator();
            cbVersion = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            cbHelp = new ToolStripButton();
            cbSearch = new ToolStripButton();
            projectToolStripSeparator3 = new ToolStripSeparator();
            loadingLabel = new ToolStripLabel();
            cmsTeamConnect = new ContextMenuStrip(components);
            createNewFolderStripMenuItem = new ToolStripMenuItem();
            removeFolderToolStripMenuItem = new ToolStripMenuItem();
            cmsDocumentListview = new ContextMenuStrip(components);
            deleteStripMenuItem = new ToolStripMenuItem();
            saveStripMenuItem = new ToolStripMenuItem();
            cutStripMenuItem = new ToolStripMenuItem();
            editDocumentMetadataToolStripMenuItem = new ToolStripMenuItem();
            viewDocumentVersionHistoryToolStripMenuItem = new ToolStripMenuItem();
            splitContainer1 = new SplitContainer();
            tvProject = new ProjectTree();
            documentListView = new DocumentList();
            stateIconImageList = new ImageList(components);
            folderBrowserDialog1 = new FolderBrowserDialog();
            projectTableLayoutPanel = new TableLayoutPanel();
            projectToolStrip.SuspendLayout();
            cmsTeamConnect.SuspendLayout();
            cmsDocumentListview.SuspendLayout();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            projectTableLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // iconImageList
            // 
            iconImageList.ImageStream = (ImageListStreamer)resources.GetObject("iconImageList.ImageStream");
            iconImageList.TransparentColor = Color.Transparent;
            iconImageList.Images.SetKeyName(0, "document.png");
            iconImageList.Images.SetKeyName(1, "calendar.gif");
            iconImageList.Images.SetKeyName(2, "task.png");
            iconImageList.Images.SetKeyName(3, "stock_filter_navigator.png");
            iconImageList.Images.SetKeyName(4, "stock_filter_data_by_criteria.png");
            iconImageList.Images.SetKeyName(5, "email.gif");
            iconImageList.Images.SetKeyName(6, "icon_file_xls16.gif");
            iconImageList.Images.SetKeyName(7, "icon_file_image.gif");
            iconImageList.Images.SetKeyName(8, "pdf.gif");
            iconImageList.Images.SetKeyName(9, "ppt.gif");
            iconImageList.Images.SetKeyName(10, "txt.gif");
            iconImageList.Images.SetKeyName(11, "word.gif");
            iconImageList.Images.SetKeyName(12, "xml.gif");
            iconImageList.Images.SetKeyName(13, "downarrow.png");
            iconImageList.Images.SetKeyName(14, "uparrow.png");
            iconImageList.Images.SetKeyName(15, "transparent.png");
            iconImageList.Images.SetKeyName(16, "project.png");
            iconImageList.Images.SetKeyName(17, "search.png");
            iconImageList.Images.SetKeyName(18, "folder.png");
            iconImageList.Images.SetKeyName(19, "icon_folder_closed16.gif");
            // 
            // projectToolStrip
            // 
            projectTableLayoutPanel.SetColumnSpan(projectToolStrip, 2);
            projectToolStrip.Items.AddRange(new ToolStripItem[]
            {
                cbRefresh, projectToolStripSeparator1, cbVersion, toolStripSeparator2, cbHelp, cbSearch,
                projectToolStripSeparator3, loadingLabel
            });
            projectToolStrip.Location = new Point(0, 0);
            projectToolStrip.Name = "projectToolStrip";
            projectToolStrip.Size = new Size(300, 25);
            projectToolStrip.TabIndex = 1;
            // 
            // cbRefresh
            // 
            cbRefresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
            cbRefresh.Image = (Image)resources.GetObject("cbRefresh.Image");
            cbRefresh.ImageTransparentColor = Color.Magenta;
            cbRefresh.Name = "cbRefresh";
            cbRefresh.Size = new Size(23, 22);
            cbRefresh.Text = "Refresh Documents";
            cbRefresh.ToolTipText = "Refresh Documents";
            cbRefresh.Click += new EventHandler(refresh_Click);
            // 
            // projectToolStripSeparator1
            // 
            projectToolStripSeparator1.Name = "projectToolStripSeparator1";
            projectToolStripSeparator1.Size = new Size(6, 25);
            // 
            // cbVersion
            // 
            cbVersion.DisplayStyle = ToolStripItemDisplayStyle.Image;
            cbVersion.Image = (Image)resources.GetObject("cbVersion.Image");
            cbVersion.ImageTransparentColor = Color.Magenta;
            cbVersion.Name = "cbVersion";
            cbVersion.Size = new Size(23, 22);
            cbVersion.Text = "Version";
            cbVersion.Click += new EventHandler(cbVersion_Click);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(6, 25);
            // 
            // cbHelp
            // 
            cbHelp.DisplayStyle = ToolStripItemDisplayStyle.Image;
            cbHelp.Image = (Image)resources.GetObject("cbHelp.Image");
            cbHelp.ImageTransparentColor = Color.Magenta;
            cbHelp.Name = "cbHelp";
            cbHelp.Size = new Size(23, 22);
            cbHelp.Text = "Help";
            cbHelp.Click += new EventHandler(cbHelp_Click);
            // 
            // cbSearch
            // 
            cbSearch.DisplayStyle = ToolStripItemDisplayStyle.Image;
            cbSearch.Image = Resources.icon_search16;
            cbSearch.Name = "cbSearch";
            cbSearch.Size = new Size(23, 22);
            cbSearch.Text = "Search";
            cbSearch.Click += new EventHandler(CbSearch_Click);
            // 
            // projectToolStripSeparator3
            // 
            projectToolStripSeparator3.Name = "projectToolStripSeparator3";
            projectToolStripSeparator3.Size = new Size(6, 25);
            // 
            // loadingLabel
            // 
            loadingLabel.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            loadingLabel.Name = "loadingLabel";
            loadingLabel.Size = new Size(124, 22);
            loadingLabel.Text = "Loading...please wait.";
            // 
            // cmsTeamConnect
            // 
            cmsTeamConnect.Items.AddRange(new ToolStripItem[]
            {
                createNewFolderStripMenuItem, removeFolderToolStripMenuItem
            });
            cmsTeamConnect.Name = "cmsTeamConnect";
            cmsTeamConnect.Size = new Size(170, 48);
            cmsTeamConnect.Opening += new CancelEventHandler(cmsTeamConnect_Opening);
            // 
            // createNewFolderStripMenuItem
            // 
            createNewFolderStripMenuItem.Name = "createNewFolderStripMenuItem";
            createNewFolderStripMenuItem.Size = new Size(169, 22);
            createNewFolderStripMenuItem.Text = "Create Sub-Folder";
            createNewFolderStripMenuItem.Click += new EventHandler(createNewFolderStripMenuItem_Click);
            // 
            // removeFolderToolStripMenuItem
            // 
            removeFolderToolStripMenuItem.Name = "removeFolderToolStripMenuItem";
            removeFolderToolStripMenuItem.Size = new Size(169, 22);
            removeFolderToolStripMenuItem.Text = "Remove Folder";
            removeFolderToolStripMenuItem.Click += new EventHandler(removeFolderToolStripMenuItem_Click);
            // 
            // cmsDocumentListview
            // 
            cmsDocumentListview.Items.AddRange(new ToolStripItem[]
            {
                deleteStripMenuItem, saveStripMenuItem, cutStripMenuItem, editDocumentMetadataToolStripMenuItem,
                viewDocumentVersionHistoryToolStripMenuItem
            });
            cmsDocumentListview.Name = "cmsDocumentListView";
            cmsDocumentListview.Size = new Size(242, 158);
            cmsDocumentListview.Opening += new CancelEventHandler(cmsDocumentListview_Opening);
            // 
            // deleteStripMenuItem
            // 
            deleteStripMenuItem.Name = "deleteStripMenuItem";
            deleteStripMenuItem.Size = new Size(241, 22);
            deleteStripMenuItem.Text = "Delete";
            deleteStripMenuItem.Click += new EventHandler(deleteStripMenuItem_Click);
            // 
            // saveStripMenuItem
            // 
            saveStripMenuItem.Name = "saveStripMenuItem";
            saveStripMenuItem.Size = new Size(241, 22);
            saveStripMenuItem.Text = "Save";
            saveStripMenuItem.Click += new EventHandler(saveStripMenuItem_Click);
            // 
            // cutStripMenuItem
            // 
            cutStripMenuItem.Name = "cutStripMenuItem";
            cutStripMenuItem.Size = new Size(241, 22);
            cutStripMenuItem.Text = "Cut";
            cutStripMenuItem.Click += new EventHandler(cutStripMenuItem_Click);
            // 
            // editDocumentMetadataToolStripMenuItem
            // 
            editDocumentMetadataToolStripMenuItem.Name = "editDocumentMetadataToolStripMenuItem";
            editDocumentMetadataToolStripMenuItem.Size = new Size(241, 22);
            editDocumentMetadataToolStripMenuItem.Text = "Edit Document Metadata";
            editDocumentMetadataToolStripMenuItem.Click += new EventHandler(editDocumentMetadataToolStripMenuItem_Click);
            // 
            // viewDocumentVersionHistoryToolStripMenuItem
            // 
            viewDocumentVersionHistoryToolStripMenuItem.Name = "viewDocumentVersionHistoryToolStripMenuItem";
            viewDocumentVersionHistoryToolStripMenuItem.Size = new Size(241, 22);
            viewDocumentVersionHistoryToolStripMenuItem.Text = "View Document Version History";
            viewDocumentVersionHistoryToolStripMenuItem.Click += new EventHandler(viewDocumentVersionHistoryToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            projectTableLayoutPanel.SetColumnSpan(splitContainer1, 2);
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(3, 28);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            splitContainer1.Panel1.Controls.Add(tvProject);
            splitContainer1.Panel1MinSize = 50;
            splitContainer1.Panel2.Controls.Add(documentListView);
            splitContainer1.Size = new Size(294, 292);
            splitContainer1.SplitterDistance = 150;
            splitContainer1.TabIndex = 4;
            // 
            // tvProject
            // 
            tvProject.AllowDrop = true;
            tvProject.Dock = DockStyle.Fill;
            tvProject.DrawMode = TreeViewDrawMode.OwnerDrawText;
            tvProject.HideSelection = false;
            tvProject.HotTracking = true;
            tvProject.ImageIndex = 0;
            tvProject.ImageList = iconImageList;
            tvProject.Location = new Point(0, 0);
            tvProject.Name = "tvProject";
            tvProject.SelectedImageIndex = 0;
            tvProject.ShowLines = false;
            tvProject.Size = new Size(294, 150);
            tvProject.TabIndex = 1;
            tvProject.AfterCollapse += new TreeViewEventHandler(tvProject_AfterCollapse);
            tvProject.AfterExpand += new TreeViewEventHandler(tvProject_AfterExpand);
            tvProject.NodeMouseClick += new TreeNodeMouseClickEventHandler(tvProject_OnNodeMouseClick);
            tvProject.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(tvProject_NodeMouseDoubleClick);
            // 
            // documentListView
            // 
            documentListView.AllowColumnReorder = true;
            documentListView.Dock = DockStyle.Fill;
            documentListView.Folder = null;
            documentListView.FullRowSelect = true;
            documentListView.GridLines = true;
            documentListView.HideSelection = false;
            documentListView.LabelEdit = true;
            documentListView.Location = new Point(0, 0);
            documentListView.Name = "documentListView";
            documentListView.Size = new Size(294, 138);
            documentListView.SmallImageList = iconImageList;
            documentListView.Sorting = SortOrder.Ascending;
            documentListView.StateImageList = stateIconImageList;
            documentListView.TabIndex = 4;
            documentListView.UseCompatibleStateImageBehavior = false;
            documentListView.View = View.Details;
            documentListView.BeforeLabelEdit += new LabelEditEventHandler(documentListView_BeforeLabelEdit);
            documentListView.ItemDrag += new ItemDragEventHandler(documentListView_ItemDrag);
            documentListView.KeyDown += new KeyEventHandler(documentListView_OnKeyDown);
            documentListView.MouseClick += new MouseEventHandler(documentListView_MouseClick);
            documentListView.MouseDown += new MouseEventHandler(documentListView_OnMouseDown);
            // 
            // stateIconImageList
            // 
            stateIconImageList.ImageStream = (ImageListStreamer)resources.GetObject("stateIconImageList.ImageStream");
            stateIconImageList.TransparentColor = Color.Transparent;
            stateIconImageList.Images.SetKeyName(0, "checked-out-doc.png");
            stateIconImageList.Images.SetKeyName(1, "checked-out-doc-by-another.png");
            // 
            // projectTableLayoutPanel
            // 
            projectTableLayoutPanel.ColumnCount = 2;
            projectTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            projectTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 25F));
            projectTableLayoutPanel.Controls.Add(projectToolStrip, 0, 0);
            projectTableLayoutPanel.Controls.Add(splitContainer1, 0, 1);
            projectTableLayoutPanel.Dock = DockStyle.Fill;
            projectTableLayoutPanel.Location = new Point(0, 0);
            projectTableLayoutPanel.Name = "projectTableLayoutPanel";
            projectTableLayoutPanel.RowCount = 2;
            projectTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            projectTableLayoutPanel.RowStyles.Add(new RowStyle());
            projectTableLayoutPanel.Size = new Size(300, 317);
            projectTableLayoutPanel.TabIndex = 2;
            // 
            // frmProjects
            // 
            AllowDrop = true;
            AutoScroll = true;
            Controls.Add(projectTableLayoutPanel);
            Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Name = "frmProjects";
            Size = new Size(300, 317);
            Load += new EventHandler(frmProjects_Load);
            SizeChanged += new EventHandler(frmProjects_SizeChanged);
            projectToolStrip.ResumeLayout(false);
            projectToolStrip.PerformLayout();
            cmsTeamConnect.ResumeLayout(false);
            cmsDocumentListview.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            projectTableLayoutPanel.ResumeLayout(false);
            projectTableLayoutPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
