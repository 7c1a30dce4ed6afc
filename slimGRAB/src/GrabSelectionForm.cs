/*
 * Shows a borderless, topmost dialog over a captured screen image so the user can pick an area and
 * then copy, save or upload it. The user can cycle through the child areas of the current master
 * area, move up to its parent or down into its children, or drag out a custom rectangle. The
 * master area decides which part of the dimmed background is tinted, so changing it forces the
 * background to be rebuilt. The current area decides which selection outline is drawn. A floating
 * panel lists the keys and moves away from the mouse pointer.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimGrab
{
	internal partial class GrabSelectionForm : Form
	{
		#region Static fields.

		/// <summary>
		/// Row colours alternate by row index: even rows white, odd rows yellow.
		/// </summary>
		private static readonly Color[] InfoLabelColor = new Color[] { Color.White, Color.Yellow };

		#endregion
		#region Non-static fields.

		/// <summary>
		/// Primary screen bounds in client coordinates, used to park the key panel in a screen
		/// corner.
		/// </summary>
		private Rectangle m_clientPrimaryScreen = Rectangle.Empty;
		private SlimGrabHotKeyHandler m_handler;
		private Image m_backgroundImage;
		/// <summary>
		/// Cleared whenever the master area changes; OnPaint rebuilds the background before drawing
		/// when this is false.
		/// </summary>
		private bool m_backgroundImageValid;
		private GrabArea m_masterArea;
		private GrabArea m_currentArea;
		private int m_currentIndex;
		/// <summary>
		/// Rectangle returned by the last DrawSelection call, so the old outline can be invalidated
		/// when the selection moves.
		/// </summary>
		private Rectangle m_lastDrawnSelection = Rectangle.Empty;
		/// <summary>
		/// Point.Empty means no drag is in progress; otherwise this is the client point where the
		/// left button went down.
		/// </summary>
		private Point m_captureOrigin = Point.Empty;

		/// <summary>
		/// Each row pairs the key text (column one) with its description (column two).
		/// </summary>
		private readonly string[][] m_infoLabels = new string[][] {
			new string[] { Messages.CopySelectionKey, Messages.CopySelectionLabel },
			new string[] { Messages.SaveSelectionKey, Messages.SaveSelectionLabel },
			new string[] { Messages.PostSelectionKey, Messages.PostSelectionLabel },
			new string[] { Messages.DiscardKey, Messages.DiscardLabel },
			new string[] { Messages.SelectSibblingKey, Messages.SelectSibblingLabel },
			new string[] { Messages.SelectChildKey, Messages.SelectChildLabel },
			new string[] { Messages.SelectParentKey, Messages.SelectParentLabel },
			new string[] { Messages.SelectCustomKey, Messages.SelectCustomLabel },
			new string[] { Messages.SelectUnderKey, Messages.SelectUnderLabel }
		};

		/// <summary>
		/// Set after the first panel paint has measured the text and sized the panel, so later
		/// paints skip the measuring.
		/// </summary>
		private bool m_infoPanelResized = false;

		#endregion
		#region Constructors.

		public GrabSelectionForm()
		{
			InitializeComponent();
		}

		#endregion
		#region Properties.
		#endregion
		#region Non-public, non-property methods.

		/// <summary>
		/// The handler may be null, which only disables the Ctrl+T upload; mainArea must not be
		/// null.
		/// </summary>
		public DialogResult ShowDialog(SlimGrabHotKeyHandler handler, MainGrabArea mainArea)
		{
			m_handler = handler;

			if (mainArea == null) { throw new ArgumentNullException("mainArea"); }
			m_masterArea = mainArea;

			Location = mainArea.MainRectangle.Location;
			Size = mainArea.MainRectangle.Size;

			m_backgroundImageValid = false;
			// Must come after Location and Size are set, because client coordinates depend on
			// where the form sits.
			m_clientPrimaryScreen = RectangleToClient(Screen.PrimaryScreen.Bounds);

			// Starts on the first child area, or with no selection if there are no children.
			m_currentIndex = 0;
			if (m_masterArea.ChildGrabAreas.Count > 0)
			{
				m_currentArea = m_masterArea.ChildGrabAreas[0];
			}
			else
			{
				m_currentArea = null;
			}
			return base.ShowDialog();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!m_backgroundImageValid) { CreateBackgroundImage(); }

			// Copies only the clipped region, taking the same coordinates from the background, so
			// the image must line up with the form's client area.
			e.Graphics.DrawImage(m_backgroundImage, e.ClipRectangle,
				e.ClipRectangle, GraphicsUnit.Pixel);

			if (m_currentArea != null)
			{
				// Stored so InvalidateAndUpdate can erase this outline when the selection changes.
				m_lastDrawnSelection = m_currentArea.DrawSelection(e.Graphics);
			}
			else
			{
				m_lastDrawnSelection = Rectangle.Empty;
			}
		}

		/// <summary>
		/// Setting DialogResult closes the modal dialog. A save or upload that throws is only
		/// traced, and the dialog stays open. The Alt modifier makes the grab calls receive 8
		/// instead of 0.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Tab:
					SelectNextWindow(e.Modifiers == Keys.Shift);
					break;

				case Keys.Enter:
					if (m_currentArea != null)
					{
						// Enter compares Modifiers for equality, so Alt must be the only modifier
						// held; S and T test the Alt bit instead.
						m_currentArea.CopySelection(e.Modifiers == Keys.Alt ? 8 : 0);
						DialogResult = DialogResult.OK;
					}
					break;

				case Keys.Subtract:
					SelectParentWindow();
					break;

				case Keys.Add:
					SelectChildWindows();
					break;

				case Keys.Escape:
					DialogResult = DialogResult.Cancel;
					break;

				case Keys.S:
					if (((e.Modifiers & Keys.Control) == Keys.Control) &&
						(m_currentArea != null))
					{
						try
						{
							m_currentArea.SaveSelection(((e.Modifiers & Keys.Alt) == Keys.Alt) ? 8 : 0);
							DialogResult = DialogResult.OK;
						}
						catch (Exception ex)
						{
							Trace.WriteLine("[EX] GrabSelectionForm.GrabSelectionForm_KeyDown: SaveSelection threw an error.");
							Trace.WriteLine(ex.Message);
						}
					}
					break;

				case Keys.T:
					if (((e.Modifiers & Keys.Control) == Keys.Control) &&
						(m_currentArea != null) &&
						(m_handler != null))
					{
						try
						{
							// The selection is encoded as PNG into memory, and its bytes are
							// handed to the handler's upload method.
							using (Image img = m_currentArea.GetSelection(((e.Modifiers & Keys.Alt) == Keys.Alt) ? 8 : 0))
							using (MemoryStream stm = new MemoryStream())
							{
								img.Save(stm, ImageFormat.Png);
								// MemoryStream.ToArray still returns the bytes after Close.
								stm.Close();

								// The dialog is hidden before the upload so it no longer covers
								// the screen while the upload runs.
								Hide();

								m_handler.UploadImageToTwitPic(stm.ToArray());
							}
							DialogResult = DialogResult.OK;
						}
						catch (Exception ex)
						{
							Trace.WriteLine("[EX] GrabSelectionForm.GrabSelectionForm_KeyDown: SaveSelection threw an error.");
							Trace.WriteLine(ex.Message);
						}
					}
					break;
			} // End of switch statement.

			base.OnKeyDown(e);
		}

		/// <summary>
		/// A left press starts a custom rectangle as a 1x1 area under the root area, with no window
		/// handle, and captures the mouse so moves outside the form still arrive. The side buttons
		/// step backwards and forwards, and the right button picks the child area under the
		/// pointer.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Capture = true;
				m_captureOrigin = e.Location;
				m_currentArea = new GrabArea(m_masterArea.RootGrabArea,
					IntPtr.Zero, new Rectangle(e.Location, new Size(1, 1)));
				InvalidateAndUpdate(false, false);
			}
			else if (e.Button == MouseButtons.XButton1)
			{
				SelectNextWindow(true);
			}
			else if (e.Button == MouseButtons.XButton2)
			{
				SelectNextWindow(false);
			}
			else if (e.Button == MouseButtons.Right)
			{
				SelectWindow(e.X, e.Y);
			}

			base.OnMouseDown(e);
		}

		/// <summary>
		/// When the pointer comes within 100 pixels of the panel on an axis, the XOR flips the
		/// anchor on that axis, which moves the panel to the opposite edge of the primary screen.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			AnchorStyles anchorStyles = InfoPanel.Anchor;

			int leftDiff = e.X - InfoPanel.Left;
			int topDiff = e.Y - InfoPanel.Top;

			if ((leftDiff > -100) && (leftDiff < (InfoPanel.Width + 100)))
			{
				anchorStyles ^= AnchorStyles.Left | AnchorStyles.Right;
			}

			if ((topDiff > -100) && (topDiff < (InfoPanel.Height + 100)))
			{
				anchorStyles ^= AnchorStyles.Top | AnchorStyles.Bottom;
			}

			// The panel is only moved and repainted when the anchor actually changed.
			if (InfoPanel.Anchor != anchorStyles)
			{
				InfoPanel.Anchor = anchorStyles;

				if ((anchorStyles & AnchorStyles.Left) == AnchorStyles.Left)
				{
					InfoPanel.Left = m_clientPrimaryScreen.Left + 10;
				}
				else
				{
					InfoPanel.Left = m_clientPrimaryScreen.Right - InfoPanel.Width - 10;
				}

				if ((anchorStyles & AnchorStyles.Top) == AnchorStyles.Top)
				{
					InfoPanel.Top = m_clientPrimaryScreen.Top + 10;
				}
				else
				{
					InfoPanel.Top = m_clientPrimaryScreen.Bottom - InfoPanel.Height - 10;
				}

				InfoPanel.Invalidate();
			}

			if (!m_captureOrigin.IsEmpty)
			{
				if (m_currentArea != null)
				{
					Point origin = m_captureOrigin;
					// Normalises a drag in any direction. From origin (100,50) to (60,80), end is
					// (-40,30), which becomes origin (60,50) and end (40,30). The rectangle is
					// then (60,50,41,31); the +1 includes both endpoint pixels.
					Point end = new Point(e.Location.X - origin.X, e.Location.Y - origin.Y);
					if (end.X < 0)
					{
						end.X = -end.X;
						origin.X -= end.X;
					}

					if (end.Y < 0)
					{
						end.Y = -end.Y;
						origin.Y -= end.Y;
					}

					m_currentArea = new GrabArea(m_masterArea.RootGrabArea,
						IntPtr.Zero, new Rectangle(origin.X, origin.Y, end.X + 1, end.Y + 1));
					InvalidateAndUpdate(false, false);
				}
			}

			base.OnMouseMove(e);
		}

		/// <summary>
		/// Ends the drag but keeps the dragged rectangle as the current area.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!m_captureOrigin.IsEmpty)
			{
				m_captureOrigin = Point.Empty;
				Capture = false;
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
		}

		/// <summary>
		/// A full invalidation marks the background stale and repaints everything. Otherwise only
		/// the old and new selection rectangles are repainted, each grown by 6 pixels on every
		/// side. When updateNow is true, the repaint happens before returning.
		/// </summary>
		private void InvalidateAndUpdate(bool invalidateBackground, bool updateNow)
		{
			if (invalidateBackground)
			{
				m_backgroundImageValid = false;
				Invalidate();
			}
			else
			{
				Rectangle areaToInvalidate = m_lastDrawnSelection;
				areaToInvalidate.Inflate(6, 6);
				Invalidate(areaToInvalidate);

				if (m_currentArea != null)
				{
					areaToInvalidate = m_currentArea.ClientArea;
					areaToInvalidate.Inflate(6, 6);
					Invalidate(areaToInvalidate);
				}
			}

			if (updateNow) { Update(); }
		}

		private void SelectNextWindow(bool previous)
		{
			int areaCount = ((m_masterArea == null) ? 0 : m_masterArea.ChildGrabAreas.Count);
			if (areaCount > 0)
			{
				// Adding areaCount before subtracting keeps the value non-negative: with 3 areas
				// and index 0, previous gives (0+3-1)%3 = 2.
				if (previous)
					m_currentIndex = (m_currentIndex + areaCount - 1) % areaCount;
				else
					m_currentIndex = (m_currentIndex + 1) % areaCount;
				m_currentArea = m_masterArea.ChildGrabAreas[m_currentIndex];
				InvalidateAndUpdate(false, true);
			} // End of if the master grab area has 1 or more child grab areas.
		}

		/// <summary>
		/// Searches the other child areas in order for one containing the point, starting after the
		/// current one and wrapping. With 4 areas and current index 2, it checks 3, 0, then 1. If
		/// none matches, the loop stops back at the current index and nothing changes.
		/// </summary>
		private void SelectWindow(int x, int y)
		{
			int areaCount = ((m_masterArea == null) ? 0 : m_masterArea.ChildGrabAreas.Count);
			if (areaCount > 0)
			{
				int foundIndex = m_currentIndex + 1;
				if (foundIndex >= areaCount) { foundIndex = 0; }
				while (foundIndex != m_currentIndex)
				{
					if (m_masterArea.ChildGrabAreas[foundIndex].ClientArea.Contains(x, y))
					{
						break;
					}
					++foundIndex;
					if (foundIndex >= areaCount)
					{
						foundIndex = 0;
					}
				} // End of while loop.
				if (foundIndex != m_currentIndex)
				{
					m_currentIndex = foundIndex;
					m_currentArea = m_masterArea.ChildGrabAreas[m_currentIndex];
					InvalidateAndUpdate(false, true);
				} // End of if we found some other area to show.
			} // End of if the master grab area has 1 or more child grab areas.
		}

		/// <summary>
		/// Needs at least one child and a parent. The old master is looked up among the parent's
		/// children so it stays highlighted; if it is not found, index 0 is used.
		/// </summary>
		private void SelectParentWindow()
		{
			int areaCount = ((m_masterArea == null) ? 0 : m_masterArea.ChildGrabAreas.Count);
			if ((areaCount > 0) &&
				(m_masterArea.ParentGrabArea != null))
			{
				GrabArea savedMasterArea = m_masterArea;
				m_masterArea = m_masterArea.ParentGrabArea;

				m_currentIndex = 0;
				for (int index = 0; index < m_masterArea.ChildGrabAreas.Count; index++)
				{
					if (savedMasterArea == m_masterArea.ChildGrabAreas[index])
					{
						m_currentIndex = index;
						break;
					}
				}

				if (m_masterArea.ChildGrabAreas.Count > 0)
				{
					m_currentArea = m_masterArea.ChildGrabAreas[m_currentIndex];
				}
				else
				{
					Trace.Fail("[E] GrabSelectionForm.SelectParentWindow: No children, but moved from child to parent.");
					m_currentArea = null;
				}

				// The tinted master region changed, so the whole background is rebuilt.
				InvalidateAndUpdate(true, true);
			}
		}

		/// <summary>
		/// Only descends when ParseChildren on the current area returns true; the current area then
		/// becomes the master.
		/// </summary>
		private void SelectChildWindows()
		{
			if ((m_currentArea != null) && m_currentArea.ParseChildren())
			{
				m_masterArea = m_currentArea;
				m_currentIndex = 0;

				if (m_masterArea.ChildGrabAreas.Count > 0)
				{
					m_currentArea = m_masterArea.ChildGrabAreas[m_currentIndex];
				}
				else
				{
					Trace.Fail("[E] GrabSelectionForm.SelectChildWindows: ParseChildren returned true, but no child area.");
					m_currentArea = null;
				}

				InvalidateAndUpdate(true, true);
			}
		}

		/// <summary>
		/// With no master area, it makes one blank client-sized bitmap and reuses it. Otherwise it
		/// rebuilds from the captured image: the whole root area is darkened with black at alpha
		/// 192, then the master area's original pixels are restored and tinted light green at alpha
		/// 128.
		/// </summary>
		private void CreateBackgroundImage()
		{
			if (m_masterArea == null)
			{
				if (m_backgroundImage == null)
				{
					m_backgroundImage = new Bitmap(ClientRectangle.Width,
						ClientRectangle.Height);
				}
			}
			else
			{
				if (m_backgroundImage != null) { m_backgroundImage.Dispose(); }

				m_backgroundImage = m_masterArea.MainImage.Clone() as Image;

				Trace.Assert(m_backgroundImage.Size == m_masterArea.RootGrabArea.ClientArea.Size,
					"[A] GrabSelectionForm.CreateBackgroundImage: Background image size differs from root grab area size.");

				using (Graphics gr = Graphics.FromImage(m_backgroundImage))
				{
					// First, darken the background with mostly opaque black.
					using (Brush backgroundBrush = new SolidBrush(Color.FromArgb(192, Color.Black)))
					{
						gr.FillRectangle(backgroundBrush, m_masterArea.RootGrabArea.ClientArea);
					}

					// Then, copy the current window contents...
					gr.DrawImage(m_masterArea.MainImage, m_masterArea.ClientArea,
						m_masterArea.ClientArea, GraphicsUnit.Pixel);

					// ...and tint it with a light green over that portion of the image.
					using (Brush selectionBrush = new SolidBrush(Color.FromArgb(128, 216, 230, 216)))
					{
						gr.FillRectangle(selectionBrush, m_masterArea.ClientArea);
					}
				}
			}
			m_backgroundImageValid = true;
		}

		/// <summary>
		/// Paints a two-column table over a translucent blue fill.
		/// </summary>
		private void InfoPanel_Paint(object sender, PaintEventArgs e)
		{
			using (Brush backgroundBrush = new SolidBrush(Color.FromArgb(192, 32, 64, 128)))
			{
				e.Graphics.FillRectangle(backgroundBrush, InfoPanel.ClientRectangle);
			}

			Size textSize;
			Point point = new Point(8, 8);
			// Each row's height is the larger of its key and description heights, so both columns
			// use the same row spacing.
			int[] heights = new int[m_infoLabels.Length];
			int maxWidth = 0;

			// Draw the keys, first.
			int index = 0;
			foreach (string[] info in m_infoLabels)
			{
				TextRenderer.DrawText(e.Graphics, info[0], InfoPanel.Font, point, InfoLabelColor[index % InfoLabelColor.Length]);

				textSize = TextRenderer.MeasureText(e.Graphics, info[0], InfoPanel.Font);
				if (textSize.Width > maxWidth) { maxWidth = textSize.Width; }
				heights[index] = textSize.Height;

				textSize = TextRenderer.MeasureText(e.Graphics, info[1], InfoPanel.Font);
				if (textSize.Height > heights[index]) { heights[index] = textSize.Height; }

				point.Y += heights[index++] + 2;
			}

			// Then draw the functions.
			point = new Point(maxWidth + 8, 8);
			index = 0;
			maxWidth = 0;
			// The description column starts 8 pixels to the right of the widest key.
			foreach (string[] info in m_infoLabels)
			{
				TextRenderer.DrawText(e.Graphics, info[1], InfoPanel.Font, point, InfoLabelColor[index % InfoLabelColor.Length]);

				if (!m_infoPanelResized)
				{
					textSize = TextRenderer.MeasureText(e.Graphics, info[1], InfoPanel.Font);
					if (textSize.Width > maxWidth) { maxWidth = textSize.Width; }
				}

				point.Y += heights[index++] + 2;
			}

			// Width is the column start plus the widest description plus 8. Height is the final
			// row position plus 16.
			if (!m_infoPanelResized)
			{
				m_infoPanelResized = true;
				InfoPanel.Size = new Size(point.X + maxWidth + 8, point.Y + 16);
			}
		}

		#endregion
	} // End of GrabSelectionForm class.
} // End of AlneNex.SlimKeys.SlimGrab namespace.
