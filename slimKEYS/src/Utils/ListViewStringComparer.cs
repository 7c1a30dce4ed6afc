/*
 * Compares ListView items by the text of one sub-item column, either ascending or descending,
 * using String.Compare. The column is checked against the list view's column count when it is set,
 * and the sort order only accepts the two directions. ToggleSortOrder switches between them.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace AlneNex.Utils
{
    class ListViewStringComparer : IComparer
    {
        private ListView m_listView;
        /// <summary>
        /// Defaults to 0, the item's own text in SubItems. The one-argument constructor leaves it
        /// there without checking the column count.
        /// </summary>
        private int m_sortColumn;
        private SortOrder m_sortOrder = SortOrder.Ascending;

        public ListViewStringComparer(ListView listView)
        {
            if (listView == null)
            {
                throw new ArgumentNullException("listView");
            }
            m_listView = listView;
        }

        public ListViewStringComparer(ListView listView, int sortColumn)
            : this(listView)
        {
            SortColumn = sortColumn;
        }

        public int SortColumn
        {
            get { return m_sortColumn; }
            set
            {
                if (value < 0 || value >= m_listView.Columns.Count)
                {
                    throw new ArgumentOutOfRangeException("SortColumn");
                }
                m_sortColumn = value;
            }
        }

        public SortOrder SortOrder
        {
            get { return m_sortOrder; }
            set
            { 
                // SortOrder.None is rejected, so Compare and ToggleSortOrder only ever deal with
                // Ascending and Descending.
                if (value != SortOrder.Ascending && value != SortOrder.Descending)
                {
                    throw new ArgumentException("Only Ascending or Descending are supported.", "SortOrder");
                }
                m_sortOrder = value;
            }
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            var itemX = x as ListViewItem;
            var itemY = y as ListViewItem;
            // Null or any non-ListViewItem argument throws instead of being ordered.
            if (itemX == null || itemY == null)
            {
                throw new ArgumentException("Invalid object types.");
            }
            // Descending swaps the two arguments instead of negating the result, which reverses
            // the order.
            if (m_sortOrder == SortOrder.Descending)
            {
                return String.Compare(itemY.SubItems[m_sortColumn].Text, itemX.SubItems[m_sortColumn].Text);
            }
            else
            {
                // String.Compare without options uses the current culture, and a null text sorts
                // before any non-null text.
                return String.Compare(itemX.SubItems[m_sortColumn].Text, itemY.SubItems[m_sortColumn].Text);
            }
        }

        #endregion

        public void ToggleSortOrder()
        {
            // Because the setter allows only the two directions, this check simply flips the
            // order.
            if (m_sortOrder == SortOrder.Ascending)
            {
                m_sortOrder = SortOrder.Descending;
            }
            else
            {
                m_sortOrder = SortOrder.Ascending;
            }
        }
    }
}
