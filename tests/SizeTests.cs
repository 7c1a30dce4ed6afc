/*
 * Tests the window-sizing handler against real X windows through the User32 wrappers.
 * SizeTestManager pumps messages, shows borderless forms at a known rectangle, finds a form's X
 * window by caption, reads and places window rectangles, and sets X input focus. Each SizeTests
 * instance runs Setup(false) on a fresh provider. Key fetches the handler bound to a key
 * combination and aims it at one form by caption. Press first puts that form back at Start, so
 * every expected rectangle starts from the same origin. The GetDestination tests use no window and
 * check the arithmetic against the primary screen's working area.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys.SlimSize;
using AlneNex.Win32;
using Xunit;
using static AlneNex.SlimKeys.Tests.SizeTestManager;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    /// <summary>A manager keeping the keys Setup adds, and X helpers for the window tests.</summary>
    internal class SizeTestManager : BindingManager
    {
        /// <summary>
        /// ms / 20 rounds of DoEvents, each followed by 20 ms of sleep: 200 gives 10 rounds, and
        /// anything below 20 gives none.
        /// </summary>
        public static void Pump(int ms = 200)
        {
            for (int i = 0; i < ms / 20; i++, Thread.Sleep(20))
                Application.DoEvents();
        }

        /// <summary>A borderless form shown at (100, 100, 300, 200).</summary>
        public static Form Window(string caption)
        {
            // Manual start position so Bounds is used as given; with no border the rectangle read
            // back stays 300×200.
            Form form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 100, 300, 200) };
            form.Show();
            Pump();
            return form;
        }

        /// <summary>The form's top-level X window.</summary>
        public static IntPtr Hwnd(Form form)
        {
            // Found by caption, so open test forms need unique captions; the tests use distinct
            // "size-job" names.
            return User32.FindWindow(null, form.Text);
        }

        public static Rectangle Rect(IntPtr hWnd)
        {
            RECT r;
            User32.GetWindowRect(hWnd, out r);
            return Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom);
        }

        public static void Place(IntPtr hWnd, Rectangle r)
        {
            // SWP_NOZORDER moves and sizes without changing the stacking order; the pump lets the
            // change settle.
            User32.SetWindowPos(hWnd, IntPtr.Zero, r.X, r.Y, r.Width, r.Height, SetWindowPosFlags.SWP_NOZORDER);
            Pump(100);
        }

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
        [DllImport("libX11.so.6")] private static extern int XSync(IntPtr display, bool discard);
        /// <summary>
        /// Opened on first use and kept open for the life of the process.
        /// </summary>
        private static IntPtr s_display;

        /// <summary>Gives the X input focus to a window, as a click would (there is no window manager).</summary>
        public static void Focus(IntPtr hWnd)
        {
            if (s_display == IntPtr.Zero)
                s_display = XOpenDisplay(IntPtr.Zero);
            XSetInputFocus(s_display, hWnd, 2, IntPtr.Zero);
            // XSync returns once the server has handled the focus request.
            XSync(s_display, false);
        }
    }

    public class SizeTests
    {
        private readonly SizeTestManager m_manager = new SizeTestManager();
        private readonly SlimSizeHotKeyHandlerProvider m_provider;
        private static readonly Rectangle Area = Screen.PrimaryScreen.WorkingArea;
        private static readonly Rectangle Start = new Rectangle(100, 100, 300, 200);
        /// <summary>
        /// Start's 300×200 size centred in the working area: an area of 1920×1040 at (0, 0) gives
        /// (810, 420).
        /// </summary>
        private static readonly Rectangle Centred = new Rectangle(Area.X + (Area.Width - 300) / 2, Area.Y + (Area.Height - 200) / 2, 300, 200);

        public SizeTests()
        {
            m_provider = new SlimSizeHotKeyHandlerProvider(m_manager);
            // Adds the standard key bindings to m_manager, where Key looks them up.
            m_provider.Setup(false);
        }

        /// <summary>The handler Setup gave the key, aimed at a window by caption.</summary>
        private SlimSizeHotKeyHandler Key(Keys key, Keys modifiers, Form form)
        {
            SlimSizeHotKeyHandler handler = (SlimSizeHotKeyHandler)m_manager.Handler(key, modifiers);
            handler.WindowSelection = WindowSelection.WindowByCaption;
            handler.WindowText = form.Text;
            return handler;
        }

        private Rectangle Press(Keys key, Keys modifiers, Form form)
        {
            Place(Hwnd(form), Start);
            Key(key, modifiers, form).OnHotKeyPressed(null, null);
            Pump(100);
            return Rect(Hwnd(form));
        }

        [Fact]
        public void SetupWithoutHelpReportsSuccess()
        {
            Assert.True(new SlimSizeHotKeyHandlerProvider(new SizeTestManager()).Setup(false));
        }

        [Fact]
        public void KeysPutTheWindowInHalvesQuartersFullAndGrowItAroundItsCentre()
        {
            using (Form form = Window("size-job1"))
            {
                Keys cw = Keys.Control | Keys.LWin;
                // Half the working area; integer division rounds an odd size down.
                int w = Area.Width / 2, h = Area.Height / 2;
                Assert.Equal(new Rectangle(Area.X, Area.Y, w, Area.Height), Press(Keys.NumPad4, cw, form));
                // Right half: its left edge is Area.Right - w, so an odd width still ends flush at
                // the right edge.
                Assert.Equal(new Rectangle(Area.Right - w, Area.Y, w, Area.Height), Press(Keys.NumPad6, cw, form));
                Assert.Equal(new Rectangle(Area.X, Area.Bottom - h, w, h), Press(Keys.NumPad1, cw, form));
                Assert.Equal(Area, Press(Keys.NumPad5, cw, form));
                // Without Control the window keeps its 300×200 size and only moves to the right
                // edge, vertically centred.
                Assert.Equal(new Rectangle(Area.Right - 300, Area.Y + (Area.Height - 200) / 2, 300, 200), Press(Keys.NumPad6, Keys.LWin, form));
                // Grows 10% around the centre: 300×200 becomes 330×220, with left 100 - 15 = 85
                // and top 100 - 10 = 90.
                Assert.Equal(new Rectangle(85, 90, 330, 220), Press(Keys.PageUp, cw, form));
            }
        }

        [Fact]
        public void KeysMaximizeCentreOnNextScreenStackAndSetOpacity()
        {
            using (Form form = Window("size-job2"))
            using (Form other = Window("size-job2-other"))
            {
                IntPtr hWnd = Hwnd(form), otherWnd = Hwnd(other);
                // Maximizing uses the full screen bounds, not the working area.
                Assert.Equal(Screen.PrimaryScreen.Bounds, Press(Keys.Up, Keys.LWin, form));
                Assert.Equal(Centred, Press(Keys.Right, Keys.LWin, form));

                // Raises the other window to the top, then walks the windows below the form; true
                // means the other window is still beneath it, so the form stays above.
                Func<bool> onTopAfterRaisingOther = delegate
                {
                    User32.SetWindowPos(otherWnd, Constants.HWND_TOP, 0, 0, 0, 0, SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOSIZE);
                    for (IntPtr below = User32.GetWindow(hWnd, GetWindowCommands.GW_HWNDNEXT); below != IntPtr.Zero; below = User32.GetWindow(below, GetWindowCommands.GW_HWNDNEXT))
                        if (below == otherWnd)
                            return true;
                    return false;
                };
                // Add makes the form stay on top; Subtract takes that back, so raising the other
                // window then covers it.
                Key(Keys.Add, Keys.LWin, form).OnHotKeyPressed(null, null);
                Assert.True(onTopAfterRaisingOther());
                Key(Keys.Subtract, Keys.LWin, form).OnHotKeyPressed(null, null);
                Assert.False(onTopAfterRaisingOther());

                byte alpha;
                LWA flags;
                // Divide makes the window layered with alpha 64, and Multiply restores 255.
                Key(Keys.Divide, Keys.LWin, form).OnHotKeyPressed(null, null);
                Assert.True(User32.GetLayeredWindowAttributes_Alpha(hWnd, IntPtr.Zero, out alpha, out flags));
                Assert.Equal(64, alpha);
                Key(Keys.Multiply, Keys.LWin, form).OnHotKeyPressed(null, null);
                User32.GetLayeredWindowAttributes_Alpha(hWnd, IntPtr.Zero, out alpha, out flags);
                Assert.Equal(255, alpha);
            }
        }

        [Fact]
        public void ConfiguredCaptionKeyActsOnThatWindowNotTheFocusedOne()
        {
            using (Form focused = Window("size-job3-focused"))
            using (Form named = Window("size-job3-named"))
            {
                IntPtr focusedWnd = Hwnd(focused), namedWnd = Hwnd(named);
                Focus(focusedWnd);
                HotKeyHandler handler = m_provider.CreateInstance();
                // Loaded from XML instead of Setup: target the window by caption and move it to
                // the top-left.
                handler.LoadConfiguration(Xml("<Handler><WindowSelection>WindowByCaption</WindowSelection><WindowText>size-job3-named</WindowText><MoveWindow>true</MoveWindow><RelativePosition>TopLeft</RelativePosition></Handler>"));
                Assert.Equal("Window titled 'size-job3-named': Its position to... Top-Left", handler.Description);
                // Focus is checked on the other window, so the move below cannot come from the
                // active window.
                Assert.Equal(focusedWnd, User32.GetForegroundWindow());
                handler.OnHotKeyPressed(null, null);
                Pump(100);
                // The named window goes to the working area's top-left corner and keeps its size;
                // the focused window stays at Start.
                Assert.Equal(new Rectangle(Area.Location, Start.Size), Rect(namedWnd));
                Assert.Equal(Start, Rect(focusedWnd));
            }
        }

        [Fact]
        public void EditorPreviewsLiveAppliesAndCancels()
        {
            SlimSizeHotKeyHandler handler = (SlimSizeHotKeyHandler)m_manager.Handler(Keys.NumPad4, Keys.Control | Keys.LWin);
            IWindowsFormsEditor editable = handler;
            Rectangle preview = Rectangle.Empty;
            // Cancels first, then applies, so the second round starts from the unchanged
            // MiddleLeft.
            foreach (bool apply in new[] { false, true })
            {
                using (Form dialog = new Form { StartPosition = FormStartPosition.Manual, Bounds = Start })
                {
                    Control editor = editable.GetPropertyEditor();
                    dialog.Controls.Add(editor);
                    dialog.Shown += delegate
                    {
                        ((ComboBox)editor.Controls["RelativePositionCombo"]).SelectedValue = ContentAlignment.TopRight;
                        Pump(100);
                        preview = Application.OpenForms.OfType<CueForm>().Single().Bounds;
                        if (apply)
                            editable.ApplyPropertyEditor(editor);
                        else
                            editable.CancelPropertyEditor(editor);
                        dialog.Close();
                    };
                    dialog.ShowDialog();
                }
                Assert.Equal(new Rectangle(Area.Right - Area.Width / 2, Area.Y, Area.Width / 2, Area.Height), preview);
                // Cancel keeps MiddleLeft; only apply stores TopRight.
                Assert.Equal(apply ? ContentAlignment.TopRight : ContentAlignment.MiddleLeft, handler.RelativePosition);
            }
            // No preview form is left open after either ending.
            Assert.Empty(Application.OpenForms.OfType<CueForm>());
        }

        [Fact]
        public void EditorWithoutAHandlerLoadsItsDefaultsAndPreviews()
        {
            SlimSizeHotKeyHandler handler = new SlimSizeHotKeyHandler(m_provider);
            int cues = 0;
            using (Form dialog = new Form { StartPosition = FormStartPosition.Manual, Bounds = Start })
            using (SlimSizeHotKeyHandlerPropertyEditor editor = new SlimSizeHotKeyHandlerPropertyEditor())
            {
                dialog.Controls.Add(editor);
                dialog.Shown += delegate
                {
                    // The editor shows one preview even with no handler loaded.
                    cues = Application.OpenForms.OfType<CueForm>().Count();
                    dialog.Close();
                };
                dialog.ShowDialog();
                editor.ApplyChanges(handler);
            }
            Assert.Equal(1, cues);
            // Applying the untouched editor writes its defaults: centred, with width set to
            // Increment.
            Assert.Equal(ContentAlignment.MiddleCenter, handler.RelativePosition);
            Assert.Equal(ChangeMode.Increment, handler.WidthMode);
        }

        private static SlimSizeHotKeyHandler Sized(Units units, ChangeMode mode, int width, int height)
        {
            return new SlimSizeHotKeyHandler(null, WindowSelection.ActiveWindow, "", units, true, ContentAlignment.TopLeft, 0, 0, -2, mode, width, mode, height, false, false, FormWindowState.Normal);
        }

        [Fact]
        public void DestinationAlignsEachWayInsideTheWorkingArea()
        {
            SlimSizeHotKeyHandler handler = Sized(Units.Pixels, ChangeMode.SetToSpecific, 200, 100);
            // The three column lefts and three row tops a 200×100 window can take inside the
            // working area.
            int l = Area.X, c = Area.X + (Area.Width - 200) / 2, r = Area.Right - 200, t = Area.Y, m = Area.Y + (Area.Height - 100) / 2, b = Area.Bottom - 100;
            int[] xs = { l, c, r }, ys = { t, m, b };
            for (int i = 0; i < 9; i++)
            {
                // i / 3 picks the row and i % 3 the column; the bit is 1 << (row × 4 + column).
                // For example, i = 4 gives 1 << 5 = 32, MiddleCenter, and i = 6 gives 256,
                // BottomLeft.
                handler.RelativePosition = (ContentAlignment)(1 << (i / 3 * 4 + i % 3));
                Assert.Equal(new Rectangle(xs[i % 3], ys[i / 3], 200, 100), handler.GetDestination(Start));
            }
            // Offsets are added; in percent they are parts of the working area. Invert mirrors the horizontal axis.
            handler.RelativePosition = ContentAlignment.TopLeft;
            handler.XOffset = 10;
            handler.YOffset = 20;
            Assert.Equal(new Point(l + 10, t + 20), handler.GetDestination(Start).Location);
            handler.InvertDestination = true;
            // Inverting mirrors the position horizontally: right-aligned, then 10 to the left.
            Assert.Equal(new Point(r - 10, t + 20), handler.GetDestination(Start).Location);
            handler.InvertDestination = false;
            handler.Units = Units.Percent;
            handler.Width = 25;
            handler.Height = 0;
            // In percent, offsets of 10 and 20 become a tenth and a fifth of the working area,
            // width 25 becomes a quarter, and a height of 0 gives the full height.
            Assert.Equal(new Rectangle(l + Area.Width / 10, t + Area.Height / 5, Area.Width / 4, Area.Height), handler.GetDestination(Start));
        }

        [Fact]
        public void DestinationResizesAroundTheAnchorByIncrementsWithAMinimumAndChoosesTheScreen()
        {
            SlimSizeHotKeyHandler handler = Sized(Units.Pixels, ChangeMode.Increment, 50, -1000);
            handler.MoveWindow = false;
            handler.RelativePosition = ContentAlignment.BottomRight;
            // With the bottom-right corner fixed at (400, 300), width 300 + 50 puts the left edge
            // at 50, and height 200 - 1000 stops at 1, putting the top at 299.
            Assert.Equal(Rectangle.FromLTRB(50, 299, 400, 300), handler.GetDestination(Start));
            handler.Units = Units.Percent;
            handler.Height = 10;
            // The window is now 450 wide and 220 high, 150 and 20 more than Start's 300×200, with
            // the bottom-right corner still at (400, 300).
            Assert.Equal(Rectangle.FromLTRB(-50, 80, 400, 300), handler.GetDestination(Start));
            handler.WidthMode = handler.HeightMode = ChangeMode.DoNotChange;
            // With both modes set to DoNotChange and no move, the destination is Start itself.
            Assert.Equal(Start, handler.GetDestination(Start));
            // -1 (the next screen, the only one here), a screen number, or a number out of range: centred on that screen.
            foreach (int screen in new[] { -1, 0, 7 })
            {
                handler.ScreenID = screen;
                Assert.Equal(Centred, handler.GetDestination(Start));
            }
        }

        [Fact]
        public void HandlerConfigurationRoundTrips()
        {
            SlimSizeHotKeyHandler saved = new SlimSizeHotKeyHandler(m_provider, WindowSelection.WindowByClassName, "XClock", Units.Percent, true, ContentAlignment.BottomCenter, -5, 7, 0,
                ChangeMode.Increment, -10, ChangeMode.SetToSpecific, 40, true, true, FormWindowState.Minimized, true, 64, true, WindowOrder.Back);
            saved.CustomDescription = "mine";
            // Every constructor setting plus the custom description goes through one save.
            XmlNode node = Save(saved.SaveConfiguration);
            HotKeyHandler loaded = m_provider.CreateInstance();
            Assert.True(loaded.LoadConfiguration(node));
            // The reloaded handler saves identical XML, so no setting is lost or changed.
            Assert.Equal(node.OuterXml, Save(loaded.SaveConfiguration).OuterXml);
            Assert.Equal(19 + 1, node.ChildNodes.Count);
        }
    }
}
