/*
 * Paints a flat button entirely by itself. OnPaint fills the back colour, or PressedBackColor
 * while the flag set by OnMouseDown and cleared by OnMouseUp is true, then draws the image, the
 * centred text and a one-pixel border.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// A flat button whose back colour changes while it is pressed, and whose image is
    /// stretched over the button unless StretchImage is false.
    /// </summary>
    public class SlimKeysButton : Button
    {
        private Color m_pressedBackColor = SystemColors.ControlDark;
        private bool m_stretchImage = true;
        private bool m_pressed;

        public SlimKeysButton()
        {
            this.FlatStyle = FlatStyle.Flat;
        }

        public Color PressedBackColor
        {
            get { return m_pressedBackColor; }
            // Both setters invalidate, so a new value is repainted at once.
            set { m_pressedBackColor = value; Invalidate(); }
        }

        [DefaultValue(true)]
        public bool StretchImage
        {
            get { return m_stretchImage; }
            set { m_stretchImage = value; Invalidate(); }
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            m_pressed = true;
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            m_pressed = false;
            base.OnMouseUp(mevent);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;
            Rectangle bounds = this.ClientRectangle;
            using (Brush back = new SolidBrush(m_pressed ? m_pressedBackColor : this.BackColor))
                g.FillRectangle(back, bounds);
            if (this.Image != null)
            {
                // A non-stretched image is centred at its own size: a 16 by 16 image on an 80 by
                // 26 button is drawn at (32, 5).
                if (m_stretchImage)
                    g.DrawImage(this.Image, bounds);
                else
                    g.DrawImage(this.Image, (bounds.Width - this.Image.Width) / 2, (bounds.Height - this.Image.Height) / 2,
                        this.Image.Width, this.Image.Height);
            }
            TextRenderer.DrawText(g, this.Text, this.Font, bounds, this.Enabled ? this.ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            // The border takes the fore colour only while focused. Width and height minus one keep
            // its right and bottom edges inside the client area.
            using (Pen border = new Pen(this.Focused ? this.ForeColor : SystemColors.ControlDark))
                g.DrawRectangle(border, 0, 0, bounds.Width - 1, bounds.Height - 1);
        }
    }
}
