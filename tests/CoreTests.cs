/*
 * Starts the program's main form against a temporary configuration file and a plug-in folder
 * compiled once per test run, then drives its windows and dialogs. Start writes the configuration
 * (or leaves the file alone for a first start), builds MainMessageForm and reads the manager from
 * GlobalHotKeyManager.Instance. Quit closes that form and clears the static slimKEYS provider, so
 * several starts can happen in one test. The compiled plug-in's providers append "what verb"
 * entries to a list handed over through AppDomain data, so tests can check when providers are
 * built, initialized, loaded and set up. Modal dialogs are answered from inside Run with When and
 * Answer handlers.
 */
extern alias Core;

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlneNex.Win32;
using Xunit;
using Core::AlneNex.SlimKeys;
using static AlneNex.SlimKeys.Tests.Ui;
using Messages = Core::AlneNex.SlimKeys.Messages;

namespace AlneNex.SlimKeys.Tests
{
    /// <summary>
    /// The program's core as Program joins it: MainMessageForm with the real GlobalHotKeyManager
    /// and the user32 stand-in, a plug-in compiled here, the hot keys window and its dialogs.
    /// </summary>
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// Compiled into CoreTestPlugIn.dll against the SDK assembly. SecondProvider is declared
        /// before FirstProvider, but it has the higher LoadPriority (20 against 10), so a "first"
        /// before "second" order in the log can only come from priority, not from declaration
        /// order. Every LoggingProvider call logs through the list stored under "CoreTests.Log", so
        /// that key must match the one set in the constructor. Setup returns false, and every
        /// handler throws "boom" when pressed, which the alert test expects to see as "first:
        /// boom".
        /// </summary>
        private const string PlugInSource = @"
using System; using System.Collections.Generic; using System.Xml; using AlneNex.SlimKeys;
namespace CoreTestPlugIn {
  public abstract class LoggingProvider : HotKeyHandlerProvider {
    protected LoggingProvider(HotKeyManager m) : base(m) { Log(""new""); }
    public void Log(string what) { ((List<string>)AppDomain.CurrentDomain.GetData(""CoreTests.Log"")).Add(what + "" "" + Verb); }
    public override string Description { get { return Verb + "" test""; } }
    public override void Initialize() { Log(""init""); }
    public override HotKeyHandler CreateInstance() { return new ThrowingHandler(this); }
    public override bool LoadConfiguration(XmlNode node) { Log(""load""); return true; }
    public override void SaveConfiguration(XmlWriter writer) { }
    public override bool Setup(bool showHelp) { Log(""setup""); return false; }
  }
  public class SecondProvider : LoggingProvider { public SecondProvider(HotKeyManager m) : base(m) { }
    public override string Verb { get { return ""second""; } } public override int LoadPriority { get { return 20; } } }
  public class FirstProvider : LoggingProvider { public FirstProvider(HotKeyManager m) : base(m) { }
    public override string Verb { get { return ""first""; } } public override int LoadPriority { get { return 10; } } }
  public class ThrowingHandler : HotKeyHandler { public ThrowingHandler(HotKeyHandlerProvider p) : base(p) { }
    public override string Description { get { return ""throws""; } }
    public override void OnHotKeyPressed(object sender, HotKeyEventArgs args) { throw new InvalidOperationException(""boom""); } }
}";

        /// <summary>
        /// Built once for the whole class, because compiling is slow and the folder only holds
        /// read-only assemblies. Each test points GlobalHotKeyManager at it again in the
        /// constructor.
        /// </summary>
        private static readonly string PlugInFolder = CreatePlugInFolder();
        /// <summary>
        /// A fresh folder per test instance holds the configuration together with the .backup and
        /// .error files written next to it, so no test sees another test's files.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "CoreTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each test gets its own list, and the constructor puts this list into AppDomain data in
        /// place of the previous test's list.
        /// </summary>
        private readonly List<string> m_log = new List<string>();
        private MainMessageForm m_form;

        /// <summary>
        /// The static paths are set before any Start so that the form reads and writes only this
        /// test's files. RelativePath is reset to null because the relative-path test sets it, and
        /// a value left over would change how paths are saved.
        /// </summary>
        public CoreTests()
        {
            Directory.CreateDirectory(m_folder);
            Program.ConfigFileName = Path.Combine(m_folder, "slimKEYS.config");
            Program.RelativePath = null;
            GlobalHotKeyManager.PlugInFolder = PlugInFolder;
            AppDomain.CurrentDomain.SetData("CoreTests.Log", m_log);
        }

        /// <summary>
        /// Notification forms left open by alerts are closed first. Quit then saves and closes the
        /// main form before the folder holding the configuration is deleted.
        /// </summary>
        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.OfType<NotificationForm>().ToArray())
                form.Close();
            Quit();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The test plug-in, a library without providers and a copy of the SDK, which the loader
        /// must leave alone.
        /// </summary>
        private static string CreatePlugInFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "CoreTestsPlugIns" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The assembly that defines HotKeyHandlerProvider is both referenced by the plug-in
            // and copied next to it. The copy is a file the loader finds in the folder but must
            // not load as a plug-in.
            string sdk = typeof(HotKeyHandlerProvider).Assembly.Location;
            Compile(Path.Combine(folder, "CoreTestPlugIn.dll"), PlugInSource, sdk);
            Compile(Path.Combine(folder, "Library.dll"), "public class Library { }");
            File.Copy(sdk, Path.Combine(folder, Path.GetFileName(sdk)));
            // The folder is shared by all tests, so it is removed when the process exits, not in
            // Dispose.
            AppDomain.CurrentDomain.ProcessExit += delegate { Directory.Delete(folder, true); };
            return folder;
        }

        private static void Compile(string output, string source, params string[] references)
        {
            // System and System.Xml are always referenced, because the plug-in source uses XmlNode
            // and XmlWriter. The SDK is added only where it is passed in.
            CompilerParameters parameters = new CompilerParameters(
                new[] { "System.dll", "System.Xml.dll" }.Concat(references).ToArray(), output);
            CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            // On failure the assertion message lists every compiler error, one per line.
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
        }

        /// <summary>
        /// A configuration with Win+K and the test plug-in's providers.
        /// </summary>
        private static string Config(string hotKeys)
        {
            // StartMinimized starts as True, and the settings test relies on that when it unchecks
            // the box. The extra hot keys are placed after Win+K inside HotKeys, so Win+K is
            // present in every configuration built here.
            return "<slimKEYS><Providers><Provider Verb=\"slimKEYS\"><Program><StartOnLogin>False</StartOnLogin>"
                + "<StartMinimized>True</StartMinimized></Program></Provider><Provider Verb=\"first\" /><Provider Verb=\"second\" />"
                + "</Providers><HotKeys>"
                + "<HotKey Key=\"K\" Modifiers=\"LWin\"><Handler Provider=\"slimKEYS\" /></HotKey>" + hotKeys + "</HotKeys></slimKEYS>";
        }

        /// <summary>
        /// With null, whatever file is on disk is used; no file at all means a first start. The
        /// manager is taken from the static instance only after the form has been built.
        /// </summary>
        private GlobalHotKeyManager Start(string config)
        {
            if (config != null)
                File.WriteAllText(Program.ConfigFileName, config);
            m_form = new MainMessageForm();
            return GlobalHotKeyManager.Instance;
        }

        /// <summary>
        /// Closes the program's form as Quit does, and lets the next Start build a new slimKEYS
        /// provider.
        /// </summary>
        private void Quit()
        {
            if (m_form != null && !m_form.IsDisposed)
                m_form.Close();
            m_form = null;
            // This clears the private static field by name, so a rename of s_globalInstance breaks
            // every test that starts twice.
            typeof(OpenSlimKeysHotKeyHandlerProvider).GetField("s_globalInstance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, null);
        }

        private static void Click(HotKeysForm form, string button)
        {
            // Single fails when the form has no tool strip, several tool strips, or no button or
            // more than one with that text.
            All(form).OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(i => i.Text == button).PerformClick();
        }

        private void PressHotKey(GlobalHotKey hotKey)
        {
            // 0x0312 is WM_HOTKEY. The hot key's hash code goes in as the id, and WndProc is
            // called directly through reflection because it is protected, so the handler runs
            // synchronously without a message loop.
            Message message = Message.Create(m_form.Handle, 0x0312, (IntPtr)hotKey.GetHashCode(), IntPtr.Zero);
            typeof(MainMessageForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_form, new object[] { message });
        }

        private static GlobalHotKey Find(GlobalHotKeyManager manager, Keys key)
        {
            // Gives null when no hot key uses that key. Modifiers are ignored, so two hot keys on
            // one key with different modifiers would make Single throw.
            return manager.HotKeys.SingleOrDefault(h => h.Key == key);
        }

        private HotKeysForm OpenHotKeys()
        {
            m_form.ShowHotKeys();
            // Fails unless exactly one hot keys window is open after ShowHotKeys.
            return Application.OpenForms.OfType<HotKeysForm>().Single();
        }

        private string SavedConfig()
        {
            return File.ReadAllText(Program.ConfigFileName);
        }

        [Fact]
        public void FirstStartShowsWelcomeCreatesWinKAndLaterStartsLoadTheConfig()
        {
            bool licenseField = false;
            GlobalHotKeyManager manager = null;
            // No configuration file exists yet, so Start shows the Welcome page. The handler
            // records whether that page has a TextBox named license and closes it with No.
            Run(() => manager = Start(null), When<HtmlForm>(f => f.Text == "Welcome", f =>
            {
                licenseField = All(f).OfType<TextBox>().Any(t => t.Name == "license");
                f.DialogResult = DialogResult.No;
            }));
            Assert.True(licenseField);
            Assert.True(Find(manager, Keys.K).Registered);
            // The first start must already have saved the Win+K entry to disk.
            Assert.Contains("<HotKey Key=\"K\" Modifiers=\"LWin\">", SavedConfig());

            Quit();
            // The second start reads the saved file, so Win+K must come back with LWin as its
            // modifier and be registered again.
            manager = Start(null);
            Assert.Equal(Keys.LWin, Find(manager, Keys.K).Modifiers);
            Assert.True(Find(manager, Keys.K).Registered);
        }

        [Fact]
        public void WinKOpensHotKeysWindowListingInEveryView()
        {
            GlobalHotKeyManager manager = Start(Config(""));
            // Win+K is bound to the slimKEYS handler, and pressing it must open the hot keys
            // window.
            PressHotKey(Find(manager, Keys.K));
            HotKeysForm form = Application.OpenForms.OfType<HotKeysForm>().Single();
            Assert.True(form.Visible);
            // The tree must hold a node whose text starts with "slimKEYS" and that has one child:
            // the Win+K hot key.
            Assert.Contains(All(form).OfType<TreeView>().Single().Nodes.Cast<TreeNode>(), n => n.Text.StartsWith("slimKEYS") && n.Nodes.Count == 1);
            ToolStripComboBox views = All(form).OfType<ToolStrip>().Single().Items.OfType<ToolStripComboBox>().Single();
            ListView list = All(form).OfType<ListView>().Single();
            // Indexes 0 to 3 of the views combo box are tried in turn. In each view, the K item
            // must be listed and placed in a group.
            for (int view = 0; view < 4; view++)
            {
                views.SelectedIndex = view;
                Assert.Contains(list.Items.OfType<AssignedHotKeyListViewItem>(), i => i.HotKey.Key == Keys.K && i.Group != null);
            }
        }

        [Fact]
        public void AddChangeNameAndDeleteHotKeyAreShownAndSaved()
        {
            GlobalHotKeyManager manager = Start(Config(""));
            HotKeysForm form = OpenHotKeys();
            // Add asks first for a provider (the first entry in the combo box) and then for the
            // key, here Ctrl+Alt+F5. Both dialogs are accepted with OK.
            Run(() => Click(form, "Add"), When<SelectProviderForm>(f =>
            {
                All(f).OfType<ComboBox>().Single().SelectedIndex = 0;
                f.DialogResult = DialogResult.OK;
            }), When<HotKeyEditForm>(f => { f.Key = Keys.F5; f.Modifiers = Keys.Control | Keys.Alt; f.DialogResult = DialogResult.OK; }));
            Assert.True(Find(manager, Keys.F5).Registered);
            Assert.Contains("Key=\"F5\"", SavedConfig());

            // After the key changes to F6, F5 must be gone from the manager, not merely
            // unregistered, and the saved file must hold F6.
            Run(() => All(form).OfType<Button>().Single(b => b.Text == "Change key...").PerformClick(),
                When<HotKeyEditForm>(f => { f.Key = Keys.F6; f.DialogResult = DialogResult.OK; }));
            Assert.Null(Find(manager, Keys.F5));
            Assert.Contains("Key=\"F6\"", SavedConfig());

            RadioButton custom = All(form).OfType<RadioButton>().Single(r => r.Text == "Custom");
            custom.Checked = true;
            // The name box is the TextBox that shares a parent with the Custom radio button. The
            // name takes effect only when Apply is clicked.
            custom.Parent.Controls.OfType<TextBox>().Single().Text = "My key";
            All(form).OfType<SlimKeysButton>().Single(b => b.Text == "Apply").PerformClick();
            Assert.Contains(All(form).OfType<ListView>().Single().Items.Cast<ListViewItem>(), i => i.SubItems.Count > 1 && i.SubItems[1].Text == "My key");
            Quit();

            // After a restart the custom name must be read back from the file into the handler's
            // CustomDescription.
            manager = Start(null);
            Assert.Equal("My key", Find(manager, Keys.F6).Handlers.Single().CustomDescription);
            form = OpenHotKeys();
            All(form).OfType<ListView>().Single().Items.OfType<AssignedHotKeyListViewItem>().Single(i => i.HotKey.Key == Keys.F6).Selected = true;
            // Delete asks for confirmation, and answering Yes must remove F6 both from the manager
            // and from the saved file.
            Run(() => Click(form, "Delete"), Answer(DialogResult.Yes, Messages.ConfirmDeleteHotKeyTitle));
            Assert.Null(Find(manager, Keys.F6));
            Assert.DoesNotContain("F6", SavedConfig());
        }

        [Fact]
        public void SlimKeysSettingsApplyAndCancel()
        {
            Start(Config(""));
            HotKeysForm form = OpenHotKeys();
            Click(form, "Settings");
            CheckBox startMinimized = All(form).OfType<CheckBox>().Single(c => c.Text == "Start minimized");
            SlimKeysButton cancel = All(form).OfType<SlimKeysButton>().Single(b => b.Text == "Cancel");
            startMinimized.Checked = false;
            // Cancel must drop the unchecked box, so the provider keeps StartMinimized true.
            cancel.PerformClick();
            Assert.True(OpenSlimKeysHotKeyHandlerProvider.GlobalInstance.StartMinimized);

            startMinimized = All(form).OfType<CheckBox>().Single(c => c.Text == "Start minimized");
            startMinimized.Checked = false;
            // Opacity is given in percent: 80 is saved as 80 and applied to the window as 0.8,
            // compared to two decimal places.
            All(form).OfType<NumericUpDown>().Single().Value = 80;
            All(form).OfType<SlimKeysButton>().Single(b => b.Text == "Apply").PerformClick();
            Assert.False(OpenSlimKeysHotKeyHandlerProvider.GlobalInstance.StartMinimized);
            Assert.Contains("<StartMinimized>False</StartMinimized>", SavedConfig());
            Assert.Contains("<WindowOpacity>80</WindowOpacity>", SavedConfig());
            Assert.Equal(0.8, form.Opacity, 2);
        }

        [Fact]
        public void PlugInsDialogDisablesAndEnablesThePlugIn()
        {
            GlobalHotKeyManager manager = Start(Config(""));
            HotKeysForm form = OpenHotKeys();
            List<string> listed = null;
            // Only CoreTestPlugIn may be listed. Library.dll has no providers and the SDK copy is
            // not a plug-in. Unchecking it and pressing OK unloads its providers and writes a
            // Disabled entry.
            Run(() => Click(form, "Plug-ins"), When<PlugInsForm>(f =>
            {
                CheckedListBox plugIns = All(f).OfType<CheckedListBox>().Single();
                listed = plugIns.Items.Cast<string>().ToList();
                plugIns.SetItemChecked(0, false);
                f.DialogResult = DialogResult.OK;
            }));
            Assert.Equal(new[] { "CoreTestPlugIn" }, listed);
            Assert.False(manager.Providers.ContainsKey("first"));
            Assert.Contains("<Disabled>CoreTestPlugIn</Disabled>", SavedConfig());

            // Re-enabling asks the new plug-in question twice, and both are answered Yes.
            Run(() => Click(form, "Plug-ins"), When<PlugInsForm>(f =>
            {
                All(f).OfType<CheckedListBox>().Single().SetItemChecked(0, true);
                f.DialogResult = DialogResult.OK;
            }), Answer(DialogResult.Yes, Messages.NewPlugInQuestionTitle), Answer(DialogResult.Yes, Messages.NewPlugInQuestionTitle));
            Assert.True(manager.Providers.ContainsKey("first"));
            // Across the whole test, the first provider must be constructed only once, and its
            // Setup must run after re-enabling. The Disabled entry must be gone from the saved
            // file.
            Assert.Equal(1, m_log.Count(e => e == "new first"));
            Assert.Contains("setup first", m_log);
            Assert.DoesNotContain("<Disabled>", SavedConfig());
        }

        [Fact]
        public void AboutHelpAndRegisterWithAWrongKey()
        {
            GlobalHotKeyManager manager = Start(Config(""));
            HotKeysForm form = OpenHotKeys();
            string version = null;
            Run(() => Click(form, "About"), When<AboutForm>(f => { version = All(f).Single(c => c.Name == "VersionLabel").Text; f.DialogResult = DialogResult.OK; }));
            Assert.Equal("1.5.9575", version);
            bool help = false;
            // Help must open an HtmlForm whose title is HelpGettingStartedTitle.
            Run(() => Click(form, "Help"), When<HtmlForm>(f => f.Text == Messages.HelpGettingStartedTitle, f => { help = true; f.DialogResult = DialogResult.OK; }));
            Assert.True(help);

            bool refused = false;
            // A wrong key typed into the register page must lead to a second, non-HTML form with
            // the same title, and registration stays off.
            Run(() => Click(form, "Register"), When<HtmlForm>(f => f.Text == "Register slimKEYS", f =>
            {
                All(f).OfType<TextBox>().Single(t => t.Name == "license").Text = "SK1-ABCD-EFHJ-KLMN-PQRT-UVWX";
                f.DialogResult = DialogResult.OK;
            }), When<Form>(f => f.Text == "Register slimKEYS" && !(f is HtmlForm), f => { refused = true; f.DialogResult = DialogResult.OK; }));
            Assert.True(refused);
            Assert.False(manager.IsRegistered);
            Assert.True(form.DisplayTrial);
            // Setting an empty key must leave the manager unregistered and give back the empty
            // string.
            manager.LicenseKey = "";
            Assert.False(manager.IsRegistered);
            Assert.Equal("", manager.LicenseKey);
        }

        [Fact]
        public void HandlerExceptionShowsAlertAndQuitSaves()
        {
            GlobalHotKeyManager manager = Start(Config("<HotKey Key=\"F8\" Modifiers=\"Shift\"><Handler Provider=\"first\" /></HotKey>"));
            // The file is deleted right after start, so the configuration read at the end can only
            // have been written by Quit.
            File.Delete(Program.ConfigFileName);
            PressHotKey(Find(manager, Keys.F8));
            // F8 runs ThrowingHandler. The exception must become an open notification titled
            // PlugInErrorTitle whose text holds the provider's verb followed by the message,
            // "first: boom".
            Assert.Contains(Application.OpenForms.OfType<NotificationForm>(), f => f.Text == Messages.PlugInErrorTitle && All(f).Any(c => c.Text.Contains("first: boom")));
            Quit();
            Assert.Contains("<Handler Provider=\"first\" />", SavedConfig());
        }

        [Fact]
        public void ClickingABalloonRunsItsHandlerAndShowsTheNextAlert()
        {
            Start(Config(""));
            int clicks = 0;
            // Two alerts are queued. Only the first has a click action, and it counts the clicks.
            m_form.ShowAlert(new Alert("one", "first", ToolTipIcon.Info, delegate { clicks++; }));
            m_form.ShowAlert(new Alert("two", "second", ToolTipIcon.Info));
            // Clicking the balloon runs the first alert's action once. The alert queue must then
            // be empty, which means the second alert has been taken out to be shown.
            Call(m_form, "TrayIcon_BalloonTipClicked", m_form, EventArgs.Empty);
            Assert.Equal(1, clicks);
            Assert.Empty(Field<Queue<Alert>>(m_form, "m_alerts"));
        }

        [Fact]
        public void ConfigRoundTripAndBackupRecovery()
        {
            Start(Config("<HotKey Key=\"F8\" Modifiers=\"Shift\"><Handler Provider=\"first\"><CustomDescription>eight</CustomDescription></Handler></HotKey>"));
            Quit();
            string saved = SavedConfig();
            // Saving on Quit also writes a .backup file with the same text. A handler without a
            // custom description is saved as an empty Handler element.
            Assert.Equal(saved, File.ReadAllText(Program.ConfigFileName + ".backup"));
            Assert.Contains("<Handler Provider=\"slimKEYS\" />", saved);

            // The main file is then made unreadable XML, so the next start must offer the backup.
            // Answering Yes restores F8's custom description and leaves an .error file behind.
            File.WriteAllText(Program.ConfigFileName, "<slimKEYS>broken");
            GlobalHotKeyManager manager = null;
            Run(() => manager = Start(null), Answer(DialogResult.Yes, Messages.RecoverBackupTitle));
            Assert.Equal("eight", Find(manager, Keys.F8).Handlers.Single().CustomDescription);
            Assert.Null(Find(manager, Keys.K).Handlers.Single().CustomDescription);
            Assert.True(File.Exists(Program.ConfigFileName + ".error"));
            Quit();
            // Quitting after recovery must write the same text that the first Quit saved.
            Assert.Equal(saved, SavedConfig());
        }

        [Fact]
        public void HandlersOfOneCombinationShareOneRegistration()
        {
            GlobalHotKeyManager manager = Start(Config(""));
            // Two handlers from different providers are added to Ctrl+F9 through two separately
            // created hot key objects. Both must end up on one hot key in the manager.
            HotKeyHandler one = manager.Providers["first"].CreateInstance(), two = manager.Providers["second"].CreateInstance();
            Assert.True(manager.AddHotKey(manager.CreateHotKey(Keys.F9, Keys.Control), one));
            GlobalHotKey shared = (GlobalHotKey)manager.CreateHotKey(Keys.F9, Keys.Control);
            Assert.True(manager.AddHotKey(shared, two));
            Assert.Equal(2, Find(manager, Keys.F9).Handlers.Count);
            // Removing one handler keeps the key registered. Removing the last handler takes the
            // hot key out of the manager.
            manager.RemoveHotKey(shared, one);
            Assert.True(shared.Registered);
            manager.RemoveHotKey(shared, two);
            Assert.Null(Find(manager, Keys.F9));
        }

        [Fact]
        public void ATakenKeyIsRefusedWithTheWarningAndTheHandlerKept()
        {
            GlobalHotKeyManager manager = Start(Config(""));
            // Ctrl+Alt+F7 is registered first on the form's window, outside the manager, so the
            // manager's own registration of that combination fails.
            Assert.True(User32.RegisterHotKey(m_form.Handle, 0xBFFF, Modifiers.Control | Modifiers.Alt, (uint)Keys.F7));
            try
            {
                HotKeyHandler handler = manager.Providers["first"].CreateInstance();
                bool warned = false;
                // AddHotKey must return false and show the HotKeyInUseErrorTitle warning. The hot
                // key stays in the manager, unregistered, with the handler kept.
                Run(() => Assert.False(manager.AddHotKey(manager.CreateHotKey(Keys.F7, Keys.Control | Keys.Alt), handler)),
                    When<Form>(f => f.Text == Messages.HotKeyInUseErrorTitle, f => { warned = true; f.DialogResult = DialogResult.OK; }));
                Assert.True(warned);
                Assert.False(Find(manager, Keys.F7).Registered);
                Assert.Same(handler, Find(manager, Keys.F7).Handlers.Single());
                // With silent set, AddHotKey is called outside Run, because no warning dialog is
                // expected. It still returns false.
                Assert.False(manager.AddHotKey(manager.CreateHotKey(Keys.F7, Keys.Control | Keys.Alt), manager.Providers["second"].CreateInstance(), true));
            }
            finally
            {
                // The outside registration is removed even when an assertion fails, so other tests
                // can use Ctrl+Alt+F7.
                User32.UnregisterHotKey(m_form.Handle, 0xBFFF);
            }
        }

        [Fact]
        public void PlugInsLoadOncePerProviderInPriorityOrderInitializedBeforeLoad()
        {
            GlobalHotKeyManager manager = Start(Config(""));
            // Apart from construction, both providers are initialized before either loads its
            // configuration, each in LoadPriority order.
            Assert.Equal(new[] { "init first", "init second", "load first", "load second" }, m_log.Where(e => !e.StartsWith("new")));
            // Each of the two providers is constructed exactly once.
            Assert.Equal(2, m_log.Count(e => e.StartsWith("new")));
            Assert.Equal(new[] { "CoreTestPlugIn" }, manager.PlugIns.Keys);
            // Providers are listed with slimKEYS first, then the plug-in's providers in priority
            // order.
            Assert.Equal(new[] { "slimKEYS", "first", "second" }, manager.Providers.Keys);
        }

        [Fact]
        public void PathsAreKeptRelativeToTheStartDiskOnlyWithR()
        {
            // The manager is built without a form, because path conversion needs no window.
            GlobalHotKeyManager manager = new GlobalHotKeyManager(null);
            string file = Path.Combine(Path.GetTempPath(), "store.xml");
            // With RelativePath null, MakeRelativePath returns the path unchanged.
            Assert.Equal(file, manager.MakeRelativePath(file));
            Program.RelativePath = Path.GetTempPath();
            string relative = manager.MakeRelativePath(file);
            Assert.False(Path.IsPathRooted(relative));
            // Once RelativePath is set, a path under it is stored relative and turned back into
            // the same full path. An absolute path passes through MakeAbsolutePath unchanged.
            Assert.Equal(file, manager.MakeAbsolutePath(relative));
            Assert.Equal(file, manager.MakeAbsolutePath(file));
        }
    }
}
