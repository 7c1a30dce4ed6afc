/*
 * Shows the current volume as a percentage, or MUTE when muted, in green or red text in the lower
 * right corner of a chosen screen's working area. Black doubles as the transparency key, so only
 * the text shows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimVolume
{
	internal class LabelVolumeWindow : VolumeWindow
	{
		public LabelVolumeWindow(int displaySize, int screenID)
		{
			// displaySize is clamped to 1..9, so the window spans 5% to 45% of the working area in
			// each direction.
			if (displaySize < 1)
				displaySize = 1;
			else if (displaySize > 9)
				displaySize = 9;
			BackColor = TransparencyKey = Color.Black;
			ForeColor = Color.Green;
			UpdateWindow(displaySize, screenID);
		}

		protected override void OnMutedChanged()
		{
			ForeColor = (Muted) ? Color.Red : Color.Green;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			using (SolidBrush foreBrush = new SolidBrush(ForeColor))
			{
				using (StringFormat format = new StringFormat())
				{
					format.Alignment = StringAlignment.Far;
					format.LineAlignment = StringAlignment.Far;
					String text = (Muted) ? "MUTE" : Volume.ToString() + "%";
					e.Graphics.DrawString(text, Font, foreBrush, ClientRectangle, format);
				}
			}
		}

		private void UpdateWindow(int displaySize, int screenID)
		{
			Screen screen = Screen.PrimaryScreen;
			// A negative or too large screenID falls back to the primary screen.
			if (screenID >= 0 && screenID < Screen.AllScreens.Length)
			{
				screen = Screen.AllScreens[screenID];
			}
			// For example, a 1920-pixel-wide working area with size 4 gives 1920*4/20 = 384
			// pixels.
			Width = screen.WorkingArea.Width * displaySize / 20;
			Height = screen.WorkingArea.Height * displaySize / 20;
			Left = screen.WorkingArea.Left + screen.WorkingArea.Width - Width - 10;
			Top = screen.WorkingArea.Top + screen.WorkingArea.Height - Height - 10;

			// The font size is one sixth of the width, so a 384-pixel window uses 64.
			Font = new Font("Verdana", Width / 6);
		}
	}
}
