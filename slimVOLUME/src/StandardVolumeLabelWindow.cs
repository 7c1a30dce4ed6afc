/*
 * Shows the volume as a one-line text label such as "Volume: 42%" with a one-pixel drop shadow, in
 * the bottom-right corner of the chosen screen's working area. The constructor fixes size,
 * position and font size from a factor of 1 to 9. CreateHandle builds the font, and DestroyHandle
 * frees it before the base tears down the window. UpdateUI picks the text and a green or red
 * colour pair, which RenderUI then paints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimVolume
{
    internal class StandardVolumeLabelWindow : VolumeLabelWindow
    {
        private Font m_font;
        private int m_fontSize;
        private Color m_color = Color.LightGreen;
        private Color m_shadowColor = Color.DarkGreen;
        private string m_volumeLabel = string.Empty;
        private int m_left;
        private int m_top;
        private int m_width;
        private int m_height;

        public StandardVolumeLabelWindow(int sizeFactor, int screenID)
        {
            if (sizeFactor < 1 || sizeFactor > 9)
            {
                throw new ArgumentOutOfRangeException("sizeFactor", "The size factor can range from 1 to 9.");
            }

            // Each size step adds 75 by 15 pixels, so factor 1 gives 150x30 and factor 9 gives
            // 750x150. The window is placed 5 pixels in from the right and bottom edges of the
            // working area.
            m_width = 75 + sizeFactor * 75;
            m_height = 15 + sizeFactor * 15;

            Screen thisScreen = Screen.PrimaryScreen;
            if ((screenID >= 0) && (screenID < Screen.AllScreens.Length))
            {
                thisScreen = Screen.AllScreens[screenID];
            }

            m_left = thisScreen.WorkingArea.Left + thisScreen.WorkingArea.Width - m_width - 5;
            m_top = thisScreen.WorkingArea.Top + thisScreen.WorkingArea.Height - m_height - 5;

            // The array is indexed directly by the factor, so its first entry is never read;
            // factor 3 picks 16-point text.
            int[] fontSizes = new int[] { 8, 8, 12, 16, 20, 28, 36, 48, 60, 72 };
            m_fontSize = fontSizes[sizeFactor];
        }

        public override int Height
        {
            get { return m_height; }
        }

        public override int Left
        {
            get { return m_left; }
        }

        public override int Top
        {
            get { return m_top; }
        }

        public override int Width
        {
            get { return m_width; }
        }

        public override void CreateHandle(CreateParams cp)
        {
            // The base creates the window and its bitmaps from Width and Height, which the
            // constructor has already fixed.
            base.CreateHandle(cp);

            if (m_font == null)
            {
                m_font = new Font("Verdana", m_fontSize);
            }
        }

        public override void DestroyHandle()
        {
            if (m_font != null)
            {
                m_font.Dispose();
                m_font = null;
            }

            base.DestroyHandle();
        }

        protected override void UpdateUI(int volumeLevel, bool mute)
        {
            if (mute)
            {
                m_color = Color.LightPink;
                m_shadowColor = Color.Red;
                // When muted, the text carries no number; only the word MUTE and the pink-on-red
                // colours mark the state.
                m_volumeLabel = string.Format("Volume: MUTE", volumeLevel);
            }
            else
            {
                m_color = Color.LightGreen;
                m_shadowColor = Color.DarkGreen;
                m_volumeLabel = string.Format("Volume: {0}%", volumeLevel);
            }
        }

        protected override void RenderUI(Graphics graphics)
        {
            // The shadow is drawn first, shifted one pixel right and down. The main text goes over
            // it in a rectangle one pixel smaller, so the shadow shows along the lower and right
            // edges.
            TextRenderer.DrawText(graphics, m_volumeLabel, m_font, new Rectangle(1, 1, this.Width, this.Height),
                m_shadowColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(graphics, m_volumeLabel, m_font, new Rectangle(0, 0, this.Width - 1, this.Height - 1),
                m_color, TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }
    }
}
