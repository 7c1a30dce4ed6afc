/*
 * Models a tree of rectangular regions over one captured screen image. Each node stores its
 * rectangle in the root image's coordinates and an optional window handle, and it forwards
 * MainImage and MainRectangle up the parent chain to the root, which must override them.
 * ParseChildren finds a node's children on first use by enumerating the child windows of its
 * handle. Children created that way are marked as already parsed, so the tree grows only one level
 * below a node that can parse. Any node's rectangle can be drawn highlighted, cropped with clamped
 * padding, copied to the clipboard, saved to a file or handed to the hotkey handler as PNG bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AlneNex.Win32;
using AlneNex.Win32.Delegates;

namespace AlneNex.SlimKeys.SlimGrab
{
	internal class GrabArea
	{
		#region Private Members

		/// <summary>
		/// Null only for a root built through the protected constructors; the public constructor
		/// rejects a null parent.
		/// </summary>
		private GrabArea m_parentGrabArea;

		private IntPtr m_windowHandle = IntPtr.Zero;
		private Rectangle m_area = Rectangle.Empty;
		private List<GrabArea> m_childGrabAreas = new List<GrabArea>();
		/// <summary>
		/// When true, ParseChildren skips enumeration; the private constructor sets it up front for
		/// nodes created by EnumerateChildArea, so those nodes never get children.
		/// </summary>
		private bool m_childrenParsed;

		#endregion Private Members

		#region Constructors

		private GrabArea(GrabArea parentGrabArea, IntPtr windowHandle, Rectangle clientArea, bool canParseChildren)
			: this(parentGrabArea, windowHandle, clientArea)
		{
			m_childrenParsed = !canParseChildren;
		}

		public GrabArea(GrabArea parentGrabArea, IntPtr windowHandle, Rectangle clientArea)
			: this(clientArea)
		{
			if (parentGrabArea == null)
			{
				throw new ArgumentNullException("parentGrabArea");
			}

			m_parentGrabArea = parentGrabArea;
			m_windowHandle = windowHandle;
		}

		protected GrabArea(Rectangle clientArea)
		{
			if (clientArea.IsEmpty)
			{
				throw new ArgumentException("The rectangle area cannot be empty.", "clientArea");
			}

			m_area = clientArea;
		}

		/// <summary>
		/// Leaves m_area empty, so a derived class using this constructor must override ClientArea
		/// or that getter throws.
		/// </summary>
		protected GrabArea()
		{ }

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Shrinks by 3 pixels on each side of an axis only when that axis is wider than 5 pixels:
		/// a 100x4 area becomes 94x4 with X moved by 3, while the thin height is left alone.
		/// </summary>
		public virtual Rectangle BorderClientArea
		{
			get
			{
				Rectangle clientArea = this.ClientArea;
				if (clientArea.Width > 5)
				{
					clientArea.Inflate(-3, 0);
				}
				if (clientArea.Height > 5)
				{
					clientArea.Inflate(0, -3);
				}
				return clientArea;
			}
		}

		public virtual Rectangle ClientArea
		{
			get
			{
				if (m_area.IsEmpty)
				{
					throw new ApplicationException("Derived classes must either provide a valid client area or override the ClientArea property.");
				}
				else
				{
					return m_area;
				}
			}
		}

		public List<GrabArea> ChildGrabAreas
		{
			get { return m_childGrabAreas; }
		}

		/// <summary>
		/// Recurses to the root, which must override this; a root that doesn't would hit the assert
		/// and then a null parent.
		/// </summary>
		public virtual Bitmap MainImage
		{
			get
			{
				Trace.Assert(m_parentGrabArea != null, "[A] GrabArea.MainImage: parent grab area is null.");
				return m_parentGrabArea.MainImage;
			}
		}

		public virtual Rectangle MainRectangle
		{
			get
			{
				Trace.Assert(m_parentGrabArea != null, "[A] GrabArea.MainImage: parent grab area is null.");
				return m_parentGrabArea.MainRectangle;
			}
		}

		public GrabArea ParentGrabArea
		{
			get { return m_parentGrabArea; }
		}

		public GrabArea RootGrabArea
		{
			get
			{
				if (this.ParentGrabArea == null)
				{
					return this;
				}
				else
				{
					return this.ParentGrabArea.RootGrabArea;
				}
			}
		}

		#endregion Properties

		#region Methods

		public void CopySelection(int padding)
		{
			Clipboard.SetImage(this.GetSelection(padding));
		}

		/// <summary>
		/// Repaints the area from the main image at the same coordinates, then outlines it. For
		/// areas larger than 10 pixels both ways, a 4-pixel pen is centred 2 pixels inside the edge
		/// so the stroke fills the outer 4 pixels; smaller areas get a 1-pixel line on the edge.
		/// </summary>
		public Rectangle DrawSelection(Graphics destination)
		{
			destination.DrawImage(this.MainImage,
				this.ClientArea, this.ClientArea, GraphicsUnit.Pixel);

			Rectangle clientArea = this.ClientArea;

			float width = 1f;
			if (clientArea.Width > 10 && clientArea.Height > 10)
			{
				clientArea.Inflate(-2, -2);
				width = 4f;
			}

			using (Pen outlinePen = new Pen(Color.FromArgb(192, 255, 32, 64), width))
			{
				destination.DrawRectangle(outlinePen, clientArea);
			}

			// Returns the unshrunk rectangle, so the caller can invalidate the whole drawn region.
			return this.ClientArea;
		}

		/// <summary>
		/// Clamps padding per axis so the inflated rectangle stays inside the main image. Inflate
		/// grows both sides equally, so the smaller gap wins. With padding 10, Left 4, Right 795
		/// and an image 800 wide, paddingX becomes 4 and then 5, and stays 4. The caller owns the
		/// returned bitmap.
		/// </summary>
		public Image GetSelection(int padding)
		{
			Rectangle selection = this.ClientArea;

			int paddingX = padding;
			int paddingY = padding;

			if (selection.Left < paddingX)
			{
				paddingX = selection.Left;
			}
			if (this.MainRectangle.Width - selection.Right < paddingX)
			{
				paddingX = this.MainRectangle.Width - selection.Right;
			}

			if (selection.Top < paddingY)
			{
				paddingY = selection.Top;
			}
			if (this.MainRectangle.Height - selection.Bottom < paddingY)
			{
				paddingY = this.MainRectangle.Height - selection.Bottom;
			}

			selection.Inflate(paddingX, paddingY);
			Bitmap selectedArea = new Bitmap(selection.Width, selection.Height);
			using (Graphics g = Graphics.FromImage(selectedArea))
			{
				g.DrawImage(this.MainImage, 0, 0, selection, GraphicsUnit.Pixel);
			}

			return selectedArea;
		}

		/// <summary>
		/// Returns whether the node has any children. A node without a window handle returns false,
		/// and enumeration runs at most once per node.
		/// </summary>
		public bool ParseChildren()
		{
			// Don't enumerate children if invalid window or we already visited that area.
			if (m_windowHandle == IntPtr.Zero)
			{
				return false;
			}

			if (!m_childrenParsed)
			{
				// The callback runs synchronously on this thread and fills m_childGrabAreas before
				// the call returns.
				User32.EnumChildWindows(m_windowHandle, EnumerateChildArea, IntPtr.Zero);
				m_childrenParsed = true;
			}

			return m_childGrabAreas.Count > 0;
		}

		/// <summary>
		/// Encodes the selection as PNG in memory and disposes the image before uploading.
		/// MemoryStream.ToArray still returns the bytes after Close.
		/// </summary>
		public void PostSelection(SlimGrabHotKeyHandler handler, int padding)
		{
			if (handler == null)
			{
				return;
			}

			Image selection = GetSelection(padding);

			// Convert to byte array.
			MemoryStream stream = new MemoryStream();
			try
			{
				selection.Save(stream, ImageFormat.Png);
			}
			finally
			{
				stream.Close();
				selection.Dispose();
			}

			handler.UploadImageToTwitPic(stream.ToArray());
		}

		/// <summary>
		/// Filter entries 1 to 4 force the format and append the matching extension when the typed
		/// one differs, after trimming trailing dots. For example, "shot." becomes "shot.png", and
		/// "a.png" saved with the JPEG entry becomes "a.png.jpg". Any other index picks the format
		/// from the extension and falls back to PNG.
		/// </summary>
		public void SaveSelection(int padding)
		{
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.AddExtension = false;
				saveFileDialog.CheckPathExists = true;
				saveFileDialog.Filter = Messages.SaveImageFilter;
				saveFileDialog.FilterIndex = 1;
				saveFileDialog.OverwritePrompt = true;
				saveFileDialog.Title = Messages.SaveImageTitle;

				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					string file = saveFileDialog.FileName;
					string ext = Path.GetExtension(file).ToUpper();
					ImageFormat format = ImageFormat.Png;

					switch (saveFileDialog.FilterIndex)
					{
						case 1:
							format = ImageFormat.Png;
							if (ext != ".PNG")
							{
								file = file.TrimEnd('.') + ".png";
							}
							break;

						case 2:
							format = ImageFormat.Jpeg;
							if (ext != ".JPG" && ext != ".JPEG")
							{
								file = file.TrimEnd('.') + ".jpg";
							}
							break;

						case 3:
							format = ImageFormat.Bmp;
							if (ext != ".BMP")
							{
								file = file.TrimEnd('.') + ".bmp";
							}
							break;

						case 4:
							format = ImageFormat.Gif;
							if (ext != ".GIF")
							{
								file = file.TrimEnd('.') + ".gif";
							}
							break;

						default:
							if (ext == ".PNG")
							{
								format = ImageFormat.Png;
							}
							else if (ext == ".JPG" || ext == ".JPEG")
							{
								format = ImageFormat.Jpeg;
							}
							else if (ext == ".BMP")
							{
								format = ImageFormat.Bmp;
							}
							else if (ext == ".GIF")
							{
								format = ImageFormat.Gif;
							}
							break;
					}

					using (Image selection = this.GetSelection(padding))
					{
						selection.Save(file, format);
					}
				}
			}
		}

		#endregion Methods

		/// <summary>
		/// GetWindowRect gives screen coordinates; subtracting the main rectangle's origin turns
		/// them into image coordinates, because the virtual desktop can start at negative
		/// coordinates. Windows that are invisible, or whose width and height are both zero, are
		/// skipped.
		/// </summary>
		private int EnumerateChildArea(IntPtr hWnd, IntPtr lParam)
		{
			RECT windowArea;
			if (User32.IsWindowVisible(hWnd))
			{
				if (User32.GetWindowRect(hWnd, out windowArea))
				{
					if (windowArea.right != windowArea.left ||
						windowArea.bottom != windowArea.top)
					{
						m_childGrabAreas.Add(new GrabArea(this, hWnd, new Rectangle(windowArea.left - this.MainRectangle.Left, windowArea.top - this.MainRectangle.Top, windowArea.right - windowArea.left, windowArea.bottom - windowArea.top), false));
					}
				}
			}
			// A nonzero return keeps EnumChildWindows going through every child.
			return 1; // Continue enumeration.
		}

	}
}
