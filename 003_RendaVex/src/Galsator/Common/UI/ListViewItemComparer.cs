using System.Collections;
using System.Windows.Forms;
using RendaVex;

namespace Galsator.Common.UI
{
    /// <summary>
    /// Orders list items by the text of one subitem, with runs of digits compared by value
    /// ("9 KB" before "12 KB"). sortOrder is a SortOrder value; Descending reverses the order.
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        private int column;
        private int sortOrder;

        public ListViewItemComparer(int column, int sortOrder)
        {
            this.column = column;
            this.sortOrder = sortOrder;
        }

        public int Compare(object x, object y)
        {
            string textX = subItemText((ListViewItem)x);
            string textY = subItemText((ListViewItem)y);
            int result = ProjectTree.StringLogicalCompare.StrCmpLogicalW(textX, textY);
            return sortOrder == (int)SortOrder.Descending ? -result : result;
        }

        private string subItemText(ListViewItem item)
        {
            return column < item.SubItems.Count ? item.SubItems[column].Text : string.Empty;
        }
    }
}
