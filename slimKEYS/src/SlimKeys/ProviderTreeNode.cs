/*
 * Shows one hot key handler provider as a tree node and owner-draws it as a full-width row with a
 * background, a separator line, a plus/minus glyph, an icon, a bold verb and a regular
 * description. The constructor stores the provider's icon in the tree's image list under the verb,
 * and the drawing code later finds it again through ImageKey. MaxHotKeyLabelWidth measures the hot
 * key text of the child nodes and caches the widest result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AlneNex.Win32;

namespace AlneNex.SlimKeys
{
    internal class ProviderTreeNode : SlimKeysTreeNode
    {
        HotKeyHandlerProvider m_provider;
        int m_maxHotKeyLabelWidth;

        public ProviderTreeNode(HotKeyHandlerProvider provider, TreeView treeView)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            m_provider = provider;

            // Inactive providers get grey text, and DrawNode picks it up through ActualForeColor.
            if (!provider.Active)
            {
                ForeColor = SystemColors.GrayText;
            }
            
            Text = String.Format("{0} - {1}", provider.Verb, provider.Description);
            // Both keys use the verb, so the same icon is shown whether or not the node is
            // selected, and it matches the key added below.
            ImageKey = SelectedImageKey = provider.Verb;

            // Only the first provider with a given verb adds an icon; later providers with the
            // same verb reuse that entry. A clone is added rather than provider.Icon itself.
            if (treeView != null && treeView.ImageList != null && !treeView.ImageList.Images.ContainsKey(provider.Verb) && provider.Icon != null)
            {
                treeView.ImageList.Images.Add(provider.Verb, (Icon)provider.Icon.Clone());
            }
        }

        public int MaxHotKeyLabelWidth
        {
            get
            {
                // Zero means "not measured yet", so the value is measured once and reused; with no
                // children it stays 0 and is measured again on every read. Children added after a
                // non-zero result are not included.
                if (m_maxHotKeyLabelWidth == 0)
                {
                    using (Font font = new Font(ActualFont.FontFamily, 8f, FontStyle.Bold))
                    {
                        // foreach casts each child, so every child must be a HandlerTreeNode or
                        // the loop throws InvalidCastException.
                        foreach (HandlerTreeNode node in Nodes)
                        {
                            int nodeWidth = TextRenderer.MeasureText(node.HotKey.ToString(), font, Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width;
                            if (nodeWidth > m_maxHotKeyLabelWidth)
                            {
                                m_maxHotKeyLabelWidth = nodeWidth;
                            }
                        }
                    }
                }
                return m_maxHotKeyLabelWidth;
            }
        }

        public HotKeyHandlerProvider Provider
        {
            get
            {
                return m_provider;
            }
        }

        public override bool DrawNode(Graphics graphics, Rectangle bounds, TreeNodeStates state)
        {
            //
            // The base class is most definitely not going to do what we want, so we won't call it.
            //

            if (this.TreeView == null) return false;
            // A zero-height row returns true with nothing painted, while false is returned only
            // when the node is not in a tree.
            if (bounds.Height == 0)
            {
                //
                // Bail without drawing anything if we don't have
                // any vertical space.
                //
                return true;
            }

            bool isSelected = ((state & TreeNodeStates.Selected) != 0);
            bool isFocused = ((state & TreeNodeStates.Focused) != 0);

            int midy = bounds.Top + (bounds.Height / 2);
            // Layout example at Level 0 with bounds at Left 0, Top 0 and Height 20: midy is 10,
            // the 6x6 glyph sits at x 8 to 14 and y 7, the 16x16 image at x 18 and y 2, and the
            // verb text starts at x 38. Each level shifts all of these right by ActualIndent.
            Rectangle plusminusRect = new Rectangle(bounds.Left + 8 + (this.Level * this.ActualIndent), midy - 3, 6, 6);
            Rectangle imageRect = new Rectangle(plusminusRect.Right + 4, midy - 8, 16, 16);
            using (Font font = new Font(ActualFont, FontStyle.Bold))
            {
                string verb = this.Provider.Verb;
                // The verb is measured in the bold font it is drawn with, and the description
                // rectangle starts where the verb ends, so the two texts sit side by side.
                Rectangle verbRect = new Rectangle(imageRect.Right + 4, bounds.Top, TextRenderer.MeasureText(verb, font, bounds.Size, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width, bounds.Height);
                string description = this.Provider.Description;
                Rectangle descriptionRect = new Rectangle(verbRect.Right, bounds.Top, TextRenderer.MeasureText(description, ActualFont, bounds.Size, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width, bounds.Height);
                Brush brush = isSelected ? SystemBrushes.Highlight : new SolidBrush(ActualBackColor);
                try
                {
                    //
                    // Draw the background
                    //
                    graphics.FillRectangle(brush, bounds);

                    //
                    // Draw a horizontal line between nodes.
                    //
                    Color lineColor = ActualBackColor;
                    // The separator is about 90% of the background per channel, with integer
                    // division. A white background (255) gives (255/10)*9 = 225, a slightly darker
                    // line. A black background (0) gives 255 - (255/10)*9 = 30, a slightly lighter
                    // line.
                    if (lineColor.GetBrightness() > 0.1)
                    {
                        lineColor = Color.FromArgb((lineColor.R / 10) * 9, (lineColor.G / 10) * 9, (lineColor.B / 10) * 9);
                    }
                    else
                    {
                        lineColor = Color.FromArgb(255 - (((255 - lineColor.R) / 10) * 9), 255 - (((255 - lineColor.G) / 10) * 9), 255 - (((255 - lineColor.B) / 10) * 9));
                    }
                    using (Pen pen = new Pen(lineColor))
                    {
                        // The line is on the top edge of each row, so adjacent rows are separated
                        // without drawing a bottom edge.
                        graphics.DrawLine(pen, bounds.Left, bounds.Top, bounds.Right, bounds.Top);
                    }

                    //
                    // Draw the plusminus
                    //
                    if (this.TreeView.ShowPlusMinus)
                    {
                        DrawPlusMinus(graphics, plusminusRect);
                    }

                    //
                    // Draw the image if necessary.
                    //
                    Image image = null;
                    if (this.TreeView.ImageList != null)
                    {
                        int imageIndex = -1;
                        string imageKey = String.Empty;
                        if (isSelected)
                        {
                            imageIndex = this.SelectedImageIndex;
                            imageKey = this.SelectedImageKey;
                        }
                        else
                        {
                            imageIndex = this.ImageIndex;
                            imageKey = this.ImageKey;
                        }
                        // A set index wins over the key; the key is used only when the index is
                        // -1.
                        if (imageIndex != -1)
                        {
                            image = this.TreeView.ImageList.Images[imageIndex];
                        }
                        else if (!String.IsNullOrEmpty(imageKey))
                        {
                            image = this.TreeView.ImageList.Images[imageKey];
                        }
                    }
                    if (image != null)
                    {
                        graphics.DrawImageUnscaled(image, imageRect);
                        // The image list hands out a new copy on every read.
                        image.Dispose();
                    }

                    //
                    // Draw the node name.
                    //
                    Color textColor = isSelected ? SystemColors.HighlightText : ActualForeColor;
                    TextRenderer.DrawText(graphics, verb, font, verbRect, textColor, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                    TextRenderer.DrawText(graphics, description, ActualFont, descriptionRect, textColor, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                }
                finally
                {
                    // SystemBrushes.Highlight is a shared system brush, so only the SolidBrush
                    // created for unselected rows is disposed.
                    if (!isSelected)
                    {
                        brush.Dispose();
                    }
                }
            }

            //
            // Draw the focus rectangle if necessary.
            //
            if (isFocused)
            {
                // The focus rectangle is drawn last so it lies on top of the background and text
                // across the whole row.
                ControlPaint.DrawFocusRectangle(graphics, bounds);
            }
            return true;
        }
    }
}
