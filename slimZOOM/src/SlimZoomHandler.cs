namespace AlneNex.SlimKeys.SlimZoom
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;

	/// <summary>
	/// This class provides the entry point for the zoom utility.
	/// </summary>
	internal class SlimZoomHandler : HotKeyHandler, IWindowsFormsEditor, IHelpProvider
	{
		/// <summary>
		/// When <see cref="TargetScreen"/> is <see cref="TargetScreenNone"/>, no mouse targeting will occur.
		/// </summary>
		public const int TargetScreenNone = UInt16.MaxValue;

		/// <summary>
		/// When <see cref="TargetScreen"/> is <see cref="TargetScreenAll"/>, the mouse will be allowed to wrap
		/// around all of the screens in the system.
		/// </summary>
		public const int TargetScreenAll = -1;

		/// <summary>
		/// Identifies the current zoom window used by this handler.
		/// This value is null whenever the window is not spawned.
		/// </summary>
		private SlimZoomWindow m_window;

		/// <summary>
		/// Serializes access to the private lock object.
		/// </summary>
		private object m_lock = new object();

		/// <summary>
		/// Provides the list of zoom levels that can be selected by the utility.
		/// </summary>
		private static float[] ZoomLevels = {
								0.5f, 1, 2, 4, 6, 8, 12, 16, 24, 32,
							};

		/// <summary>
		/// Initializes a new instance of the handler.
		/// </summary>
		/// <param name="provider">The provider that supports this handler.</param>
		public SlimZoomHandler(SlimZoomProvider provider)
			: base(provider)
		{
		}

		Control IWindowsFormsEditor.GetPropertyEditor()
		{
			return new SlimZoomHandlerEditor(this);
		}

		void IWindowsFormsEditor.ApplyPropertyEditor(Control propertyEditor)
		{
			this.TargetScreen = ((SlimZoomHandlerEditor)propertyEditor).TargetScreen;
		}

		void IWindowsFormsEditor.CancelPropertyEditor(Control propertyEditor)
		{
		}

		/// <summary>
		/// Gets a description of the side effects of invoking the handler.
		/// </summary>
		public override string Description
		{
			get
			{
				StringBuilder builder = new StringBuilder();

				// The cast truncates toward zero. A zoom of 0.5 is reported as 50 and a zoom of 4
				// as 400.
				builder.Append(string.Format(Messages.HandlerDescriptionFormat, (int)(this.ZoomLevel * 100)));

				if (this.GridMode == GridMode.Grid)
				{
					builder.Append(Messages.HandlerDescriptionWithGrid);
				}

				switch (this.MouseMode)
				{
				default:
					break;

				case MouseMoveMode.DragAndMove:
					builder.Append(Messages.HandlerDescriptionDragMode);
					break;

				case MouseMoveMode.Draw:
					builder.Append(Messages.HandlerDescriptionDrawMode);
					break;

				case MouseMoveMode.Track:
					builder.Append(Messages.HandlerDescriptionTrackMode);
					break;
				}

				// Screen indexes appear in the text exactly as stored, starting at 0.
				if (this.TargetScreen == TargetScreenAll)
				{
					builder.Append(Messages.HandlerDescriptionAllScreens);
				}
				else if (this.TargetScreen != TargetScreenNone)
				{
					builder.Append(string.Format(Messages.HandlerDescriptionScreenFormat, this.TargetScreen));
				}

				// Every description ends with a single period after any optional clauses.
				builder.Append('.');
				return builder.ToString();
			}
		}

		/// <summary>
		/// Occurs when the the <see cref="DrawColor"/> property has beenc changed.
		/// </summary>
		public event EventHandler DrawColorChanged;

		/// <summary>
		/// Gets or sets the color to use when drawing lines in the viewport.
		/// </summary>
		public Color DrawColor
		{
			get
			{
				return this.m_drawColor;
			}

			set
			{
				this.m_drawColor = value;
				this.OnDrawColorChanged();
			}
		}

		/// <summary>
		/// The color to use when drawing lines in the viewport.
		/// </summary>
		private Color m_drawColor = Color.Red;

		/// <summary>
		/// Rotates the <see cref="DrawColor"/> through the following list: red, green, blue, and yellow.
		/// </summary>
		public void ToggleDrawColor()
		{
			// Color equality also compares whether a colour is named. A colour loaded through
			// FromArgb never equals Color.Red, Green or Blue, so the first toggle after loading
			// moves it to red.
			if (this.DrawColor == Color.Red)
			{
				this.DrawColor = Color.Green;
			}
			else if (this.DrawColor == Color.Green)
			{
				this.DrawColor = Color.Blue;
			}
			else if (this.DrawColor == Color.Blue)
			{
				this.DrawColor = Color.Yellow;
			}
			else
			{
				this.DrawColor = Color.Red;
			}
		}

		/// <summary>
		/// Raises the <see cref="DrawColorChanged"/> event.
		/// </summary>
		protected virtual void OnDrawColorChanged()
		{
			// The delegate is copied to a local first, so a handler removed on another thread
			// between the null check and the call cannot cause a null invocation.
			var handler = this.DrawColorChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when the the <see cref="DrawOpacity"/> property has beenc changed.
		/// </summary>
		public event EventHandler DrawOpacityChanged;

		/// <summary>
		/// Gets or sets the opacity of items drawn in the viewport.
		/// </summary>
		/// <remarks>
		/// The opacity is really meant to be more subtle than this, lower values would be ideal.
		/// However, high opacity values are necessary to simply see the zoom window.
		/// Even full opacity seems weak, so lower values are very useful for lines.
		/// </remarks>
		public int DrawOpacity
		{
			get
			{
				return this.m_drawOpacity;
			}

			set
			{
				// Opacity is clamped to the byte range 0 through 255, matching an alpha channel.
				if (value < 0)
				{
					value = 0;
				}
				else if (value > byte.MaxValue)
				{
					value = byte.MaxValue;
				}

				// The event is raised only on an actual change, so setting the same value twice is
				// silent.
				if (value != this.m_drawOpacity)
				{
					this.m_drawOpacity = value;
					this.OnDrawOpacityChanged();
				}
			}
		}

		/// <summary>
		/// Increments the <see cref="DrawOpacity"/> through the following values: 64, 128, 192, 255.
		/// </summary>
		public void ToggleDrawOpacity()
		{
			// From the default 127, the sequence is 191, 255 (256 clamped), 64, 128, 192, 255.
			// After that it repeats from 64.
			if (this.DrawOpacity == byte.MaxValue)
			{
				this.DrawOpacity = 64;
			}
			else
			{
				this.DrawOpacity += 64;
			}
		}

		/// <summary>
		/// Raises the <see cref="DrawOpacityChanged"/> event.
		/// </summary>
		protected virtual void OnDrawOpacityChanged()
		{
			var handler = this.DrawOpacityChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Integer division gives 127, roughly half opacity.
		/// </summary>
		private int m_drawOpacity = byte.MaxValue/2;

		/// <summary>
		/// Occurs when the the <see cref="DrawWidth"/> property has beenc changed.
		/// </summary>
		public event EventHandler DrawWidthChanged;

		/// <summary>
		/// Gets or sets the brush width to use when drawing lines in the viewport.
		/// </summary>
		/// <remarks>
		/// This width is applied as a multiple of the zoom levell.
		/// For example, if zoomed in at 4 times normal size, a width of 5 will produce an 20 pixel wide brush.
		/// <para>
		/// Values less than 1 are possible, but not meaninngful.
		/// To produce the thinnest possible draw line, use a value of 1.
		/// This translates to the largest selectable zoom level of 32, if not smaller.
		/// </para>
		/// </remarks>
		public int DrawWidth
		{
			get
			{
				return this.m_drawWidth;
			}
			
			set
			{
				this.m_drawWidth = value;
				this.OnDrawWidthChanged();
			}
		}

		/// <summary>
		/// The draw width 
		/// </summary>
		private int m_drawWidth = 5;

		/// <summary>
		/// Raises the <see cref="DrawWidthChanged"/> event.
		/// </summary>
		protected virtual void OnDrawWidthChanged()
		{
			var handler = this.DrawWidthChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	
		/// <summary>
		/// Occurs when the the <see cref="GridMode"/> property has beenc changed.
		/// </summary>
		public event EventHandler GridModeChanged;

		/// <summary>
		/// Gets or sets the utility that controls the grid overlay.
		/// </summary>
		public GridMode GridMode
		{
			get
			{
				return this.m_gridMode;
			}
			
			set
			{
				this.m_gridMode = value;
				this.OnGridModeChanged();
			}
		}

		/// <summary>
		/// The selected grid mode.
		/// </summary>
		private GridMode m_gridMode;

		/// <summary>
		/// Rotates the grid mode displayed by the utility.
		/// </summary>
		public void ToggleGridMode()
		{
			// Any value other than Grid becomes Grid, so the toggle alternates between only Grid
			// and ForceGrid.
			this.GridMode = this.GridMode == GridMode.Grid ? GridMode.ForceGrid : GridMode.Grid;
		}

		/// <summary>
		/// Raises the <see cref="GridModeChanged"/> event.
		/// </summary>
		protected virtual void OnGridModeChanged()
		{
			var handler = this.GridModeChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when the the <see cref="GridSize"/> property has beenc changed.
		/// </summary>
		public event EventHandler GridSizeChanged;

		/// <summary>
		/// Gets or sets the pixel distance between displayed grid lines.
		/// </summary>
		public int GridSize
		{
			get
			{
				return this.m_gridSize;
			}
			set
			{
				// Grid spacing is clamped to 1 through 32768 pixels, so it is never zero or
				// negative.
				if (value < 1)
				{
					value = 1;
				}
				else if (value > 32768)
				{
					value = 32768;
				}

				this.m_gridSize = value;
				this.OnGridSizeChanged();
			}
		}

		/// <summary>
		/// The size of the drawn grid.
		/// </summary>
		private int m_gridSize = 1;

		/// <summary>
		/// Raises the <see cref="GridSizeChanged"/> event.
		/// </summary>
		protected virtual void OnGridSizeChanged()
		{
			var handler = this.GridSizeChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when the the <see cref="Image"/> property has beenc changed.
		/// </summary>
		public event EventHandler ImageChanged;

		/// <summary>
		/// Gets or sets the bitmap that represents the current copy of the screen.
		/// </summary>
		public Image Image
		{
			get
			{
				return this.m_image;
			}
			
			set
			{
				// Dispose of the old image
				if (this.m_image != null)
				{
					this.m_image.Dispose();
					this.m_image = null;
				}
				
				// Set the new image
				this.m_image = value;
				// ImageChanged is raised even when the new value is null.
				this.OnImageChanged();
			}
		}

		/// <summary>
		/// Stores the current copy of the display.
		/// </summary>
		/// <remarks>
		/// This image should be used to display the image efficiently on screen.
		/// One a refresh is invoked to update the bounds, a call to <see cref="UpdateImage"/> will produce an
		/// updated image.
		/// </remarks>
		private Image m_image;

		/// <summary>
		/// Raises the <see cref="ImageChanged"/> event.
		/// </summary>
		protected virtual void OnImageChanged()
		{
			var handler = this.ImageChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets the last calculated bounds of the image.
		/// </summary>
		public Rectangle ImageBounds
		{
			get
			{
				return this.m_imageBounds;
			}
		}

		/// <summary>
		/// Stores the area that the <see cref="Image"/> represents.
		/// </summary>
		private Rectangle m_imageBounds = Rectangle.Empty;

		/// <summary>
		/// Occurs when the the <see cref="LastLocation"/> property has beenc changed.
		/// </summary>
		public event EventHandler LastLocationChanged;

		/// <summary>
		/// Gets or sets the previous onscreen location of the zoom window used by this handler.
		/// </summary>
		public Point LastLocation
		{
			get
			{
				return this.m_lastLocation;
			}

			set
			{
				this.m_lastLocation = value;
				this.OnLastLocationChanged();
			}
		}

		/// <summary>
		/// Defaults to (UInt16.MaxValue, UInt16.MaxValue), which marks the location as not yet known.
		/// </summary>
		private Point m_lastLocation = new Point(
			UInt16.MaxValue,
			UInt16.MaxValue);

		/// <summary>
		/// Raises the <see cref="LastLocationChanged"/> event.
		/// </summary>
		protected virtual void OnLastLocationChanged()
		{
			var handler = this.LastLocationChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when the the <see cref="LastSize"/> property has beenc changed.
		/// </summary>
		public event EventHandler LastSizeChanged;

		/// <summary>
		/// Gets or sets the last dimensions of the zoom window used by this handler.
		/// </summary>
		public Size LastSize
		{
			get
			{
				return this.m_lastSize;
			}
			
			set
			{
				this.m_lastSize = value;
				this.OnLastSizeChanged();
			}
		}

		/// <summary>
		/// Stores the last known size of the window, or Size.Empty to enable default behavior.
		/// </summary>
		private Size m_lastSize = Size.Empty;

		/// <summary>
		/// Raises the <see cref="LastSizeChanged"/> event.
		/// </summary>
		protected virtual void OnLastSizeChanged()
		{
			var handler = this.LastSizeChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Defaults to FormWindowState.Normal, which is the value appropriate for initialization.
		/// </summary>
		private FormWindowState m_lastWindowState = FormWindowState.Normal;

		/// <summary>
		/// Occurs when the the <see cref="LastWindowState"/> property has beenc changed.
		/// </summary>
		public event EventHandler LastWindowStateChanged;

		/// <summary>
		/// Retrieves the most recent saved state of the zoom window.
		/// </summary>
		/// <remarks>
		/// When the zoom window is closed, the state of the window must be saved so it can be efficiently restored
		/// during the next invocation.
		/// </remarks>
		public FormWindowState LastWindowState
		{
			get
			{
				return this.m_lastWindowState;
			}

			set
			{
				// Enum.IsDefined rejects integers cast to FormWindowState that do not name a
				// member.
				if (!Enum.IsDefined(typeof(FormWindowState), value))
				{
					throw new ArgumentException("Invalid window state.", "LastWindowState");
				}

				this.m_lastWindowState = value;
				this.OnLastWindowStateChanged();
			}
		}

		/// <summary>
		/// Raises the <see cref="LastWindowStateChanged"/> event.
		/// </summary>
		protected virtual void OnLastWindowStateChanged()
		{
			var handler = this.LastWindowStateChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the viewport should be updated in real time.
		/// </summary>
		public bool LiveUpdate
		{
			get
			{
				return this.m_liveUpdate;
			}

			set
			{
				this.m_liveUpdate = value;
				this.OnLiveUpdateChanged();
			}
		}

		/// <summary>
		/// Defaults to false because this option adds a searious delay to screen update updating.
		/// Most users will not need it.
		/// </summary>
		private bool m_liveUpdate = false;
	
		/// <summary>
		/// Occurs when the the <see cref="LiveUpdate"/> property has been changed.
		/// </summary>
		public event EventHandler LiveUpdateChanged;

		/// <summary>
		/// Raises the <see cref="LiveUpdateChanged"/> event.
		/// </summary>
		protected virtual void OnLiveUpdateChanged()
		{
			EventHandler handler = this.LiveUpdateChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when the the <see cref="MouseMode"/> property has beenc changed.
		/// </summary>
		public event EventHandler MouseModeChanged;

		/// <summary>
		/// Gets or sets the mouse move utility used by this handler.
		/// </summary>
		public MouseMoveMode MouseMode
		{
			get
			{
				return this.m_mouseMode;
			}
			
			set
			{
				this.m_mouseMode = value;
				this.OnMouseModeChanged();
			}
		}

		/// <summary>
		/// The selected mouse mode, which relates to how the mouse is manipulated.
		/// </summary>
		private MouseMoveMode m_mouseMode;

		/// <summary>
		/// Rotates the mouse-mode displayed by the utility.
		/// </summary>
		public void ToggleMouseMode()
		{
			// The cycle is DragAndMove, Draw, Track, and back to DragAndMove. Any other value is
			// left unchanged.
			switch (this.MouseMode)
			{
			case MouseMoveMode.DragAndMove:
				this.MouseMode = MouseMoveMode.Draw;
				break;

			case MouseMoveMode.Draw:
				this.MouseMode = MouseMoveMode.Track;
				break;

			case MouseMoveMode.Track:
				this.MouseMode = MouseMoveMode.DragAndMove;
				break;
			}
		}

		/// <summary>
		/// Raises the <see cref="MouseModeChanged"/> event.
		/// </summary>
		protected virtual void OnMouseModeChanged()
		{
			var handler = this.MouseModeChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets the provider that implements the zoom behavior.
		/// </summary>
		public SlimZoomProvider MyProvider
		{
			get
			{
				// This returns null if the base provider is not a SlimZoomProvider.
				return this.Provider as SlimZoomProvider;
			}
		}

		/// <summary>
		/// Occurs when the the <see cref="Origin"/> property has beenc changed.
		/// </summary>
		public event EventHandler OriginChanged;

		/// <summary>
		/// Gets or sets the screen origin that was captured to make the zoom image in <see cref="Image"/>.
		/// </summary>
		/// <remarks>
		/// The coordinates are relative to the <see cref="Image"/> object, not the desktop.
		/// For example, an Origin of (0, 0) indicates the top-left point of the Image.
		/// </remarks>
		public Point Origin 
		{
			get
			{
				return this.m_origin;
			}
		
			set
			{
				// While Image is null, assignments are ignored entirely, and m_origin keeps its
				// last value.
				if (this.Image != null)
				{
					// Each axis is clamped to 0 through width-1 or height-1. On a 3200x1080 image,
					// (5000, -3) becomes (3199, 0).
					if (value.X < 0)
					{
						value.X = 0;
					}
					else if (value.X >= this.Image.Width)
					{
						value.X = this.Image.Width - 1;
					}

					if (value.Y < 0)
					{
						value.Y = 0;
					}
					else if (value.Y >= this.Image.Height)
					{
						value.Y = this.Image.Height - 1;
					}

					// OriginChanged is raised only when the clamped value differs from the stored
					// one.
					if (this.m_origin != value)
					{
						this.m_origin = value;
						this.OnOriginChanged();
					}
				}
			}
		}

		/// <summary>
		/// Contains the current origin.
		/// This is pixel data that exists relative to the x and y coordinates of the Image, 0-width and 0-height.
		/// </summary>
		private Point m_origin = Point.Empty;

		/// <summary>
		/// Raises the <see cref="OriginChanged"/> event.
		/// </summary>
		protected virtual void OnOriginChanged()
		{
			var handler = this.OriginChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the help panel will be displayed.
		/// </summary>
		public bool ShowHelpPanel
		{
			get
			{
				return this.m_showHelpPanel;
			}
			
			set
			{
				this.m_showHelpPanel = value;
				this.OnShowHelpPanelChanged();
			}
		}

		/// <summary>
		/// Occurs when the the <see cref="ShowHelpPanel"/> property has been changed.
		/// </summary>
		public event EventHandler ShowHelpPanelChanged;

		/// <summary>
		/// Raises the <see cref="ShowHelpPanelChanged"/> event.
		/// </summary>
		protected virtual void OnShowHelpPanelChanged()
		{
			EventHandler handler = this.ShowHelpPanelChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The help panel is shown by default.
		/// </summary>
		private bool m_showHelpPanel = true;
	
		/// <summary>
		/// Gets or sets a value indicating whether the information panel will be displayed.
		/// </summary>
		public bool ShowInfo
		{
			get
			{
				return this.m_showInfo;
			}
			
			set
			{
				this.m_showInfo = value;
				this.OnShowInfoChanged();
			}
		}
	
		/// <summary>
		/// Raises the <see cref="ShowInfoChanged"/> event.
		/// </summary>
		protected virtual void OnShowInfoChanged()
		{
			EventHandler handler = this.ShowInfoChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ShowInfo"/> property has been changed.
		/// </summary>
		public event EventHandler ShowInfoChanged;

		/// <summary>
		/// The information panel is shown by default.
		/// </summary>
		private bool m_showInfo = true;

		/// <summary>
		/// Occurs when the screen used by the window has changed.
		/// </summary>
		public event EventHandler TargetScreenChanged;

		/// <summary>
		/// Gets or sets the screen which the mouse will wrap within.
		/// </summary>
		/// <remarks>
		/// Possible values are <see cref="TargetScreenNone"/>, <see cref="TargetScreenAll"/>, and
		/// then positive index values corresponding to indexes in <see cref="Screen.AllScreens"/>
		/// </remarks>
		public int TargetScreen
		{
			get
			{
				return this.m_targetScreen;
			}
			
			set
			{
				// The event is raised only when the target actually changes.
				if (this.m_targetScreen != value)
				{
					this.m_targetScreen = value;
					this.OnTargetScreenChanged();
				}
			}
		}

		/// <summary>
		/// Moves the <see cref="TargetScreen"/> value to the next possible value.
		/// </summary>
		public void ToggleTargetScreen()
		{
			// With two screens, the order is None, 0, 1, All, and back to None.
			if (this.TargetScreen == TargetScreenNone)
			{
				this.TargetScreen = 0;
			} 
			else if (this.TargetScreen == TargetScreenAll)
			{
				this.TargetScreen = TargetScreenNone;
			}
			else if (this.TargetScreen + 1 >= Screen.AllScreens.Length)
			{
				this.TargetScreen = TargetScreenAll;
			}
			else
			{
				this.TargetScreen += 1;
			}
		}

		/// <summary>
		/// Contains the screen number that will be used as a wrapped target.
		/// </summary>
		private int m_targetScreen = TargetScreenNone;

		/// <summary>
		/// Raises the <see cref="TargetScreenChanged"/> event.
		/// </summary>
		protected virtual void OnTargetScreenChanged()
		{
			EventHandler handler = this.TargetScreenChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets the zoom level, corresponding to the current zoom level index.
		/// </summary>
		public float ZoomLevel
		{
			get
			{
				// This index is always valid because the ZoomLevelIndex setter clamps to the array
				// bounds.
				return SlimZoomHandler.ZoomLevels[this.ZoomLevelIndex];
			}
		}

		/// <summary>
		/// Gets or sets the index of the current zoom level from <see cref="ZoomLevels"/>.
		/// </summary>
		public int ZoomLevelIndex
		{
			get
			{
				return this.m_zoomLevelIndex;
			}

			set
			{
				// Out-of-range indexes are clamped to 0 through ZoomLevels.Length-1 instead of
				// being rejected.
				if (value < 0)
				{
					value = 0;
				}
				else if (value >= SlimZoomHandler.ZoomLevels.Length)
				{
					value = SlimZoomHandler.ZoomLevels.Length - 1;
				}

				// The event is raised only when the clamped index actually changes.
				if (value != this.m_zoomLevelIndex)
				{
					this.m_zoomLevelIndex = value;
					this.OnZoomLevelIndexChanged();
				}
			}
		}
	
		/// <summary>
		/// Occurs when the the <see cref="ZoomLevelIndex"/> property has beenc changed.
		/// </summary>
		public event EventHandler ZoomLevelIndexChanged;

		/// <summary>
		/// Defaults to index 3, which equals a zoom level of 4.
		/// </summary>
		private int m_zoomLevelIndex = 3;

		/// <summary>
		/// Raises the <see cref="ZoomLevelIndexChanged"/> event.
		/// </summary>
		protected virtual void OnZoomLevelIndexChanged()
		{
			var handler = this.ZoomLevelIndexChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Loads persistent settings from the given XML node provided at startup.
		/// </summary>
		/// <param name="parentNode">The XML node in which to search for settings.</param>
		/// <returns>
		/// A value indicating whether further configuration of this handler should be performed.
		/// </returns>
		public override bool LoadConfiguration(XmlNode parentNode)
		{
			try
			{
				XmlNode node;

				node = parentNode.SelectSingleNode("ZoomLevelIndex");
				if (node != null)
				{
					try
					{
						// Each setting is parsed on its own. A missing node or a bad value leaves
						// the current value in place, and the later settings still load. The
						// ZoomLevelIndex setter clamps out-of-range numbers to 0 through 9.
						this.ZoomLevelIndex = XmlConvert.ToInt32(node.InnerText);
					}
					catch
					{
					}
				}
				
				// TargetScreenNone equals UInt16.MaxValue (65535), the same value used by the
				// default LastLocation. That makes it serve as a "not read" marker for both
				// coordinates.
				Point location = new Point(SlimZoomHandler.TargetScreenNone, SlimZoomHandler.TargetScreenNone);
				node = parentNode.SelectSingleNode("LastLeft");
				if (node != null)
				{
					try
					{
						location.X = XmlConvert.ToInt32(node.InnerText);
					}
					catch
					{
					}
				}

				node = parentNode.SelectSingleNode("LastTop");
				if (node != null)
				{
					try
					{
						location.Y = XmlConvert.ToInt32(node.InnerText);
					}
					catch
					{
					}
				}

				// The location is applied only when both coordinates were read. A saved default of
				// (65535, 65535) therefore leaves LastLocation at its default.
				if (location.X != SlimZoomHandler.TargetScreenNone &&
					location.Y != SlimZoomHandler.TargetScreenNone)
				{
					this.LastLocation = location;
				}

				Size size = Size.Empty;
				node = parentNode.SelectSingleNode("LastWidth");
				if (node != null)
				{
					try
					{
						size.Width = XmlConvert.ToInt32(node.InnerText);
					}
					catch
					{
					}
				}

				node = parentNode.SelectSingleNode("LastHeight");
				if (node != null)
				{
					try
					{
						size.Height = XmlConvert.ToInt32(node.InnerText);
					}
					catch
					{
					}
				}

				// The size is applied only when both dimensions are nonzero, so a saved Size.Empty
				// (0 x 0) keeps the default sizing behavior.
				if (size.Width != 0 && size.Height != 0)
				{
					this.LastSize = size;
				}

				node = parentNode.SelectSingleNode("LastWindowState");
				if (node != null)
				{
					try
					{
						// The cast accepts any integer. The LastWindowState setter then throws for
						// values outside FormWindowState, and the catch below keeps the previous
						// state.
						this.LastWindowState = (FormWindowState)XmlConvert.ToInt32(node.InnerText);
					}
					catch
					{
					}
				}

				node = parentNode.SelectSingleNode("TargetScreen");
				if (node != null)
				{
					try
					{
						// No range check is applied here. An index that does not match a current
						// screen is stored as it is.
						this.TargetScreen = XmlConvert.ToInt32(node.InnerText);
					}
					catch
					{
					}
				}

				node = parentNode.SelectSingleNode("MouseMode");
				if (node != null)
				{
					try
					{
						// The cast accepts any integer. ToggleMouseMode leaves a value outside its
						// three known modes unchanged.
						this.MouseMode = (MouseMoveMode)XmlConvert.ToInt32(node.InnerText);
					}
					catch
					{
					}
				}

				node = parentNode.SelectSingleNode("ShowHelp");
				if (node != null)
				{
					try
					{
						this.ShowHelpPanel = XmlConvert.ToBoolean(node.InnerText);
					}
					catch
					{
					}
				}

				node = parentNode.SelectSingleNode("ShowInfo");
				if (node != null)
				{
					try
					{
						this.ShowInfo = XmlConvert.ToBoolean(node.InnerText);
					}
					catch
					{
					}
				}

				node = parentNode.SelectSingleNode("DrawColor");
				if (node != null)
				{
					try
					{
						// The stored integer includes the alpha byte, so ToArgb on save and
						// FromArgb on load round-trip the colour. The loaded colour is not a named
						// colour.
						this.DrawColor = Color.FromArgb(XmlConvert.ToInt32(node.InnerText));
					}
					catch
					{
					}
				}

				node = parentNode.SelectSingleNode("DrawOpacity");
				if (node != null)
				{
					try
					{
						this.DrawOpacity = XmlConvert.ToInt32(node.InnerText);
					}
					catch
					{
					}
				}

				node = parentNode.SelectSingleNode("DrawWidth");
				if (node != null)
				{
					try
					{
						this.DrawWidth = XmlConvert.ToInt32(node.InnerText);
					}
					catch
					{
					}
				}

				node = parentNode.SelectSingleNode("LiveUpdate");
				if (node != null)
				{
					try
					{
						this.LiveUpdate = XmlConvert.ToBoolean(node.InnerText);
					}
					catch
					{
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("[EX] SlimZoomHandler.LoadConfiguration: An error was thrown during load.");
				Trace.WriteLine(ex.Message);
				// Any failure outside the per-setting catches returns false and skips the base
				// class load.
				return false;
			}

			// The base settings are read only after every handler setting has been attempted.
			return base.LoadConfiguration(parentNode);
		}

		/// <summary>
		/// Saves persistent settings from this handler.
		/// </summary>
		/// <param name="writer">The XmlWriter to which the data is written.</param>
		public override void SaveConfiguration(XmlWriter writer)
		{
			// The element names here must match the names searched for in LoadConfiguration. Note
			// that ShowHelpPanel is written as "ShowHelp".
			writer.WriteElementString("ZoomLevelIndex", XmlConvert.ToString(this.ZoomLevelIndex));
			// An unset location is saved as 65535. Load treats that value as absent.
			writer.WriteElementString("LastLeft", XmlConvert.ToString(this.LastLocation.X));
			writer.WriteElementString("LastTop", XmlConvert.ToString(this.LastLocation.Y));
			writer.WriteElementString("LastWidth", XmlConvert.ToString(this.LastSize.Width));
			writer.WriteElementString("LastHeight", XmlConvert.ToString(this.LastSize.Height));
			writer.WriteElementString("LastWindowState", XmlConvert.ToString((int)this.LastWindowState));
			writer.WriteElementString("TargetScreen", XmlConvert.ToString(this.TargetScreen));
			writer.WriteElementString("MouseMode", XmlConvert.ToString((int)this.MouseMode));
			writer.WriteElementString("ShowHelp", XmlConvert.ToString(this.ShowHelpPanel));
			writer.WriteElementString("ShowInfo", XmlConvert.ToString(this.ShowInfo));
			writer.WriteElementString("DrawColor", XmlConvert.ToString(this.DrawColor.ToArgb()));
			writer.WriteElementString("DrawOpacity", XmlConvert.ToString(this.DrawOpacity));
			writer.WriteElementString("DrawWidth", XmlConvert.ToString(this.DrawWidth));
			writer.WriteElementString("LiveUpdate", XmlConvert.ToString(this.LiveUpdate));
			// Base settings are written after the handler's own elements, in the same parent
			// element.
			base.SaveConfiguration(writer);
		}

		/// <summary>
		/// Implements the <see cref="OnHotKeyPressed"/> method for the zoom utility.
		/// Captures the current desktop as a new image and spawns a new window in the position specified.
		/// </summary>
		/// <param name="sender">The origin of the event.</param>
		/// <param name="args">Event arguments.</param>
		public override void OnHotKeyPressed(object sender, HotKeyEventArgs args)
		{
			//// NOTE: This must be done before the window is created and Control.MousePosition happens to still 
			//// be defined at this point.  Otherwious, the cursor position is already undefined because the window is
			//// already spawned by the time we get down to the main block of code.
			this.m_imageBounds = SlimZoomHandler.GetFullBounds();
			// The mouse position has to be read here, before the zoom window is created and shown.
			// Subtracting the desktop's top-left corner turns desktop coordinates into image
			// coordinates. For example, with a monitor to the left of the primary, the bounds
			// start at (-1920, 0), so a cursor at (100, 50) becomes (2020, 50).
			Point point = SlimZoomWindow.MousePosition;
			point.Offset(-this.m_imageBounds.Left, -this.m_imageBounds.Top);
			// This writes the field directly and skips the Origin setter. The setter would clamp
			// against the old image, and it would also raise OriginChanged before the new image
			// exists.
			this.m_origin = point;
			// The image is captured before the window is shown, so the window's own pixels are not
			// part of the capture.
			this.UpdateImage();

			// The lock keeps the window creation here and the reset in SlimZoomWindow_FormClosed
			// from interleaving, so at most one window is tracked at a time.
			lock (this.m_lock)
			{
				if (this.m_window == null)
				{
					this.m_window = new SlimZoomWindow(this);
					this.m_window.FormClosed += this.SlimZoomWindow_FormClosed;
					this.m_window.Show();
				}

				// Activate runs whether the window is new or already open. A repeated hotkey press
				// refreshes the image and brings the existing window forward instead of opening a
				// second one.
				this.m_window.Activate();
			}
		}
	
		/// <summary>
		/// Updates the image to the latest copy of the desktop.
		/// </summary>
		public void UpdateImage()
		{
			// Assign the zoom window image
			this.m_imageBounds = SlimZoomHandler.GetFullBounds();

			// We need to draw the bitmap in memory and assign the image prior to spawning the Window.
			// The user will notice excessive flickering, because the window will inevitably spawn in an ugly state
			// and change shortly afterward, so we do the imput phase first.
			Bitmap bitmap = new Bitmap(this.m_imageBounds.Width, this.m_imageBounds.Height);
			// The bitmap spans the union of all screens, so a 1920x1080 screen next to a 1280x1024
			// screen gives a 3200x1080 image.
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				// The source is the bounds' location, which can be negative. The destination is
				// always (0, 0), so image pixel (0, 0) is the desktop's top-left corner.
				graphics.CopyFromScreen(this.m_imageBounds.Location, Point.Empty, this.m_imageBounds.Size);
			}

			// Assign the image to the handler
			this.Image = bitmap;
		}

		/// <summary>
		/// Calculates the union of all bounds in the Screen.AllScreens object.
		/// </summary>
		/// <returns>The bounds which covers the entire desktop, including every displayed screen.</returns>
		internal static Rectangle GetFullBounds()
		{
			Rectangle rectangle = Rectangle.Empty;
			foreach (var screen in Screen.AllScreens)
			{
				// The first screen seeds the rectangle. Union with Rectangle.Empty would pull in
				// the point (0, 0), which can lie outside a layout whose screens all have positive
				// or all negative coordinates.
				if (rectangle.IsEmpty)
				{
					rectangle = screen.Bounds;
				}
				else
				{
					rectangle = Rectangle.Union(rectangle, screen.Bounds);
				}
			}

			// When no screens are reported, this returns Rectangle.Empty, a zero-sized bounds.
			return rectangle;
		}

		/// <summary>
		/// Invoked when the window is closed.
		/// </summary>
		/// <remarks>
		/// Clears the handler, allowing the window to be recreated the next time it's requested.
		/// </remarks>
		/// <param name="sender">The origin of the event.</param>
		/// <param name="e">Event parameters.</param>
		private void SlimZoomWindow_FormClosed(object sender, FormClosedEventArgs e)
		{
			lock (this.m_lock)
			{
				// Only the currently tracked window clears the field. A stale close event from an
				// earlier window leaves the current one in place.
				if (this.m_window == sender)
				{
					// Unsubscribing drops the handler's reference to the closed form, so the next
					// hotkey press creates a fresh window.
					this.m_window.FormClosed -= this.SlimZoomWindow_FormClosed;
					this.m_window = null;
				}
			}
		}

		/// <summary>
		/// Shows help for the given context through the provider.
		/// </summary>
		/// <param name="context">The help context to display.</param>
		/// <returns>The result reported by the provider.</returns>
		public bool ShowHelp(string context)
		{
			return this.MyProvider.ShowHelp(context);
		}
	}
}
