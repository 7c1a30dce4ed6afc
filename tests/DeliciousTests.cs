/*
 * Tests DeliciousProvider and its sources against a WebServices.Server that the static constructor
 * starts once, on a free port, with the bookmarks file and the login alice/secret. Each test
 * rewrites the bookmarks file with WritePosts before a source asks for it, and UseStandIn points
 * the source at the server through an application setting. DeliciousTestManager records the hot
 * key and handler that setup adds instead of registering them. Most tests run an update through
 * Update, which clears the synchronization context so that the reply is not waited for on a
 * blocked thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlneNex.SlimKeys.SlimLaunch;
using Xunit;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    /// <summary>
    /// FindProvider searches only the Providers list. CreateHotKey records key and modifiers as one
    /// value and returns null. AddHotKey records the handler and reports success without
    /// registering anything.
    /// </summary>
    internal class DeliciousTestManager : TestManager
    {
        public List<HotKeyHandlerProvider> Providers = new List<HotKeyHandlerProvider>();
        public HotKeyHandler Added;
        public Keys AddedKey;
        public override HotKeyHandlerProvider FindProvider(string verbName) { return Providers.FirstOrDefault(p => p.Verb == verbName); }
        public override HotKey CreateHotKey(Keys key, Keys modifiers) { AddedKey = key | modifiers; return null; }
        public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler, bool silent) { Added = handler; return true; }
    }

    internal class DeliciousTraceCapture : TraceListener
    {
        public StringBuilder Text = new StringBuilder();
        /// <summary>
        /// The lock matters because trace output can come from request threads while the test reads
        /// Text.
        /// </summary>
        public override void Write(string message) { lock (Text) Text.Append(message); }
        public override void WriteLine(string message) { Write(message + "\n"); }
    }

    /// <summary>
    /// The provider and its sources against the web-services stand-in, started here on a free port
    /// with the user alice/secret; the source finds it through the program's setting.
    /// </summary>
    public class DeliciousTests
    {
        /// <summary>
        /// The three posts have distinct hashes, and their time attributes increase from Example to
        /// Tools to Newer. The tests build variants from them by replacing an attribute.
        /// </summary>
        private const string Example = "<post href=\"http://example.org/\" description=\"Example Domain\" hash=\"a1\" tag=\"news\" time=\"2008-02-01T10:00:00Z\" />";
        private const string Tools = "<post href=\"http://www.mono-project.com/\" description=\"Mono Project\" hash=\"b2\" tag=\"dev tools\" time=\"2008-03-01T12:00:00Z\" />";
        private const string Newer = "<post href=\"http://example.net/\" description=\"Another Example\" hash=\"c3\" tag=\"news\" time=\"2008-04-01T08:00:00Z\" />";

        /// <summary>
        /// Shared by every test in the class, so tests that check Alerts or Added clear or
        /// overwrite them first.
        /// </summary>
        private static readonly DeliciousTestManager Manager = new DeliciousTestManager();
        private static readonly DeliciousProvider Provider;
        private static readonly string Port;
        private static readonly string Bookmarks = Path.Combine(Path.GetTempPath(), "slimKEYS-bookmarks-" + Guid.NewGuid().ToString("N") + ".xml");

        static DeliciousTests()
        {
            // One provider per process: forget one that another test may have made.
            typeof(DeliciousProvider).GetField("s_globalInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Provider = new DeliciousProvider(Manager);
            // The launcher provider is listed with the verb that setup and the launcher test look
            // up through FindProvider.
            Manager.Providers.Add(new SlimLaunchHotKeyHandlerProvider(Manager));
            Manager.Providers.Add(Provider);
            Port = FreePort().ToString();
            // The server only serves the bookmarks file and accepts only alice with the password
            // secret.
            new WebServices.Server(new Dictionary<string, string> { { "port", Port }, { "bookmarks", Bookmarks }, { "user", "alice" }, { "password", "secret" } }).Start();
        }

        /// <summary>
        /// Each update reads the base address from this setting, so it is set again before requests
        /// are made.
        /// </summary>
        private static void UseStandIn() => SetAppSetting("slimLAUNCH.Delicious.ApiBaseUrl", "http://127.0.0.1:" + Port + "/v1/");

        private static void WritePosts(params string[] posts)
        {
            File.WriteAllText(Bookmarks, "<posts user=\"alice\" tag=\"\">" + string.Concat(posts) + "</posts>");
        }

        private static DeliciousSource NewSource(string password)
        {
            // Sources are created through the provider's ILaunchableItemProvider interface, as the
            // launcher creates them.
            DeliciousSource source = (DeliciousSource)((ILaunchableItemProvider)Provider).CreateSource();
            source.UserName = "alice";
            source.SetPassword(password);
            return source;
        }

        /// <summary>
        /// An update, waited for the way the launcher waits for it when it opens.
        /// </summary>
        private static string[] Update(ILaunchableItemSource source)
        {
            // On Mono the request's continuations go to a captured WinForms context, which this
            // waiting thread would block; the program's UI loop runs them.
            SynchronizationContext.SetSynchronizationContext(null);
            UseStandIn();
            // The update starts and is paused. ResumeUpdate is where the items are waited for
            // before they are read.
            source.StartUpdate();
            source.PauseUpdate();
            source.ResumeUpdate();
            return Names(source);
        }

        private static string[] Names(ILaunchableItemSource source)
        {
            // Names are sorted, so assertions do not depend on the order in which posts come back.
            return source.Items.Select(i => i.Name).OrderBy(n => n).ToArray();
        }

        private static string Save(ILaunchableItemSource source) => Ui.Save(source.SaveConfiguration).OuterXml;

        private static DeliciousSource Load(string configuration)
        {
            DeliciousSource source = (DeliciousSource)((ILaunchableItemProvider)Provider).CreateSource();
            // The assertion fails the test when LoadConfiguration reports failure.
            Assert.True(((ILaunchableItemSource)source).LoadConfiguration(Xml(configuration)));
            return source;
        }

        /// <summary>
        /// Runs `run` while the source dialog is answered by `fill` and OK.
        /// </summary>
        private static void WithEditForm(Action run, Action<EditDeliciousSourceForm> fill) =>
            Run(run, When<EditDeliciousSourceForm>(form =>
            {
                fill(form);
                form.AcceptButton.PerformClick();
            }));

        [Fact]
        public void SetupAsksForAccountAndAddsSlimLaunchHotKeyWithTheSourceUpdated()
        {
            WritePosts(Example, Tools);
            UseStandIn();
            // Setup opens the source dialog. Its text boxes are filled in control order, user name
            // first and password second.
            WithEditForm(() => Provider.Setup(false), form =>
            {
                TextBox[] boxes = form.Controls.OfType<TextBox>().ToArray();
                boxes[0].Text = "alice";
                boxes[1].Text = "secret";
            });
            // Setup asks for Ctrl+Win+D and adds a launcher handler holding one source.
            Assert.Equal(Keys.D | Keys.LWin | Keys.Control, Manager.AddedKey);
            DeliciousSource source = (DeliciousSource)((ILaunchableItemSourceHandler)Manager.Added).Sources.Single();
            Assert.Equal("alice", source.UserName);
            Assert.True(source.HasPassword);
            // The update's replies come back through the dialog's WinForms context.
            for (int wait = 0; wait < 200 && Names(source).Length == 0; wait++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.Equal(new[] { "dev tools : Mono Project", "news : Example Domain" }, Names(source));
        }

        [Fact]
        public void LauncherGetsBookmarksAndReloadsOnlyWhenTheUpdateTimeIsNewer()
        {
            WritePosts(Example, Tools);
            SynchronizationContext.SetSynchronizationContext(null);
            UseStandIn();
            DeliciousSource source = NewSource("secret");
            // CheckForUpdates lets each opening of the launcher ask the server whether the posts
            // have changed.
            source.CheckForUpdates = true;
            SlimLaunchHotKeyHandler handler = (SlimLaunchHotKeyHandler)Manager.FindProvider("slimLAUNCH").CreateInstance();
            handler.Sources.Add(source);

            handler.PauseUpdate();
            handler.UpdateCommand("exa");
            handler.ResumeUpdate();
            Assert.Equal(new[] { "news : Example Domain" }, handler.MatchingItems.Select(i => i.Name));
            LaunchableItem loaded = handler.MatchingItems.Single();

            handler.PauseUpdate();
            handler.UpdateCommand("exa");
            handler.ResumeUpdate();
            // The second opening keeps the same item instance, because the posts' update time has
            // not grown.
            Assert.Same(loaded, handler.MatchingItems.Single());

            // Adding Newer raises the posts' update time, so the next opening loads again and
            // "exa" matches two bookmarks.
            WritePosts(Example, Tools, Newer);
            handler.PauseUpdate();
            handler.UpdateCommand("exa");
            handler.ResumeUpdate();
            Assert.Equal(new[] { "news : Another Example", "news : Example Domain" }, handler.MatchingItems.Select(i => i.Name).OrderBy(n => n));
        }

        [Fact]
        public void WrongPasswordLoadsNothingAndTracesTheRefusal()
        {
            WritePosts(Example);
            DeliciousTraceCapture capture = new DeliciousTraceCapture();
            Trace.Listeners.Add(capture);
            try
            {
                // The server refuses the wrong password. The source then has no items and traces
                // the 401 status.
                Assert.Empty(Update(NewSource("wrong")));
            }
            finally
            {
                Trace.Listeners.Remove(capture);
            }
            Assert.Contains("401", capture.Text.ToString());
        }

        [Fact]
        public void EnterOpensBookmarkCtrlEItsTagPageCtrlIItsPostPage()
        {
            WritePosts(Example);
            DeliciousSource source = NewSource("secret");
            Update(source);
            LaunchableItem item = ((ILaunchableItemSource)source).Items.Single();
            // Earlier tests may have left alerts on the shared manager.
            Manager.Alerts.Clear();

            // Process.Start of an address fails on this Mono: each key ends in its own alert.
            item.Launch(Manager, "exa", Keys.None);
            Assert.True(item.ProcessKey(Manager, Keys.E, Keys.Control));
            Assert.True(item.ProcessKey(Manager, Keys.I, Keys.Control));
            Assert.Equal(3, Manager.Alerts.Count);
            Assert.StartsWith("Error opening bookmark: The bookmark http://example.org/ ", Manager.Alerts[0]);
            Assert.StartsWith("Error opening tag page: ", Manager.Alerts[1]);
            Assert.StartsWith("Error opening post page: ", Manager.Alerts[2]);
            // The command typed at launch is remembered on the item.
            Assert.Equal("exa", item.LastLaunchCommand);
        }

        [Fact]
        public void EditingRenamesItemsByTheChosenPatternAlsoAfterRestart()
        {
            WritePosts(Example, Tools);
            DeliciousSource source = NewSource("secret");
            Update(source);
            WithEditForm(() => Assert.True(((ILaunchableItemSource)source).Edit(Manager)),
                form => form.Controls.OfType<ComboBox>().Single().SelectedIndex = 3);
            string[] renamed = { "Example Domain (news)", "Mono Project (dev tools)" };
            Assert.Equal(renamed, Names(source));
            Assert.Equal(renamed, Names(Load(Save(source))));
        }

        [Fact]
        public void PostMissingAnAttributeIsSkippedAndDuplicateHashFailsTheUpdate()
        {
            // The post without a tag is skipped while the others still load.
            WritePosts(Example, Tools.Replace(" tag=\"dev tools\"", ""));
            DeliciousSource source = NewSource("secret");
            Assert.Equal(new[] { "news : Example Domain" }, Update(source));

            // A post reusing hash a1 with a newer time makes the whole update fail, and the items
            // from the earlier update stay.
            WritePosts(Example, Newer.Replace("c3", "a1"));
            Assert.Equal(new[] { "news : Example Domain" }, Update(source));
        }

        [Fact]
        public void SavedUpdateTimeStopsReloadAfterRestartUntilThePostsAreNewer()
        {
            WritePosts(Example);
            DeliciousSource source = NewSource("secret");
            Update(source);
            string saved = Save(source);
            // The saved LastUpdate is the posts' time, as given in the file.
            Assert.Contains("<LastUpdate>2008-02-01T10:00:00Z</LastUpdate>", saved);

            WritePosts(Tools.Replace("2008-03-01T12:00:00Z", "2008-02-01T10:00:00Z"));
            // The loaded source's time equals the posts' time, so it does not reload and keeps the
            // saved item even though the file now holds only the other post.
            Assert.Equal(new[] { "news : Example Domain" }, Update(Load(saved)));
            WritePosts(Tools);
            // Once the post time is newer than the saved one, the source loads the file's post in
            // place of the saved item.
            Assert.Equal(new[] { "dev tools : Mono Project" }, Update(Load(saved)));
        }

        [Fact]
        public void NamingPatternReplacesEachPlaceholderIgnoringCase()
        {
            WritePosts(Example);
            DeliciousSource source = NewSource("secret");
            // Placeholders are matched regardless of case, and every occurrence is replaced, so
            // the title appears twice.
            source.NamingPattern = "<TITLE> {<Url>} <title> IN <tag>";
            Assert.Equal(new[] { "Example Domain {http://example.org/} Example Domain IN news" }, Update(source));
        }

        [Fact]
        public void SourceConfigurationRoundTrips()
        {
            WritePosts(Example, Tools);
            DeliciousSource source = NewSource("secret");
            // Suggested pattern 1 names items by title only, as the final assertion shows.
            source.NamingPattern = DeliciousSource.SuggestedNamingPatterns[1];
            source.RememberLaunchCommands = false;
            source.CheckForUpdates = true;
            Update(source);
            ((ILaunchableItemSource)source).Items.First().LastLaunchCommand = "mo";

            string saved = Save(source);
            DeliciousSource loaded = Load(saved);
            // Saving the loaded source must give back exactly the saved text, including the
            // password, the flags and the last launch command.
            Assert.Equal(saved, Save(loaded));
            Assert.True(loaded.HasPassword && loaded.CheckForUpdates && !loaded.RememberLaunchCommands);
            Assert.Equal(new[] { "Example Domain", "Mono Project" }, Names(loaded));
        }
    }
}
