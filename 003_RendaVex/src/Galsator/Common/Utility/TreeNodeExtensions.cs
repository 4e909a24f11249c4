using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Galsator.Common.Utility
{
    public static class TreeNodeExtensions
    {
        /// <summary>
        /// Yields each node followed by all of its descendants, depth first.
        /// </summary>
        public static IEnumerable<TreeNode> Descendants(this IEnumerable<TreeNode> nodes)
        {
            foreach (var node in nodes)
            {
                yield return node;
                foreach (var child in node.Nodes.OfType<TreeNode>().Descendants())
                    yield return child;
            }
        }
    }
}
