using System.Collections.Generic;
using System.Windows.Forms;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;

namespace Galsator.Common.Utility
{
    /// <summary>
    /// Builds the project tree from the server: one root per matter type and one for entities,
    /// filter nodes, pages of matters or entities, and folders. Expandable nodes get one child
    /// with empty Text, which marks them as not loaded. Node names are the path of ids from the
    /// root, so they stay the same across reloads.
    /// </summary>
    public class TreeBuilder
    {
        public const string ENTITIES_PARENT = "EntitiesParent";
        private const string MATTERS_PAGE = "matters";
        private const string ENTITIES_PAGE = "entities";

        private IOfficeService officeService;

        public TreeBuilder(IOfficeService officeService)
        {
            this.officeService = officeService;
        }

        #region Nodes

        public void CreateMatterTypeFolders(TreeView tree, int imageIndex)
        {
            foreach (var matterType in officeService.GetMatterTypes())
                tree.Nodes.Add(createNode(matterType.Name, "MatterType_" + matterType.Id, matterType, imageIndex, true));
        }

        public void CreateEntityTypeFolders(TreeView tree, int imageIndex)
        {
            tree.Nodes.Add(createNode("Entities", ENTITIES_PARENT, ENTITIES_PARENT, imageIndex, true));
        }

        public void CreateMatterFilterNodes(TreeNode matterTypeNode, int imageIndex)
        {
            addFilterNodes(matterTypeNode, officeService.GetMatterFilters((MatterType)matterTypeNode.Tag), imageIndex);
        }

        public void CreateEntityFilterNodes(TreeNode entitiesNode, int imageIndex)
        {
            addFilterNodes(entitiesNode, officeService.GetEntityFilters(), imageIndex);
        }

        /// <summary>
        /// Replaces the filter's children with the given page of matters, between "previous" and
        /// "next" nodes where there are pages before or after.
        /// </summary>
        public void CreateMatterNodes(TreeNode filterNode, int pageSize, int page, int imageIndex)
        {
            var result = officeService.GetMatters((MatterType)filterNode.Parent.Tag, (Filter)filterNode.Tag, pageSize, page);
            var nodes = new List<TreeNode>();
            foreach (var matter in result.Items)
                nodes.Add(createNode(matter.Name, filterNode.Name + "/Matter_" + matter.Id, matter, imageIndex, true));
            addPage(filterNode, nodes, MATTERS_PAGE, pageSize, page, result.Total);
        }

        public void CreateEntityNodes(TreeNode filterNode, int pageSize, int page, int imageIndex)
        {
            var result = officeService.GetEntities((Filter)filterNode.Tag, pageSize, page);
            var nodes = new List<TreeNode>();
            foreach (var entity in result.Items)
                nodes.Add(createNode(entity.Name, filterNode.Name + "/Entity_" + entity.Id, entity, imageIndex, true));
            addPage(filterNode, nodes, ENTITIES_PAGE, pageSize, page, result.Total);
        }

        public void CreateMatterFolderNodes(TreeNode matterNode, int imageIndex)
        {
            CreateChildFolderNodes(matterNode, officeService.GetFolder(((Matter)matterNode.Tag).FolderId), imageIndex);
        }

        public void CreateEntityFolderNodes(TreeNode entityNode, int imageIndex)
        {
            CreateChildFolderNodes(entityNode, officeService.GetFolder(((Entity)entityNode.Tag).FolderId), imageIndex);
        }

        public void CreateChildFolderNodes(TreeNode node, FolderObject folder, int imageIndex)
        {
            node.Nodes.Clear();
            foreach (var child in officeService.GetSubFolders(folder))
                node.Nodes.Add(createNode(child.Name, node.Name + "/Folder_" + child.Id, child, imageIndex, true));
        }

        private void addFilterNodes(TreeNode parent, List<Filter> filters, int imageIndex)
        {
            parent.Nodes.Clear();
            foreach (var filter in filters)
                parent.Nodes.Add(createNode(filter.Name, parent.Name + "/Filter_" + filter.Id, filter, imageIndex, true));
        }

        private void addPage(TreeNode filterNode, List<TreeNode> nodes, string pageTag, int pageSize, int page, int total)
        {
            filterNode.Nodes.Clear();
            if (page > 1)
                filterNode.Nodes.Add(createNode("previous", filterNode.Name + "/previous", pageTag, -1, false));
            filterNode.Nodes.AddRange(nodes.ToArray());
            if ((long)page * pageSize < total)
                filterNode.Nodes.Add(createNode("next", filterNode.Name + "/next", pageTag, -1, false));
        }

        private static TreeNode createNode(string text, string name, object tag, int imageIndex, bool expandable)
        {
            var node = new TreeNode(text) { Name = name, Tag = tag };
            if (imageIndex >= 0)
            {
                node.ImageIndex = imageIndex;
                node.SelectedImageIndex = imageIndex;
            }
            if (expandable)
                node.Nodes.Add("");
            return node;
        }

        #endregion

        #region Queries

        /// <summary>
        /// True unless the node stands for a folder the server lets the user write to.
        /// </summary>
        public bool isNodeReadOnly(TreeNode node)
        {
            FolderObject folder = null;
            if (node?.Tag is Matter)
                folder = officeService.GetFolder(((Matter)node.Tag).FolderId);
            else if (node?.Tag is Entity)
                folder = officeService.GetFolder(((Entity)node.Tag).FolderId);
            else if (node?.Tag is FolderObject)
                folder = (FolderObject)node.Tag;
            return folder == null || folder.readOnly == true;
        }

        /// <summary>
        /// The nearest Matter or Entity node at or above node, or null.
        /// </summary>
        public TreeNode findParent(TreeNode node)
        {
            while (node != null && !(node.Tag is Matter) && !(node.Tag is Entity))
                node = node.Parent;
            return node;
        }

        /// <summary>
        /// A matter or entity may be removed from a filter the user keeps (Removable).
        /// </summary>
        public bool nodeCanPurge(TreeNode node)
        {
            return node != null && (node.Tag is Matter || node.Tag is Entity)
                && node.Parent?.Tag is Filter && ((Filter)node.Parent.Tag).Removable;
        }

        public Matter findMatter(TreeNode node)
        {
            return findParent(node)?.Tag as Matter;
        }

        public Entity findEntity(TreeNode node)
        {
            return findParent(node)?.Tag as Entity;
        }

        #endregion
    }
}
