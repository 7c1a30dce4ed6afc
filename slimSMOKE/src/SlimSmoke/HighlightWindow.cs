/*
 * Outlines a screen rectangle with a borderless, click-through, topmost window that never takes
 * focus. UpdateWindow hides the window when the rectangle is empty or visible is false. Otherwise
 * it hides it, moves and sizes it to the rectangle grown by the outer width, cuts its Region to a
 * hollow frame, then shows it and raises it to the top without activating it.
 */
using System.Drawing;
using System.Windows.Forms;
using AlneNex.Win32;

namespace AlneNex.SlimKeys.SlimSmoke
{
	public partial class HighlightWindow : Form
	{
		public HighlightWindow()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			InitializeComponent();
		}
		public void UpdateWindow(bool visible, Rectangle rect, int outerWidth, int innerWidth)
		{

			if (rect.IsEmpty || !visible) {
				Hide();
			} else {
				rect.Inflate(outerWidth, outerWidth);

				Hide();

				// position
				this.Location = rect.Location;
				this.Size = rect.Size;

				// shape
				rect.Offset(-rect.Left, -rect.Top);

				// Example: a 200x100 rect at 100,100 with outer 3 and inner 2 becomes 206x106 at
				// 0,0. Shrinking that by 5 leaves 196x96 at 5,5, so the frame is 5 px thick: 3 px
				// outside the area and 2 px inside it.
				Region r = new Region(rect);
				rect.Inflate(-outerWidth - innerWidth, -outerWidth - innerWidth);
				r.Exclude(rect);

				this.Region = r;

				if (visible) {
					Show();
					User32.SetWindowPos(
					  this.Handle,
				     Constants.HWND_TOP,
					  0, 0, 0, 0,
					  SetWindowPosFlags.SWP_NOACTIVATE
					  | SetWindowPosFlags.SWP_NOOWNERZORDER
					  | SetWindowPosFlags.SWP_NOSIZE
					  | SetWindowPosFlags.SWP_NOMOVE);
				}
			}
		}
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= (int)(WindowExtendedStyles.WS_EX_NOACTIVATE | WindowExtendedStyles.WS_EX_LAYERED | WindowExtendedStyles.WS_EX_TOOLWINDOW | WindowExtendedStyles.WS_EX_TRANSPARENT | WindowExtendedStyles.WS_EX_TOPMOST);
				return cp;
			}
		}
		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}
	}
}
