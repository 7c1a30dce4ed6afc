/*
 * Tests slimLAUNCH against counting doubles. LaunchTestItem counts launches, and LaunchTestSource
 * counts edits, starts, pauses and resumes. LaunchTestProvider makes and records sources, and
 * LaunchTestManager serves the providers and records added handlers. Each test gets a new
 * LaunchTests instance, whose constructor wires a SlimLaunchHotKeyHandler to one source tagged
 * one, holding Internet Explorer, Notepad and Calculator. Tests drive the launcher form, the
 * SlimLaunchThis editor and the property editor through Run steps, then check rankings, launches,
 * remembered commands, source lifecycle calls, help pages and configuration round trips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys.SlimLaunch;
using Xunit;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    internal class LaunchTestItem : LaunchableItem
    {
        /// <summary>
        /// Counts calls to Launch, so tests can see which item was launched and how often.
        /// </summary>
        public int Launches;
        /// <summary>
        /// When set, Clone returns null; the Ctrl+T test sets it so that Calculator yields no
        /// SlimLaunchThis handler.
        /// </summary>
        public bool NoClone;
        public LaunchTestItem(string name) : base(name) { }
        public override string Description { get { return "test item " + Name; } }
        public override string ProviderName { get { return LaunchTestProvider.ProviderName; } }
        public override LaunchableItem Clone() { return NoClone ? null : new LaunchTestItem(Name); }
        /// <summary>
        /// Runs the base launch first, then counts; tests read LastLaunchCommand afterwards.
        /// </summary>
        public override void Launch(HotKeyManager manager, string command, Keys modifiers) { base.Launch(manager, command, modifiers); Launches++; }
        /// <summary>
        /// Reads back the single Name element that SaveConfiguration writes.
        /// </summary>
        public override bool LoadConfiguration(XmlNode parentNode) { Name = parentNode.SelectSingleNode("Name").InnerText; return true; }
        public override void SaveConfiguration(XmlWriter writer) { writer.WriteElementString("Name", Name); }
    }

    /// <summary>
    /// The same item with a property editor, an empty Panel, so the SlimLaunchThis editor has an
    /// inner editor to drop.
    /// </summary>
    internal class LaunchTestEditableItem : LaunchTestItem, IWindowsFormsEditor
    {
        public LaunchTestEditableItem(string name) : base(name) { }
        public Control GetPropertyEditor() { return new Panel(); }
        public void ApplyPropertyEditor(Control propertyEditor) { }
        public void CancelPropertyEditor(Control propertyEditor) { }
    }

    internal class LaunchTestSource : ILaunchableItemSource
    {
        public List<LaunchableItem> ItemList = new List<LaunchableItem>();
        public string Tag = "new";
        public bool EditResult = true, Disposed;
        /// <summary>
        /// Counters for each lifecycle call. LaunchesAtResume takes the items' total launches when
        /// ResumeUpdate runs, which shows whether a launch came before updates resumed.
        /// </summary>
        public int Edits, Starts, Pauses, Resumes, LaunchesAtResume;
        public LaunchTestProvider MyProvider;
        public string Description { get { return "Test source " + Tag; } }
        public IEnumerable<LaunchableItem> Items { get { return ItemList; } }
        public string Name { get { return Tag; } }
        public ILaunchableItemProvider Provider { get { return MyProvider; } }
        public bool Edit(HotKeyManager manager) { Edits++; return EditResult; }
        /// <summary>
        /// Reads the Tag and one item per Item element, the layout SaveConfiguration writes; items
        /// are appended to any already in the list.
        /// </summary>
        public bool LoadConfiguration(XmlNode parentNode)
        {
            Tag = parentNode.SelectSingleNode("Tag").InnerText;
            foreach (XmlNode node in parentNode.SelectNodes("Item"))
                ItemList.Add(new LaunchTestItem(node.InnerText));
            return true;
        }
        public void SaveConfiguration(XmlWriter writer)
        {
            writer.WriteElementString("Tag", Tag);
            foreach (LaunchableItem item in ItemList)
                writer.WriteElementString("Item", item.Name);
        }
        public void StartUpdate() { Starts++; }
        public void PauseUpdate() { Pauses++; }
        public void ResumeUpdate() { Resumes++; LaunchesAtResume = ItemList.Sum(i => ((LaunchTestItem)i).Launches); }
        public void Dispose() { Disposed = true; }
    }

    /// <summary>
    /// Supplies only items and sources; CreateInstance throws, so it never makes a hot key handler
    /// itself.
    /// </summary>
    internal class LaunchTestProvider : HotKeyHandlerProvider, ILaunchableItemProvider
    {
        /// <summary>
        /// Also serves as the Verb, so FindProvider matches it against the Provider attribute of a
        /// saved source.
        /// </summary>
        public const string ProviderName = "Test.Items";
        public List<LaunchTestSource> Created = new List<LaunchTestSource>();
        public LaunchTestProvider(HotKeyManager manager) : base(manager) { }
        public override string Description { get { return "Test items"; } }
        public override string Verb { get { return ProviderName; } }
        public override int LoadPriority { get { return 20; } }
        public string Name { get { return ProviderName; } }
        public override void Initialize() { }
        public override HotKeyHandler CreateInstance() { throw new NotSupportedException(); }
        public override bool LoadConfiguration(XmlNode parentNode) { return true; }
        public override void SaveConfiguration(XmlWriter writer) { }
        public override bool Setup(bool showHelp) { return false; }
        public LaunchableItem CreateItem() { return new LaunchTestItem("noname"); }
        /// <summary>
        /// Every source made here is kept in Created, so tests can find one that was added through
        /// the forms.
        /// </summary>
        public ILaunchableItemSource CreateSource()
        {
            LaunchTestSource source = new LaunchTestSource();
            source.MyProvider = this;
            Created.Add(source);
            return source;
        }
    }

    internal class LaunchTestManager : TestManager
    {
        public List<HotKeyHandlerProvider> Providers = new List<HotKeyHandlerProvider>();
        public List<HotKeyHandler> AddedHandlers = new List<HotKeyHandler>();
        /// <summary>
        /// Returns providers of the requested type in insertion order.
        /// </summary>
        public override HotKeyHandlerProvider[] GetProviders(Type type) { return Providers.Where(type.IsInstanceOfType).ToArray(); }
        public override HotKeyHandlerProvider FindProvider(string verbName) { return Providers.FirstOrDefault(p => p.Verb == verbName); }
        /// <summary>
        /// Accepts every edit and sets Win+L as the key.
        /// </summary>
        public override bool EditHandler(ref Keys key, ref Keys modifiers, HotKeyHandler handler) { key = Keys.L; modifiers = Keys.LWin; return true; }
        public override HotKey CreateHotKey(Keys key, Keys modifiers) { return null; }
        /// <summary>
        /// No real hot key is made, since CreateHotKey returns null; the handler is only recorded
        /// so the Ctrl+T test can find it.
        /// </summary>
        public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler) { AddedHandlers.Add(handler); return true; }
    }

    public class LaunchTests
    {
        private readonly LaunchTestManager m_manager = new LaunchTestManager();
        private readonly LaunchTestProvider m_items;
        private readonly SlimLaunchHotKeyHandler m_handler;
        private readonly LaunchTestSource m_source;

        public LaunchTests()
        {
            m_items = new LaunchTestProvider(m_manager);
            SlimLaunchHotKeyHandlerProvider launch = new SlimLaunchHotKeyHandlerProvider(m_manager);
            m_manager.Providers.Add(launch);
            m_manager.Providers.Add(m_items);
            m_handler = (SlimLaunchHotKeyHandler)launch.CreateInstance();
            m_source = (LaunchTestSource)m_items.CreateSource();
            // The tag is the source's Name, seen later in the description Launch items from one.
            m_source.Tag = "one";
            foreach (string name in new[] { "Internet Explorer", "Notepad", "Calculator" })
                m_source.ItemList.Add(new LaunchTestItem(name));
            m_handler.Sources.Add(m_source);
            // The flag is static, so it is reset here; the property editor test sets it.
            LaunchableItem.FirstLaunchCommandOnly = false;
        }

        private LaunchTestItem Item(string name)
        {
            // Single throws if the name is missing or repeated.
            return (LaunchTestItem)m_source.ItemList.Single(i => i.Name == name);
        }

        private static string[] Listed(Form form)
        {
            // The item names in the launcher's list, in ranked order.
            return Find<ListBox>(form, "MatchingItemListBox").Items.Cast<LaunchableItem>().Select(i => i.Name).ToArray();
        }

        [Fact]
        public void HotKeyOpensLauncherThatRanksTypedMatchesAndEnterLaunchesEscCloses()
        {
            Run(() => m_handler.OnHotKeyPressed(null, null), When<SlimLaunchForm>(form =>
            {
                // While the launcher is open, the source's updates are paused.
                Assert.Equal(1, m_source.Pauses);
                Find<TextBox>(form, "CommandTextBox").Text = "np";
                // np ranks Notepad ahead of Internet Explorer, which also matches; Ctrl+PageDown
                // and Ctrl+PageUp move the selection down and back up.
                Assert.Equal(new[] { "Notepad", "Internet Explorer" }, Listed(form));
                Key(form, Keys.Control | Keys.PageDown);
                Assert.Equal(1, Find<ListBox>(form, "MatchingItemListBox").SelectedIndex);
                Key(form, Keys.Control | Keys.PageUp);
                Assert.Equal(0, Find<ListBox>(form, "MatchingItemListBox").SelectedIndex);
                Key(form, Keys.Enter);
            }));
            Assert.Equal(1, Item("Notepad").Launches);
            Assert.Equal("np", Item("Notepad").LastLaunchCommand);
            // Updates resume once, and a LaunchesAtResume of 1 shows that the launch came before
            // the resume.
            Assert.Equal(1, m_source.Resumes);
            Assert.Equal(1, m_source.LaunchesAtResume);

            Run(() => m_handler.OnHotKeyPressed(null, null), When<SlimLaunchForm>(form =>
            {
                Find<TextBox>(form, "CommandTextBox").Text = "calc";
                // Escape closes the launcher without launching.
                Key(form, Keys.Escape);
            }));
            Assert.Equal(0, Item("Calculator").Launches);
        }

        [Fact]
        public void AltEnterRemembersNewCommandThatRanksFirstAndCtrlXForgetsIt()
        {
            Run(() => m_handler.OnHotKeyPressed(null, null),
                When<SlimLaunchForm>(form =>
                {
                    Find<TextBox>(form, "CommandTextBox").Text = "ie";
                    // Alt+Enter asks for a new command; np typed there is remembered for Internet
                    // Explorer, and the item is launched once.
                    Key(form, Keys.Enter | Keys.Alt);
                }),
                When<NewCommandForm>(form =>
                {
                    Find<TextBox>(form, "CommandTextBox").Text = "np";
                    form.AcceptButton.PerformClick();
                }));
            Assert.Equal("np", Item("Internet Explorer").LastLaunchCommand);
            Assert.Equal(1, Item("Internet Explorer").Launches);

            Run(() => m_handler.OnHotKeyPressed(null, null), When<SlimLaunchForm>(form =>
            {
                Find<TextBox>(form, "CommandTextBox").Text = "np";
                // The remembered command now ranks Internet Explorer first for np. Ctrl+X forgets
                // it, which restores the plain order and leaves an empty LastLaunchCommand.
                Assert.Equal(new[] { "Internet Explorer", "Notepad" }, Listed(form));
                Key(form, Keys.Control | Keys.X);
                Assert.Equal(new[] { "Notepad", "Internet Explorer" }, Listed(form));
                Key(form, Keys.Escape);
            }));
            Assert.Equal("", Item("Internet Explorer").LastLaunchCommand);
        }

        [Fact]
        public void CtrlTMakesSlimLaunchThisHotKeyThatLaunchesItsItemAndShowsItInItsEditor()
        {
            // Reuses SlimLaunchThisHotKeyHandlerProvider.Instance when it is set; otherwise it
            // creates one on this manager.
            SlimLaunchThisHotKeyHandlerProvider thisProvider = SlimLaunchThisHotKeyHandlerProvider.Instance ?? new SlimLaunchThisHotKeyHandlerProvider(m_manager);
            Item("Calculator").NoClone = true;
            // Ctrl+T on calc picks Calculator, whose Clone returns null, so only the note run adds
            // a handler, for Notepad.
            foreach (string command in new[] { "calc", "note" })
            {
                Run(() => m_handler.OnHotKeyPressed(null, null), When<SlimLaunchForm>(form =>
                {
                    Find<TextBox>(form, "CommandTextBox").Text = command;
                    Key(form, Keys.Control | Keys.T);
                }));
            }
            // EditHandler always accepts, so the handler went on to AddHotKey; Single checks that
            // exactly one was added.
            SlimLaunchThisHotKeyHandler handler = (SlimLaunchThisHotKeyHandler)m_manager.AddedHandlers.Single();
            Assert.Equal("Notepad", handler.Item.Name);
            // Pressing the handler's hot key launches its own item once.
            handler.OnHotKeyPressed(null, null);
            Assert.Equal(1, ((LaunchTestItem)handler.Item).Launches);

            using (Form host = new Form())
            {
                Control editor = ((IWindowsFormsEditor)handler).GetPropertyEditor();
                host.Controls.Add(editor);
                host.Show();
                // The editor names the item's provider in ItemTypeLabel.
                Assert.Equal(LaunchTestProvider.ProviderName, Find<Label>(editor, "ItemTypeLabel").Text);
            }
        }

        [Fact]
        public void SlimLaunchThisEditorChangedToItemWithoutEditorDropsTheOldEditor()
        {
            SlimLaunchThisHotKeyHandlerProvider thisProvider = SlimLaunchThisHotKeyHandlerProvider.Instance ?? new SlimLaunchThisHotKeyHandlerProvider(m_manager);
            SlimLaunchThisHotKeyHandler handler = new SlimLaunchThisHotKeyHandler(thisProvider, new LaunchTestEditableItem("x"));
            using (Form host = new Form())
            {
                Control editor = ((IWindowsFormsEditor)handler).GetPropertyEditor();
                host.Controls.Add(editor);
                host.Show();
                // An editable item shows its own editor, so the no-editor label is hidden.
                Assert.False(Find<Label>(editor, "NoEditorLabel").Visible);
                // Changing the item through the provider form gives an item without an editor: the
                // label appears and the old Panel editor is removed.
                Run(() => Find<Button>(editor, "ChangeItemButton").PerformClick(), When<SelectProviderForm>(form => form.AcceptButton.PerformClick()));
                Assert.True(Find<Label>(editor, "NoEditorLabel").Visible);
                Assert.Empty(Find<Panel>(editor, "InnerEditorPanel").Controls.OfType<Panel>());
            }
        }

        [Fact]
        public void InsInLauncherAddsSourceThroughSelectProviderFormAndItsDialog()
        {
            Run(() => m_handler.OnHotKeyPressed(null, null),
                When<SlimLaunchForm>(form =>
                {
                    // Insert asks for a provider; the source from the accepted one is edited once
                    // and appended after the first source.
                    Key(form, Keys.Insert);
                    Key(form, Keys.Escape);
                }),
                When<SelectProviderForm>(form => form.AcceptButton.PerformClick()));
            LaunchTestSource added = m_items.Created.Last();
            Assert.Equal(1, added.Edits);
            Assert.Same(added, m_handler.Sources.Last());
            Assert.Equal(2, m_handler.Sources.Count);
        }

        [Fact]
        public void PropertyEditorAppliesAddedAndRemovedSourcesAndCancelLeavesThem()
        {
            // The first pass cancels and the second applies, each after the same edits: add a
            // source, select the first, edit it, delete it and tick first-launch-command-only.
            foreach (bool apply in new[] { false, true })
            {
                Control editor = m_handler.GetPropertyEditor();
                using (Form host = new Form())
                {
                    host.Controls.Add(editor);
                    host.Show();
                    ListView list = Find<ListView>(editor, "LaunchSourcesListView");
                    Run(() => Find<Button>(editor, "addSourceButton").PerformClick(),
                        When<SelectProviderForm>(form => form.AcceptButton.PerformClick()));
                    // Unselects the just-added source so that edit and delete act on the first
                    // source only.
                    list.Items[list.Items.Count - 1].Selected = false;
                    list.Items[0].Selected = true;
                    Find<Button>(editor, "editSourceButton").PerformClick();
                    Find<Button>(editor, "deleteSourceButton").PerformClick();
                    Find<CheckBox>(editor, "FirstLaunchCommandCheck").Checked = true;
                    if (apply)
                    {
                        // Applied twice; the start count below shows the second apply starts
                        // nothing more.
                        m_handler.ApplyPropertyEditor(editor);
                        m_handler.ApplyPropertyEditor(editor);
                    }
                    else
                        m_handler.CancelPropertyEditor(editor);
                }
                // Cancel disposes the added source and keeps the original. Apply disposes the
                // original, keeps the added source, starts it once and sets the static flag.
                // m_source.Edits also counts the edit from the applying pass, hence the
                // subtraction.
                LaunchTestSource added = m_items.Created.Last();
                Assert.Equal(1, m_source.Edits - (apply ? 1 : 0));
                Assert.Equal(apply, m_source.Disposed);
                Assert.Equal(!apply, added.Disposed);
                Assert.Equal(apply ? new ILaunchableItemSource[] { added } : new ILaunchableItemSource[] { m_source }, m_handler.Sources);
                Assert.Equal(apply ? 1 : 0, added.Starts);
                Assert.Equal(apply, LaunchableItem.FirstLaunchCommandOnly);
            }
            // Reset, since the flag is static and shared with other tests.
            LaunchableItem.FirstLaunchCommandOnly = false;
        }

        [Fact]
        public void HelpPagesOfBothProvidersShowTheirTitles()
        {
            List<string> titles = new List<string>();
            SlimLaunchThisHotKeyHandlerProvider thisProvider = SlimLaunchThisHotKeyHandlerProvider.Instance ?? new SlimLaunchThisHotKeyHandlerProvider(m_manager);
            Action<HtmlForm> close = form => { titles.Add(form.Text); form.Close(); };
            // The handler's help with no topic, the provider's Setup(true) and the SlimLaunchThis
            // provider's help show these titles in this order; an unknown topic returns false.
            Run(() => Assert.True(m_handler.ShowHelp(null)), When(close));
            Run(() => Assert.True(m_handler.Provider.Setup(true)), When(close));
            Run(() => Assert.True(thisProvider.ShowHelp(null)), When(close));
            Assert.Equal(new[] { "Getting started with slimLAUNCH", "Welcome to slimLAUNCH", "Getting started with slimLAUNCH" }, titles);
            Assert.False(m_handler.ShowHelp("12345"));
        }

        [Fact]
        public void UpdateCommandRanksStrongestFirstAndEmptyCommandMatchesNothing()
        {
            // Matching also runs without the form: np ranks Notepad before Internet Explorer, and
            // an empty or null command matches nothing.
            m_handler.UpdateCommand("np");
            Assert.Equal(new[] { "Notepad", "Internet Explorer" }, m_handler.MatchingItems.Select(i => i.Name));
            m_handler.UpdateCommand("");
            Assert.Empty(m_handler.MatchingItems);
            m_handler.UpdateCommand(null);
            Assert.Empty(m_handler.MatchingItems);
        }

        [Fact]
        public void ConfigurationKeepsSourcesAndGeometryAndDropsUnknownProvider()
        {
            m_handler.LastLocation = new System.Drawing.Point(30, 40);
            m_handler.LastSize = new System.Drawing.Size(500, 300);
            string xml = Save(m_handler.SaveConfiguration).OuterXml;
            SlimLaunchHotKeyHandler loaded = (SlimLaunchHotKeyHandler)m_handler.Provider.CreateInstance();
            // A source whose provider isn't installed is dropped while loading still succeeds,
            // which leaves only the original source.
            Assert.True(loaded.LoadConfiguration(Xml(xml.Replace("</Sources>", "<Source Provider=\"Not.Installed\"><Tag>x</Tag></Source></Sources>"))));
            LaunchTestSource source = (LaunchTestSource)loaded.Sources.Single();
            Assert.Equal("one", source.Tag);
            Assert.Equal(new[] { "Internet Explorer", "Notepad", "Calculator" }, source.ItemList.Select(i => i.Name));
            // The loaded source is started once and keeps its tag and items in order; the form's
            // last location and size come back too.
            Assert.Equal(1, source.Starts);
            Assert.Equal(new System.Drawing.Point(30, 40), loaded.LastLocation);
            Assert.Equal(new System.Drawing.Size(500, 300), loaded.LastSize);
            Assert.Equal("Launch items from one", loaded.Description);
        }
    }
}
