/*
 * Drives the slimGRAB screen-grab feature end to end through its real forms. GrabManager captures
 * the hot key that the provider registers. Grab shows a known borderless window and simulates
 * Win+PrintScreen, and the test's action then keys, clicks and drags on the GrabSelectionForm
 * overlay. Copied and saved images are checked for size, format and pixel colour. Uploads go to a
 * local WebServices.Server that starts once for the whole class and writes into a new temporary
 * folder. Manager, provider and server are static and shared, so each test clears the clipboard or
 * alerts it reads before relying on them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys.SlimGrab;
using Xunit;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    /// <summary>A manager that keeps the hot keys the providers register (slimGRAB, slimPASTE).</summary>
    internal class GrabManager : TestManager
    {
        /// <summary>
        /// Every pair is appended, duplicates included, so a test finds the most recently
        /// registered key with Last().
        /// </summary>
        public List<KeyValuePair<HotKey, HotKeyHandler>> HotKeys = new List<KeyValuePair<HotKey, HotKeyHandler>>();
        /// <summary>
        /// Hands back a TestHotKey with the same key and modifiers; Grab builds another TestHotKey
        /// to simulate the press.
        /// </summary>
        public override HotKey CreateHotKey(Keys key, Keys modifiers) { return new TestHotKey(key, modifiers); }
        /// <summary>
        /// Only records the pair and reports success, whatever the silent flag says.
        /// </summary>
        public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler, bool silent)
        {
            HotKeys.Add(new KeyValuePair<HotKey, HotKeyHandler>(hotKey, handler));
            return true;
        }
    }

    public class GrabTests
    {
        /// <summary>
        /// Static initializers run in textual order. Manager must come before Provider, which is
        /// built on it, and Uploads before Server, whose StartServer reads it.
        /// </summary>
        private static readonly GrabManager Manager = new GrabManager();
        private static readonly SlimGrabHotKeyHandlerProvider Provider = new SlimGrabHotKeyHandlerProvider(Manager);
        /// <summary>
        /// A new GUID per run keeps earlier files out of the folder that uploads and saved images
        /// are read back from.
        /// </summary>
        private static readonly string Uploads = Path.Combine(Path.GetTempPath(), "grab-uploads-" + Guid.NewGuid().ToString("N"));
        private static readonly WebServices.Server Server = StartServer();

        private static WebServices.Server StartServer()
        {
            // The user and password here are the ones the credentials dialogs type in the upload
            // tests; the port comes from FreePort.
            WebServices.Server server = new WebServices.Server(new Dictionary<string, string> {
                { "port", FreePort().ToString() }, { "user", "alice" }, { "password", "secret" }, { "uploads", Uploads } });
            server.Start();
            return server;
        }

        /// <summary>Points the upload at the stand-in.</summary>
        private static void UseStandIn() => SetAppSetting("slimGRAB.TwitPicUploadUrl", Server.BaseAddress + "api/upload");

        /// <summary>Mono's Clipboard.GetImage gives nothing back; the image it serves is kept in XplatUIX11.</summary>
        private static Image ClipboardImage()
        {
            object data = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Clipboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Field reads image_source from the reflected clipboard object only when
            // Clipboard.GetImage returns null.
            return Clipboard.GetImage() ?? Field<Image>(data, "image_source");
        }

        /// <summary>
        /// Each call makes a new handler from the shared provider, so options changed in one test
        /// stay on that test's handler.
        /// </summary>
        private static SlimGrabHotKeyHandler NewHandler() => (SlimGrabHotKeyHandler)Provider.CreateInstance();

        /// <summary>
        /// Returns the ClientArea of the overlay's private m_currentArea, which the tests compare
        /// with screen rectangles such as target.Bounds.
        /// </summary>
        private static Rectangle Current(Form overlay) => Field<GrabArea>(overlay, "m_currentArea").ClientArea;

        private static bool TabTo(Form overlay, Rectangle area)
        {
            // Presses Tab at most 50 times until the wanted area is current; false means it was
            // never reached.
            for (int i = 0; i < 50 && Current(overlay) != area; i++) Key(overlay, Keys.Tab);
            return Current(overlay) == area;
        }

        /// <summary>
        /// Invokes the overlay's protected mouse handler by name, with one click and no wheel
        /// delta.
        /// </summary>
        private static void Mouse(Form overlay, string method, MouseButtons button, int x, int y) =>
            Call(overlay, method, new MouseEventArgs(button, 1, x, y, 0));

        private static void Drag(Form overlay, Rectangle area)
        {
            // Presses at the top-left and releases on the last pixel inside. For example,
            // Rectangle(20, 30, 40, 50) is dragged from (20, 30) to (59, 79) and comes back
            // unchanged, so the end pixel is included.
            Mouse(overlay, "OnMouseDown", MouseButtons.Left, area.Left, area.Top);
            Mouse(overlay, "OnMouseMove", MouseButtons.Left, area.Right - 1, area.Bottom - 1);
            Mouse(overlay, "OnMouseUp", MouseButtons.Left, area.Right - 1, area.Bottom - 1);
        }

        /// <summary>Shows the overlay through the handler with a borderless window to grab.</summary>
        private static void Grab(SlimGrabHotKeyHandler handler, Action<Form, Form> action)
        {
            // The window sits at (200, 150), 300 by 200, in one flat colour. The yellow 120 by 60
            // panel at (20, 30) inside it makes a child area at (220, 180) on screen.
            using (Form target = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual,
                Bounds = new Rectangle(200, 150, 300, 200), BackColor = Color.FromArgb(18, 52, 86) })
            {
                target.Controls.Add(new Panel { Bounds = new Rectangle(20, 30, 120, 60), BackColor = Color.Yellow });
                target.Show();
                // Pumps messages, waits and pumps again so the window is shown and painted before
                // the hot key grabs the screen.
                Application.DoEvents();
                System.Threading.Thread.Sleep(300);
                Application.DoEvents();
                // Simulates Win+PrintScreen on the handler; once the GrabSelectionForm appears,
                // the action gets the overlay together with the target window.
                Run(() => handler.OnHotKeyPressed(Manager, new HotKeyEventArgs(new TestHotKey(Keys.PrintScreen, Keys.LWin))),
                    When<GrabSelectionForm>(overlay => action(overlay, target)));
            }
        }

        private static Step SaveAs(int filterIndex, string file)
        {
            // filterIndex is 1-based over PNG, JPEG, Bitmap and GIF, and file goes into the other
            // plain combo box, the file name box.
            return When<Form>(f => f.Text == "Save the selection", dialog =>
            {
                // Comparing the exact type leaves out ComboBox subclasses, so only the dialog's
                // plain boxes are searched.
                ComboBox[] combos = dialog.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToArray();
                ComboBox filter = combos.First(c => c.Items.Count == 4);
                // Only the first word of each filter entry is compared, and this order fixes which
                // index means which format.
                Assert.Equal(new[] { "PNG", "JPEG", "Bitmap", "GIF" }, filter.Items.Cast<object>().Select(i => i.ToString().Split(' ')[0]));
                filter.SelectedIndex = filterIndex - 1;
                combos.First(c => c != filter).Text = file;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
            });
        }

        [Fact]
        public void WinPrintScreenOpensOverlayOverTheScreenWithKeyPanel()
        {
            // Setup(false) returns false here yet registers Win+PrintScreen, which the manager
            // recorded as its last hot key.
            Assert.False(Provider.Setup(false));
            KeyValuePair<HotKey, HotKeyHandler> entry = Manager.HotKeys.Last();
            Assert.Equal(Keys.PrintScreen, entry.Key.Key);
            Assert.Equal(Keys.LWin, entry.Key.Modifiers);
            Form shown = null;
            Grab((SlimGrabHotKeyHandler)entry.Value, (overlay, target) =>
            {
                shown = overlay;
                // The overlay covers the whole primary screen and starts with the whole screen as
                // the current area.
                Assert.Equal(Screen.PrimaryScreen.Bounds, overlay.Bounds);
                Assert.True(overlay.Controls["InfoPanel"].Visible);
                Assert.Equal(Screen.PrimaryScreen.Bounds, Current(overlay));
                Key(overlay, Keys.Escape);
            });
            // Escape closes the overlay with Cancel.
            Assert.Equal(DialogResult.Cancel, shown.DialogResult);
        }

        [Fact]
        public void TabNumpadAndMouseSelectWindowsChildrenAndAreas()
        {
            Grab(NewHandler(), (overlay, target) =>
            {
                // Tab walks the areas until it reaches the target window; Shift+Tab then leaves it
                // and Tab comes back to it.
                Assert.True(TabTo(overlay, target.Bounds));
                Key(overlay, Keys.Tab | Keys.Shift);
                Assert.NotEqual(target.Bounds, Current(overlay));
                Key(overlay, Keys.Tab);
                Assert.Equal(target.Bounds, Current(overlay));

                // Add moves into the window's children, where Tab reaches the panel at (200 + 20,
                // 150 + 30), 120 by 60; Subtract goes back up to the window.
                Key(overlay, Keys.Add);
                Assert.True(TabTo(overlay, new Rectangle(220, 180, 120, 60)));
                Key(overlay, Keys.Subtract);
                Assert.Equal(target.Bounds, Current(overlay));

                // Right clicks at (210, 160), inside the window but outside the panel, cycle
                // through the areas under the cursor: window, whole screen, window again.
                Mouse(overlay, "OnMouseDown", MouseButtons.Right, 210, 160);
                Assert.Equal(Screen.PrimaryScreen.Bounds, Current(overlay));
                Mouse(overlay, "OnMouseDown", MouseButtons.Right, 210, 160);
                Assert.Equal(target.Bounds, Current(overlay));

                // A left drag replaces the picked area with the dragged rectangle.
                Drag(overlay, new Rectangle(20, 30, 40, 50));
                Assert.Equal(new Rectangle(20, 30, 40, 50), Current(overlay));
                Key(overlay, Keys.Escape);
            });
        }

        [Fact]
        public void EnterCopiesAndCtrlSSavesWithAltAddingTheBorder()
        {
            // Cleared first so that an image left on the clipboard by another test can't pass the
            // check.
            Clipboard.Clear();
            Grab(NewHandler(), (overlay, target) =>
            {
                Assert.True(TabTo(overlay, target.Bounds));
                Key(overlay, Keys.Enter);
            });
            using (Bitmap copied = (Bitmap)ClipboardImage())
            {
                // The copy keeps the window's 300 by 200 size. Point (150, 10) lies outside the
                // yellow panel, so it has the window's background colour.
                Assert.Equal(new Size(300, 200), copied.Size);
                Assert.Equal(Color.FromArgb(18, 52, 86).ToArgb(), copied.GetPixel(150, 10).ToArgb());
            }

            string file = Path.Combine(Uploads, "saved");
            Directory.CreateDirectory(Uploads);
            Grab(NewHandler(), (overlay, target) =>
            {
                Assert.True(TabTo(overlay, target.Bounds));
                // Ctrl+Alt+S opens the save dialog; index 2 picks JPEG, and the bare name gets the
                // .jpg extension.
                Run(() => Key(overlay, Keys.S | Keys.Control | Keys.Alt), SaveAs(2, file));
            });
            using (Image saved = Image.FromFile(file + ".jpg"))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, saved.RawFormat.Guid);
                // With Alt a border is added: 300 by 200 becomes 316 by 216, 16 pixels more in
                // each direction.
                Assert.Equal(new Size(316, 216), saved.Size);
            }
        }

        [Fact]
        public void CtrlTPostsAfterTheCredentialsDialogAndCopiesTheUrl()
        {
            SlimGrabHotKeyHandler handler = NewHandler();
            Clipboard.Clear();
            Grab(handler, (overlay, target) =>
            {
                // The dragged 64 by 48 area is what Ctrl+T posts.
                Drag(overlay, new Rectangle(10, 20, 64, 48));
                UseStandIn();
                // The step checks that the password box is masked, types the server's user and
                // password, ticks remember and accepts.
                Run(() => Key(overlay, Keys.T | Keys.Control), When<CredentialsForm>(form =>
                {
                    TextBox password = (TextBox)form.Controls["passwordTextBox"];
                    Assert.True(password.UseSystemPasswordChar || password.PasswordChar != '\0');
                    form.Controls["userNameTextBox"].Text = "alice";
                    password.Text = "secret";
                    ((CheckBox)form.Controls["rememberPasswordCheckBox"]).Checked = true;
                    ((Button)form.AcceptButton).PerformClick();
                }));
            });
            // The posted image's URL lands on the clipboard, and its file name is the file the
            // server wrote into Uploads.
            string url = Clipboard.GetText();
            Assert.StartsWith(Server.BaseAddress + "media/", url);
            using (Image posted = Image.FromFile(Path.Combine(Uploads, Path.GetFileName(url))))
            {
                // The upload is a PNG at the dragged size, and ticking remember in the dialog also
                // set RememberPassword on the handler.
                Assert.Equal(ImageFormat.Png.Guid, posted.RawFormat.Guid);
                Assert.Equal(new Size(64, 48), posted.Size);
            }
            Assert.True(handler.RememberPassword);
        }

        [Fact]
        public void OptionsEditorAppliesAndHelpPagesShow()
        {
            SlimGrabHotKeyHandler handler = NewHandler();
            IWindowsFormsEditor editor = handler;
            // The editor control holds its own copy of the options: Cancel leaves the handler
            // unchanged, Apply copies every option across.
            SlimGrabHotKeyHandlerPropertyEditor control = (SlimGrabHotKeyHandlerPropertyEditor)editor.GetPropertyEditor();
            // The defaults are the TwitPic service, copy URL and open page on, and remember
            // password off.
            Assert.Equal("TwitPic", ((ComboBox)control.Controls["publishingServiceComboBox"]).Text);
            Assert.True(control.CopyUrlToClipboard && control.OpenWebPage && !control.RememberPassword);
            control.CopyUrlToClipboard = false;
            editor.CancelPropertyEditor(control);
            Assert.True(handler.CopyUrlToClipboard);
            control.RememberPassword = true;
            editor.ApplyPropertyEditor(control);
            Assert.False(handler.CopyUrlToClipboard);
            Assert.True(handler.RememberPassword);

            List<string> titles = new List<string>();
            // Records each help window's title, then closes the window.
            Action<HtmlForm> close = form => { titles.Add(form.Text); form.Close(); };
            // An empty topic shows the slimGRAB help page, an unknown topic shows nothing and
            // returns false, and Setup(true) shows the welcome page.
            Run(() => Assert.True(handler.ShowHelp("")), When(close));
            Assert.False(handler.ShowHelp("other"));
            Run(() => Assert.True(Provider.Setup(true)), When(close));
            Assert.Equal(new[] { "slimGRAB Help", "Welcome!" }, titles);
        }

        [Fact]
        public void OverlayCyclesWrapsRightClickCyclesUnderCursorAndDragsBackwards()
        {
            using (Bitmap image = new Bitmap(200, 100))
            using (MainGrabArea main = new MainGrabArea(image, new Rectangle(0, 0, 200, 100)))
            using (GrabSelectionForm overlay = new GrabSelectionForm())
            {
                // Builds the overlay by hand on a 200 by 100 image, so the order of the areas is
                // known: all, then a at (10, 10) and b at (30, 30), each 50 by 50 and overlapping.
                main.ChildGrabAreas.Add(new GrabArea(main, IntPtr.Zero, new Rectangle(0, 0, 200, 100)));
                main.ChildGrabAreas.Add(new GrabArea(main, IntPtr.Zero, new Rectangle(10, 10, 50, 50)));
                main.ChildGrabAreas.Add(new GrabArea(main, IntPtr.Zero, new Rectangle(30, 30, 50, 50)));
                List<Rectangle> seen = new List<Rectangle>();
                Run(() => overlay.ShowDialog(null, main), When<GrabSelectionForm>(form =>
                {
                    // Shift+Tab wraps back to the last area, b, and Tab wraps forward to all; Add
                    // and Subtract then leave all selected.
                    foreach (Keys key in new[] { Keys.Tab | Keys.Shift, Keys.Tab, Keys.Add, Keys.Subtract })
                    {
                        Key(form, key);
                        seen.Add(Current(form));
                    }
                    // Point (40, 40) lies in all, a and b, so three right clicks give a, b and all
                    // again; (5, 5) lies only in all, which stays current.
                    for (int i = 0; i < 3; i++)
                    {
                        Mouse(form, "OnMouseDown", MouseButtons.Right, 40, 40);
                        seen.Add(Current(form));
                    }
                    Mouse(form, "OnMouseDown", MouseButtons.Right, 5, 5);
                    seen.Add(Current(form));
                    // Dragging backwards from (100, 50) to (40, 80) gives the top-left (40, 50)
                    // with both ends included: width 100 - 40 + 1 = 61, height 80 - 50 + 1 = 31.
                    Mouse(form, "OnMouseDown", MouseButtons.Left, 100, 50);
                    Mouse(form, "OnMouseMove", MouseButtons.Left, 40, 80);
                    seen.Add(Current(form));
                    Key(form, Keys.Escape);
                }));
                Rectangle all = new Rectangle(0, 0, 200, 100), a = new Rectangle(10, 10, 50, 50), b = new Rectangle(30, 30, 50, 50);
                Assert.Equal(new[] { b, all, all, all, a, b, all, all, new Rectangle(40, 50, 61, 31) }, seen);
            }
        }

        [Fact]
        public void SavedImagesTakeTheFormatOfTheChosenFilterAndItsExtension()
        {
            string folder = Path.Combine(Uploads, "formats");
            Directory.CreateDirectory(folder);
            using (Bitmap image = new Bitmap(40, 30))
            using (MainGrabArea main = new MainGrabArea(image, new Rectangle(0, 0, 40, 30)))
            {
                GrabArea area = new GrabArea(main, IntPtr.Zero, new Rectangle(5, 5, 20, 10));
                // Each name is saved with filter i + 1. A bare name gets the filter's extension,
                // and a matching one is kept (b.jpeg as JPEG). A different extension gets the
                // filter's appended (c.png as Bitmap becomes c.png.bmp), and a trailing dot is
                // completed (d. becomes d.gif).
                string[] names = { "a", "b.jpeg", "c.png", "d." };
                string[] saved = { "a.png", "b.jpeg", "c.png.bmp", "d.gif" };
                ImageFormat[] formats = { ImageFormat.Png, ImageFormat.Jpeg, ImageFormat.Bmp, ImageFormat.Gif };
                for (int i = 0; i < 4; i++)
                {
                    // With 0 passed, each saved file has exactly the area's 20 by 10 size, and its
                    // format follows the filter, not the typed name.
                    Run(() => area.SaveSelection(0), SaveAs(i + 1, Path.Combine(folder, names[i])));
                    using (Image file = Image.FromFile(Path.Combine(folder, saved[i])))
                    {
                        Assert.Equal(formats[i].Guid, file.RawFormat.Guid);
                        Assert.Equal(new Size(20, 10), file.Size);
                    }
                }
            }
        }

        /// <summary>
        /// Uploads raw bytes through the handler and answers the credentials dialog as the server
        /// user; a null password leaves the box as it opens. Returns the bytes the server stored,
        /// or null when no URL reached the clipboard.
        /// </summary>
        private static byte[] Post(SlimGrabHotKeyHandler handler, byte[] data, string password, Action<CredentialsForm> before = null)
        {
            Clipboard.Clear();
            UseStandIn();
            Run(() => handler.UploadImageToTwitPic(data), When<CredentialsForm>(form =>
            {
                // before runs first, so it can read the dialog's fields before they are
                // overwritten, or change the upload setting.
                before?.Invoke(form);
                form.Controls["userNameTextBox"].Text = "alice";
                if (password != null) form.Controls["passwordTextBox"].Text = password;
                ((Button)form.AcceptButton).PerformClick();
            }));
            // The clipboard was cleared above, so any text here is the URL from this upload.
            string url = Clipboard.ContainsText() ? Clipboard.GetText() : null;
            return url == null ? null : File.ReadAllBytes(Path.Combine(Uploads, Path.GetFileName(url)));
        }

        [Fact]
        public void UploadBodyKeepsEveryByteAndRefusedLoginShowsTheError()
        {
            // Every byte value twice, then CR, LF and a line starting with dashes, so the body
            // carries binary data and sequences that look like multipart syntax.
            byte[] data = Enumerable.Range(0, 512).Select(i => (byte)i).Concat(Encoding.ASCII.GetBytes("\r\n--x\n\n")).ToArray();
            SlimGrabHotKeyHandler handler = NewHandler();
            // Alerts live on the static manager, so they are cleared before checking for the
            // single expected message.
            Manager.Alerts.Clear();
            // A wrong password makes the server's error 1001 appear as an alert and puts no URL on
            // the clipboard; the right password gets the data back unchanged.
            Assert.Null(Post(handler, data, "wrong"));
            Assert.Equal(new[] { "The image could not be posted: TwitPic answered with error 1001: Invalid twitter username or password" }, Manager.Alerts);
            Assert.Equal(data, Post(handler, data, "secret"));
        }

        [Fact]
        public void UploadSendsEveryPartAsFormData()
        {
            // A bare HttpListener on a free port captures one request body and answers it with an
            // ok response.
            string address = "http://127.0.0.1:" + FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            System.Threading.Tasks.Task<string> body = System.Threading.Tasks.Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                string text = new StreamReader(context.Request.InputStream).ReadToEnd();
                WebServices.Server.Reply(context, 200, "text/xml", "<rsp stat=\"ok\" />");
                return text;
            });
            // Post first points the upload at the shared server; the callback then moves the
            // setting to the listener while the credentials dialog is open, and the request
            // arrives there.
            Post(NewHandler(), new byte[] { 1, 2 }, "secret", form => SetAppSetting("slimGRAB.TwitPicUploadUrl", address));
            listener.Close();
            // Each part starts a line with its Content-Disposition, and the fields must come in
            // the order media, username, password.
            Assert.Equal(new[] { "media", "username", "password" },
                Regex.Matches(body.Result, "^Content-Disposition: form-data; name=\"(\\w+)\"", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void PasswordIsSavedOnlyWhenRememberedAndThenNeedsNoRetyping()
        {
            SlimGrabHotKeyHandler handler = NewHandler();
            // RememberPassword starts off, so after a successful post only UserName is saved, with
            // no Password element.
            Assert.NotNull(Post(handler, new byte[] { 1, 2 }, "secret"));
            XmlNode saved = Save(handler.SaveConfiguration);
            Assert.Equal("alice", saved["UserName"].InnerText);
            Assert.Null(saved["Password"]);

            ((IWindowsFormsEditor)handler).ApplyPropertyEditor(new SlimGrabHotKeyHandlerPropertyEditor { CopyUrlToClipboard = true, OpenWebPage = true, RememberPassword = true });
            saved = Save(handler.SaveConfiguration);
            // With remember on, the saved XML still never holds the plain password. A handler
            // loaded from it posts without retyping, and its dialog shows a ten-star mask.
            Assert.DoesNotContain("secret", saved.OuterXml);
            SlimGrabHotKeyHandler loaded = NewHandler();
            loaded.LoadConfiguration(saved);
            string shownPassword = null;
            Assert.Equal(new byte[] { 3 }, Post(loaded, new byte[] { 3 }, null, form => shownPassword = form.Controls["passwordTextBox"].Text));
            Assert.Equal("**********", shownPassword);
        }

        [Fact]
        public void ConfigurationRoundTripsAndABadBooleanStopsTheRest()
        {
            SlimGrabHotKeyHandler handler = NewHandler();
            handler.CustomDescription = "grab";
            ((IWindowsFormsEditor)handler).ApplyPropertyEditor(new SlimGrabHotKeyHandlerPropertyEditor { CopyUrlToClipboard = false, OpenWebPage = false, RememberPassword = true });
            SlimGrabHotKeyHandler loaded = NewHandler();
            // A full round trip keeps the description and all three options.
            Assert.True(loaded.LoadConfiguration(Save(handler.SaveConfiguration)));
            Assert.Equal("grab", loaded.CustomDescription);
            Assert.False(loaded.CopyUrlToClipboard || loaded.OpenWebPage);
            Assert.True(loaded.RememberPassword);

            loaded = NewHandler();
            // The unreadable OpenWebPage value stops loading. CopyUrlToClipboard, read before it,
            // is false, while OpenWebPage and RememberPassword keep their defaults of true and
            // false despite the XML; LoadConfiguration still returns true.
            Assert.True(loaded.LoadConfiguration(Xml("<Handler><CopyUrlToClipboard>false</CopyUrlToClipboard><OpenWebPage>maybe</OpenWebPage><RememberPassword>true</RememberPassword></Handler>")));
            Assert.False(loaded.CopyUrlToClipboard);
            Assert.True(loaded.OpenWebPage);
            Assert.False(loaded.RememberPassword);
        }
    }
}
