/*
 * A tree node for one hot key handler, which owner-draws a bold hot key label followed by the
 * handler's description. The node keeps a handler and a hot key. Text and image key are derived
 * from them by UpdateText and UpdateImage, which read both fields. When the parent is a
 * ProviderTreeNode, DrawNode reads its shared label width so that descriptions line up across
 * sibling rows.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using System.Web.UI;
using AlneNex.SlimKeys.Tracing;

namespace AlneNex.SlimKeys
{
	internal class HandlerTreeNode : SlimKeysTreeNode
	{
		
		#region Constructor, properties
		
		
		/// <summary>
		/// Image list keys that UpdateImage chooses between, depending on whether the hot key is
		/// registered.
		/// </summary>
		internal const string ActiveKey = "!!active";
		internal const string InactiveKey = "!active";
		
		private HotKeyHandler m_handler;
		private GlobalHotKey m_hotKey;
		
		
		public HandlerTreeNode(HotKeyHandler handler, GlobalHotKey hotKey, TreeView treeView)
		{
			if (handler == null)
				throw new ArgumentNullException("handler");
			if (hotKey == null)
				throw new ArgumentNullException("hotKey");
			
			// Both fields must be set before UpdateText and UpdateImage run, because both methods
			// read them.
			m_handler = handler;
			m_hotKey = hotKey;
			
			UpdateText();
			UpdateImage();
		}
		
		
		public string Description
		{
			get
			{
				// A null or empty custom description falls back to the handler's own description.
				if (string.IsNullOrEmpty(m_handler.CustomDescription))
				{
					return m_handler.Description;
				}
				
				return m_handler.CustomDescription;
			}
		}

		
		public HotKeyHandler Handler
		{
			get
			{
				return m_handler;
			}
		}
		
		
		public GlobalHotKey HotKey
		{
			get
			{
				return m_hotKey;
			}
			// Setting the hot key does not refresh Text or the image, so callers need to call
			// UpdateText and UpdateImage afterwards.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("HotKey");
				}
				
				m_hotKey = value;
			}
		}
		#endregion
		
		
		public override bool DrawNode(Graphics graphics, Rectangle bounds, TreeNodeStates state)
		{
			// Returns false when there is no tree view, and true without drawing when the row has
			// zero height.
			if (TreeView == null)
				return false;
			if (bounds.Height == 0)
				return true;
			
			bool selected = (state & TreeNodeStates.Selected) != 0;
			bool focused = (state & TreeNodeStates.Focused) != 0;
			
			
			int middle = bounds.Top + bounds.Height / 2;
			// Layout example: Left 0, Top 0, Height 20, Level 1, ActualIndent 16 gives middle 10,
			// a 6x6 box at (24,7), a 16x16 image at x 34 and the title starting at x 54.
			Rectangle plusMinusRectangle = new Rectangle(bounds.Left + 8 + Level * ActualIndent, middle - 3, 6, 6);
			Rectangle imageRectangle = new Rectangle(plusMinusRectangle.Right + 4, middle - 8, 16, 16);
			
			using (Font boldFont = new Font(ActualFont, FontStyle.Bold))
			{
				ProviderTreeNode parent = Parent as ProviderTreeNode;
				
				string title = m_hotKey.ToString();			
				
				// The title width comes from the parent's MaxHotKeyLabelWidth when there is a
				// provider parent, and is measured in bold otherwise.
				Rectangle titleRectangle = new Rectangle(imageRectangle.Right + 4,
				                                        bounds.Top,
				                                        parent == null ? TextRenderer.MeasureText(title, boldFont, bounds.Size, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width : parent.MaxHotKeyLabelWidth,
				                                        bounds.Height);
				
				string text = Description;
				Rectangle textRectangle = new Rectangle(titleRectangle.Right + 4, 
				                                       bounds.Top, 
				                                       TextRenderer.MeasureText(text, ActualFont, bounds.Size, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width, 
				                                       bounds.Height);

				// SystemBrushes.Highlight is a shared system brush, so only the locally created
				// SolidBrush is disposed in the finally block.
				Brush backgroundBrush = selected ? SystemBrushes.Highlight : new SolidBrush(ActualBackColor);
				
				try
				{
					graphics.FillRectangle(backgroundBrush, bounds);
					
					if (TreeView.ShowPlusMinus)
					{
						DrawPlusMinus(graphics, plusMinusRectangle);
					}
					

					Image image = null;
					if (TreeView.ImageList != null)
					{
						int index = -1;
						string key = string.Empty;
						if (selected)
						{
							index = SelectedImageIndex;
							key = SelectedImageKey;
						}
						else
						{
							index = ImageIndex;
							key = ImageKey;					
						}
						
						// An index other than -1 takes precedence over the image key.
						if (index != -1)
						{
							image = TreeView.ImageList.Images[index];
						}
						else if (!string.IsNullOrEmpty(key))
						{
							image = TreeView.ImageList.Images[key];
						}
					}
					
					if (image != null)
					{
						graphics.DrawImageUnscaled(image, imageRectangle);
					}
					
					Color foreColor = selected ? SystemColors.HighlightText : ActualForeColor;
					TextRenderer.DrawText(graphics, title, boldFont, titleRectangle, foreColor, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
					TextRenderer.DrawText(graphics, text, ActualFont, textRectangle, foreColor, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
				}
				finally
				{
					if (!selected)
					{
						backgroundBrush.Dispose();
					}
				}
			}
			
			// The focus rectangle is drawn last, over the whole row, after the bold font has been
			// released.
			if (focused)
			{
				ControlPaint.DrawFocusRectangle(graphics, bounds);
			}
			
			return true;
		}
		
		
		internal void UpdateText()
		{
			Text = HotKey.ToString() + " : " + Description;
		}
		
		internal void UpdateImage()
		{
			// The same key serves as both the normal and the selected image.
			ImageKey = SelectedImageKey = HotKey.Registered ? ActiveKey : InactiveKey;
		}
	}
}
