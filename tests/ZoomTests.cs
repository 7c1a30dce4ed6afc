/*
 * Drives the screen magnifier bound to Win+A by opening its window, sending keys and mouse events
 * through the Ui helpers' Call and Key, and reading private fields through Field. It reuses the
 * volume tests' binding manager so handlers can be looked up by key. Each test gets a fresh
 * provider and handler, and Dispose closes every open zoom window so none is left open for the
 * next test. Configuration is checked by saving through the Ui helpers and loading into a new
 * handler.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlneNex.SlimKeys.SlimZoom;
using Xunit;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    public class ZoomTests : IDisposable
    {
        private readonly VolumeTests.VolumeTestManager m_manager = new VolumeTests.VolumeTestManager();
        private readonly SlimZoomProvider m_provider;
        private readonly SlimZoomHandler m_handler;

        public ZoomTests()
        {
            m_provider = new SlimZoomProvider(m_manager);
            m_provider.Setup(false);
            // Setup(false) binds the default keys without the first-use page; the magnifier
            // handler is the one bound to Win+A.
            m_handler = (SlimZoomHandler)m_manager.Handler(Keys.A, Keys.LWin);
        }

        public void Dispose()
        {
            foreach (SlimZoomWindow window in Application.OpenForms.OfType<SlimZoomWindow>().ToArray())
                window.Close();
        }

        private SlimZoomWindow Open()
        {
            m_handler.OnHotKeyPressed(null, null);
            // Single throws unless exactly one zoom window is open, so each test opens at most one
            // at a time.
            return Application.OpenForms.OfType<SlimZoomWindow>().Single();
        }

        /// <summary>
        /// Sends a press and then a move, without a release; callers send OnMouseUp when needed.
        /// The optional callback runs between the two, while the button counts as held.
        /// </summary>
        private static void Drag(Control window, Point from, Point to, Action<Control> pressed = null)
        {
            Call(window, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            if (pressed != null)
                pressed(window);
            Call(window, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
        }

        [Fact]
        public void WinAOpensTheMagnifierThatZoomsPansAndCloses()
        {
            SlimZoomWindow window = Open();
            // Opening captures an image the size of the primary screen, which the handler holds
            // until the window closes.
            Assert.Equal(Screen.PrimaryScreen.Bounds.Size, m_handler.Image.Size);
            Assert.True(window.TopMost);
            Key(window, Keys.Add);
            Assert.Equal(6f, m_handler.ZoomLevel);
            // A wheel delta of -240, two notches, lowers the zoom from 6 to 2.
            Call(window, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -240));
            Assert.Equal(2f, m_handler.ZoomLevel);
            m_handler.Origin = new Point(100, 100);
            Key(window, Keys.Right);
            Key(window, Keys.Down);
            // Each arrow key moves the origin 16 pixels here: 100 to 116 on both axes.
            Assert.Equal(new Point(116, 116), m_handler.Origin);
            // Dragging moves the view against the mouse, scaled by the zoom: the mouse moves (-40,
            // -20), which at zoom 2 adds (20, 10) to (116, 116), giving (136, 126).
            Drag(window, new Point(80, 80), new Point(40, 60));
            Call(window, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 40, 60, 0));
            Assert.Equal(new Point(136, 126), m_handler.Origin);
            Key(window, Keys.Home);
            Assert.Equal(Point.Empty, m_handler.Origin);
            Key(window, Keys.T);
            Assert.True(Field<Timer>(window, "updateTimer").Enabled);
            // Escape disposes the window and releases the captured image, and the next line checks
            // the window can open again.
            Key(window, Keys.Escape);
            Assert.True(window.IsDisposed);
            Assert.Null(m_handler.Image);
            Open();
        }

        [Fact]
        public void DrawModeDrawsShapesAndTheEllipseIsDrawn()
        {
            SlimZoomWindow window = Open();
            m_handler.ZoomLevelIndex = 1;
            m_handler.Origin = Point.Empty;
            Key(window, Keys.D);
            Assert.Equal(MouseMoveMode.Draw, m_handler.MouseMode);
            Key(window, Keys.H);
            Assert.Equal(1, m_handler.DrawWidth);
            // The callback sets the private drawing action to the ellipse after the press, so the
            // drag draws an ellipse from (10, 10) to (50, 40).
            Drag(window, new Point(10, 10), new Point(50, 40), w => w.GetType().GetField("m_drawingAction", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w, DrawingAction.Ovale));
            Bitmap drawing = Field<Bitmap>(window, "m_drawingImage");
            // The box corner stays transparent, while (30, 10), the top middle of the box, is
            // painted. The size label counts both ends: 50 - 10 + 1 = 41 and 40 - 10 + 1 = 31.
            Assert.Equal(0, drawing.GetPixel(10, 10).A);
            Assert.NotEqual(0, drawing.GetPixel(30, 10).A);
            Assert.Equal("Size: 41 x 31", Field<ToolStripStatusLabel>(window, "sizeStatusLabel").Text);
            Call(window, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 50, 40, 0));
            // Releasing the button stores the drawing in m_drawnImage, and C then clears it.
            Assert.NotNull(Field<Image>(window, "m_drawnImage"));
            Key(window, Keys.C);
            Assert.Null(Field<Image>(window, "m_drawnImage"));
            Call(window, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 200, 200, 0));
            Assert.NotEqual(0, Field<Bitmap>(window, "m_drawingImage").GetPixel(0, 0).A);
            Key(window, Keys.O);
            Assert.Equal(Color.Green, m_handler.DrawColor);
        }

        [Fact]
        public void GridInfoBarHelpPanelAndLiveUpdateToggle()
        {
            SlimZoomWindow window = Open();
            // G switches the mode to Grid, then to ForceGrid, then back to Grid; only Grid mode
            // adds the grid sentence to the description.
            Key(window, Keys.G);
            Assert.Equal(GridMode.Grid, m_handler.GridMode);
            Assert.Contains("Grids will be drawn", m_handler.Description);
            Key(window, Keys.G);
            Assert.Equal(GridMode.ForceGrid, m_handler.GridMode);
            Assert.DoesNotContain("Grids", m_handler.Description);
            Key(window, Keys.G);
            Assert.Equal(GridMode.Grid, m_handler.GridMode);

            m_handler.ZoomLevelIndex = 2;
            m_handler.Origin = new Point(20, 30);
            Call(window, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 6, 0));
            // Screen position is origin plus window position divided by the zoom: 20 + 10 / 2 = 25
            // and 30 + 6 / 2 = 33.
            Assert.Equal("Position: 25, 33", Field<ToolStripStatusLabel>(window, "positionStatusLabel").Text);
            Assert.StartsWith("Color: #", Field<ToolStripStatusLabel>(window, "colorStatusLabel").Text);

            Key(window, Keys.I);
            Assert.False(Field<StatusStrip>(window, "infoStrip").Visible);
            Key(window, Keys.F1);
            Assert.False(Field<Panel>(window, "helpPanel").Visible);
            Assert.Contains("Ctrl+Alt: ellipse", Field<Label>(window, "helpLabel").Text);
            // L turns live update on, which also runs the update timer.
            Key(window, Keys.L);
            Assert.True(m_handler.LiveUpdate);
            Assert.True(Field<Timer>(window, "updateTimer").Enabled);
        }

        [Fact]
        public void WindowAndOptionsAreKeptAndTheEditorPicksTheTargetScreen()
        {
            SlimZoomWindow window = Open();
            window.Bounds = new Rectangle(40, 50, 300, 200);
            Key(window, Keys.Add);
            Key(window, Keys.I);
            // Closing records the window's location and size in the handler, and these are saved
            // with its other settings.
            window.Close();
            Assert.Equal(new Point(40, 50), m_handler.LastLocation);
            Assert.Equal(new Size(300, 200), m_handler.LastSize);

            IWindowsFormsEditor editor = m_handler;
            using (Control control = editor.GetPropertyEditor())
            {
                ((CheckBox)control.Controls.Find("fullScreenCheckBox", true)[0]).Checked = true;
                ComboBox screens = (ComboBox)control.Controls.Find("targetScreenComboBox", true)[0];
                // The target screen list holds one entry per screen index, starting at "0",
                // followed by "All".
                Assert.Equal("0", screens.Items[0]);
                Assert.Equal("All", screens.Items[screens.Items.Count - 1]);
                screens.SelectedIndex = screens.Items.Count - 1;
                editor.ApplyPropertyEditor(control);
            }
            Assert.Equal(SlimZoomHandler.TargetScreenAll, m_handler.TargetScreen);

            SlimZoomHandler loaded = new SlimZoomHandler(m_provider);
            loaded.LoadConfiguration(Save(m_handler.SaveConfiguration));
            Assert.Equal(new object[] { 4, new Point(40, 50), new Size(300, 200), false, -1 },
                new object[] { loaded.ZoomLevelIndex, loaded.LastLocation, loaded.LastSize, loaded.ShowInfo, loaded.TargetScreen });

            window = Open();
            // In full screen with all screens chosen, the reopened window covers GetFullBounds.
            Assert.Equal(SlimZoomHandler.GetFullBounds(), window.Bounds);
        }

        [Fact]
        public void HelpPagesShowTheGettingStartedAndFirstUseBodies()
        {
            string shown = null;
            // Records each form's title and the text of its nested controls, then closes the form
            // so Run can return.
            Action<HtmlForm> close = form =>
            {
                shown += form.Text + ":" + string.Join(" ", form.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).Select(c => c.Text)) + "|";
                form.Close();
            };
            Run(() => Assert.True(m_handler.ShowHelp(null)), When(close));
            // The provider returns false for a topic it does not know and shows no form.
            Assert.False(m_provider.ShowHelp("other"));
            Run(() => Assert.True(m_provider.Setup(true)), When(close));
            // Both pages must appear in this order, and each must mention Win+A.
            Assert.Matches("^Getting started:.*Win\\+A.*\\|First-time use:.*Win\\+A.*\\|$", shown);
        }

        [Fact]
        public void ZoomLevelsAreClampedAndTargetScreenCycles()
        {
            // Out-of-range indexes are clamped: -3 gives the lowest zoom, 0.5, and 42 gives the
            // highest, 32, which the description shows as 3200%.
            m_handler.ZoomLevelIndex = -3;
            Assert.Equal(0.5f, m_handler.ZoomLevel);
            m_handler.ZoomLevelIndex = 42;
            Assert.Equal(32f, m_handler.ZoomLevel);
            Assert.StartsWith("This utility magnifies a certain area of the screen  by 3200%.", m_handler.Description);

            Assert.Equal(SlimZoomHandler.TargetScreenNone, m_handler.TargetScreen);
            // The target moves from none to screen 0, then through each further screen, then to
            // all, then back to none; the loop runs once fewer than the screen count to reach the
            // last screen.
            m_handler.ToggleTargetScreen();
            Assert.Equal(0, m_handler.TargetScreen);
            for (int i = 1; i < Screen.AllScreens.Length; i++)
                m_handler.ToggleTargetScreen();
            m_handler.ToggleTargetScreen();
            Assert.Equal(SlimZoomHandler.TargetScreenAll, m_handler.TargetScreen);
            m_handler.ToggleTargetScreen();
            Assert.Equal(SlimZoomHandler.TargetScreenNone, m_handler.TargetScreen);
        }
    }
}
