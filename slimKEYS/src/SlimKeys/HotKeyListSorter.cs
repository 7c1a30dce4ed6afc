/*
 * Orders hot key list items so that items in the same group sort by their text and items in
 * different groups sort by group name. Any other object sorts before such an item, and two
 * non-items compare equal.
 */
using System;
using System.Collections;

namespace AlneNex.SlimKeys
{
    class HotKeyListSorter : IComparer
    {
        public HotKeyListSorter()
        {
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            AssignedHotKeyListViewItem left = x as AssignedHotKeyListViewItem;
            if (left == null)
            {
                // Returning -1 here and 1 below puts non-item objects ahead of every item.
                return (y is AssignedHotKeyListViewItem) ? -1 : 0;
            }
            AssignedHotKeyListViewItem right = y as AssignedHotKeyListViewItem;
            if (right == null)
            {
                return 1;
            }
            // Tag is typed object, so == compares references, not the tag values.
            if (left.Group.Tag == right.Group.Tag)
            {
                return String.Compare(left.Text, right.Text);
            }
            else
            {
                return String.Compare(left.Group.Name, right.Group.Name);
            }
        }

        #endregion
    }
}
