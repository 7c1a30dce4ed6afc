/*
 * xUnit tests that drive a password-store provider and its forms end to end through a test manager
 * that records hotkeys, handlers and alerts instead of acting on them. Each test gets its own
 * temporary directory and a fresh provider. Helpers build a sample store, simulate a restart by
 * saving and reloading the configuration, and answer modal forms in order through Run, When and
 * Answer from Ui. The tests cover the stores editor, store file encryption, launcher keys, help
 * pages, the AesStream format, password schemes, Password Safe import, naming patterns and
 * configuration round trips.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys.SlimLaunch;
using AlneNex.Utils;
using Xunit;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    /// <summary>
    /// Stands in for the launch manager so tests can read back which hotkeys and handlers were
    /// registered; every registration succeeds.
    /// </summary>
    internal class PasswordsTestManager : LaunchTestManager
    {
        public List<string> HotKeys = new List<string>();
        /// <summary>
        /// Hands back a TestHotKey in place of the base implementation's hotkey.
        /// </summary>
        public override HotKey CreateHotKey(Keys key, Keys modifiers) { return new TestHotKey(key, modifiers); }
        /// <summary>
        /// Routes the two-argument overload through the three-argument one with silent false, so
        /// both paths get recorded.
        /// </summary>
        public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler) { return AddHotKey(hotKey, handler, false); }
        public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler, bool silent)
        {
            // Handlers and hotkey strings are appended in the same order, so AddedHandlers[i]
            // belongs to HotKeys[i]; the setup test relies on index 0 being the passwords handler
            // and index 1 the launcher.
            AddedHandlers.Add(handler);
            // Formats the registration as modifiers, then "+", then key; with the flags enum Keys,
            // LWin plus Control with P reads "LWin, Control+P".
            HotKeys.Add(hotKey.Modifiers + "+" + hotKey.Key);
            return true;
        }
    }

    public class PasswordsTests : IDisposable
    {
        private readonly PasswordsTestManager m_manager = new PasswordsTestManager();
        /// <summary>
        /// A GUID in "N" format (32 hex digits) makes the folder unique, and xUnit builds a new
        /// instance for each test, so every test writes its store files into a folder of its own.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "PasswordsTests" + Guid.NewGuid().ToString("N"));
        private SlimLaunchPasswordsProvider m_provider;

        /// <summary>
        /// Registers the launcher's hotkey handler provider first and then the passwords provider,
        /// so the manager holds both before any test runs.
        /// </summary>
        public PasswordsTests()
        {
            Directory.CreateDirectory(m_dir);
            m_manager.Providers.Add(new SlimLaunchHotKeyHandlerProvider(m_manager));
            m_provider = NewProvider();
        }

        /// <summary>
        /// Deletes the folder recursively, including every store file the test wrote.
        /// </summary>
        public void Dispose() { Directory.Delete(m_dir, true); }

        // The provider allows one instance per process (its constructor checks): each test, and
        // each restart within a test, makes a new one.
        private SlimLaunchPasswordsProvider NewProvider()
        {
            // Resets the private static field by reflection so the constructor's one-instance
            // check passes again; if the field name no longer matched, GetField would return null
            // and this line would throw.
            typeof(SlimLaunchPasswordsProvider).GetField("mg_globalInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // On the first call, made from the constructor, m_provider is still null.
            m_manager.Providers.Remove(m_provider);
            SlimLaunchPasswordsProvider provider = new SlimLaunchPasswordsProvider(m_manager);
            m_manager.Providers.Add(provider);
            return provider;
        }

        // Saves the provider's configuration and loads it into a new provider, as a restart.
        private XmlDocument Restart()
        {
            // Save from Ui captures what SaveConfiguration writes as an XmlNode, which is then
            // loaded into the replacement provider.
            XmlNode saved = Save(m_provider.SaveConfiguration);
            m_provider = NewProvider();
            Assert.True(m_provider.LoadConfiguration(saved));
            // Returns the owning document so a test can edit the saved XML and load it again, as
            // the configuration test does.
            return saved.OwnerDocument;
        }

        // A store "Work" with a mail entry and a bank entry without a password.
        private PasswordStore NewStore()
        {
            // The main password is "main", and the encrypted file lives inside the test folder.
            PasswordStore store = new PasswordStore("Work", Path.Combine(m_dir, "work.skps"), PasswordStore.ProtectPassword("main"));
            // The arguments fill category "Web", title "Mail", user name, email, protected
            // password and address, which is why the entry is named "Web : Mail".
            store.Passwords.Add(new PasswordLaunchableItem(store, "", "Mail", "Web", "bob", "bob@example.com", PasswordStore.ProtectPassword("s3cret"), "mail.example.com", ""));
            // Its password is null; the launcher test expects Enter on this entry to copy an empty
            // string.
            store.Passwords.Add(new PasswordLaunchableItem(store, "", "Bank", "Money", "", "", null, "", ""));
            store.NamingPattern = store.NamingPattern; // builds the names
            // Writes the encrypted file before the store is registered, so a test can read its
            // first bytes straight away.
            store.UpdateFile();
            m_provider.Stores.Add(store.Name, store);
            return store;
        }

        /// <summary>
        /// FillPassword only writes into a control, so a throwaway TextBox is filled and its Text
        /// read back; the using block disposes the box.
        /// </summary>
        private static string PasswordOf(PasswordLaunchableItem item)
        {
            using (TextBox box = new TextBox())
            {
                item.FillPassword(box);
                return box.Text;
            }
        }

        private static void Click(Control parent, string name) { Find<Button>(parent, name).PerformClick(); }

        private static TreeNode Node(TreeView tree, string text)
        {
            // Flattens two levels, each top-level category followed by its entries; Single throws
            // if the text is missing or shows up twice, so category and entry texts must differ.
            return tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>().Concat(new[] { n })).Single(n => n.Text == text);
        }

        // Reads the entries of a locked store, answering its main password prompts in turn.
        private static string[] Unlock(PasswordStore store, params string[] passwords)
        {
            string[] names = null;
            // Run executes the read and answers each MainPasswordForm in turn with the next
            // password; for example, Unlock(store, "wrong", "main") answers the first prompt with
            // "wrong" and the second with "main". In these tests, reading Passwords on a restarted
            // store is what raises the prompts.
            Run(() => names = store.Passwords.Select(i => i.Name).ToArray(), passwords.Select(p => When<MainPasswordForm>(form =>
            {
                Find<TextBox>(form, "PasswordTextBox").Text = p;
                form.AcceptButton.PerformClick();
            })).ToArray());
            return names;
        }

        private void FillAddStoreForm(AddStoreForm form, string name, string file)
        {
            Find<TextBox>(form, "StoreNameTextBox").Text = name;
            // With only a name entered, OK must still be disabled, so file and passwords are
            // required before the store can be added.
            Assert.False(Find<Button>(form, "okButton").Enabled);
            Find<TextBox>(form, "FilenameTextBox").Text = Path.Combine(m_dir, file);
            Find<TextBox>(form, "MainPasswordTextBox").Text = "main";
            Find<TextBox>(form, "MainPasswordAgainTextBox").Text = "main";
            form.AcceptButton.PerformClick();
        }

        [Fact]
        public void SetupCreatesStoreWithMainPasswordAndItsHotKeys()
        {
            // Setup(false) must return false while the add-store form is answered with the name
            // "Default".
            Run(() => Assert.False(m_provider.Setup(false)), When<AddStoreForm>(form => FillAddStoreForm(form, "Default", "default.skps")));

            PasswordStore store = m_provider.Stores["Default"];
            Assert.True(File.Exists(store.Filename));
            // Setup is expected to register exactly two hotkeys, in this order.
            Assert.Equal(new[] { "LWin, Control+P", "LWin, Control+B" }, m_manager.HotKeys);
            Assert.IsType<SlimLaunchPasswordsHandler>(m_manager.AddedHandlers[0]);
            // The launcher handler must hold a single source, and it must point at the new store.
            SlimLaunchPasswordsSource source = (SlimLaunchPasswordsSource)((SlimLaunchHotKeyHandler)m_manager.AddedHandlers[1]).Sources.Single();
            Assert.Equal("Default", source.StoreName);
        }
    

        [Fact]
        public void StoresEditorAddsEditsRenamesDragsAndDeletesEntriesCancelLeavesAndOkWrites()
        {
            NewStore();
            byte[] before = File.ReadAllBytes(Path.Combine(m_dir, "work.skps"));
            // The first pass cancels and checks that nothing changed; the second confirms with OK,
            // and the restart at the end checks that the changes were written.
            foreach (bool ok in new[] { false, true })
            {
                PasswordStore store = m_provider.Stores["Work"];
                Run(() => m_provider.CreateInstance().OnHotKeyPressed(null, null), When<EditPasswordStoresForm>(form =>
                {
                    TreeView tree = Find<TreeView>(form, "PasswordsTreeView");
                    // Adding with "Mail" selected is expected to give the new entry Mail's
                    // category, "Web", as the assert inside shows.
                    tree.SelectedNode = Node(tree, "Mail");
                    Run(() => Click(form, "AddPasswordButton"), When<EditPasswordForm>(edit =>
                    {
                        Assert.Equal("Web", Find<ComboBox>(edit, "CategoryCombo").Text);
                        Find<TextBox>(edit, "TitleTextBox").Text = "Shop";
                        // The Simple button generates an 8-character letters-and-digits password,
                        // which is checked below on the second entry.
                        Click(edit, "SimpleButton");
                        edit.AcceptButton.PerformClick();
                    }));
                    tree.SelectedNode = Node(tree, "Mail");
                    Run(() => Click(form, "EditPasswordButton"), When<EditPasswordForm>(edit =>
                    {
                        Find<ComboBox>(edit, "CategoryCombo").Text = "Post";
                        edit.AcceptButton.PerformClick();
                    }));
                    // Calls the protected handler directly with the new label, as if the user had
                    // renamed "Mail" to "Email" in place.
                    Call(tree, "OnAfterLabelEdit", new NodeLabelEditEventArgs(Node(tree, "Mail"), "Email"));
                    System.Drawing.Rectangle money = Node(tree, "Money").Bounds;
                    // DragEventArgs takes screen coordinates, so a point 2 pixels inside the
                    // "Money" node is converted with PointToScreen; dropping "Shop" there moves it
                    // into category Money.
                    System.Drawing.Point drop = tree.PointToScreen(new System.Drawing.Point(money.X + 2, money.Y + 2));
                    Call(tree, "OnDragDrop", new DragEventArgs(new DataObject(Node(tree, "Shop")), 0, drop.X, drop.Y, DragDropEffects.Move, DragDropEffects.Move));
                    tree.SelectedNode = Node(tree, "Bank");
                    Run(() => Click(form, "DeletePasswordButton"), Answer(DialogResult.Yes));
                    // After the add, recategorize, rename, move and delete, the list holds "Post :
                    // Email" and then "Money : Shop".
                    Assert.Equal(new[] { "Post : Email", "Money : Shop" }, store.Passwords.Select(i => i.Name));
                    Assert.Matches("^[a-zA-Z0-9]{8}$", PasswordOf(store.Passwords[1]));
                    if (ok)
                        Click(form, "okButton");
                    else
                        Run(() => Click(form, "cancelButton"), Answer(DialogResult.Yes));
                }));
                if (!ok)
                {
                    // After cancel, the file must be byte-for-byte what it was before the editor
                    // opened, and the names must be the originals.
                    Assert.Equal(before, File.ReadAllBytes(store.Filename));
                    Assert.Equal(new[] { "Web : Mail", "Money : Bank" }, m_provider.Stores["Work"].Passwords.Select(i => i.Name));
                }
            }
            Restart();
            Assert.Equal(new[] { "Post : Email", "Money : Shop" }, Unlock(m_provider.Stores["Work"], "main"));
        }

        [Fact]
        public void StoresEditorRenamedCategoryTakesNewEntriesShadesCategoriesAndReadOnlyEditorRenamesNothing()
        {
            PasswordStore store = NewStore();
            string[] shown = null;
            foreach (bool readOnly in new[] { true, false })
            {
                // Starting a store change before the editor opens makes this first pass the
                // read-only case: the category rename below must not take effect, and
                // CancelStoreChanges closes that change before the writable pass.
                if (readOnly)
                    m_provider.BeginStoreChanges();
                Run(() => m_provider.CreateInstance().OnHotKeyPressed(null, null), When<EditPasswordStoresForm>(form =>
                {
                    TreeView tree = Find<TreeView>(form, "PasswordsTreeView");
                    // Category nodes are drawn with a lightened version of the manager's fore
                    // color.
                    Assert.Equal(ControlPaint.Light(m_manager.ControlForeColor), Node(tree, "Web").ForeColor);
                    tree.SelectedNode = Node(tree, "Web");
                    tree.SelectedNode.BeginEdit();
                    // While a label is being edited, the edit box is the only TextBox among the
                    // tree's controls, so it is typed into directly; EndEdit(false) then commits
                    // the label.
                    All(tree).OfType<TextBox>().Single().Text = "Post";
                    tree.SelectedNode.EndEdit(false);
                    if (!readOnly)
                        Run(() => Click(form, "AddPasswordButton"), When<EditPasswordForm>(edit =>
                        {
                            Find<TextBox>(edit, "TitleTextBox").Text = "Shop";
                            edit.AcceptButton.PerformClick();
                        }));
                    // Captures each top-level node as text plus child count while the form is
                    // still open.
                    shown = tree.Nodes.Cast<TreeNode>().Select(n => n.Text + " " + n.Nodes.Count).ToArray();
                    Click(form, readOnly ? "cancelButton" : "okButton");
                }));
                Assert.Equal(new[] { "Money 1", readOnly ? "Web 1" : "Post 2" }, shown);
                if (readOnly)
                {
                    Assert.Equal("Web : Mail", store.Passwords[0].Name);
                    m_provider.CancelStoreChanges();
                }
            }
            Restart();
            // The new entry comes after the existing ones, and the renamed category sticks across
            // the restart.
            Assert.Equal(new[] { "Post : Mail", "Money : Bank", "Post : Shop" }, Unlock(m_provider.Stores["Work"], "main"));
        }

        [Fact]
        public void StoresEditorGeneratesPasswordsSetsNamingPatternChangesMainPasswordAndAddsAndDeletesStores()
        {
            PasswordStore store = NewStore();
            Run(() => m_provider.CreateInstance().OnHotKeyPressed(null, null), When<EditPasswordStoresForm>(form =>
            {
                // First, so that a failure here closes the editor without asking to discard changes.
                Run(() => Click(form, "changeMainPasswordButton"), When<ChangeMainPasswordForm>(change =>
                {
                    // The new password is typed twice, along with the current one, before OK
                    // becomes enabled; a message box that follows is answered with OK.
                    Find<TextBox>(change, "mainPasswordTextBox").Text = "new";
                    Find<TextBox>(change, "mainPasswordAgainTextBox").Text = "new";
                    Find<TextBox>(change, "currentPasswordTextBox").Text = "main";
                    Assert.True(Find<Button>(change, "okButton").Enabled);
                    change.AcceptButton.PerformClick();
                }), Answer(DialogResult.OK));
                Run(() => Click(form, "passwordGenerationButton"), When<PasswordGenerationForm>(generation =>
                {
                    // Sets the complex scheme to 20 characters with web-safe symbols; the full
                    // symbols box must stay unchecked.
                    Find<NumericUpDown>(generation, "ComplexLengthUpDown").Value = 20;
                    Find<CheckBox>(generation, "ComplexWebSafeSymbolsCheck").Checked = true;
                    Assert.False(Find<CheckBox>(generation, "ComplexSymbolsCheck").Checked);
                    generation.AcceptButton.PerformClick();
                }));
                TreeView tree = Find<TreeView>(form, "PasswordsTreeView");
                tree.SelectedNode = Node(tree, "Bank");
                Run(() => Click(form, "EditPasswordButton"), When<EditPasswordForm>(edit =>
                {
                    // The Complex button gives "Bank" a password drawn from that scheme, checked
                    // below as 20 characters of letters, digits and "-_.~".
                    Click(edit, "ComplexButton");
                    edit.AcceptButton.PerformClick();
                }));
                Run(() => Click(form, "namingPatternButton"), When<NamingPatternForm>(naming =>
                {
                    Find<ComboBox>(naming, "PatternCombo").Text = "<title> (<username>)";
                    naming.AcceptButton.PerformClick();
                }));
                Run(() => Click(form, "AddStoreButton"), When<AddStoreForm>(add => FillAddStoreForm(add, "Home", "home.skps")));
                Assert.Equal(new[] { "Work", "Home" }, m_provider.Stores.Keys);
                // Deleting, confirmed with Yes, removes "Home" from the stores, but the file it
                // wrote stays on disk, as the asserts after the editor closes check.
                Run(() => Click(form, "DeleteStoreButton"), Answer(DialogResult.Yes));
                Click(form, "okButton");
            }));
            Assert.Equal(new[] { "Work" }, m_provider.Stores.Keys);
            Assert.True(File.Exists(Path.Combine(m_dir, "home.skps")));
            Assert.Matches("^[a-zA-Z0-9_.~-]{20}$", PasswordOf(store.Passwords[1]));
            Assert.Equal(new[] { "Mail (bob)", "Bank ()" }, store.Passwords.Select(i => i.Name));
            Restart();
            // After the restart, a first prompt is answered with the old main password and a
            // second with the new one.
            Assert.Equal(new[] { "Mail (bob)", "Bank ()" }, Unlock(m_provider.Stores["Work"], "main", "new"));
        }

        [Fact]
        public void StoreFileIsEncryptedReopensWithMainPasswordRefusesWrongOneAndReportsTampering()
        {
            string file = NewStore().Filename;
            byte[] data = File.ReadAllBytes(file);
            foreach (Encoding encoding in new[] { Encoding.UTF8, Encoding.Unicode })
                Assert.DoesNotContain("s3cret", encoding.GetString(data));

            Restart();
            Assert.Equal(new[] { "Web : Mail", "Money : Bank" }, Unlock(m_provider.Stores["Work"], "wrong", "main"));
            Assert.Equal("s3cret", PasswordOf(m_provider.Stores["Work"].Passwords[0]));

            // Flips the lowest bit of the middle byte so the file no longer decrypts.
            data[data.Length / 2] ^= 1;
            File.WriteAllBytes(file, data);
            Restart();
            // The tampered store reads as empty, stays undecrypted, and raises exactly one alert.
            Assert.Empty(Unlock(m_provider.Stores["Work"], "main"));
            Assert.False(m_provider.Stores["Work"].Decrypted);
            Assert.StartsWith("Decrypt Password Store: ", m_manager.Alerts.Single());
            m_provider.BeginStoreChanges();
            // Committing changes on a store that failed to decrypt must leave the tampered file
            // exactly as it was.
            m_provider.CommitStoreChanges();
            Assert.Equal(data, File.ReadAllBytes(file));
        }

        [Fact]
        public void LauncherFindsEntriesEnterCopiesPasswordCtrlUAndCtrlECopyAndCtrlPEdits()
        {
            NewStore();
            // Creates a launcher from the provider registered as "slimLAUNCH" and gives it a
            // passwords source for "Work".
            SlimLaunchHotKeyHandler launcher = (SlimLaunchHotKeyHandler)m_manager.FindProvider("slimLAUNCH").CreateInstance();
            launcher.Sources.Add(new SlimLaunchPasswordsSource(m_provider, "Work"));
            // Opens the launcher, types the command, and runs the given action on the launcher
            // form.
            Action<string, Action<SlimLaunchForm>> launch = (command, act) => Run(() => launcher.OnHotKeyPressed(null, null), When<SlimLaunchForm>(form =>
            {
                Find<TextBox>(form, "CommandTextBox").Text = command;
                act(form);
            }));

            launch("mail", form =>
            {
                Assert.Equal("Web : Mail", ((LaunchableItem)Find<ListBox>(form, "MatchingItemListBox").SelectedItem).Name);
                // Ctrl+U copies the user name and Ctrl+E the email; Ctrl+P opens the entry editor,
                // where the title is changed to "Post".
                Key(form, Keys.Control | Keys.U);
                Assert.Equal("bob", Clipboard.GetText());
                Key(form, Keys.Control | Keys.E);
                Assert.Equal("bob@example.com", Clipboard.GetText());
                Run(() => Key(form, Keys.Control | Keys.P), When<EditPasswordForm>(edit =>
                {
                    Find<TextBox>(edit, "TitleTextBox").Text = "Post";
                    edit.AcceptButton.PerformClick();
                }));
            });
            // "wpost" must find the renamed "Web : Post"; Enter copies its password.
            launch("wpost", form => Key(form, Keys.Enter));
            Assert.Equal("s3cret", Clipboard.GetText());
            launch("bank", form => Key(form, Keys.Enter));
            // Enter on the entry with no password copies an empty string, and no alert is raised.
            Assert.Equal("", Clipboard.GetText());
            Assert.Empty(m_manager.Alerts);

            Restart();
            Assert.Equal(new[] { "Web : Post", "Money : Bank" }, Unlock(m_provider.Stores["Work"], "main"));
        }

        [Fact]
        public void HelpPagesShowAndTheirAddLinkCreatesStoreWithChosenLauncherHotKey()
        {
            List<string> titles = new List<string>();
            // ShowHelp(null) must open the getting-started page, which is closed straight away.
            Run(() => Assert.True(m_provider.ShowHelp(null)), When<HtmlForm>(page => { titles.Add(page.Text); page.Close(); }));
            Run(() => Assert.True(m_provider.Setup(true)), When<HtmlForm>(page =>
            {
                titles.Add(page.Text);
                LinkLabel link = All(page).OfType<LinkLabel>().Single(l => l.Links.Count > 0);
                Assert.Equal("/add", link.Links[0].LinkData);
                // Clicking the page's only link, whose data is "/add", opens the add-store form.
                Run(() => Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0])),
                    When<AddStoreForm>(add => FillAddStoreForm(add, "Home", "home.skps")));
                page.Close();
            }));
            Assert.Equal(new[] { "slimLAUNCH.Passwords - Getting Started", "slimLAUNCH.Passwords" }, titles);
            Assert.True(m_provider.Stores.ContainsKey("Home"));
            // Adding a store from the help page registers the launcher on "LWin+L" rather than the
            // launcher hotkey registered by Setup(false).
            Assert.Equal(new[] { "LWin, Control+P", "LWin+L" }, m_manager.HotKeys);
            // A help topic the provider does not know returns false.
            Assert.False(m_provider.ShowHelp("other"));
        }

        private static byte[] Crypt(byte[] data, string password, bool writing)
        {
            // When writing, inner collects the output; when reading, inner holds the input and
            // result collects the decrypted bytes.
            MemoryStream inner = writing ? new MemoryStream() : new MemoryStream(data), result = new MemoryStream();
            using (AesStream aes = new AesStream(inner, password, 256, writing))
            {
                if (writing)
                    aes.Write(data, 0, data.Length);
                else
                    aes.CopyTo(result);
            }
            // The arrays are taken after the using block, so anything AesStream writes when
            // disposed is included; MemoryStream.ToArray still works on a closed stream.
            return writing ? inner.ToArray() : result.ToArray();
        }

        [Fact]
        public void AesStreamRoundTripsAndRefusesWrongPasswordAndChangedOrCutData()
        {
            // 5000 'x' characters plus "end" give 5003 UTF-8 bytes.
            byte[] plain = Encoding.UTF8.GetBytes(new string('x', 5000) + "end");
            // A copy is passed, so the buffer handed to Write is separate from plain, which is
            // still compared later.
            byte[] data = Crypt((byte[])plain.Clone(), "main", true);
            // Output length is 16 + 2 + 5003 + 64 = 5085 bytes, so the payload is exactly as long
            // as the input.
            Assert.Equal(16 + 2 + plain.Length + 64, data.Length);
            Assert.Equal(plain, Crypt(data, "main", false));
            // A wrong password fails with CryptographicException, while changed or cut data fails
            // with InvalidDataException.
            Assert.Throws<CryptographicException>(() => Crypt(data, "wrong", false));
            // Checks the first byte after the 18-byte header (18), the last payload byte (18 +
            // 5003 - 1 = 5020) and the very last byte (5084), flipping the high bit of each.
            foreach (int index in new[] { 18, 18 + plain.Length - 1, data.Length - 1 })
            {
                byte[] changed = (byte[])data.Clone();
                changed[index] ^= 0x80;
                Assert.Throws<InvalidDataException>(() => Crypt(changed, "main", false));
            }
            Assert.Throws<InvalidDataException>(() => Crypt(data.Take(40).ToArray(), "main", false));
        }

        [Fact]
        public void PasswordSchemeKeepsLengthWithinLimitsAndUsesOnlyChosenCharacters()
        {
            PasswordScheme simple = new PasswordScheme(true), complex = new PasswordScheme(false);
            // Defaults: simple makes 8 letters and digits, complex makes 16 printable ASCII
            // characters from '!' to '~'.
            Assert.Matches("^[a-zA-Z0-9]{8}$", simple.Generate());
            Assert.Matches("^[!-~]{16}$", complex.Generate());
            Assert.Contains("!", complex.Characters);
            simple.Length = 2;
            // A length below the minimum is raised to 4, and 5000 is capped at 1024.
            Assert.Equal(4, simple.Length);
            complex.Length = 5000;
            Assert.Equal(1024, complex.Generate().Length);
            simple.LowercaseLetters = simple.UppercaseLetters = false;
            simple.WebSafeSymbols = true;
            // Characters lists the enabled sets in a fixed order: lowercase, uppercase, digits,
            // web-safe symbols.
            Assert.Equal("0123456789-_.~", simple.Characters);
            simple.Digits = simple.WebSafeSymbols = false;
            // With every character set turned off, Characters falls back to the lowercase letters.
            Assert.Equal("abcdefghijklmnopqrstuvwxyz", simple.Characters);
        }

        [Fact]
        public void ImportReadsPasswordSafeXmlAndRefusesOtherFiles()
        {
            PasswordStore store = NewStore();
            string file = Path.Combine(m_dir, "safe.xml");
            Action<string> import = xml =>
            {
                File.WriteAllText(file, xml);
                Run(() => m_provider.CreateInstance().OnHotKeyPressed(null, null), When<EditPasswordStoresForm>(form =>
                {
                    Run(() => Click(form, "ImportButton"), When<Form>(dialog =>
                    {
                        // In the open-file dialog, the last plain ComboBox is taken as the file
                        // name box, and Open is pressed.
                        All(dialog).Last(c => c.GetType() == typeof(ComboBox)).Text = file;
                        All(dialog).OfType<Button>().Single(b => b.Text == "Open").PerformClick();
                    }));
                    Click(form, "okButton");
                }));
            };
            import("<?xml version=\"1.0\"?><passwordsafe delimiter=\"|\">" +
                "<entry><group>Web</group><title>Forum</title><username>ann@example.com</username><password>pw1</password>" +
                "<url>forum.example.com</url><notes>line1|line2</notes></entry>" +
                "<entry><title></title><password>skipped</password></entry><entry><title>Chess</title></entry></passwordsafe>");
            PasswordLaunchableItem forum = store.Passwords[2], chess = store.Passwords[3];
            // An entry with no group is named with an empty category, " : Chess".
            Assert.Equal(new[] { "Web : Forum", " : Chess" }, new[] { forum.Name, chess.Name });
            // A user name containing "@" fills both the user name and the email, and notes split
            // by the file's delimiter "|" get "\n" in its place.
            Assert.Equal(new[] { "ann@example.com", "ann@example.com", "pw1", "forum.example.com", "line1\nline2" },
                new[] { forum.UserName, forum.Email, PasswordOf(forum), forum.UrlAddress, forum.Notes });
            // Copying the password of an entry that has none must not throw; the store holds its 2
            // entries plus 2 imported ones.
            chess.CopyPasswordToClipboard();
            Assert.Equal(4, store.Passwords.Count);

            import("<bookmarks/>");
            // A file without a passwordsafe root gives exactly this one alert.
            Assert.Equal("Import Passwords: The file is not a Password Safe XML file.", m_manager.Alerts.Single());
        }

        [Fact]
        public void NamingPatternReplacesFieldsIgnoringCaseAndRenamesEntries()
        {
            PasswordStore store = NewStore();
            // Placeholders match regardless of case, and a placeholder may repeat; <address> takes
            // the URL, and empty fields become empty text, which leaves two spaces in the "Bank"
            // name.
            store.NamingPattern = "<TITLE> {<username>, <Email>} <address> <category><category>";
            Assert.Equal(new[] { "Mail {bob, bob@example.com} mail.example.com WebWeb", "Bank {, }  MoneyMoney" }, store.Passwords.Select(i => i.Name));
        }

        [Fact]
        public void ConfigurationKeepsStoresSchemesAndEditorPlaceAndNumbersDuplicateStoreNames()
        {
            NewStore().NamingPattern = "<title>";
            m_provider.SimplePasswordScheme.Length = 12;
            m_provider.ComplexPasswordScheme.WebSafeSymbols = true;
            m_provider.ComplexPasswordScheme.Symbols = false;
            m_provider.EditStoresLastLocation = new System.Drawing.Point(10, 20);
            XmlDocument document = Restart();
            Assert.Equal(12, m_provider.SimplePasswordScheme.Length);
            // Complex scheme with web-safe symbols on and full symbols off survives the restart as
            // letters, digits and "-_.~".
            Assert.Equal("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~", m_provider.ComplexPasswordScheme.Characters);
            Assert.Equal(new System.Drawing.Point(10, 20), m_provider.EditStoresLastLocation);
            Assert.Equal("<title>", m_provider.Stores["Work"].NamingPattern);

            // Edits the saved XML so the simple length reads "2".
            document.DocumentElement.SelectSingleNode("Settings/SimplePasswordScheme/Length").InnerText = "2";
            // Loads into the same provider, which still holds "Work", so the loaded copy becomes
            // "Work (#2)", and the length of 2 is raised to 4.
            m_provider.LoadConfiguration(document.DocumentElement);
            Assert.Equal(new[] { "Work", "Work (#2)" }, m_provider.Stores.Keys);
            Assert.Equal(4, m_provider.SimplePasswordScheme.Length);
        }
    }
}
