using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;

namespace Galsator.Common.UI
{
    /// <summary>
    /// A details list of documents: one row per FileObject with one subitem per column, a
    /// highlighted row and a tooltip with the text of the subitem under the mouse, and sorting by
    /// column click, which is remembered in UserSettings.
    /// </summary>
    public class AbstractDocumentList : ListView
    {
        protected ListViewItem previousHoveredItem;
        protected ListViewItem.ListViewSubItem previousHoveredSubItem;
        protected ToolTip listViewTip = new ToolTip();
        protected string ext;

        private static Color hoveredColor = Color.LightBlue;
        private bool reorderingColumn;
        private ListViewItem editItem;

        /// <summary>
        /// Mono raises ColumnReordered from a header drag without calling OnColumnReordered, and
        /// gives the column's collection index as the old display index; the handler passes the
        /// reorder on to OnColumnReordered with the column's display index.
        /// </summary>
        public AbstractDocumentList()
        {
            ColumnReordered += (sender, e) =>
            {
                if (!reorderingColumn)
                {
                    OnColumnReordered(new ColumnReorderedEventArgs(e.Header.DisplayIndex, e.NewDisplayIndex, e.Header));
                }
            };
        }

        protected override void OnColumnReordered(ColumnReorderedEventArgs e)
        {
            reorderingColumn = true;
            try
            {
                base.OnColumnReordered(e);
            }
            finally
            {
                reorderingColumn = false;
            }
        }

        /// <summary>
        /// The number of new files the drag brings; the drop is offered only when there are any.
        /// </summary>
        protected virtual int countNewDraggedFiles(IDataObject data)
        {
            return 0;
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            e.Effect = countNewDraggedFiles(e.Data) > 0 ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Replaces the rows with the given documents, their texts in Columns order, each row's Tag
        /// its FileObject.
        /// </summary>
        public virtual void loadDocuments(List<FileObject> versions)
        {
            BeginUpdate();
            Items.Clear();
            foreach (FileObject file in versions)
            {
                var fields = new FileFieldDictionaryBuilder(file, Columns).Build();
                var texts = new List<string>();
                foreach (ColumnHeader column in Columns)
                {
                    texts.Add(fields.ContainsKey(column.Text) ? fields[column.Text] : " ");
                }

                ListViewItem item = new ListViewItem(texts.ToArray());
                item.Tag = file;
                Items.Add(item);
            }

            EndUpdate();
        }

        public void sort(int col, bool ascending)
        {
            ListViewItemSorter = new ListViewItemComparer(col, (int)(ascending ? SortOrder.Ascending : SortOrder.Descending));
            Sort();
        }

        /// <summary>
        /// A click on the column the list is sorted by reverses the order; a click on another
        /// column sorts by it ascending.
        /// </summary>
        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            var userSettings = UserSettings.getInstance();
            bool ascending = e.Column != userSettings.SortDocColumn || userSettings.SortDocDirection == (int)SortOrder.Descending;
            userSettings.SortDocColumn = e.Column;
            userSettings.SortDocDirection = (int)(ascending ? SortOrder.Ascending : SortOrder.Descending);
            sort(e.Column, ascending);
        }

        /// <summary>
        /// Mono begins the label edit of a selected item inside the mouse-down, for any button, and
        /// its end of a cancelled edit runs Application.DoEvents, which can handle the mouse-up
        /// before Mono's mouse-down has finished; that mouse-down then throws
        /// NullReferenceException. LabelEdit is off until the mouse-down is done, and the edit
        /// begins on the left click that follows, as in .NET.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            ListViewItem item = GetItemAt(e.X, e.Y);
            editItem = LabelEdit && e.Button == MouseButtons.Left && e.Clicks == 1 && item != null && item.Selected ? item : null;
            base.OnMouseDown(e);
            if (LabelEdit)
            {
                LabelEdit = false;
                BeginInvoke((MethodInvoker)(() => LabelEdit = true));
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (editItem != null && editItem == GetItemAt(e.X, e.Y))
            {
                LabelEdit = true;
                editItem.BeginEdit();
            }

            editItem = null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Mono's HitTest throws for a point outside the client area; .NET answers no item.
            if (!ClientRectangle.Contains(e.Location))
            {
                return;
            }

            ListViewHitTestInfo info = HitTest(e.Location);
            if (info.Item != previousHoveredItem)
            {
                if (previousHoveredItem != null)
                {
                    previousHoveredItem.BackColor = Color.Empty;
                }

                if (info.Item != null)
                {
                    info.Item.BackColor = hoveredColor;
                }

                previousHoveredItem = info.Item;
            }

            if (info.SubItem != previousHoveredSubItem)
            {
                previousHoveredSubItem = info.SubItem;
                if (info.SubItem != null && !string.IsNullOrWhiteSpace(info.SubItem.Text))
                {
                    listViewTip.Show(info.SubItem.Text, this, e.X + 12, e.Y + 16);
                }
                else
                {
                    listViewTip.Hide(this);
                }
            }
        }
    }
}
