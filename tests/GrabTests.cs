using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys.SlimGrab;
using Xunit;

namespace AlneNex.SlimKeys.Tests
{
    internal class GrabHotKey : HotKey
    {
        private readonly Keys m_key, m_modifiers;
        public GrabHotKey(Keys key, Keys modifiers) { m_key = key; m_modifiers = modifiers; }
        public override Keys Key { get { return m_key; } }
        public override Keys Modifiers { get { return m_modifiers; } }
        public override bool Active { get { return true; } }
    }

    /// <summary>A manager that keeps the hot keys the providers register (slimGRAB, slimPASTE).</summary>
    internal class GrabManager : TestManager
    {
        public List<KeyValuePair<HotKey, HotKeyHandler>> HotKeys = new List<KeyValuePair<HotKey, HotKeyHandler>>();
        public override HotKey CreateHotKey(Keys key, Keys modifiers) { return new GrabHotKey(key, modifiers); }
        public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler, bool silent)
        {
            HotKeys.Add(new KeyValuePair<HotKey, HotKeyHandler>(hotKey, handler));
            return true;
        }
    }

    /// <summary>Drives modal forms from a timer; a failure closes the open forms and is rethrown by Check.</summary>
    internal static class GrabUi
    {
        private static Exception s_failure;

        public static void When<T>(Action<T> action) where T : Form => When(f => f is T, f => action((T)f));

        public static void When(Func<Form, bool> match, Action<Form> action)
        {
            Timer timer = new Timer { Interval = 100 };
            int ticks = 0;
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null && ++ticks < 100) return;
                timer.Dispose();
                try
                {
                    if (form == null) throw new TimeoutException("the form did not show");
                    action(form);
                }
                catch (Exception ex)
                {
                    s_failure = s_failure ?? ex;
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToArray()) open.Close();
                }
            };
            timer.Start();
        }

        public static void Check()
        {
            Exception failure = s_failure;
            s_failure = null;
            if (failure != null) throw new Exception("in a dialog", failure);
        }

        public static void Call(Control control, string method, EventArgs args) =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });

        public static T Get<T>(object owner, string field) =>
            (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    public class GrabTests
    {
        private static readonly GrabManager Manager = new GrabManager();
        private static readonly SlimGrabHotKeyHandlerProvider Provider = new SlimGrabHotKeyHandlerProvider(Manager);
        private static readonly string Uploads = Path.Combine(Path.GetTempPath(), "grab-uploads-" + Guid.NewGuid().ToString("N"));
        private static readonly WebServices.Server Server = StartServer();

        private static WebServices.Server StartServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string port = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
            probe.Stop();
            WebServices.Server server = new WebServices.Server(new Dictionary<string, string> {
                { "port", port }, { "user", "alice" }, { "password", "secret" }, { "uploads", Uploads } });
            server.Start();
            return server;
        }

        /// <summary>
        /// Points the upload at the stand-in. Once System.Web is used (HtmlForm does), Mono keeps
        /// one AppSettings collection, read-only, which is opened for the setting.
        /// </summary>
        private static void UseStandIn()
        {
            System.Web.HttpUtility.HtmlEncode("");
            NameValueCollection settings = ConfigurationManager.AppSettings;
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false, null);
            settings["slimGRAB.TwitPicUploadUrl"] = Server.BaseAddress + "api/upload";
        }

        /// <summary>Mono's Clipboard.GetImage gives nothing back; the image it serves is kept in XplatUIX11.</summary>
        private static Image ClipboardImage()
        {
            object data = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Clipboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return Clipboard.GetImage() ?? GrabUi.Get<Image>(data, "image_source");
        }

        private static SlimGrabHotKeyHandler NewHandler() => (SlimGrabHotKeyHandler)Provider.CreateInstance();

        private static Rectangle Current(Form overlay) => GrabUi.Get<GrabArea>(overlay, "m_currentArea").ClientArea;

        private static void Key(Form overlay, Keys keys) => GrabUi.Call(overlay, "OnKeyDown", new KeyEventArgs(keys));

        private static bool TabTo(Form overlay, Rectangle area)
        {
            for (int i = 0; i < 50 && Current(overlay) != area; i++) Key(overlay, Keys.Tab);
            return Current(overlay) == area;
        }

        private static void Mouse(Form overlay, string method, MouseButtons button, int x, int y) =>
            GrabUi.Call(overlay, method, new MouseEventArgs(button, 1, x, y, 0));

        private static void Drag(Form overlay, Rectangle area)
        {
            Mouse(overlay, "OnMouseDown", MouseButtons.Left, area.Left, area.Top);
            Mouse(overlay, "OnMouseMove", MouseButtons.Left, area.Right - 1, area.Bottom - 1);
            Mouse(overlay, "OnMouseUp", MouseButtons.Left, area.Right - 1, area.Bottom - 1);
        }

        /// <summary>Shows the overlay through the handler with a borderless window to grab.</summary>
        private static void Grab(SlimGrabHotKeyHandler handler, Action<Form, Form> action)
        {
            using (Form target = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual,
                Bounds = new Rectangle(200, 150, 300, 200), BackColor = Color.FromArgb(18, 52, 86) })
            {
                target.Controls.Add(new Panel { Bounds = new Rectangle(20, 30, 120, 60), BackColor = Color.Yellow });
                target.Show();
                Application.DoEvents();
                System.Threading.Thread.Sleep(300);
                Application.DoEvents();
                GrabUi.When<GrabSelectionForm>(overlay => action(overlay, target));
                handler.OnHotKeyPressed(Manager, new HotKeyEventArgs(new GrabHotKey(Keys.PrintScreen, Keys.LWin)));
            }
            GrabUi.Check();
        }

        private static void SaveAs(int filterIndex, string file)
        {
            GrabUi.When(f => f.Text == "Save the selection", dialog =>
            {
                ComboBox[] combos = dialog.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToArray();
                ComboBox filter = combos.First(c => c.Items.Count == 4);
                Assert.Equal(new[] { "PNG", "JPEG", "Bitmap", "GIF" }, filter.Items.Cast<object>().Select(i => i.ToString().Split(' ')[0]));
                filter.SelectedIndex = filterIndex - 1;
                combos.First(c => c != filter).Text = file;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
            });
        }

        [Fact]
        public void WinPrintScreenOpensOverlayOverTheScreenWithKeyPanel()
        {
            Assert.False(Provider.Setup(false));
            KeyValuePair<HotKey, HotKeyHandler> entry = Manager.HotKeys.Last();
            Assert.Equal(Keys.PrintScreen, entry.Key.Key);
            Assert.Equal(Keys.LWin, entry.Key.Modifiers);
            Form shown = null;
            Grab((SlimGrabHotKeyHandler)entry.Value, (overlay, target) =>
            {
                shown = overlay;
                Assert.Equal(Screen.PrimaryScreen.Bounds, overlay.Bounds);
                Assert.True(overlay.Controls["InfoPanel"].Visible);
                Assert.Equal(Screen.PrimaryScreen.Bounds, Current(overlay));
                Key(overlay, Keys.Escape);
            });
            Assert.Equal(DialogResult.Cancel, shown.DialogResult);
        }

        [Fact]
        public void TabNumpadAndMouseSelectWindowsChildrenAndAreas()
        {
            Grab(NewHandler(), (overlay, target) =>
            {
                Assert.True(TabTo(overlay, target.Bounds));
                Key(overlay, Keys.Tab | Keys.Shift);
                Assert.NotEqual(target.Bounds, Current(overlay));
                Key(overlay, Keys.Tab);
                Assert.Equal(target.Bounds, Current(overlay));

                Key(overlay, Keys.Add);
                Assert.True(TabTo(overlay, new Rectangle(220, 180, 120, 60)));
                Key(overlay, Keys.Subtract);
                Assert.Equal(target.Bounds, Current(overlay));

                Mouse(overlay, "OnMouseDown", MouseButtons.Right, 210, 160);
                Assert.Equal(Screen.PrimaryScreen.Bounds, Current(overlay));
                Mouse(overlay, "OnMouseDown", MouseButtons.Right, 210, 160);
                Assert.Equal(target.Bounds, Current(overlay));

                Drag(overlay, new Rectangle(20, 30, 40, 50));
                Assert.Equal(new Rectangle(20, 30, 40, 50), Current(overlay));
                Key(overlay, Keys.Escape);
            });
        }

        [Fact]
        public void EnterCopiesAndCtrlSSavesWithAltAddingTheBorder()
        {
            Clipboard.Clear();
            Grab(NewHandler(), (overlay, target) =>
            {
                Assert.True(TabTo(overlay, target.Bounds));
                Key(overlay, Keys.Enter);
            });
            using (Bitmap copied = (Bitmap)ClipboardImage())
            {
                Assert.Equal(new Size(300, 200), copied.Size);
                Assert.Equal(Color.FromArgb(18, 52, 86).ToArgb(), copied.GetPixel(150, 10).ToArgb());
            }

            string file = Path.Combine(Uploads, "saved");
            Directory.CreateDirectory(Uploads);
            Grab(NewHandler(), (overlay, target) =>
            {
                Assert.True(TabTo(overlay, target.Bounds));
                SaveAs(2, file);
                Key(overlay, Keys.S | Keys.Control | Keys.Alt);
            });
            using (Image saved = Image.FromFile(file + ".jpg"))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, saved.RawFormat.Guid);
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
                Drag(overlay, new Rectangle(10, 20, 64, 48));
                GrabUi.When<CredentialsForm>(form =>
                {
                    TextBox password = (TextBox)form.Controls["passwordTextBox"];
                    Assert.True(password.UseSystemPasswordChar || password.PasswordChar != '\0');
                    form.Controls["userNameTextBox"].Text = "alice";
                    password.Text = "secret";
                    ((CheckBox)form.Controls["rememberPasswordCheckBox"]).Checked = true;
                    ((Button)form.AcceptButton).PerformClick();
                });
                UseStandIn();
                Key(overlay, Keys.T | Keys.Control);
            });
            string url = Clipboard.GetText();
            Assert.StartsWith(Server.BaseAddress + "media/", url);
            using (Image posted = Image.FromFile(Path.Combine(Uploads, Path.GetFileName(url))))
            {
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
            SlimGrabHotKeyHandlerPropertyEditor control = (SlimGrabHotKeyHandlerPropertyEditor)editor.GetPropertyEditor();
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
            GrabUi.When<HtmlForm>(form => { titles.Add(form.Text); form.Close(); });
            Assert.True(handler.ShowHelp(""));
            Assert.False(handler.ShowHelp("other"));
            GrabUi.When<HtmlForm>(form => { titles.Add(form.Text); form.Close(); });
            Assert.True(Provider.Setup(true));
            GrabUi.Check();
            Assert.Equal(new[] { "slimGRAB Help", "Welcome!" }, titles);
        }

        [Fact]
        public void OverlayCyclesWrapsRightClickCyclesUnderCursorAndDragsBackwards()
        {
            using (Bitmap image = new Bitmap(200, 100))
            using (MainGrabArea main = new MainGrabArea(image, new Rectangle(0, 0, 200, 100)))
            using (GrabSelectionForm overlay = new GrabSelectionForm())
            {
                main.ChildGrabAreas.Add(new GrabArea(main, IntPtr.Zero, new Rectangle(0, 0, 200, 100)));
                main.ChildGrabAreas.Add(new GrabArea(main, IntPtr.Zero, new Rectangle(10, 10, 50, 50)));
                main.ChildGrabAreas.Add(new GrabArea(main, IntPtr.Zero, new Rectangle(30, 30, 50, 50)));
                List<Rectangle> seen = new List<Rectangle>();
                GrabUi.When<GrabSelectionForm>(form =>
                {
                    foreach (Keys key in new[] { Keys.Tab | Keys.Shift, Keys.Tab, Keys.Add, Keys.Subtract })
                    {
                        Key(form, key);
                        seen.Add(Current(form));
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        Mouse(form, "OnMouseDown", MouseButtons.Right, 40, 40);
                        seen.Add(Current(form));
                    }
                    Mouse(form, "OnMouseDown", MouseButtons.Right, 5, 5);
                    seen.Add(Current(form));
                    Mouse(form, "OnMouseDown", MouseButtons.Left, 100, 50);
                    Mouse(form, "OnMouseMove", MouseButtons.Left, 40, 80);
                    seen.Add(Current(form));
                    Key(form, Keys.Escape);
                });
                overlay.ShowDialog(null, main);
                GrabUi.Check();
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
                string[] names = { "a", "b.jpeg", "c.png", "d." };
                string[] saved = { "a.png", "b.jpeg", "c.png.bmp", "d.gif" };
                ImageFormat[] formats = { ImageFormat.Png, ImageFormat.Jpeg, ImageFormat.Bmp, ImageFormat.Gif };
                for (int i = 0; i < 4; i++)
                {
                    SaveAs(i + 1, Path.Combine(folder, names[i]));
                    area.SaveSelection(0);
                    GrabUi.Check();
                    using (Image file = Image.FromFile(Path.Combine(folder, saved[i])))
                    {
                        Assert.Equal(formats[i].Guid, file.RawFormat.Guid);
                        Assert.Equal(new Size(20, 10), file.Size);
                    }
                }
            }
        }

        private static byte[] Post(SlimGrabHotKeyHandler handler, byte[] data, string password)
        {
            GrabUi.When<CredentialsForm>(form =>
            {
                form.Controls["userNameTextBox"].Text = "alice";
                if (password != null) form.Controls["passwordTextBox"].Text = password;
                ((Button)form.AcceptButton).PerformClick();
            });
            Clipboard.Clear();
            UseStandIn();
            handler.UploadImageToTwitPic(data);
            GrabUi.Check();
            string url = Clipboard.ContainsText() ? Clipboard.GetText() : null;
            return url == null ? null : File.ReadAllBytes(Path.Combine(Uploads, Path.GetFileName(url)));
        }

        [Fact]
        public void UploadBodyKeepsEveryByteAndRefusedLoginShowsTheError()
        {
            byte[] data = Enumerable.Range(0, 512).Select(i => (byte)i).Concat(Encoding.ASCII.GetBytes("\r\n--x\n\n")).ToArray();
            SlimGrabHotKeyHandler handler = NewHandler();
            Manager.Alerts.Clear();
            Assert.Null(Post(handler, data, "wrong"));
            Assert.Equal(new[] { "The image could not be posted: TwitPic answered with error 1001: Invalid twitter username or password" }, Manager.Alerts);
            Assert.Equal(data, Post(handler, data, "secret"));
        }

        private static XmlNode Save(HotKeyHandler handler)
        {
            XmlDocument document = new XmlDocument();
            using (XmlWriter writer = document.CreateNavigator().AppendChild())
            {
                writer.WriteStartElement("Handler");
                handler.SaveConfiguration(writer);
                writer.WriteEndElement();
            }
            return document.DocumentElement;
        }

        [Fact]
        public void PasswordIsSavedOnlyWhenRememberedAndThenNeedsNoRetyping()
        {
            SlimGrabHotKeyHandler handler = NewHandler();
            Assert.NotNull(Post(handler, new byte[] { 1, 2 }, "secret"));
            XmlNode saved = Save(handler);
            Assert.Equal("alice", saved["UserName"].InnerText);
            Assert.Null(saved["Password"]);

            ((IWindowsFormsEditor)handler).ApplyPropertyEditor(new SlimGrabHotKeyHandlerPropertyEditor { CopyUrlToClipboard = true, OpenWebPage = true, RememberPassword = true });
            saved = Save(handler);
            Assert.DoesNotContain("secret", saved.OuterXml);
            SlimGrabHotKeyHandler loaded = NewHandler();
            loaded.LoadConfiguration(saved);
            string shownPassword = null;
            GrabUi.When<CredentialsForm>(form => shownPassword = form.Controls["passwordTextBox"].Text);
            Assert.Equal(new byte[] { 3 }, Post(loaded, new byte[] { 3 }, null));
            Assert.Equal("**********", shownPassword);
        }

        [Fact]
        public void ConfigurationRoundTripsAndABadBooleanStopsTheRest()
        {
            SlimGrabHotKeyHandler handler = NewHandler();
            handler.CustomDescription = "grab";
            ((IWindowsFormsEditor)handler).ApplyPropertyEditor(new SlimGrabHotKeyHandlerPropertyEditor { CopyUrlToClipboard = false, OpenWebPage = false, RememberPassword = true });
            SlimGrabHotKeyHandler loaded = NewHandler();
            Assert.True(loaded.LoadConfiguration(Save(handler)));
            Assert.Equal("grab", loaded.CustomDescription);
            Assert.False(loaded.CopyUrlToClipboard || loaded.OpenWebPage);
            Assert.True(loaded.RememberPassword);

            XmlDocument bad = new XmlDocument();
            bad.LoadXml("<Handler><CopyUrlToClipboard>false</CopyUrlToClipboard><OpenWebPage>maybe</OpenWebPage><RememberPassword>true</RememberPassword></Handler>");
            loaded = NewHandler();
            Assert.True(loaded.LoadConfiguration(bad.DocumentElement));
            Assert.False(loaded.CopyUrlToClipboard);
            Assert.True(loaded.OpenWebPage);
            Assert.False(loaded.RememberPassword);
        }
    }
}
