using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// Tree node for one password entry, showing its title.
    /// </summary>
    internal class PasswordTreeNode : TreeNode
    {
        public PasswordTreeNode (PasswordLaunchableItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException ("item");
            }

            m_item = item;
            Update ();
        }

        public PasswordLaunchableItem Item
        {
            get { return m_item; }
        }

        /// <summary>
        /// Shows the item's title again after it was edited.
        /// </summary>
        public void Update ()
        {
            Text = m_item.Title;
        }

        private PasswordLaunchableItem m_item;
    }
}
