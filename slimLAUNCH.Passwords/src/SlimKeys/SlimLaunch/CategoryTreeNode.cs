using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// Tree node for a category name, with its text colour shifted toward the background so
    /// category rows stand out from item rows.
    /// </summary>
    internal class CategoryTreeNode : TreeNode
    {
        public CategoryTreeNode (string category)
        {
            if (category == null)
            {
                throw new ArgumentNullException ("category");
            }

            Text = category;

            // Compares the manager's control colours, which the tree is given, at construction,
            // so a later change of the tree's colours does not re-shade it.
            HotKeyManager manager = SlimLaunchPasswordsProvider.GlobalInstance.Manager;
            if (manager.ControlForeColor.GetBrightness() < manager.ControlBackColor.GetBrightness())
            {
                // It must be a light background
                ForeColor = ControlPaint.Light (manager.ControlForeColor);
            }
            else
            {
                // It must be a dark background
                ForeColor = ControlPaint.Dark (manager.ControlForeColor);
            }
        }
    }
}
