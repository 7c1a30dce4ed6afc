using System;
using System.Drawing;
using System.Windows.Forms;
using AlneNex.Win32;

namespace AlneNex.SlimKeys.SlimSmoke
{
	/// <summary>
	/// A click-through layer over all screens that never takes focus. It is kept directly below
	/// the active window, so everything behind that window is dimmed.
	/// </summary>
	public class SlimSmokeWindow : Form
	{
		public SlimSmokeWindow()
		{
			this.AutoScaleMode = AutoScaleMode.None;
			this.BackColor = Color.Black;
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Bounds = SystemInformation.VirtualScreen;
		}

		public void UpdateZOrder(IntPtr activeWindow)
		{
			if (activeWindow != IntPtr.Zero)
			{
				User32.SetWindowPos(this.Handle, activeWindow, 0, 0, 0, 0,
					SetWindowPosFlags.SWP_NOACTIVATE | SetWindowPosFlags.SWP_NOOWNERZORDER | SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOMOVE);
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Like the highlight frame, but not topmost: it must stay below the active window.
				cp.ExStyle |= (int)(WindowExtendedStyles.WS_EX_NOACTIVATE | WindowExtendedStyles.WS_EX_LAYERED | WindowExtendedStyles.WS_EX_TOOLWINDOW | WindowExtendedStyles.WS_EX_TRANSPARENT);
				return cp;
			}
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}
	}
}
