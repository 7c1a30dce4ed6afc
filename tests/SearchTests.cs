/*
 * Exercises the search hot-key handler end to end: the search window, property editor, predefined
 * list, prefix parsing, URL building, history and XML round trips. Launches are observed without a
 * browser: Catcher makes a temporary folder current and writes shell scripts named like the URL or
 * program a search hands to the shell. Each script appends its own path and arguments to a
 * "started" file that the test polls. NewProvider clears the provider's static instance by
 * reflection before each construction, and lets a test skip Initialize. SearchTestManager records
 * hot keys as strings and answers the hot-key editor with Control+F8.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys.SlimSearch;
using Xunit;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    public class SearchTests
    {
        /// <summary>Keeps the hot keys as "Modifiers+Key"; the hot-key editor answers Control+F8.</summary>
        private class SearchTestManager : TestManager
        {
            /// <summary>
            /// Entries read like "Control+F8", built from the Keys enum names.
            /// </summary>
            public List<string> HotKeys = new List<string>();
            public override HotKey CreateHotKey(Keys key, Keys modifiers) { return new TestHotKey(key, modifiers); }
            /// <summary>
            /// Always reports success, so no registration ever fails in these tests.
            /// </summary>
            public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler) { HotKeys.Add(hotKey.Modifiers + "+" + hotKey.Key); return true; }
            public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler, bool silent) { return AddHotKey(hotKey, handler); }
            /// <summary>
            /// List.Remove drops only the first matching string, so a key added twice stays listed
            /// once.
            /// </summary>
            public override void RemoveHotKey(HotKey hotKey, HotKeyHandler handler) { HotKeys.Remove(hotKey.Modifiers + "+" + hotKey.Key); }
            /// <summary>
            /// Ignores what it is given, so any edit through the manager yields Control+F8.
            /// </summary>
            public override bool EditHandler(ref Keys key, ref Keys modifiers, HotKeyHandler handler) { key = Keys.F8; modifiers = Keys.Control; return true; }
        }

        /// <summary>
        /// A folder, also made the current one, where programs record how they are started: a URL
        /// handed to the shell is looked up as a program relative to the current folder first.
        /// </summary>
        private class Catcher : IDisposable
        {
            /// <summary>
            /// The "N" format gives 32 hex digits without dashes, so every Catcher has a folder of
            /// its own.
            /// </summary>
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "slimsearch-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// Captured before the constructor switches folders, and restored in Dispose.
            /// </summary>
            private readonly string m_oldFolder = Environment.CurrentDirectory;

            public Catcher()
            {
                Directory.CreateDirectory(Folder);
                Environment.CurrentDirectory = Folder;
            }

            public string Program(string name)
            {
                string path = Folder + "/" + name;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // "$0 $*" records the script's own path followed by its arguments, one line per
                // launch.
                File.WriteAllText(path, "#!/bin/sh\necho \"$0 $*\" >> '" + Folder + "/started'\n");
                // Waits for chmod so the script is executable before the test triggers a launch.
                Process.Start(new ProcessStartInfo("chmod", "+x \"" + path + "\"") { UseShellExecute = false }).WaitForExit();
                return path;
            }

            /// <summary>
            /// Polls up to 100 × 50 ms = 5 s for the file, then waits 100 ms more for the write to
            /// finish. Returns an empty string if nothing was launched.
            /// </summary>
            public string Started()
            {
                string file = Folder + "/started";
                for (int i = 0; i < 100 && !File.Exists(file); i++)
                    Thread.Sleep(50);
                Thread.Sleep(100);
                return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
            }

            public void Dispose()
            {
                // Leaves the folder before deleting it recursively.
                Environment.CurrentDirectory = m_oldFolder;
                Directory.Delete(Folder, true);
            }
        }

        private static SlimSearchHotKeyHandlerProvider NewProvider(SearchTestManager manager, bool initialize = true)
        {
            //  The provider allows one instance per process; each test starts a fresh one.
            typeof(SlimSearchHotKeyHandlerProvider).GetField("mg_globalInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            SlimSearchHotKeyHandlerProvider provider = new SlimSearchHotKeyHandlerProvider(manager);
            // Passing false leaves the provider uninitialized, as the last test needs.
            if (initialize)
                provider.Initialize();
            return provider;
        }

        private static SlimSearchHotKeyHandler NewHandler()
        {
            return (SlimSearchHotKeyHandler)NewProvider(new SearchTestManager()).CreateInstance();
        }

        /// <summary>Presses the handler's hot key, types text in the search window and presses key.</summary>
        private static List<string> Search(SlimSearchHotKeyHandler handler, string text, Keys key = Keys.Enter)
        {
            List<string> offered = new List<string>();
            // The handler is called with null sender and arguments; the step runs once the
            // SlimSearchForm appears.
            Run(() => handler.OnHotKeyPressed(null, null), When<SlimSearchForm>(form =>
            {
                TextBox box = All(form).OfType<TextBox>().Single();
                // The suggestions are copied before typing, so they show the history from earlier
                // searches.
                offered.AddRange(box.AutoCompleteCustomSource.Cast<string>());
                box.Text = text;
                Key(box, key);
            }));
            return offered;
        }

        [Fact]
        public void HotKeyWindowHandsQueryAddressAndCommandLineOn()
        {
            SlimSearchHotKeyHandler handler = NewHandler();
            using (Catcher catcher = new Catcher())
            {
                // The script's path equals the URL the Google entry builds from "g cats", so its
                // launch records that URL.
                catcher.Program("http://www.google.com/search?hl=en&q=cats");
                Search(handler, "g cats");
                Assert.Contains("http://www.google.com/search?hl=en&q=cats", catcher.Started());
            }
            using (Catcher catcher = new Catcher())
            {
                catcher.Program("http://example.com/page");
                Search(handler, "example.com/page");
                Assert.Contains("http://example.com/page", catcher.Started());
            }
            using (Catcher catcher = new Catcher())
            {
                string program = catcher.Program("my program");
                // The "!" prefix runs a command line; the path is quoted because it contains a
                // space. The script logs "$0 $*", giving program + " one two\n".
                Search(handler, "!\"" + program + "\" one two");
                Assert.Equal(program + " one two\n", catcher.Started());
            }
            //  Without a catcher the shell cannot open the address: the manager shows the error.
            //  Esc launches nothing.
            Assert.Throws<Win32Exception>(() => Search(handler, "g cats"));
            Search(handler, "g dogs", Keys.Escape);
        }

        [Fact]
        public void TypedKeywordsComeBackUnlessNeverAndClearHistoryEmptiesThem()
        {
            SlimSearchHotKeyHandler handler = NewHandler();
            Search(handler, "!true first");
            // Only the first search comes back as a suggestion, since suggestions are collected
            // before the second is typed.
            Assert.Equal(new[] { "!true first" }, Search(handler, "!true second"));

            // Keeping zero days offers nothing and empties the stored history.
            handler.HistoryDays = 0;
            Assert.Empty(Search(handler, "!true third"));
            Assert.Empty(handler.History);

            handler.HistoryDays = 30;
            Search(handler, "!true fourth");
            using (Form host = new Form())
            {
                host.Controls.Add(((IWindowsFormsEditor)handler).GetPropertyEditor());
                host.Show();
                // The clear button in the property editor empties the history the handler holds.
                Find<Button>(host, "clearHistoryButton").PerformClick();
            }
            Assert.Empty(handler.History);
        }

        [Fact]
        public void PropertyEditorAddsEditsReordersDeletesAndAppliesOrCancels()
        {
            SlimSearchHotKeyHandler handler = NewHandler();
            Control editor = ((IWindowsFormsEditor)handler).GetPropertyEditor();
            using (Form host = new Form())
            {
                host.Controls.Add(editor);
                host.Show();
                ListBox list = Find<ListBox>(editor, "searchEntryList");
                ContextMenuStrip menu = list.ContextMenuStrip;
                Func<string, ToolStripItem> item = name => menu.Items.Cast<ToolStripItem>().Single(i => i.Name == name);
                // Builds a step that selects the entry with the given title in the list dialog and
                // presses OK.
                Func<string, Step> pick = title => When<SlimSearchListForm>(form =>
                {
                    ListBox choices = Find<ListBox>(form, "searchEntryList");
                    choices.SelectedItem = choices.Items.Cast<SearchEntry>().First(e => e.Title == title);
                    Find<SlimKeysButton>(form, "okButton").PerformClick();
                });

                Run(() => Find<Button>(editor, "addEntryButton").PerformClick(), pick("&Yahoo"));
                Run(() => item("addNewMenuItem").PerformClick(), pick(Messages.CustomWebSearchLabel));
                // Two adds turn the initial 12 entries into 14: Yahoo at 12 and the custom search,
                // selected, at 13.
                Assert.Equal(14, list.Items.Count);
                Assert.Equal("&Yahoo", ((SearchEntry)list.Items[12]).Title);

                WebQuerySearchEntry custom = (WebQuerySearchEntry)list.SelectedItem;
                // The first box takes the query pattern and the second the replacing character.
                TextBox[] boxes = All(editor).OfType<WebQuerySearchEntryEditor>().Single().Controls.OfType<TextBox>().ToArray();
                boxes[0].Text = "http://example.org/?q={keywords}";
                All(editor).OfType<WebQuerySearchEntryEditor>().Single().Controls.OfType<CheckBox>().Single().Checked = true;
                // With replace-spaces checked, emptying the character box keeps '_', while the
                // pattern is already copied into the entry.
                boxes[1].Text = "";
                Assert.Equal("http://example.org/?q={keywords}", custom.QueryPattern);
                Assert.Equal('_', custom.ReplacingChar);
                boxes[1].Text = "-";
                Find<TextBox>(editor, "titleTextBox").Text = "&Mine";
                Find<CheckBox>(editor, "acceptPrefixCheck").Checked = true;
                Find<TextBox>(editor, "prefixTextBox").Text = "m";
                Find<CheckBox>(editor, "requireSpaceCheck").Checked = false;

                // The custom entry moves up three times and down once: 13 → 12 → 11 → 10 → 11.
                // Alt+Up must therefore move it, or it would end at 12.
                Key(list, Keys.Alt | Keys.Up);
                item("moveUpMenuItem").PerformClick();
                Find<Button>(editor, "moveUpButton").PerformClick();
                item("moveDownMenuItem").PerformClick();
                // Index 13 now holds Yahoo, so deleting it after confirming Yes leaves 13 entries.
                list.SelectedIndex = 13;
                Run(() => Key(list, Keys.Delete), Answer(DialogResult.Yes));

                ((IWindowsFormsEditor)handler).ApplyPropertyEditor(editor);
            }
            // Applying copied the list: the custom entry is at 11 and the entry pushed down by it
            // is at 12.
            Assert.Equal(13, handler.Searches.Count);
            WebQuerySearchEntry mine = (WebQuerySearchEntry)handler.Searches[11];
            Assert.Equal(new object[] { "&Mine", true, "m", false, "http://example.org/?q={keywords}", true, '-' },
                new object[] { mine.Title, mine.AcceptPrefix, mine.Prefix, mine.RequireSpaceAfterPrefix, mine.QueryPattern, mine.ReplaceSpaces, mine.ReplacingChar });
            Assert.Equal("&Start new process", handler.Searches[12].Title);
            // Applied entries are also kept in the provider's SearchHistory, keyed by title.
            Assert.Contains("&Mine", handler.MyProvider.SearchHistory.Keys);
            // The & in the title is escaped as &amp; in the saved XML.
            Assert.Contains("<Title>&amp;Mine</Title>", Save(handler.SaveConfiguration).OuterXml);

            // Clearing a fresh editor's list and cancelling leaves the handler's 13 entries
            // unchanged.
            editor = ((IWindowsFormsEditor)handler).GetPropertyEditor();
            Find<ListBox>(editor, "searchEntryList").Items.Clear();
            ((IWindowsFormsEditor)handler).CancelPropertyEditor(editor);
            Assert.Equal(13, handler.Searches.Count);
        }

        [Fact]
        public void PredefinedListIsUpdatedOnlineOrShowsTheError()
        {
            SearchTestManager manager = new SearchTestManager();
            SlimSearchHotKeyHandlerProvider provider = NewProvider(manager);
            string file = Path.GetTempFileName();
            // Two entries: a query search replacing &Google's pattern, and one whose Type
            // attribute makes it a start-process search.
            File.WriteAllText(file, "<Searches><Search><Title>&amp;Google</Title><QueryPattern>http://google.example/?q={keywords}</QueryPattern></Search>"
                + "<Search Type=\"AlneNex.SlimKeys.SlimSearch.StartProcessSearchEntry\"><Title>Run</Title><Prefix>$</Prefix></Search></Searches>");
            // A local web service on a free port serves that file as the predefined list.
            int port = FreePort();
            WebServices.Server server = new WebServices.Server(new Dictionary<string, string> { { "port", port.ToString() }, { "searches", file } });
            server.Start();
            try
            {
                using (SlimSearchListForm form = new SlimSearchListForm(provider))
                {
                    int count = 0;
                    form.Shown += delegate
                    {
                        LinkLabel link = Find<LinkLabel>(form, "updateOnlineLink");
                        SetAppSetting("slimSEARCH.PredefinedSearchesUrl", server.BaseAddress + "slimkeys/update/slimSEARCH.PredefinedSearches.xml");
                        // The link click is confirmed with Yes; the list then holds 13 entries.
                        Run(() => Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0])), Answer(DialogResult.Yes));
                        count = Find<ListBox>(form, "searchEntryList").Items.Count;

                        // The second address uses another free port where no server was started,
                        // so this update fails and raises an alert.
                        SetAppSetting("slimSEARCH.PredefinedSearchesUrl", "http://127.0.0.1:" + FreePort() + "/none.xml");
                        Run(() => Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0])), Answer(DialogResult.Yes));
                        form.Close();
                    };
                    // The Shown handler does all clicks inside the modal dialog and closes it.
                    form.ShowDialog(null, provider.SearchHistory.Values, true, true);
                    Assert.Equal(13, count);
                }
            }
            finally
            {
                server.Stop();
                // Clearing the setting means later tests do not read the local address.
                SetAppSetting("slimSEARCH.PredefinedSearchesUrl", null);
            }
            // Downloaded entries merge into SearchHistory by title: &Google's pattern is replaced
            // and Run is added with its prefix.
            Assert.Equal("http://google.example/?q={keywords}", ((WebQuerySearchEntry)provider.SearchHistory["&Google"]).QueryPattern);
            Assert.Equal("$", provider.SearchHistory["Run"].Prefix);
            // The alert text starts with the update error title, before the first colon.
            Assert.Equal(Messages.UpdateEntriesErrorTitle, manager.Alerts.Single().Split(':')[0]);
        }

        [Fact]
        public void FirstUseEditLinkChangesTheHotKeyAndHelpPagesShow()
        {
            SearchTestManager manager = new SearchTestManager();
            SlimSearchHotKeyHandlerProvider provider = NewProvider(manager);
            string title = null;
            // Setup with help opens the first-time page; clicking its first link opens the hot-key
            // editor, which the manager answers with Control+F8.
            Run(() => Assert.True(provider.Setup(true)), When<HtmlForm>(form =>
            {
                title = form.Text;
                LinkLabel link = All(form).OfType<LinkLabel>().First(l => l.Links.Count > 0);
                Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                form.Close();
            }));
            Assert.Equal(Messages.HelpFirstTimeUseTitle, title);
            // The registered key was replaced, not added to: only Control+F8 remains.
            Assert.Equal(new[] { "Control+F8" }, manager.HotKeys);

            Run(() => Assert.True(((SlimSearchHotKeyHandler)provider.CreateInstance()).ShowHelp("")), When<HtmlForm>(form => { title = form.Text; form.Close(); }));
            Assert.Equal(Messages.HelpGettingStartedTitle, title);
        }

        [Fact]
        public void PrefixMatchesOnlyWithItsRequiredSpaceOrWhenExact()
        {
            WebQuerySearchEntry google = new WebQuerySearchEntry("&Google", "", true, "g", true);
            string[] typed = { "g cats", "gcats", "g", "cats" };
            // "g cats" strips prefix and space and matches. "gcats" lacks the required space, so
            // it fails unchanged. A bare "g" matches with empty keywords. "cats" has no prefix.
            string[] expected = { "cats:True", "gcats:False", ":True", "cats:False" };
            for (int i = 0; i < typed.Length; i++)
            {
                string keywords = typed[i];
                bool matched = google.ProcessPrefix(ref keywords);
                Assert.Equal(expected[i], keywords + ":" + matched);
            }
            string command = "!ls -l";
            // The start-process entry's "!" prefix is stripped from the command line.
            Assert.True(new StartProcessSearchEntry().ProcessPrefix(ref command));
            Assert.Equal("ls -l", command);
            // With prefixes off, even a correct prefix does not match.
            google.AcceptPrefix = false;
            string off = "g cats";
            Assert.False(google.ProcessPrefix(ref off));
        }

        [Fact]
        public void QueryUrlEncodesKeywordsReplacesSpacesAndFillsEveryPlaceholder()
        {
            using (Catcher catcher = new Catcher())
            {
                catcher.Program("q=new_york_%26_co&again=new_york_%26_co");
                // "new york & co" becomes new_york_%26_co: & is URL-encoded and spaces become the
                // chosen '_'. Both {keywords} and {KEYWORDS} are filled.
                new WebQuerySearchEntry("t", catcher.Folder + "/q={keywords}&again={KEYWORDS}", false, "", true, true, '_').Launch("new york & co");
                Assert.Contains("/q=new_york_%26_co&again=new_york_%26_co", catcher.Started());
            }
            using (Catcher catcher = new Catcher())
            {
                catcher.Program("wiki/new+york%c3%a9");
                // Without space replacement, spaces become '+' and é becomes its UTF-8 bytes in
                // lower-case hex, %c3%a9.
                new WebQuerySearchEntry("t", catcher.Folder + "/wiki/{keywords}", false, "", true).Launch("new york\u00e9");
                Assert.Contains("/wiki/new+york%c3%a9", catcher.Started());
            }
        }

        [Fact]
        public void HistoryOlderThanTheKeptDaysIsDropped()
        {
            SlimSearchHotKeyHandler handler = NewHandler();
            // Each item is dated the given number of days back in round-trip format, with a text
            // naming that count.
            Func<int, string> item = days => "<Item Date=\"" + XmlConvert.ToString(DateTime.Now.AddDays(-days), XmlDateTimeSerializationMode.RoundtripKind) + "\">" + days + " days</Item>";
            XmlDocument document = new XmlDocument();
            // With seven days kept, the 8-day item is dropped while loading and the 1- and 6-day
            // items stay.
            document.LoadXml("<Handler><HistoryDays>7</HistoryDays><History>" + item(1) + item(6) + item(8) + "</History></Handler>");
            handler.LoadConfiguration(document.DocumentElement);
            Assert.Equal(new[] { "1 days", "6 days" }, handler.History.Cast<string>());
            // Cleaning up with zero days removes every remaining item.
            handler.History.CleanUp(0);
            Assert.Empty(handler.History);
        }

        [Fact]
        public void EntriesSurviveASaveAndLoadOfHandlerAndProvider()
        {
            SlimSearchHotKeyHandler handler = NewHandler();
            handler.Searches.Clear();
            handler.Searches.Add(new WebQuerySearchEntry("Q", "http://q.example/{keywords}", true, "q", false, true, '-'));
            SearchEntry address = new WebAddressSearchEntry();
            address.Title = "Addr";
            address.Prefix = "@";
            address.RequireSpaceAfterPrefix = true;
            // A clone goes into the list; the original is put into the provider's history further
            // down.
            handler.Searches.Add(address.Clone());
            handler.Searches.Add(new StartProcessSearchEntry("Run", false, "$", true));
            handler.HistoryDays = 90;
            handler.History.AddOrUpdate("q x");

            // A second instance from the same provider, loaded from the first one's saved XML.
            SlimSearchHotKeyHandler loaded = (SlimSearchHotKeyHandler)handler.MyProvider.CreateInstance();
            Assert.True(loaded.LoadConfiguration(Save(handler.SaveConfiguration)));
            Func<SlimSearchHotKeyHandler, string> dump = h => Save(h.SaveConfiguration).OuterXml;
            // Identical XML means every entry field, the history and its days survived the trip.
            Assert.Equal(dump(handler), dump(loaded));
            Assert.Equal(new[] { typeof(WebQuerySearchEntry), typeof(WebAddressSearchEntry), typeof(StartProcessSearchEntry) }, loaded.Searches.Select(e => e.GetType()));
            // After the fixed opening text, the description lists the entry titles, joined by ",
            // ".
            Assert.Equal("Q, Addr, Run", loaded.Description.Substring(Messages.HandlerDescriptionBegin.Length));

            SlimSearchHotKeyHandlerProvider provider = handler.MyProvider;
            provider.SearchHistory.Add("Addr", address);
            provider.SearchHistory["&Google"] = new WebQuerySearchEntry("&Google", "http://google.example/{keywords}", true, "g", true);
            XmlNode saved = Save(provider.SaveConfiguration);
            provider.SearchHistory.Remove("Addr");
            provider.LoadConfiguration(saved);
            // Loading the provider's saved XML brings back the removed "Addr" with its "@" prefix.
            Assert.Equal("@", provider.SearchHistory["Addr"].Prefix);

            //  On the next start the defaults are in place before the saved searches load: a changed default stays.
            provider = NewProvider(new SearchTestManager());
            provider.LoadConfiguration(saved);
            Assert.Equal("http://google.example/{keywords}", ((WebQuerySearchEntry)provider.SearchHistory["&Google"]).QueryPattern);
        }

        [Fact]
        public void SavedSearchesLoadOnlyOnceTheProviderIsInitialized()
        {
            SlimSearchHotKeyHandler handler = NewHandler();
            // Dropping one of the 12 default entries leaves 11 to save.
            handler.Searches.RemoveAt(0);
            XmlNode saved = Save(handler.SaveConfiguration);

            SlimSearchHotKeyHandlerProvider provider = NewProvider(new SearchTestManager(), false);
            SlimSearchHotKeyHandler early = (SlimSearchHotKeyHandler)provider.CreateInstance();
            // On a provider that is not initialized yet, loading leaves the searches empty.
            early.LoadConfiguration(saved);
            Assert.Empty(early.Searches);

            provider.Initialize();
            SlimSearchHotKeyHandler loaded = (SlimSearchHotKeyHandler)provider.CreateInstance();
            loaded.LoadConfiguration(saved);
            // After Initialize the same XML loads all 11 entries.
            Assert.Equal(11, loaded.Searches.Count);
        }
    }
}
