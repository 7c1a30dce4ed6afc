/*
 * Base class for custom-drawn tree nodes. The Actual* properties give each node's colors, font and
 * indent, and use the owning TreeView's values when the node leaves its own unset. DrawPlusMinus
 * paints an expand marker in the view's LineColor, and subclasses implement DrawNode to paint the
 * rest of the node within the given bounds and state.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
    abstract class SlimKeysTreeNode : TreeNode
    {
        public virtual Color ActualBackColor
        {
            get
            {
                // An empty color means unset. A node with no TreeView returns its BackColor even
                // when that is Color.Empty.
                if (BackColor.IsEmpty && TreeView != null)
                {
                    return TreeView.BackColor;
                }
                return BackColor;
            }
        }

        public virtual Color ActualForeColor
        {
            get
            {
                if (ForeColor.IsEmpty && TreeView != null)
                {
                    return TreeView.ForeColor;
                }
                return ForeColor;
            }
        }

        public virtual Font ActualFont
        {
            get
            {
                // With no NodeFont and no TreeView, this returns null, so callers must handle a
                // null font.
                if (NodeFont == null && TreeView != null)
                {
                    return TreeView.Font;
                }
                return NodeFont;
            }
        }

        public virtual int ActualIndent
        {
            get
            {
                if (TreeView != null)
                {
                    return TreeView.Indent;
                }
                // A node with no TreeView uses a fixed indent of 16.
                return 16;
            }
        }

        public virtual void DrawPlusMinus(Graphics graphics, Rectangle bounds)
        {
            // Leaf nodes draw nothing. The code below reads TreeView.LineColor, so the node must
            // belong to a view.
            if (Nodes.Count > 0)
            {
                if (IsExpanded)
                {
                    using (SolidBrush darkBrush = new SolidBrush(TreeView.LineColor))
                    {
                        // Expanded nodes get a filled right triangle in the bottom-left corner.
                        // For bounds at (10,10) sized 10x10, the points are (10,20), (15,20) and
                        // (15,15).
                        graphics.FillPolygon(darkBrush,
                            new Point[]{
                                new Point(bounds.Left, bounds.Bottom),
                                new Point(bounds.Left + 5, bounds.Bottom),
                                new Point(bounds.Left + 5, bounds.Bottom - 5)
                            });
                    }
                }
                else
                {
                    using (Pen darkPen = new Pen(TreeView.LineColor))
                    {
                        // Collapsed nodes get an outlined triangle pointing right, 6 pixels tall,
                        // with its tip at (Left+3, Top+3).
                        graphics.DrawPolygon(darkPen,
                            new Point[]{
                                bounds.Location,
                                new Point(bounds.Left + 3, bounds.Top + 3),
                                new Point(bounds.Left, bounds.Top + 6)
                            });
                    }
                }
            }
        }

        public abstract bool DrawNode(Graphics graphics, Rectangle bounds, TreeNodeStates state);
    }
}
