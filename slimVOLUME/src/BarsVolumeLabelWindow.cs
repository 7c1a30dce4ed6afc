/*
 * Draws the volume overlay as a row of twenty bars, with the level or MUTE right-aligned beside
 * them. The window is sized and placed from the chosen screen's working area. The constructor
 * fixes the geometry once. CreateHandle then builds the brushes and font that RenderUI paints
 * with, and DestroyHandle frees them. UpdateUI only stores the level and mute flag, so RenderUI
 * shows whatever state was last passed in before the paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimVolume
{
    internal class BarsVolumeLabelWindow : VolumeLabelWindow
    {
        /// <summary>
        /// The four brushes are created and freed together, so m_normalBars being null stands for
        /// all of them being absent.
        /// </summary>
        private Brush m_normalBars;
        private Brush m_mutedBars;
        private Brush m_grayBars;
        private Brush m_mutedGrayBars;
        private int m_volume;
        private bool m_mute;
        private int m_left;
        private int m_top;
        private int m_width;
        private int m_height;
        private Font m_font;
        private int m_fontSize;

        public BarsVolumeLabelWindow(int displaySize, int screenID)
        {
            if (displaySize < 1 || displaySize > 9)
            {
                throw new ArgumentOutOfRangeException("displaySize", "The display size factor can range from 1 to 9.");
            }

            Screen thisScreen = Screen.PrimaryScreen;
            // A negative or too large screen index falls back to the primary screen instead of
            // failing.
            if ((screenID >= 0) && (screenID < Screen.AllScreens.Length))
            {
                thisScreen = Screen.AllScreens[screenID];
            }
   
            // Width is a tenth of the working area per size step, the window is centred
            // horizontally and it sits 20 pixels above the bottom. For example, a 1920x1040 area
            // at size 5 gives width 960, left offset 480, height 96, top 1040-96-20=924 and font
            // size 48.
            m_width = (thisScreen.WorkingArea.Width * displaySize) / 10;
            m_left = thisScreen.WorkingArea.Left + ((thisScreen.WorkingArea.Width - m_width) / 2);
            m_height = m_width / 10;
            m_top = thisScreen.WorkingArea.Top + thisScreen.WorkingArea.Height - m_height - 20;
            m_fontSize = m_height / 2;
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
            // The base creates the native window and its bitmaps first; the brushes and font are
            // only needed once RenderUI runs during a paint.
            base.CreateHandle(cp);

            CreateBrushes();
            CreateFont();
        }

        public override void DestroyHandle()
        {
            base.DestroyHandle();

            DestroyBrushes();
            DestroyFont();
        }

        private void CreateBrushes()
        {
            if (m_normalBars == null)
            {
                // Alpha values below 255 let the background that the base class draws into the
                // memory image blend through the bars and text.
                m_normalBars = new SolidBrush(Color.FromArgb(208, 64, 255, 64));
                m_mutedBars = new SolidBrush(Color.FromArgb(192, Color.Red));

                m_grayBars = new SolidBrush(Color.FromArgb(128, Color.DarkGray));
                m_mutedGrayBars = new SolidBrush(Color.FromArgb(128, 176, 128, 128));
            }
        }

        private void DestroyBrushes()
        {
            if (m_normalBars != null)
            {
                m_normalBars.Dispose();
                m_normalBars = null;
                m_mutedBars.Dispose();
                m_mutedBars = null;

                m_grayBars.Dispose();
                m_grayBars = null;
                m_mutedGrayBars.Dispose();
                m_mutedGrayBars = null;
            }
        }

        private void CreateFont()
        {
            if (m_font == null)
            {
                m_font = new System.Drawing.Font("Verdana", m_fontSize, FontStyle.Bold);
            }
        }

        private void DestroyFont()
        {
            if (m_font != null)
            {
                m_font.Dispose();
                m_font = null;
            }
        }

        protected override void UpdateUI(int volumeLevel, bool mute)
        {
            m_volume = volumeLevel;
            m_mute = mute;
        }

        protected override void RenderUI(Graphics graphics)
        {
            int width = this.Width;
            
            Brush currentBarBrush = m_mute ? m_mutedBars : m_normalBars;
            Brush currentGrayBarBrush = m_mute ? m_mutedGrayBars : m_grayBars;

            using (StringFormat sformat = new StringFormat())
            {
                sformat.Alignment = StringAlignment.Far;
                sformat.LineAlignment = StringAlignment.Center;
                string muteText = m_mute ? "MUTE" : m_volume.ToString();
                graphics.DrawString(muteText, m_font, currentBarBrush, new RectangleF(0, 0, this.Width, this.Height), sformat);
                // Room for the MUTE label plus a 10-pixel gap is reserved on the right, whichever
                // text is shown, so the bar area has the same width muted or not. If the window is
                // too narrow for that, the full width is used.
                width -= (int)(graphics.MeasureString("MUTE", m_font).Width + 10.0f);
                if (width < 0)
                    width = this.Width;
            }

            // Twenty bars with nineteen equal gaps between them take 39 bar-widths. For example, a
            // remaining 702 pixels gives bars 18 wide, with bar i starting at x = 36*i.
            int barWidth = width / 39;

            for (int i = 0; i < 20; i++) // bars
            {
                // Each bar stands for 5 percent, rounded up: volume 42 gives (42+4)/5 = 9 lit
                // bars, 0 gives none and 100 gives all 20. Once a bar turns gray, the brush stays
                // gray for the rest of the loop.
                if (((m_volume + 4) / 5) <= i)
                    currentBarBrush = currentGrayBarBrush;

                graphics.FillRectangle(currentBarBrush, (barWidth * i) * 2, 0, barWidth, this.Height);
            }
        }
    }
}
