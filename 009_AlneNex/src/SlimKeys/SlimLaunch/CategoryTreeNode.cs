using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// Tree node for a category name, with its text colour shifted away from the background so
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

            // Compares against the node's own colours at construction, so a later change of the
            // tree's colours does not re-shade it.
            if (ForeColor.GetBrightness() < BackColor.GetBrightness())
            {
                // It must be a dark background
                ForeColor = ControlPaint.Light (ForeColor);
            }
            else
            {
                // It must be a light background
                ForeColor = ControlPaint.Dark (ForeColor);
            }
        }
    }
}
