/*
 * Shows the volume as twenty vertical bars followed by a numeric or "MUTE" label, centred near the
 * bottom of a chosen screen. UpdateWindow sizes the form, cuts the gaps between bars out of its
 * window region and records the bar and label widths that OnPaint relies on. OnPaint fills the
 * bars for the current volume and paints the label area in the transparency key so only its text
 * shows. OnMutedChanged swaps the green scheme for a red one.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimVolume
{
    class TVBarsVolumeWindow : VolumeWindow
    {
        private const int Bars = 20;
        private Int32 m_barWidth;
        private Int32 m_labelWidth;

        public TVBarsVolumeWindow(Int32 displaySize, Int32 screenID)
        {
            if (displaySize < 1)
            {
                displaySize = 1;
            }
            else if (displaySize > 9)
            {
                displaySize = 9;
            }

            BackColor = Color.FromArgb(128, 160, 128);
            ForeColor = Color.Green;

            TransparencyKey = Color.White;

            UpdateWindow(displaySize, screenID);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            using (SolidBrush brush = new SolidBrush(ForeColor))
            {
                using (StringFormat format = new StringFormat())
                {
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Center;

                    String text = Muted ? "MUTE" : Volume.ToString();

                    Rectangle rect = new Rectangle(Width - m_labelWidth, 0, m_labelWidth, Height);
                    using (SolidBrush transparentBrush = new SolidBrush(TransparencyKey))
                    {
                        e.Graphics.FillRectangle(transparentBrush, rect);
                    }
                    e.Graphics.DrawString(text, Font, brush, rect, format);

                    Int32 litBars = 0;
                    if (Volume > 0)
                    {
                        // Maps volume 1..100 onto 1..20 bars so any audible level lights at least
                        // one bar: 1 gives 1, 50 gives 1 + 49*19/99 = 10, and 100 gives 20; a
                        // volume of zero leaves litBars at 0.
                        litBars = 1 + (Volume - 1) * (Bars - 1) / 99;
                    }

                    // The width spans litBars bars plus the gaps between them, so 10 lit bars
                    // cover 19 bar widths; the gaps lie outside the window region, so only the
                    // bars appear filled.
                    rect = new Rectangle(0, 0, m_barWidth * (litBars * 2 - 1), Height);

                    e.Graphics.FillRectangle(brush, rect);
                }
            }
        }

        protected override void OnVolumeChanged()
        {
        }

        protected override void OnMutedChanged()
        {
            if (Muted)
            {
                BackColor = Color.FromArgb(160, 128, 128);
                ForeColor = Color.Red;
            }
            else
            {
                BackColor = Color.FromArgb(128, 160, 128);
                ForeColor = Color.Green;
            }
        }

        private void UpdateWindow(Int32 displaySize, Int32 screenID)
        {
            Screen screen = Screen.PrimaryScreen;

            if (screenID >= 0 && screenID < Screen.AllScreens.Length)
            {
                screen = Screen.AllScreens[screenID];
            }

            // Width grows linearly with displaySize from 28% to 92% of the working area; a
            // 1920-pixel-wide area at size 8 gives 384 + 1228 = 1612 pixels, and the height is a
            // tenth of that.
            Width = screen.WorkingArea.Width / 5 + screen.WorkingArea.Width * 4 * displaySize / 50;
            Height = Width / 10;

            Left = screen.WorkingArea.Left + (screen.WorkingArea.Width - Width) / 2;
            Top = screen.WorkingArea.Top + screen.WorkingArea.Height - Height - 20;

            // The region below is built from ClientRectangle, so it only lines up with the window
            // when the client area fills the whole bounds.
            Trace.Assert(Bounds.Width == ClientRectangle.Width);
            Trace.Assert(Bounds.Height == ClientRectangle.Height);

            Region r = new Region(ClientRectangle);

            // Three quarters of the width is split into 39 slots for 20 bars and 19 gaps; at width
            // 1612 each slot is 31 pixels.
            m_barWidth = Width * 3 / 4 / (Bars * 2 - 1);
            Rectangle bar = new Rectangle(m_barWidth,
                0,
                m_barWidth,
                Height);
            // Excludes the 19 gaps, starting one slot in and stepping two slots; afterwards
            // bar.Left lies just past the last bar (31 + 19*62 = 1209), and everything to its
            // right becomes the label area.
            for (Int32 i = 0; i < Bars - 1; ++i)
            {
                r.Exclude(bar);
                bar.Offset(m_barWidth * 2, 0);
            }
            m_labelWidth = Width - bar.Left;
            
            Region = r;

            Font = new Font("Verdana", Height / 2);
        }
    }
}
