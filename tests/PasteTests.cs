/*
 * Drives the paste hot-key handler on a live X display: each test sets or clears the clipboard,
 * invokes the handler registered for V with the Windows key, pumps the message loop and reads what
 * arrived in a text box of this process. The constructor builds the provider and its handler, then
 * shows the window and sets the root window's _NET_ACTIVE_WINDOW to the form's handle so typed
 * keys land in it. XKey fakes physical key presses through XTest, which lets a test hold a key
 * down while the handler runs. PasteManager's one-shot OnAlert callback lets a test re-enter the
 * handler from inside an alert.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AlneNex.SlimKeys.SlimPaste;
using Xunit;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    public class PasteTests : IDisposable
    {
        /// <summary>
        /// Xlib and XTest bindings; keysyms, atoms and window handles all travel as IntPtr-sized
        /// values.
        /// </summary>
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int count);
        [DllImport("libX11.so.6")] private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, IntPtr delay);

        /// <summary>
        /// X keysyms, turned into the server's keycodes by XKeysymToKeycode before each fake event.
        /// </summary>
        private const int SuperL = 0xffeb, ControlR = 0xffe4;

        /// <summary>Presses or releases a key on the X server, as the user's keyboard would.</summary>
        private static void XKey(int keysym, bool press)
        {
            // Each call opens and closes its own connection, so no display handle is kept between
            // tests.
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            XTestFakeKeyEvent(display, XKeysymToKeycode(display, new IntPtr(keysym)), press, IntPtr.Zero);
            // Sends the queued fake event to the server before the connection closes; the zero
            // delay makes it take effect at once.
            XFlush(display);
            XCloseDisplay(display);
        }

        /// <summary>
        /// Runs a test-supplied callback once, after the base alert handling. The field is cleared
        /// before the call, so an alert raised inside the callback does not run it again.
        /// </summary>
        private class PasteManager : GrabManager
        {
            public Action OnAlert;
            public override void DisplayAlert(string title, string message)
            {
                base.DisplayAlert(title, message);
                Action onAlert = OnAlert;
                OnAlert = null;
                if (onAlert != null) onAlert();
            }
        }

        private readonly PasteManager m_manager = new PasteManager();
        private readonly SlimPasteHotKeyHandlerProvider m_provider;
        private readonly HotKeyHandler m_handler;
        private readonly Form m_window = new Form();
        /// <summary>
        /// Multiline, so each Enter the handler types becomes a separate entry in Lines.
        /// </summary>
        private readonly TextBox m_box = new TextBox { Multiline = true, Dock = DockStyle.Fill };

        /// <summary>
        /// A window of this process with a focused text box, made the active window the way a
        /// window manager does (SendKeys on Mono types into this process's active window).
        /// </summary>
        public PasteTests()
        {
            m_provider = new SlimPasteHotKeyHandlerProvider(m_manager);
            m_handler = m_provider.CreateInstance();
            m_window.Controls.Add(m_box);
            m_window.Show();
            // On Mono the form's Handle is its X window, which is what the property write below
            // stores.
            IntPtr display = XOpenDisplay(IntPtr.Zero), handle = m_window.Handle;
            // One 32-bit item of type WINDOW; handle is passed by ref as the one-element buffer
            // XChangeProperty reads.
            XChangeProperty(display, XDefaultRootWindow(display), XInternAtom(display, "_NET_ACTIVE_WINDOW", false), XInternAtom(display, "WINDOW", false), 32, 0, ref handle, 1);
            XCloseDisplay(display);
            // Pumps events for about 250 ms (5 × 50 ms) before the text box takes focus.
            for (int i = 0; i < 5; i++) { Application.DoEvents(); Thread.Sleep(50); }
            m_box.Focus();
        }

        public void Dispose()
        {
            m_window.Dispose();
        }

        /// <summary>
        /// Puts text on the clipboard, or clears it for null, then calls the handler as if V plus
        /// modifiers had been pressed. It then pumps about 250 ms and returns the box's text.
        /// </summary>
        private string Paste(string clipboard, Keys modifiers = Keys.LWin)
        {
            if (clipboard == null) Clipboard.Clear(); else Clipboard.SetText(clipboard);
            m_handler.OnHotKeyPressed(m_manager, new HotKeyEventArgs(new TestHotKey(Keys.V, modifiers)));
            for (int i = 0; i < 5; i++) { Application.DoEvents(); Thread.Sleep(50); }
            return m_box.Text;
        }

        [Fact]
        public void WinVTypesTheClipboardIntoTheFocusedWindow()
        {
            // Setup without help adds exactly one hot key; the next lines read it back from the
            // manager.
            Assert.False(m_provider.Setup(false));
            TestHotKey hotKey = (TestHotKey)m_manager.HotKeys.Single().Key;
            Assert.Equal(Keys.V, hotKey.Key);
            Assert.Equal(Keys.LWin, hotKey.Modifiers);
            // Mixed CRLF and LF endings must both end up as separate lines.
            Clipboard.SetText("first line\r\nsecond\nthird");
            // Uses the handler stored with the hot key in the manager, not m_handler, so the
            // registration itself is tested.
            m_manager.HotKeys.Single().Value.OnHotKeyPressed(m_manager, new HotKeyEventArgs(hotKey));
            for (int i = 0; i < 5; i++) { Application.DoEvents(); Thread.Sleep(50); }
            Assert.Equal(new[] { "first line", "second", "third" }, m_box.Lines);
            Assert.Empty(m_manager.Alerts);
        }

        [Fact]
        public void AHeldKeyShowsTheTimeoutAndTypesNothing()
        {
            // Super_L is held while the handler starts, so it gives up with the alert checked
            // below and types nothing.
            XKey(SuperL, true);
            try
            {
                Assert.Equal("", Paste("text"));
            }
            finally
            {
                // Released in finally so a failed assertion cannot leave the key down for later
                // tests.
                XKey(SuperL, false);
            }
            Assert.Equal(new[] { "Cannot complete the request.: Keyboard activity will suspend slimPASTE. Make sure you are not holding any keys down." }, m_manager.Alerts);
        }

        [Fact]
        public void EmptyClipboardDoesNothingAndHelpPagesShow()
        {
            XKey(SuperL, true);
            try
            {
                // Even with Super_L held no alert is recorded, so an empty clipboard ends the
                // handler before any key check.
                Assert.Equal("", Paste(null));
            }
            finally
            {
                XKey(SuperL, false);
            }
            Assert.Empty(m_manager.Alerts);

            string[] titles = new string[2];
            // Help through the handler's IHelpProvider opens an HtmlForm, whose title is stored
            // before it is closed; an unknown topic on the provider returns false.
            Run(() => Assert.True(((IHelpProvider)m_handler).ShowHelp("")), When<HtmlForm>(form => { titles[0] = form.Text; form.Close(); }));
            Assert.False(m_provider.ShowHelp("other"));
            Run(() => Assert.True(m_provider.Setup(true)), When<HtmlForm>(form => { titles[1] = form.Text; form.Close(); }));
            Assert.Equal(new[] { "slimPASTE Help", "Welcome!" }, titles);
        }

        [Fact]
        public void EverySpecialCharacterIsEscapedAndCrLfIsOneEnter()
        {
            // Mono's SendKeys knows no {(}, {[} or {{} and names the whole string it was given;
            // starting with one, it queues no keys before it stops.
            Paste("(a%)+[]^{}~\r\nb\rc\nd\n");
            // In the reported string each of ( ) % + [ ] ^ { } ~ is wrapped in braces, and
            // "\r\nb\rc\nd\n" became "~b~c~d~": CRLF counts as one Enter, and a lone CR or LF each
            // counts as one.
            Assert.Equal(new[] { "An error occurred: SendKeys string {0} is not valid.\nParameter name: {(}a{%}{)}{+}{[}{]}{^}{{}{}}{~}~b~c~d~" }, m_manager.Alerts);
        }

        [Fact]
        public void APressWhilePastingIsIgnored()
        {
            // When the held key produces the alert, the callback pastes again; that nested press
            // must add no second alert and type nothing.
            m_manager.OnAlert = () => Paste("again");
            XKey(SuperL, true);
            try
            {
                Paste("text");
            }
            finally
            {
                XKey(SuperL, false);
            }
            Assert.Single(m_manager.Alerts);
            Assert.Equal("", m_box.Text);
        }

        [Fact]
        public void TypingWaitsUntilTheHotKeysModifiersAreReleased()
        {
            // Control_R matches the Control modifier of the hot key passed below.
            XKey(ControlR, true);
            Stopwatch watch = Stopwatch.StartNew();
            // A pool thread releases the key after 600 ms while the main thread is blocked in the
            // handler.
            ThreadPool.QueueUserWorkItem(delegate { Thread.Sleep(600); XKey(ControlR, false); });
            Assert.Equal("typed", Paste("typed", Keys.LWin | Keys.Control));
            // At least 500 ms elapsed with no alert, so the handler waited for the release instead
            // of timing out.
            Assert.True(watch.ElapsedMilliseconds >= 500);
            Assert.Empty(m_manager.Alerts);
        }
    }
}
