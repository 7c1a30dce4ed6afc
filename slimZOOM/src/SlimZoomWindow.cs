/*
 * Shows a captured image held by a handler, scaled by the handler's zoom level and scrolled by its
 * origin, and lets the user pan, zoom, follow the cursor and draw annotations over it. The handler
 * holds the shared state: image, origin, zoom, modes and the remembered window placement. The
 * window reads that state when painting and writes it from key, mouse and timer input. It then
 * reacts to the handler's change events by clamping the origin and repainting. Annotations live in
 * two overlay bitmaps the size of the source image: one for the stroke in progress, which is
 * merged into the permanent one on mouse up. The constructor taking a handler subscribes to its
 * events; closing the form unsubscribes, sets the handler's image to null and disposes both
 * overlays.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimZoom {

    /// <summary>
    /// Top-most form; all coordinates kept in the handler and the overlays are source image pixels,
    /// while mouse events arrive in client pixels and are converted with ClientToSource.
    /// </summary>
    class SlimZoomWindow : Form {

        #region members
        /// <summary>
        /// Handler TargetScreen value for a normal, sizable window whose location, size and state
        /// are stored back into the handler.
        /// </summary>
        const int Explicit = SlimZoomHandler.TargetScreenNone;  // Target screen value for an explicit window.
        /// <summary>
        /// Handler TargetScreen value for a borderless window covering the bounds returned by
        /// SlimZoomHandler.GetFullBounds.
        /// </summary>
        const int FullScreen = SlimZoomHandler.TargetScreenAll; // Target screen value for all screens.

        /// <summary>
        /// Null until the constructor stores it, while SetTargetScreen runs, and after the form
        /// closes, so every handler method checks it first.
        /// </summary>
        SlimZoomHandler m_handler;                  // The zoom handler.

        // Special members for drawing.
        Point m_mouseDownOrigin = Point.Empty;      // The origin at the left down.
        /// <summary>
        /// Point.Empty means no button is held. In drag mode it holds client coordinates; in draw
        /// mode it holds source coordinates, and free-hand drawing moves it to the last point
        /// reached.
        /// </summary>
        Point m_mouseDownLocation = Point.Empty;    // The location at the left down.
        /// <summary>
        /// Stroke in progress, sized like the source image so shapes can be drawn in source
        /// coordinates; shapes clear and redraw it on each move, free-hand strokes accumulate in
        /// it.
        /// </summary>
        Image m_drawingImage;                       // The temporary draw.
        /// <summary>
        /// Permanent annotations; the first finished stroke becomes this bitmap, later ones are
        /// composited onto it, and the C key discards it.
        /// </summary>
        Image m_drawnImage;                         // The drawing.
        /// <summary>
        /// Chosen at each left press in draw mode from the exact set of modifier keys held.
        /// </summary>
        DrawingAction m_drawingAction = DrawingAction.FreeHand; // The drawin action.

        // Designer members.
        IContainer components;
        /// <summary>
        /// Enabled while live update is on or the mouse mode is Track; each tick refreshes the
        /// image and/or moves the origin to the cursor.
        /// </summary>
        Timer updateTimer;
        StatusStrip infoStrip;
        ToolStripStatusLabel positionStatusLabel;
        ToolStripStatusLabel sizeStatusLabel;
        ToolStripStatusLabel colorStatusLabel;
        Panel helpPanel;
        Label helpLabel;

        #endregion
        #region constructors

        /// <summary>
        /// Double buffering with all painting done in WM_PAINT keeps the full repaint on every
        /// mouse move from flickering.
        /// </summary>
        public SlimZoomWindow() {
            InitializeComponent();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public SlimZoomWindow(SlimZoomHandler handler) : this() {
            #region checks

            if (handler == null) {
                throw new ArgumentNullException("handler");
            }

            // The assert only reports; whether the handler is kept is decided by the check below.
            Trace.Assert(handler.Image != null, "[A] SlimZoomWindow.ctor: Handler without image.");

            #endregion

            // Remember the handler.
            if (handler.Image != null) {
                // Without an image m_handler stays null, and the methods below that test it then
                // do nothing.
                m_handler = handler;
            }

            // Set up.
            SetTargetScreen();
            // Sets the cursor and also enables the update timer if live update or Track mode is
            // already on.
            SetCursor();
            infoStrip.Visible = handler.ShowInfo;
            helpPanel.Visible = handler.ShowHelpPanel;
            // Placement is applied first because AdjustOrigin clamps against the client size at
            // the current zoom.
            handler.Origin = AdjustOrigin(handler.Origin);

            // Hook up the events.
            handler.GridModeChanged += new EventHandler(SlimZoomHandler_GridModeChanged);
            handler.OriginChanged += new EventHandler(SlimZoomHandler_OriginChanged);
            handler.ImageChanged += new EventHandler(SlimZoomHandler_ImageChanged);
            handler.MouseModeChanged += new EventHandler(SlimZoomHandler_MouseModeChanged);
            handler.TargetScreenChanged += new EventHandler(SlimZoomHandler_TargetScreenChanged);
            handler.ZoomLevelIndexChanged += new EventHandler(SlimZoomHandler_ZoomLevelChanged);
        }
        #endregion

        #region event handling

        /// <summary>
        /// Paints black, then the source image and both overlays through one zoom and scroll
        /// transform, then the grid in client pixels.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            // Clear.
            e.Graphics.Clear(Color.Black);

            // Render the image.
            if (m_handler != null) {
                try {
                    // Bicubic smooths a shrunken image; nearest neighbour keeps each enlarged
                    // source pixel a sharp block.
                    e.Graphics.InterpolationMode = m_handler.ZoomLevel < 1.0f ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
                    e.Graphics.PixelOffsetMode = PixelOffsetMode.None;
                    e.Graphics.SmoothingMode = SmoothingMode.None;
                    float xy = m_handler.ZoomLevel > 1 ? .5f : 0; // fixes drawn image sizes
                    // The translation is prepended, so it acts first and in source pixels: at zoom
                    // 4 and origin (100,50), source pixel (101,50) starts at client x (1 + 0.5) *
                    // 4 = 6.
                    e.Graphics.ScaleTransform(m_handler.ZoomLevel, m_handler.ZoomLevel);
                    e.Graphics.TranslateTransform(-m_handler.Origin.X + xy, -m_handler.Origin.Y + xy);

                    // Source, permanent drawing and current stroke share the transform and the
                    // origin at Point.Empty, so all three stay aligned pixel for pixel.
                    e.Graphics.DrawImage(m_handler.Image, Point.Empty); // image drawn

                    if (m_drawnImage != null) {
                        e.Graphics.DrawImage(m_drawnImage, Point.Empty);
                    }
                    if (m_drawingImage != null) {
                        e.Graphics.DrawImage(m_drawingImage, Point.Empty);
                    }
                    // The grid is drawn in client pixels, so the transform must be cleared first.
                    e.Graphics.ResetTransform();
                    DrawGrid(e.Graphics);
                } catch (Exception ex) {
                    // Any failure while rendering is traced and swallowed, leaving whatever was
                    // drawn so far on the black background.
                    Trace.WriteLine("[EX] SlimZoomWindow.OnPaint: " + ex.Message);
                }
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Draws nothing unless grid mode is on and the zoom is at least 4. Line spacing is the
        /// zoom truncated to an integer, so 4.5 gives 4. At zoom 4 lines fall on client columns and
        /// rows 3, 7, 11 and so on, the last pixel of each source pixel block.
        /// </summary>
        void DrawGrid(Graphics graphics) {
            if (m_handler.GridMode != GridMode.Grid)
                return;

            if (m_handler.ZoomLevel >= 4) {
                Pen pen = new Pen(Color.FromArgb(128, Color.Gray));
                using (pen) {
                    int width = (int)m_handler.ZoomLevel;
                    for (int n = width - 1; n < ClientSize.Width; n += width) {
                        graphics.DrawLine(pen, n, 0, n, ClientSize.Height);
                    }
                    for (int n = width - 1; n < ClientSize.Height; n += width) {
                        graphics.DrawLine(pen, 0, n, ClientSize.Width, n);
                    }
                }
            }
        }

        // keys

        protected override void OnKeyDown(KeyEventArgs e) {
            if (m_handler != null) {
                // Escape works with any modifiers: it first cancels a drag or stroke in progress,
                // and only closes the window when nothing is held. All other keys are handled only
                // when no modifier is pressed.
                if (e.KeyCode == Keys.Escape) {
                    // Close.
                    if (!m_mouseDownLocation.IsEmpty) {
                        m_mouseDownLocation = Point.Empty;
                        if (m_drawingImage != null) {
                            m_drawingImage.Dispose();
                            m_drawingImage = null;
                        }
                        SafeRefresh();
                    } else {
                        Close();
                    }
                } else if (e.Modifiers == Keys.None) {

                    // Handle navigation.
                    switch (e.KeyCode) {

                        // Mouse mode.
                        case Keys.Return:
                            m_handler.ToggleMouseMode();
                            break;

                        // Draw mode.
                        case Keys.D:
                            m_handler.MouseMode = MouseMoveMode.Draw;
                            break;

                        // Move mode.
                        case Keys.M:
                            m_handler.MouseMode = MouseMoveMode.DragAndMove;
                            break;

                        // Track movement.
                        case Keys.T:
                            m_handler.MouseMode = MouseMoveMode.Track;
                            break;

                        // Toggle grid.
                        case Keys.G:
                            m_handler.ToggleGridMode();
                            break;

                        // Toggle target screen.
                        case Keys.W:
                            m_handler.ToggleTargetScreen();
                            break;

                        // Clear drawing.
                        case Keys.C:
                            if (m_drawnImage != null) {
                                m_drawnImage.Dispose();
                                m_drawnImage = null;
                                SafeRefresh();
                            }
                            break;

                        // Toggle info bar.
                        case Keys.I:
                            m_handler.ShowInfo = !m_handler.ShowInfo;
                            infoStrip.Visible = m_handler.ShowInfo;
                            break;

                        // Toggle live update.
                        case Keys.L:
                            m_handler.LiveUpdate = !m_handler.LiveUpdate;
                            // Kept in step with SetCursor: the timer runs whenever either live
                            // update or tracking needs it.
                            updateTimer.Enabled =
                                m_handler.LiveUpdate ||
                                m_handler.MouseMode == MouseMoveMode.Track;
                            break;

                        // Toggle draw width.
                        case Keys.H:
                            // Flips between two widths that add up to 6, so a width of 2 becomes 4
                            // and then 2 again.
                            m_handler.DrawWidth = 6 - m_handler.DrawWidth;
                            if (!m_mouseDownLocation.IsEmpty) {
                                SafeRefresh();
                            }
                            break;

                        case Keys.O:
                            m_handler.ToggleDrawColor();
                            if (!m_mouseDownLocation.IsEmpty) {
                                SafeRefresh();
                            }
                            break;

                        // Zoom in.
                        case Keys.Add:
                            // The handler's zoom change event, hooked in the constructor, clamps
                            // the origin and repaints.
                            m_handler.ZoomLevelIndex++;
                            break;

                        // Zoom out.
                        case Keys.Subtract:
                            m_handler.ZoomLevelIndex--;
                            break;

                        case Keys.Left:
                            // Arrow keys pan 16 source pixels regardless of zoom; the origin
                            // change event then clamps the right and bottom edge.
                            m_handler.Origin = new Point(m_handler.Origin.X - 16, m_handler.Origin.Y);
                            break;

                        case Keys.Right:
                            m_handler.Origin = new Point(m_handler.Origin.X + 16, m_handler.Origin.Y);
                            break;

                        case Keys.Up:
                            m_handler.Origin = new Point(m_handler.Origin.X, m_handler.Origin.Y - 16);
                            break;

                        case Keys.Down:
                            m_handler.Origin = new Point(m_handler.Origin.X, m_handler.Origin.Y + 16);
                            break;

                        // Move top/left
                        case Keys.Home:
                            // Adding the image location turns the origin into a screen point, so
                            // the view's top-left corner jumps to the top-left corner of the next
                            // screen.
                            FindNextPosition((Size)m_handler.ImageBounds.Location, /* left */ true, /* top */ true);
                            break;

                        // Move bottom/left
                        case Keys.End: {
                                // The visible size in source pixels plus the image location gives
                                // the screen point under the view's bottom-right corner, which is
                                // aligned with the bottom-right corner of the next screen.
                                Size imageSize = new Size(
                                    (int)(ClientSize.Width / m_handler.ZoomLevel),
                                    (int)(ClientSize.Height / m_handler.ZoomLevel)
                                    );
                                Size screenOffset = Size.Add(imageSize, (Size)m_handler.ImageBounds.Location);
                                FindNextPosition(screenOffset, /* left */ false, /* top */ false);
                            }
                            break;

                        // Move top/right.
                        case Keys.PageUp: {
                                // Width only: the view's top-right corner is aligned with a
                                // screen's top-right corner.
                                Size imageSize = new Size((int)(ClientSize.Width / m_handler.ZoomLevel), 0);
                                Size screenOffset = Size.Add(imageSize, (Size)m_handler.ImageBounds.Location);
                                FindNextPosition(screenOffset, /* left */ false, /* top */ true);
                            }
                            break;

                        // Move bottom/right.
                        case Keys.PageDown: {
                                // Height only: the view's bottom-left corner is aligned with a
                                // screen's bottom-left corner.
                                Size imageSize = new Size(0, (int)(ClientSize.Height / m_handler.ZoomLevel));
                                Size screenOffset = Size.Add(imageSize, (Size)m_handler.ImageBounds.Location);
                                FindNextPosition(screenOffset, /* left */ true, /* top */ false);
                            }
                            break;

                        // Help
                        case Keys.F1:
                            m_handler.ShowHelpPanel = !m_handler.ShowHelpPanel;
                            helpPanel.Visible = m_handler.ShowHelpPanel;
                            break;
                    }
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Cycles the view through the screens. It finds the screen whose chosen corner equals
        /// origin plus offset, takes the next screen (wrapping to index 0), and sets the origin so
        /// the same view point lands on that screen's corner. Example: screen 0 at (0,0) sized
        /// 1920x1080, screen 1 at (1920,0), image location (0,0), origin (0,0) with Home: screen 0
        /// matches, so the origin becomes (1920,0); pressing again matches the last screen and
        /// returns to (0,0).
        /// </summary>
        void FindNextPosition(Size screenOffset, bool left, bool top) {
            if (m_handler != null) {
                Point target = Point.Add(m_handler.Origin, screenOffset);
                int n;
                for (n = 0; n < Screen.AllScreens.Length; n++) {
                    if (target == Point.Add(
                        Screen.AllScreens[n].Bounds.Location,
                        new Size(left ? 0 : Screen.AllScreens[n].Bounds.Width, top ? 0 : Screen.AllScreens[n].Bounds.Height)
                        )
                        ) {
                        break;
                    }        
                }
                int next = (n == Screen.AllScreens.Length) ? -1 : n;

                // When the view is not on any screen corner the primary screen is used.
                Screen targetScreen = next == -1 ? Screen.PrimaryScreen : next == Screen.AllScreens.Length - 1 ? Screen.AllScreens[0] : Screen.AllScreens[next + 1];
                m_handler.Origin = Point.Subtract(Point.Add(targetScreen.Bounds.Location,
                        new Size(left ? 0 : targetScreen.Bounds.Width, top ? 0 : targetScreen.Bounds.Height)), screenOffset);
            }
        }

        /// <summary>
        /// The middle button toggles the mouse mode in every mode; other buttons act by mode.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            if (m_handler != null) {

                // Switch mode.
                if (e.Button == MouseButtons.Middle) {
                    m_handler.ToggleMouseMode();
                } else {

                    // Handle depending on mode.
                    switch (m_handler.MouseMode) {

                        // Drag and move.
                        case MouseMoveMode.DragAndMove:
                            if (e.Button == MouseButtons.Left) {
                                // Press position and origin are both recorded so each move can pan
                                // relative to the press.
                                m_mouseDownLocation = e.Location;
                                m_mouseDownOrigin = m_handler.Origin;
                            }
                            break;

                        // Draw.
                        case MouseMoveMode.Draw:
                            if (e.Button == MouseButtons.Left) {

                                // Remember last draw.
                                if (m_drawingImage != null) {
                                    m_drawingImage.Dispose();
                                    m_drawingImage = null;
                                }
                                // A new bitmap starts fully transparent, so only what the stroke
                                // draws covers the image.
                                m_drawingImage = new Bitmap(m_handler.Image.Width, m_handler.Image.Height);
                                m_mouseDownLocation = ClientToSource(e.Location);
                                // Modifiers must match exactly; a combination not listed here,
                                // such as Shift with Alt, keeps the previous action.
                                if (ModifierKeys == Keys.Shift) {
                                    m_drawingAction = DrawingAction.Rectangle;
                                } else if (ModifierKeys == Keys.Control) {
                                    m_drawingAction = DrawingAction.Line;
                                } else if (ModifierKeys == Keys.Alt) {
                                    m_drawingAction = DrawingAction.Arrow;
                                } else if (ModifierKeys == (Keys.Shift | Keys.Control)) {
                                    m_drawingAction = DrawingAction.FilledRectangle;
                                } else if (ModifierKeys == (Keys.Control | Keys.Alt)) {
                                    m_drawingAction = DrawingAction.Ovale;
                                } else if (ModifierKeys == Keys.None) {
                                    m_drawingAction = DrawingAction.FreeHand;
                                }
                            } else if (e.Button == MouseButtons.Right) {

                                // Spot light.
                                if (m_drawingImage != null) {
                                    m_drawingImage.Dispose();
                                    m_drawingImage = null;
                                }
                                // The spotlight is drawn at once on press, so it shows without
                                // moving the mouse.
                                m_drawingImage = new Bitmap(m_handler.Image.Width, m_handler.Image.Height);
                                m_mouseDownLocation = ClientToSource(e.Location);
                                m_drawingAction = DrawingAction.SpotLight;
                                using (Graphics graphics = Graphics.FromImage(m_drawingImage)) {
                                    DrawSpotLight(graphics, m_mouseDownLocation);
                                }
                                SafeRefresh();
                            }
                            break;
                    }
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Updates the info labels, then pans in drag mode or extends the stroke in draw mode while
        /// a button is held.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            if (m_handler != null) {

                // Info.
                if (ClientRectangle.Contains(e.Location)) {
                    Point sourcePoint = ClientToSource(e.Location);
                    positionStatusLabel.Text = string.Format(Messages.InfoPosition, sourcePoint.X, sourcePoint.Y);
                    try {
                        // Outside the image, or for an image that is not a Bitmap, this throws;
                        // the catch leaves the old colour text in place.
                        Color pixel = ((Bitmap)m_handler.Image).GetPixel(sourcePoint.X, sourcePoint.Y);
                        // Masking with 0x00FFFFFF drops the alpha byte, leaving the 24-bit RGB
                        // value.
                        colorStatusLabel.Text = string.Format(Messages.InfoColor, pixel.ToArgb() & 0x00FFFFFF, pixel.R, pixel.G, pixel.B);
                    }
                    catch { }
                }

                // Handle depending on mode.
                switch (m_handler.MouseMode) {

                    // Drag and move.
                    case MouseMoveMode.DragAndMove:
                        if (!m_mouseDownLocation.IsEmpty) {
                            // Content follows the mouse: moving 8 client pixels left at zoom 4
                            // adds 2 to the origin's X.
                            m_handler.Origin = new Point(
                                m_mouseDownOrigin.X + (int)((m_mouseDownLocation.X - e.X) / m_handler.ZoomLevel),
                                m_mouseDownOrigin.Y + (int)((m_mouseDownLocation.Y - e.Y) / m_handler.ZoomLevel)
                                );
                        }
                        break;

                    // Draw.
                    case MouseMoveMode.Draw:
                        if (!m_mouseDownLocation.IsEmpty) {
                            using (Graphics graphics = Graphics.FromImage(m_drawingImage)) {
                                graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                                graphics.PixelOffsetMode = PixelOffsetMode.None;
                                graphics.SmoothingMode = SmoothingMode.None;
                                Point location = ClientToSource(e.Location);
                                if (m_drawingAction == DrawingAction.SpotLight) {
                                    DrawSpotLight(graphics, location);
                                } else {
                                    using (Pen pen = new Pen(Color.FromArgb(m_handler.DrawOpacity, m_handler.DrawColor), m_handler.DrawWidth))
                                    using (Brush brush = new SolidBrush(Color.FromArgb(m_handler.DrawOpacity, m_handler.DrawColor))) {
                                        switch (m_drawingAction) {
                                            case DrawingAction.FreeHand:
                                                // Free-hand adds one segment per move and advances
                                                // the start point, so segments join into a
                                                // continuous line.
                                                graphics.DrawLine(pen, m_mouseDownLocation, location);
                                                m_mouseDownLocation = location;
                                                break;
                                            case DrawingAction.Line:
                                                // Shapes are cleared and redrawn from the press
                                                // point on each move, so only the latest shape
                                                // remains.
                                                graphics.Clear(Color.Transparent);
                                                graphics.DrawLine(pen, m_mouseDownLocation, location);
                                                // Sizes count pixels inclusively: from x 10 to x 13
                                                // reports 4.
                                                sizeStatusLabel.Text = string.Format(
                                                    Messages.InfoSize,
                                                    Math.Abs(m_mouseDownLocation.X - location.X) + 1,
                                                    Math.Abs(m_mouseDownLocation.Y - location.Y) + 1
                                                    );
                                                break;
                                            case DrawingAction.Arrow: {
                                                    int xTerm = m_mouseDownLocation.X - location.X;
                                                    int yTerm = m_mouseDownLocation.Y - location.Y;
                                                    sizeStatusLabel.Text = string.Format(
                                                        Messages.InfoSize,
                                                        Math.Abs(xTerm) + 1,
                                                        Math.Abs(yTerm) + 1
                                                        );
                                                    // The arrowhead tip sits at the press point. The
                                                    // press-to-cursor vector is scaled to length 5 +
                                                    // width and stepped back from the tip to get the
                                                    // base, whose corners lie perpendicular at the same
                                                    // length. Example: press (100,100), cursor (70,60),
                                                    // width 2: terms 30,40, distance 50, scaled to 4,5
                                                    // with integer division, base (96,95), corners
                                                    // (91,99) and (101,91).
                                                    int dist = (int)Math.Sqrt(xTerm * xTerm + yTerm * yTerm);
                                                    graphics.Clear(Color.Transparent);
                                                    if (dist > 0) {
                                                        xTerm = xTerm * (5 + m_handler.DrawWidth) / dist;
                                                        yTerm = yTerm * (5 + m_handler.DrawWidth) / dist;
                                                        Point arrowTail = new Point(m_mouseDownLocation.X - xTerm, m_mouseDownLocation.Y - yTerm);
                                                        graphics.Clear(Color.Transparent);
                                                        graphics.DrawLine(pen, arrowTail, location);
                                                        Point[] arrowPoints ={
                                                            m_mouseDownLocation, new Point(arrowTail.X - yTerm, arrowTail.Y + xTerm),
                                                            new Point(arrowTail.X + yTerm, arrowTail.Y - xTerm)
                                                        };
                                                        graphics.FillPolygon(brush, arrowPoints);
                                                        graphics.DrawPolygon(pen, arrowPoints);
                                                    } else {
                                                        // With zero distance there is no direction to scale,
                                                        // so only a one-point line is drawn.
                                                        graphics.DrawLine(pen, m_mouseDownLocation, location);
                                                    }
                                                }
                                                break;
                                            case DrawingAction.FilledRectangle:
                                            case DrawingAction.Rectangle:
                                            case DrawingAction.Ovale:
                                                graphics.Clear(Color.Transparent);
                                                // Min and Abs normalise the rectangle for any drag
                                                // direction: press (50,40) to (20,60) gives x 20, y
                                                // 40, 30 by 20, reported as 31 by 21.
                                                Rectangle rectangle = new Rectangle(
                                                    Math.Min(m_mouseDownLocation.X, location.X),
                                                    Math.Min(m_mouseDownLocation.Y, location.Y),
                                                    Math.Abs(location.X - m_mouseDownLocation.X),
                                                    Math.Abs(location.Y - m_mouseDownLocation.Y));
                                                if (m_drawingAction == DrawingAction.FilledRectangle) {
                                                    graphics.FillRectangle(brush, rectangle);
                                                } else if (m_drawingAction == DrawingAction.Ovale) {
                                                    graphics.DrawEllipse(pen, rectangle);
                                                } else {
                                                    graphics.DrawRectangle(pen, rectangle);
                                                }
                                                sizeStatusLabel.Text = string.Format(
                                                    Messages.InfoSize,
                                                    Math.Abs(m_mouseDownLocation.X - location.X) + 1,
                                                    Math.Abs(m_mouseDownLocation.Y - location.Y) + 1
                                                    );
                                                break;
                                        }
                                    }
                                }
                            }
                            SafeRefresh();
                        }
                        break;
                }

            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Darkens everything except a circle around the given source point. The radius is 100
        /// client pixels converted to source pixels, so zoom 2 gives 50. The excluded region stays
        /// on the Graphics, which is fine here because every caller creates a fresh Graphics for
        /// each call.
        /// </summary>
        void DrawSpotLight(Graphics graphics, Point sourceLocation) {
            using (GraphicsPath path = new GraphicsPath()) {
                int radius = (int)(100 / m_handler.ZoomLevel);
                path.AddEllipse(sourceLocation.X - radius, sourceLocation.Y - radius, radius * 2, radius * 2);
                using (Region region = new Region(path)) {
                    graphics.Clear(Color.Transparent);
                    graphics.ExcludeClip(region);
                    graphics.Clear(Color.FromArgb(128, Color.Black));
                }
            }
        }

        /// <summary>
        /// Any button release ends the drag or stroke. A spotlight is temporary and thrown away;
        /// other strokes are kept.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            // Finish any drag action
            m_mouseDownLocation = Point.Empty;

            // Add draw to permanent drawing.
            if (m_drawingImage != null) {
                if (m_drawingAction == DrawingAction.SpotLight) {
                    m_drawingImage.Dispose();
                    m_drawingImage = null;
                    SafeRefresh();
                } else {
                    if (m_drawnImage == null) {
                        // The first stroke becomes the permanent bitmap by handing over the
                        // reference, so it must not be disposed here.
                        m_drawnImage = m_drawingImage;
                        m_drawingImage = null;
                    } else {
                        using(Graphics graphics = Graphics.FromImage(m_drawnImage)) {
                            graphics.DrawImage(m_drawingImage, Point.Empty);
                        }
                        m_drawingImage.Dispose();
                        m_drawingImage = null;
                    }
                }
            }

            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e) {
            // Zoom in/out.
            if (m_handler != null) {
                // One wheel notch reports a delta of 120, so 240 zooms two steps; with integer
                // division a delta under 120, such as 60, changes nothing.
                m_handler.ZoomLevelIndex += (e.Delta / 120);
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Removing freshly created delegates works because delegates compare equal by target and
        /// method.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e) {
            // Clean up.
            if (m_handler != null) {
                m_handler.GridModeChanged -= new EventHandler(SlimZoomHandler_GridModeChanged);
                m_handler.OriginChanged -= new EventHandler(SlimZoomHandler_OriginChanged);
                m_handler.ImageChanged -= new EventHandler(SlimZoomHandler_ImageChanged);
                m_handler.MouseModeChanged -= new EventHandler(SlimZoomHandler_MouseModeChanged);
                m_handler.TargetScreenChanged -= new EventHandler(SlimZoomHandler_TargetScreenChanged);
                m_handler.ZoomLevelIndexChanged -= new EventHandler(SlimZoomHandler_ZoomLevelChanged);
                m_handler.Image = null;
                m_handler = null;
            }
            if (m_drawingImage != null) {
                m_drawingImage.Dispose();
                m_drawingImage = null;
            }
            if (m_drawnImage != null) {
                m_drawnImage.Dispose();
                m_drawnImage = null;
            }

            base.OnFormClosed(e);
        }

        /// <summary>
        /// Only an explicit window in normal state records its location, so maximized or
        /// full-screen positions never overwrite the saved one.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e) {
            if (m_handler != null) {
                if (m_handler.TargetScreen == Explicit && WindowState == FormWindowState.Normal) {
                    m_handler.LastLocation = Location;
                }
            }
            base.OnLocationChanged(e);
        }

        /// <summary>
        /// An explicit window saves its size only when normal and always records whether it was
        /// last normal or maximized; minimizing records nothing.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            if (m_handler != null) {
                if (m_handler.TargetScreen == Explicit) {
                    if (WindowState == FormWindowState.Normal) {
                        m_handler.LastSize = Size;
                        m_handler.LastWindowState = FormWindowState.Normal;
                    } else if (WindowState == FormWindowState.Maximized) {
                        m_handler.LastWindowState = FormWindowState.Maximized;
                    }
                }
            }
            base.OnSizeChanged(e);
        }

        #endregion
        #region private

        /// <summary>
        /// Sets the target screen.
        /// </summary>
        void SetTargetScreen() {
            // m_handler is cleared while bounds and state change, so OnLocationChanged and
            // OnSizeChanged triggered here do not write back into the handler. The finally block
            // restores it even if a step throws.
            if (m_handler != null) {
                SlimZoomHandler handler = m_handler;
                m_handler = null;
                try {
                    if (handler.TargetScreen == Explicit) {
                        WindowState = FormWindowState.Normal;
                        FormBorderStyle = FormBorderStyle.Sizable;
                        // An X equal to UInt16.MaxValue is treated as no saved location.
                        if (handler.LastLocation.X != UInt16.MaxValue) {
                            Location = handler.LastLocation;
                        }
                        if (!handler.LastSize.IsEmpty) {
                            Size = handler.LastSize;
                        }
                        // The state is restored last, so a window reopened maximized still gets
                        // the saved normal bounds to restore to.
                        WindowState = handler.LastWindowState;
                    } else if (handler.TargetScreen == FullScreen) {
                        Rectangle fullBounds = SlimZoomHandler.GetFullBounds();
                        FormBorderStyle = FormBorderStyle.None;
                        Location = fullBounds.Location;
                        Size = fullBounds.Size;
                    } else if (handler.TargetScreen >= 0 && handler.TargetScreen < Screen.AllScreens.Length) {
                        // The working area leaves out the taskbar. A TargetScreen value matching
                        // no branch leaves the window as it is.
                        Screen targetScreen = Screen.AllScreens[handler.TargetScreen];
                        FormBorderStyle = FormBorderStyle.None;
                        Location = targetScreen.WorkingArea.Location;
                        Size = targetScreen.WorkingArea.Size;
                    }
                } finally {
                    m_handler = handler;
                }
            }
        }

        #endregion
        #region event handling

        void SlimZoomHandler_Changed(object sender, EventArgs e) {
            SafeRefresh();
        }

        /// <summary>
        /// When clamping changes nothing it repaints directly; otherwise it writes the corrected
        /// origin back and leaves the repaint to the origin change path.
        /// </summary>
        void SlimZoomHandler_ImageChanged(object sender, EventArgs e) {
            // Update origin.
            if (m_handler != null) {
                Point newOrigin = AdjustOrigin(m_handler.Origin);
                if (newOrigin == m_handler.Origin) {
                    SafeRefresh();
                } else {
                    m_handler.Origin = newOrigin;
                }
            }
        }

        /// <summary>
        /// Writing the clamped origin raises this event again, but AdjustOrigin returns the same
        /// value on the second pass, so it then just repaints.
        /// </summary>
        void SlimZoomHandler_OriginChanged(object sender, EventArgs e) {
            // Update origin.
            if (m_handler != null) {
                Point newOrigin = AdjustOrigin(m_handler.Origin);
                if (newOrigin == m_handler.Origin) {
                    SafeRefresh();
                } else {
                    m_handler.Origin = newOrigin;
                }
            }
        }

        /// <summary>
        /// Keeps the view from running past the right and bottom edges. Example: client width 624
        /// at zoom 2 shows 312 source pixels; with a 1920-wide image an origin X of 1700 becomes
        /// 1608. With an image narrower than the view the result would be negative, so it is set to
        /// 0. Only the right and bottom edges are checked here.
        /// </summary>
        Point AdjustOrigin(Point origin) {
            if (m_handler == null) {
                return origin;
            }

            int x = (int)(ClientSize.Width / m_handler.ZoomLevel);
            if (origin.X + x >= m_handler.Image.Width) {
                origin.X = m_handler.Image.Width - x;
                if (origin.X < 0) {
                    origin.X = 0;
                }
            }

            int y = (int)(ClientSize.Height / m_handler.ZoomLevel);
            if (origin.Y + y >= m_handler.Image.Height) {
                origin.Y = m_handler.Image.Height - y;
                if (origin.Y < 0) {
                    origin.Y = 0;
                }
            }

            return origin;
        }

        void SlimZoomHandler_GridModeChanged(object sender, EventArgs e) {
            SafeRefresh();
        }

        /// <summary>
        /// The cursor and the update timer both depend on the mode.
        /// </summary>
        void SlimZoomHandler_MouseModeChanged(object sender, EventArgs e) {
            SetCursor();
            SafeRefresh();
        }

        /// <summary>
        /// Helper method to paint nearly synchronously.
        /// </summary>
        void SafeRefresh() {
            // Update paints the invalidated area immediately instead of waiting for the message
            // queue.
            Invalidate();
            Update();
        }

        /// <summary>
        /// Sets the cursor.
        /// </summary>
        void SetCursor() {
            // Apart from the L key, this is the only place the timer is kept in step with the mode
            // and the live update flag.
            if (m_handler != null) {
                switch (m_handler.MouseMode) {
                    case MouseMoveMode.DragAndMove:
                        Cursor = Cursors.Hand;
                        break;
                    case MouseMoveMode.Draw:
                        Cursor = Cursors.Default;
                        break;
                    case MouseMoveMode.Track:
                        Cursor = Cursors.NoMove2D;
                        break;
                }
                updateTimer.Enabled =
                    m_handler.LiveUpdate ||
                    m_handler.MouseMode == MouseMoveMode.Track;
            }
        }

        void SlimZoomHandler_TargetScreenChanged(object sender, EventArgs e) {
            if (m_handler != null) {
                SetTargetScreen();
            }
        }

        void SlimZoomHandler_ZoomLevelChanged(object sender, EventArgs e) {
            // Update origin.
            if (m_handler != null) {
                Point newOrigin = AdjustOrigin(m_handler.Origin);
                if (newOrigin == m_handler.Origin) {
                    SafeRefresh();
                } else {
                    m_handler.Origin = newOrigin;
                }
            }
        }

        /// <summary>
        /// Inverts the paint transform without the half-pixel shift, truncating toward zero: at
        /// zoom 4 and origin (100,50), client (10,7) maps to (102,51).
        /// </summary>
        Point ClientToSource(Point client) {
            if (m_handler == null) {
                return Point.Empty;
            }
            return new Point(
                m_handler.Origin.X + (int)(client.X / m_handler.ZoomLevel),
                m_handler.Origin.Y + (int)(client.Y / m_handler.ZoomLevel)
                );
        }

        /// <summary>
        /// In Track mode the cursor's screen position minus the image's top-left corner becomes the
        /// origin, so the point under the cursor shows at the view's top-left before clamping.
        /// Example: image at (-1920,0) and cursor at (100,200) give origin (2020,200).
        /// </summary>
        void updateTimer_Tick(object sender, EventArgs e) {
            if (m_handler != null) {
                if (m_handler.LiveUpdate) {
                    m_handler.UpdateImage();
                }
                if (m_handler.MouseMode == MouseMoveMode.Track) {
                    Point position = Cursor.Position;
                    position.Offset(-m_handler.ImageBounds.Left, -m_handler.ImageBounds.Top);
                    m_handler.Origin = position;
                }
            }
        }

        #endregion
        #region designer

        /// <summary>
        /// Only the designer components are released here; the overlay bitmaps are released in
        /// OnFormClosed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a top-most window placed manually, scaled by DPI, with the status strip
        /// and a help panel anchored bottom-right. The timer keeps its default interval because
        /// none is set.
        /// </summary>
        void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SlimZoomWindow));
            this.updateTimer = new Timer(this.components);
            this.infoStrip = new StatusStrip();
            this.positionStatusLabel = new ToolStripStatusLabel();
            this.sizeStatusLabel = new ToolStripStatusLabel();
            this.colorStatusLabel = new ToolStripStatusLabel();
            this.helpPanel = new Panel();
            this.helpLabel = new Label();
            this.infoStrip.SuspendLayout();
            this.helpPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // updateTimer
            // 
            this.updateTimer.Tick += new EventHandler(this.updateTimer_Tick);
            // 
            // infoStrip
            // 
            this.infoStrip.Items.AddRange(new ToolStripItem[] {
                this.positionStatusLabel,
                this.sizeStatusLabel,
                this.colorStatusLabel});
            this.infoStrip.Location = new Point(0, 422);
            this.infoStrip.Name = "infoStrip";
            this.infoStrip.Size = new Size(624, 22);
            this.infoStrip.TabIndex = 0;
            // 
            // positionStatusLabel
            // 
            this.positionStatusLabel.Name = "positionStatusLabel";
            this.positionStatusLabel.Padding = new Padding(0, 0, 10, 0);
            this.positionStatusLabel.Size = new Size(10, 17);
            this.positionStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // sizeStatusLabel
            // 
            this.sizeStatusLabel.Name = "sizeStatusLabel";
            this.sizeStatusLabel.Padding = new Padding(0, 0, 10, 0);
            this.sizeStatusLabel.Size = new Size(10, 17);
            this.sizeStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // colorStatusLabel
            // 
            this.colorStatusLabel.Name = "colorStatusLabel";
            this.colorStatusLabel.Size = new Size(0, 17);
            this.colorStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // helpPanel
            // 
            this.helpPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.helpPanel.BackColor = Color.FromArgb(204, 204, 221);
            this.helpPanel.BorderStyle = BorderStyle.FixedSingle;
            this.helpPanel.Controls.Add(this.helpLabel);
            this.helpPanel.Location = new Point(304, 44);
            this.helpPanel.Name = "helpPanel";
            this.helpPanel.Padding = new Padding(10);
            this.helpPanel.Size = new Size(308, 375);
            this.helpPanel.TabIndex = 1;
            // 
            // helpLabel
            // 
            this.helpLabel.AutoSize = true;
            this.helpLabel.BackColor = Color.Transparent;
            this.helpLabel.Location = new Point(13, 10);
            this.helpLabel.Name = "helpLabel";
            this.helpLabel.Size = new Size(288, 351);
            this.helpLabel.TabIndex = 0;
            this.helpLabel.Text = resources.GetString("helpLabel.Text");
            // 
            // SlimZoomWindow
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(624, 444);
            this.Controls.Add(this.helpPanel);
            this.Controls.Add(this.infoStrip);
            this.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "SlimZoomWindow";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "slimZOOM";
            this.TopMost = true;
            this.infoStrip.ResumeLayout(false);
            this.infoStrip.PerformLayout();
            this.helpPanel.ResumeLayout(false);
            this.helpPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
