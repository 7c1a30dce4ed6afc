using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

using AlneNex.Win32;

namespace AlneNex.SlimKeys
{
	/// <summary>
	/// Base class for framework forms.
	/// </summary>
	public class BaseGradientForm : Form
	{
		private bool m_allowResize = true;
		private bool m_showCaption = true;

		private Color m_altBackColor = SystemColors.ControlDark;
		private Color m_captionBackColor = SystemColors.ActiveCaption;
		private Color m_altCaptionBackColor = SystemColors.ActiveBorder;
		private Color m_captionForeColor = SystemColors.ActiveCaptionText;
		private Font m_captionFont = new Font("Tahoma", 12f, FontStyle.Bold);

		private GraphicsPath m_backgroundPath;
		private GraphicsPath m_captionPath;
		private GraphicsPath m_closeButtonPath;

		private Brush m_backgroundBrush;
		private Brush m_inactiveBackgroundBrush;
		private Brush m_captionBrush;
		private Brush m_inactiveCaptionBrush;
		private Brush m_topCaptionBrush;
		private Brush m_bottomCaptionBrush;
		private Brush m_closeButtonBrush;
		private Pen m_closeButtonPen;
		private Pen m_borderPen;
		private Pen m_inactiveBorderPen;
		private Image m_closeButtonImage;

		private bool m_mouseDownOnClose;

		private static readonly Rectangle IconRectangle = new Rectangle(5, 5, 32, 32);
		private bool m_displayTrial;

		public BaseGradientForm()
		{
			// The magenta key makes pixels outside the rounded region see-through; nothing drawn
			// should use exactly this colour.
			this.TransparencyKey = Color.FromArgb(195, 0, 195);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);

			// The close glyph is an embedded resource of this assembly; construction throws if it
			// is missing.
			m_closeButtonImage = new Bitmap(typeof(BaseGradientForm), "Resources.Delete16.png");
		}

		#region Public Properties

		/// <summary>
		/// Gets or sets whether this form can be resized.
		/// </summary>
		[DefaultValue(true)]
		public bool AllowResize
		{
			get
			{
				return m_allowResize;
			}
			set
			{
				m_allowResize = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the caption is displayed. Affects the appearance of the form.
		/// </summary>
		[DefaultValue(true)]
		public bool ShowCaption
		{
			get
			{
				return m_showCaption;
			}
			set
			{
				if (m_showCaption != value)
				{
					m_showCaption = value;
					// Showing or hiding the caption changes which paths exist, so both paths and
					// the brushes built from them are rebuilt on the next paint.
					DisposePaths();
					DisposeResources();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the color used on bottom and right edges of the form. Used to make gradients.
		/// </summary>
		[DefaultValue(typeof(Color), "ControlDark")]
		public Color AlternateBackColor
		{
			get
			{
				return m_altBackColor;
			}
			set
			{
				m_altBackColor = value;
				DisposeResources();
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color used for the left side of the caption. Used to make gradients.
		/// </summary>
		[DefaultValue(typeof(Color), "ActiveCaption")]
		public Color CaptionBackColor
		{
			get
			{
				return m_captionBackColor;
			}
			set
			{
				m_captionBackColor = value;
				DisposeResources();
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color used for the right side of the caption. Used to make gradients.
		/// </summary>
		[DefaultValue(typeof(Color), "ActiveBorder")]
		public Color AlternateCaptionBackColor
		{
			get
			{
				return m_altCaptionBackColor;
			}
			set
			{
				m_altCaptionBackColor = value;
				DisposeResources();
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color used to write the caption text.
		/// </summary>
		[DefaultValue(typeof(Color), "ActiveCaptionText")]
		public Color CaptionForeColor
		{
			get
			{
				return m_captionForeColor;
			}
			set
			{
				m_captionForeColor = value;
				DisposeResources();
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the font used to write the caption text.
		/// </summary>
		public Font CaptionFont
		{
			get
			{
				return m_captionFont;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("CaptionFont");
				}

				// The previous font is disposed when replaced, so a font assigned here becomes
				// owned by the form and must not be shared with other controls.
				if (m_captionFont.Equals(value) == false)
				{
					m_captionFont.Dispose();
					m_captionFont = value;
					Invalidate();
				}
			}
		}

		internal bool DisplayTrial
		{
			get
			{
				return m_displayTrial;
			}
			set
			{
				m_displayTrial = value;
			}
		}

		#endregion

		/// <summary>
		/// Clean-up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeResources();
				DisposePaths();
				m_captionFont.Dispose();
				if (m_closeButtonImage != null)
				{
					m_closeButtonImage.Dispose();
					m_closeButtonImage = null;
				}
			}
			base.Dispose(disposing);
		}
	
		/// <summary>
		/// Digest messages.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			switch ((Messages)m.Msg)
			{
				case Messages.WM_NCHITTEST:
					// Custom hit-testing applies only to the borderless style; framed forms keep
					// the default behaviour.
					if (FormBorderStyle == FormBorderStyle.None)
					{
						if (WmNcHitTest(ref m))
						{
							return; // message digested
						}
					}
					break;
				case Messages.WM_NCLBUTTONDOWN:
					// Any new non-client press clears the pending close, so a press elsewhere
					// followed by a release on the button does not close the form.
					m_mouseDownOnClose = false;
					switch (m.WParam.ToInt32())
					{
						case NCHITTEST.HTCLOSE:
							m_mouseDownOnClose = true;
							// The press is consumed so the default handler does not start its own
							// tracking; Close runs on the matching button-up.
							m.Result = IntPtr.Zero;
							return; // message digested
						// HTHELP is returned by the hit test only over the trial strip, so a click
						// there opens the shop page.
						case NCHITTEST.HTHELP:
							try
							{
								Process.Start("http://www.vendor.example/shop/product.aspx");
							}
							catch (Exception ex)
							{
								Trace.WriteLine("[EX] BaseGradientForm.WndProc:");
								Trace.WriteLine(ex.Message);
							}
							m.Result = IntPtr.Zero;
							return; // message digested
					}
					break;
				case Messages.WM_NCLBUTTONUP:
					// The form closes only when both press and release land on the close button,
					// like a normal push button.
					if (m_mouseDownOnClose &&  m.WParam.ToInt32() == NCHITTEST.HTCLOSE)
					{
						Close();
					}
					m_mouseDownOnClose = false;
					break;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Handle WM_NCHITTEST to make certain areas drag handles or resize handles.
		/// Return false if the messages should be forwarded to DefWndProc().
		/// </summary>
		private bool WmNcHitTest(ref Message m)
		{
			// Our area
			// The point is the low 32 bits: in a 64-bit process ToInt32 throws for a negative y.
			Point ptScreen = new Point(unchecked((int)m.LParam.ToInt64()));
			Point ptClient = this.PointToClient(ptScreen);

			// The close button is tested first because it lies inside both the caption and the
			// top-right resize corner.
			if (m_closeButtonPath != null && m_closeButtonPath.IsVisible(ptClient))
			{
				//close button ?
				m.Result = new IntPtr(NCHITTEST.HTCLOSE);
				return true;
			}

			if (ShowIcon == true && Icon != null) // Exe icon
			{
				if (IconRectangle.Contains(ptClient))
				{
					// System Menu
					m.Result = new IntPtr(NCHITTEST.HTSYSMENU);
					return true;
				}
			}

			// Border
			if (AllowResize)
			{
				// A 5-pixel band on each edge resizes; on a 300x200 form, X below 5 or above 295
				// counts as left or right.
				bool left = ptClient.X < 5; // Leave room for rounded corners
				bool right = ptClient.X > (this.Width - 5); // Leave room for rounded corners
				bool top = ptClient.Y < 5; // Leave room for rounded corners
				bool bottom = ptClient.Y > (this.Height - 5); // Leave room for rounded corners

				// Corners are checked before plain edges, so a point in both bands gets the
				// diagonal cursor.
				if (left)
				{
					if (top)
					{
						m.Result = new IntPtr(NCHITTEST.HTTOPLEFT);
					}
					else if (bottom)
					{
						m.Result = new IntPtr(NCHITTEST.HTBOTTOMLEFT);
					}
					else
					{
						m.Result = new IntPtr(NCHITTEST.HTLEFT);
					}
					return true;
				}

				if (right)
				{
					if (top)
					{
						m.Result = new IntPtr(NCHITTEST.HTTOPRIGHT);
					}
					else if (bottom)
					{
						m.Result = new IntPtr(NCHITTEST.HTBOTTOMRIGHT);
					}
					else
					{
						m.Result = new IntPtr(NCHITTEST.HTRIGHT);
					}
					return true;
				}

				if (top)
				{
					m.Result = new IntPtr(NCHITTEST.HTTOP);
					return true;
				}

				if (bottom)
				{
					m.Result = new IntPtr(NCHITTEST.HTBOTTOM);
					return true;
				}
			}

			// Caption
			if (m_captionPath != null && m_captionPath.IsVisible(ptClient))
			{
				m.Result = new IntPtr(NCHITTEST.HTCAPTION);
				return true;
			}

			// The bottom 13 pixels match the strip where the trial notice is drawn.
			if (DisplayTrial && ptClient.Y > (Height - 13))
			{
				// Bottom
				m.Result = new IntPtr(NCHITTEST.HTHELP);
				return true;
			}

			// Background
			if (m_backgroundPath != null && m_backgroundPath.IsVisible(ptClient))
			{
				// Without a caption the whole body becomes a drag handle, otherwise the form could
				// not be moved.
				if (m_captionPath == null)
				{
					m.Result = new IntPtr(NCHITTEST.HTCAPTION);
				}
				else
				{
					m.Result = new IntPtr(NCHITTEST.HTCLIENT);
				}
				return true;
			}

			// Transparent color
			m.Result = IntPtr.Zero;
			return true;
		}

		/// <summary>
		/// Happens when this.BackColor changes.
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);

			DisposeResources();
			Invalidate();
		}

		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged(e);

			// Padding changes invalidate the cached shapes.
			DisposePaths();
			Invalidate();
		}

		/// <summary>
		/// Takes care of drawing the form when its background must be painted
		/// by calling Control.PaintBackground().
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Paths must be built before resources, since several brushes take their bounds from
			// the paths.
			UpdatePaths();
			UpdateResources();

			Graphics g = e.Graphics;

			Trace.Assert(m_backgroundBrush != null, "[A] BaseGradientForm.OnPaintBackground: background brush is null");

			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// Clear background first, so it becomes transparent
			g.Clear(Color.Transparent);

			bool isActive = ActiveForm == this;

			// Fill form background
			Brush backgroundBrush = isActive ? m_backgroundBrush : m_inactiveBackgroundBrush;
			// Once UpdatePaths has set a Region the fill is limited to the rounded shape; before
			// that the plain client rectangle is filled.
			if (this.Region == null)
			{
				g.FillRectangle(backgroundBrush, this.ClientRectangle);
			}
			else
			{
				g.FillRegion(backgroundBrush, this.Region);
			}

			if (m_backgroundPath != null)
			{
				// Draw borders
				if (isActive)
				{
					g.DrawPath(m_borderPen, m_backgroundPath);
				}
				else
				{
					g.DrawPath(m_inactiveBorderPen, m_backgroundPath);
				}

				if (m_captionPath != null)
				{
					// Draw caption background
					Brush captionBrush = isActive ? m_captionBrush : m_inactiveCaptionBrush;
					g.FillPath(captionBrush, m_captionPath);

					// Draw gloss effect
					RectangleF rectGloss = m_captionPath.GetBounds();
					// Gloss covers the upper half; the lower-half brush is never created in
					// UpdateResources, so that fill is skipped while it stays null.
					rectGloss.Height /= 2; // We draw the top half of the caption only
					g.FillRectangle(m_topCaptionBrush, rectGloss);

					rectGloss.Offset(0, rectGloss.Height);
					if (m_bottomCaptionBrush != null)
					{
						g.FillRectangle(m_bottomCaptionBrush, rectGloss);
					}

					// Draw caption text (EllipsisPath clip longer text)
					if (Text.Length > 0)
					{
						RectangleF rectTextLimits = m_captionPath.GetBounds();
						if (ShowIcon)
						{
							// With an icon the text area loses 32 pixels per side and shifts right
							// 16, so it begins 48 pixels from the left edge, clear of the 32-pixel
							// icon at X=5.
							rectTextLimits.Inflate(-32, 0);
							rectTextLimits.Offset(16, 0);
						}
						else
						{
							rectTextLimits.Inflate(-16, 0);
						}

						TextRenderer.DrawText(e.Graphics, this.Text, CaptionFont, Rectangle.Round(rectTextLimits),
							CaptionForeColor, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
					}

					if (ControlBox)
					{
						// Draw close button
						g.FillPath(m_closeButtonBrush, m_closeButtonPath);
						if (m_closeButtonImage != null)
						{
							Rectangle closeRect = Rectangle.Round(m_closeButtonPath.GetBounds());
							// Inflating by half the size difference centres the image in the
							// button: a 30x25 button and 16x16 image give -7 and -4.
							closeRect.Inflate((m_closeButtonImage.Width - closeRect.Width) / 2, (m_closeButtonImage.Height - closeRect.Height) / 2);
							g.DrawImageUnscaled(m_closeButtonImage, closeRect);
						}
					}
				}

				if (ShowIcon && this.Icon != null)
				{
					g.DrawIcon(this.Icon, IconRectangle);
				}

				// DisplayTrial
				if (DisplayTrial)
				{
					using (Font trialFont = new Font(this.Font.FontFamily, 7f, FontStyle.Regular))
					{
						string trialText = "Trial version - Encourage small ISVs - Please register";
						// Culture names are case-sensitive here, so this matches only names
						// beginning with upper-case "FR".
						if (Thread.CurrentThread.CurrentCulture.Name.StartsWith("FR"))
						{
							trialText = "Version d'essai - Encouragez les petits fournisseurs - SVP enregistrez";
						}

						TextRenderer.DrawText(e.Graphics, trialText, trialFont,
							new Rectangle(
								this.ClientRectangle.Left,
								this.ClientRectangle.Top + this.ClientRectangle.Height - 13,
								this.ClientRectangle.Width,
								13),
							Color.Red, TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine);
					}
				}
			}
		}

		/// <summary>
		/// Recreate paths and resources when client size changes.
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Every path and gradient depends on the client size, so all are discarded and rebuilt
			// on the next paint.
			DisposePaths();
			DisposeResources();
			Invalidate();
		}

		/// <summary>
		/// Invalidate to update caption bar color.
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			// The active state picks between the normal and greyed brushes, so a repaint is needed
			// on focus changes.
			Invalidate();
		}

		/// <summary>
		/// Invalidate to update caption bar color.
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			Invalidate();
		}

		/// <summary>
		/// Recreate paths when style changes
		/// and invalidate.
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected override void OnStyleChanged(EventArgs e)
		{
			base.OnStyleChanged(e);

			// Paths are only built for the borderless style, so a border style change must rebuild
			// them.
			DisposePaths();
			Invalidate();
		}

		#region Paint helpers

		/// <summary>
		/// Disposed paths are set to null because null is the signal UpdatePaths uses to rebuild
		/// them lazily.
		/// </summary>
		private void DisposePaths()
		{
			if (m_backgroundPath != null)
			{
				m_backgroundPath.Dispose();
				m_backgroundPath = null;
			}

			if (m_captionPath != null)
			{
				m_captionPath.Dispose();
				m_captionPath = null;
			}

			if (m_closeButtonPath != null)
			{
				m_closeButtonPath.Dispose();
				m_closeButtonPath = null;
			}
		}

		private void DisposeResources()
		{
			if (m_backgroundBrush != null)
			{
				m_backgroundBrush.Dispose();
				m_backgroundBrush = null;
			}

			if (m_inactiveBackgroundBrush != null)
			{
				m_inactiveBackgroundBrush.Dispose();
				m_inactiveBackgroundBrush = null;
			}

			if (m_captionBrush != null)
			{
				m_captionBrush.Dispose();
				m_captionBrush = null;
			}

			if (m_inactiveCaptionBrush != null)
			{
				m_inactiveCaptionBrush.Dispose();
				m_inactiveCaptionBrush = null;
			}

			if (m_topCaptionBrush != null)
			{
				m_topCaptionBrush.Dispose();
				m_topCaptionBrush = null;
			}

			if (m_bottomCaptionBrush != null)
			{
				m_bottomCaptionBrush.Dispose();
				m_bottomCaptionBrush = null;
			}

			if (m_closeButtonBrush != null)
			{
				m_closeButtonBrush.Dispose();
				m_closeButtonBrush = null;
			}

			if (m_closeButtonPen!= null)
			{
				m_closeButtonPen.Dispose();
				m_closeButtonPen = null;
			}

			if (m_borderPen != null)
			{
				m_borderPen.Dispose();
				m_borderPen = null;
			}

			if (m_inactiveBorderPen != null)
			{
				m_inactiveBorderPen.Dispose();
				m_inactiveBorderPen = null;
			}
		}

		/// <summary>
		/// Builds the outline, caption and close-button shapes for a borderless form, recreating
		/// only those that are null.
		/// </summary>
		private void UpdatePaths()
		{
			if (FormBorderStyle == FormBorderStyle.None)
			{
				if (m_backgroundPath == null || (ShowCaption && (m_captionPath == null || m_closeButtonPath == null)))
				{
					int width = this.ClientSize.Width;
					int height = this.ClientSize.Height;
					// Caption height is fixed at 25 pixels regardless of the caption font.
					int captionHeight = 25;

					// Each corner is approximated by three points cut 5 pixels in, giving a
					// bevelled rather than truly round corner.
					Point[] topLeftArc = new Point[] {
						new Point(0, 5), // 90.deg
						new Point(2, 2), // 135.deg
						new Point(5, 0) // 180.deg
					};

					Point[] topRightArc = new Point[] {
						new Point(width - 5, 0), // 0.deg
						new Point(width - 2, 2), // 45.deg
						new Point(width, 5) // 90.deg = 360.deg
					};

					Point[] botRightArc = new Point[] {
						new Point(width, height - 5), // 0.deg = 360.deg
						new Point(width - 2, height - 2), // 315.deg
						new Point(width - 5, height) // 270.deg
					};

					Point[] botLeftArc = new Point[] {
						new Point(5, height), // 270.deg
						new Point(2, height - 2), // 225.deg
						new Point(0, height - 5) // 180.deg
					};
					
					// Reset form shape.
					if (m_backgroundPath == null)
					{
						GraphicsPath gp = new GraphicsPath();
						gp.StartFigure();

						gp.AddLines(topLeftArc);
						gp.AddLine(topLeftArc[topLeftArc.Length - 1], topRightArc[0]);
						gp.AddLines(topRightArc);
						gp.AddLine(topRightArc[topRightArc.Length - 1], botRightArc[0]);
						gp.AddLines(botRightArc);
						gp.AddLine(botRightArc[botRightArc.Length - 1], botLeftArc[0]);
						gp.AddLines(botLeftArc);

						gp.CloseFigure();

						// Adjust form shape
						this.Region = new Region(gp);
						gp.Dispose();

						// Draw form background.
						// Because GraphicsPath border are drawn from center of border inwards
						// and because we need AntiAlias gradients, we have to adjust upper/right orders.
						for (int i = 0; i < topRightArc.Length; i++)
						{
							topRightArc[i].Offset(-1, 0);
						}

						for (int i = 0; i < botRightArc.Length; i++)
						{
							botRightArc[i].Offset(-1, -1);
						}

						for (int i = 0; i < botLeftArc.Length; i++)
						{
							botLeftArc[i].Offset(0, -1);
						}

						gp = new GraphicsPath();
						gp.StartFigure();

						gp.AddLines(topLeftArc);
						gp.AddLine(topLeftArc[topLeftArc.Length - 1], topRightArc[0]);
						gp.AddLines(topRightArc);
						gp.AddLine(topRightArc[topRightArc.Length - 1], botRightArc[0]);
						gp.AddLines(botRightArc);
						gp.AddLine(botRightArc[botRightArc.Length - 1], botLeftArc[0]);
						gp.AddLines(botLeftArc);

						gp.CloseFigure();

						m_backgroundPath = gp;
					}

					if (ShowCaption)
					{
						if (m_captionPath == null)
						{
							// The caption reuses the shifted top arcs; its bottom edge is a
							// straight line at caption height.
							botRightArc = new Point[] {
								new Point(width - 1, captionHeight), // 0.deg = 360.deg
							};

							botLeftArc = new Point[] {
								new Point(0, captionHeight), // 270.deg
							};

							// Draw caption background
							GraphicsPath gp = new GraphicsPath();
							gp.StartFigure();

							gp.AddLines(topLeftArc);
							gp.AddLine(topLeftArc[topLeftArc.Length - 1], topRightArc[0]);
							gp.AddLines(topRightArc);
							gp.AddLine(topRightArc[topRightArc.Length - 1], botRightArc[0]);
							gp.AddLines(botRightArc);
							gp.AddLine(botRightArc[botRightArc.Length - 1], botLeftArc[0]);
							gp.AddLines(botLeftArc);

							gp.CloseFigure();
							m_captionPath = gp;
						}

						if (m_closeButtonPath == null)
						{
							GraphicsPath gp = new GraphicsPath();
							gp.StartFigure();

							// The close button is the rightmost 30 pixels of the caption strip.
							Point topPoint = new Point(width - 30, 0);
							Point botPoint = new Point(width - 30, captionHeight);
							gp.AddLine(topPoint, topRightArc[0]);
							gp.AddLines(topRightArc);
							gp.AddLine(topRightArc[topRightArc.Length - 1], botRightArc[0]);
							gp.AddLines(botRightArc);
							gp.AddLine(botRightArc[botRightArc.Length - 1], botPoint);

							gp.CloseFigure();
							m_closeButtonPath = gp;
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves each channel halfway toward the grey average: (200, 100, 0) averages 100 and
		/// becomes (150, 100, 50). Alpha is dropped and the result is opaque.
		/// </summary>
		private static Color GrayedColor(Color color)
		{
			int avgRGB = (color.R + color.G + color.B) / 3;
			return Color.FromArgb(color.R + (avgRGB - color.R) / 2,
				color.G + (avgRGB - color.G) / 2,
				color.B + (avgRGB - color.B) / 2);
		}

		/// <summary>
		/// Creates any missing brushes and pens lazily; nulling them elsewhere is what forces a
		/// rebuild with new colours or sizes.
		/// </summary>
		private void UpdateResources()
		{
			// Form background
			if (m_backgroundBrush == null)
			{
				Color color1 = BackColor;
				Color color2 = AlternateBackColor;

				m_backgroundBrush = new LinearGradientBrush(ClientRectangle, color1, color2, LinearGradientMode.Vertical);

				color1 = GrayedColor(color1);
				color2 = GrayedColor(color2);

				m_inactiveBackgroundBrush = new LinearGradientBrush(ClientRectangle, color1, color2, LinearGradientMode.Vertical);

			}

			if (m_backgroundPath != null)
			{
				// Borders
				if (m_borderPen == null)
				{
					// The 3-pixel border runs from half-transparent white at the top to
					// half-transparent black at the bottom.
					// The pen keeps its own copy of the brush.
					using (Brush brush = new LinearGradientBrush(ClientRectangle, Color.FromArgb(128, Color.White), Color.FromArgb(128, Color.Black), LinearGradientMode.Vertical))
					{
						m_borderPen = new Pen(brush, 3);
					}
				}
				if (m_inactiveBorderPen == null)
				{
					using (Brush brush = new LinearGradientBrush(ClientRectangle, Color.FromArgb(48, Color.White), Color.FromArgb(48, Color.Black), LinearGradientMode.Vertical))
					{
						m_inactiveBorderPen = new Pen(brush, 3);
					}
				}
			}

			if (m_captionPath != null)
			{
				// Caption
				if (m_captionBrush == null)
				{
					m_captionBrush = new LinearGradientBrush(m_captionPath.GetBounds(), CaptionBackColor, AlternateCaptionBackColor, LinearGradientMode.Vertical);
				}

				if (m_inactiveCaptionBrush == null)
				{
					m_inactiveCaptionBrush = new LinearGradientBrush(m_captionPath.GetBounds(), GrayedColor(CaptionBackColor), GrayedColor(AlternateCaptionBackColor), LinearGradientMode.Vertical);
				}

				// Gloss effect
				if (m_topCaptionBrush == null)
				{
					RectangleF gloss = m_captionPath.GetBounds();
					gloss.Height /= 2;
					m_topCaptionBrush = new LinearGradientBrush(gloss,
						Color.FromArgb(128, Color.White), Color.FromArgb(32, Color.White), LinearGradientMode.Vertical
						);
					// The top and bottom gloss brushes are expected to be cleared together.
					Trace.Assert(m_bottomCaptionBrush == null, "[A] BaseGradientForm.UpdateResources: bottom caption brush !null while top brush is null");
					gloss.Offset(0, gloss.Height);
				}
			}

			if (m_closeButtonPath != null)
			{
				// Caption close button
				if (m_closeButtonBrush == null)
				{
					m_closeButtonBrush = new LinearGradientBrush(m_closeButtonPath.GetBounds(), Color.FromArgb(96, Color.White), Color.FromArgb(0, Color.White), LinearGradientMode.Vertical);
				}

				if (m_closeButtonPen == null)
				{
					m_closeButtonPen = new Pen(Color.FromArgb(128, Color.White), 1f);
				}
			}
		}
		#endregion
	}
}
