/*
 * Exercises the volume hot-key feature end to end by pressing handler objects directly and reading
 * the results back. Each test gets a fresh provider wired to a test binding manager, because xUnit
 * builds a new instance per test and calls Dispose afterwards. The audio back end is read and
 * swapped through reflection on the provider's private field, so tests can set a starting level,
 * press a key and check the new level. Configuration is checked by saving to XML and loading into
 * new objects. The on-screen display is found among the visible open forms.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys.SlimVolume;
using Xunit;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    public class VolumeTests : IDisposable
    {
        /// <summary>
        /// Binding manager whose key editing returns a set key instead of asking the user, so
        /// first-use rebinding links run without a dialog.
        /// </summary>
        internal class VolumeTestManager : BindingManager
        {
            public Keys EditedKey = Keys.F9;
            /// <summary>
            /// Always reports success and rebinds to Ctrl plus EditedKey, so a test sets EditedKey
            /// just before each link click to choose the new key.
            /// </summary>
            public override bool EditHandler(ref Keys key, ref Keys modifiers, HotKeyHandler handler) { key = EditedKey; modifiers = Keys.Control; return true; }
        }

        private readonly VolumeTestManager m_manager = new VolumeTestManager();
        private readonly VolumeHotKeyHandlerProvider m_provider;

        public VolumeTests()
        {
            // Initialize must run before Setup; Setup(false) binds the default keys without
            // showing the first-use page, which the tests then look up through m_manager.Handler.
            m_provider = new VolumeHotKeyHandlerProvider(m_manager);
            m_provider.Initialize();
            m_provider.Setup(false);
        }

        public void Dispose()
        {
            m_provider.Dispose();
        }

        private VolumeControls Controls
        {
            // The provider keeps its back end in a private field; reading it gives the live
            // controls, and writing it lets a test plug in another back end, as the mixer test
            // does.
            get { return (VolumeControls)typeof(VolumeHotKeyHandlerProvider).GetField("m_volumeControls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_provider); }
            set { typeof(VolumeHotKeyHandlerProvider).GetField("m_volumeControls", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_provider, value); }
        }

        private static VolumeWindow Osd
        {
            // SingleOrDefault returns null once the display has closed and throws if more than one
            // volume window is visible at once.
            get { return Application.OpenForms.OfType<VolumeWindow>().SingleOrDefault(f => f.Visible); }
        }

        private static void Press(HotKeyHandler handler)
        {
            // The tested handlers need neither sender nor arguments, so null is passed for both.
            handler.OnHotKeyPressed(null, null);
        }

        [Fact]
        public void VolumeKeysStepTheEndpointAndShowTheDisplayForThreeSeconds()
        {
            // On this back end's 0 to 1000 scale one step is 15: 500 up gives 515, then two steps
            // down give 485.
            Controls.Volume = 500;
            Controls.IsMute = false;
            Press(m_manager.Handler(Keys.VolumeUp));
            Assert.Equal(515, Controls.Volume);
            Press(m_manager.Handler(Keys.VolumeDown));
            Press(m_manager.Handler(Keys.VolumeDown));
            Assert.Equal(485, Controls.Volume);
            Assert.IsType<TVBarsVolumeWindow>(Osd);

            Stopwatch watch = Stopwatch.StartNew();
            // Pumps the message loop so the display's timer can fire; the loop is capped at 5
            // seconds, and the range check then requires the close to come after at least 2.5
            // seconds.
            while (Osd != null && watch.ElapsedMilliseconds < 5000)
                Application.DoEvents();
            Assert.Null(Osd);
            Assert.InRange(watch.ElapsedMilliseconds, 2500, 5000);
        }

        [Fact]
        public void SteppingIsClampedToTheRange()
        {
            // Steps stop at the ends of the scale: 990 plus 15 stops at 1000, and 10 minus 15
            // stops at 0.
            Controls.Volume = 990;
            Press(m_manager.Handler(Keys.VolumeUp));
            Assert.Equal(1000, Controls.Volume);
            Controls.Volume = 10;
            Press(m_manager.Handler(Keys.VolumeDown));
            Assert.Equal(0, Controls.Volume);
        }

        [Fact]
        public void MuteTogglesAndKeepsTheLevel()
        {
            Controls.Volume = 300;
            Controls.IsMute = false;
            Press(m_manager.Handler(Keys.VolumeMute));
            Assert.True(Controls.IsMute);
            // Raising the level while muted changes the level but not the mute state, so unmuting
            // afterwards shows 300 plus one step, 315.
            Press(m_manager.Handler(Keys.VolumeUp));
            Assert.True(Controls.IsMute);
            Press(m_manager.Handler(Keys.VolumeMute));
            Assert.False(Controls.IsMute);
            Assert.Equal(315, Controls.Volume);
        }

        [Fact]
        public void NextDeviceKeyCyclesTheEndpointsAndAlerts()
        {
            Assert.Equal("Speakers", Controls.DeviceName);
            int speakers = Controls.Volume;
            // The next-device action is bound to Win plus the next-track media key.
            HotKeyHandler next = m_manager.Handler(Keys.MediaNextTrack, Keys.LWin);
            Press(next);
            // Switching devices raises an alert through the binding manager; the test checks the
            // latest entry in its Alerts list.
            Assert.Equal("slimVOLUME: slimVOLUME: Controling Headphones", m_manager.Alerts.Last());
            Controls.Volume = 200;
            Press(m_manager.Handler(Keys.VolumeUp));
            Assert.Equal(215, Controls.Volume);
            Press(next);
            Assert.Equal("Speakers", Controls.DeviceName);
            // Each endpoint keeps its own level: the change to 215 on the second device leaves the
            // first device's level as it was.
            Assert.Equal(speakers, Controls.Volume);
        }

        [Fact]
        public void SetVolumeKeySetsThePercentageAndUnmutes()
        {
            // Built directly rather than bound to a key; Value is a percentage, so 40 maps to 400
            // on the 0 to 1000 scale.
            VolumeHotKeyHandler handler = new VolumeHotKeyHandler(m_provider, VolumeHotKeyAction.SetVolume) { Value = 40 };
            Controls.IsMute = true;
            Press(handler);
            Assert.Equal(400, Controls.Volume);
            Assert.False(Controls.IsMute);
            Assert.Equal("Set to 40%", handler.Description);
        }

        [Fact]
        public void PropertyEditorAppliesActionAndDisplaySettingsThatAreSaved()
        {
            // The bound volume-up handler also acts as the editor for its own settings; the
            // controls are found by name inside the returned control.
            VolumeHotKeyHandler handler = (VolumeHotKeyHandler)m_manager.Handler(Keys.VolumeUp);
            IWindowsFormsEditor editor = handler;
            using (Control control = editor.GetPropertyEditor())
            {
                ((RadioButton)control.Controls.Find("volumeSetRadio", true)[0]).Checked = true;
                NumericUpDown value = (NumericUpDown)control.Controls.Find("valueNumericUpDown", true)[0];
                // Choosing the set-volume radio enables the value field, which the other actions
                // leave disabled.
                Assert.True(value.Enabled);
                value.Value = 70;
                ((RadioButton)control.Controls.Find("DisplayTextRadio", true)[0]).Checked = true;
                ((TrackBar)control.Controls.Find("DisplaySizeTrack", true)[0]).Value = 3;
                // Writes the edited action and value into the handler and the display choices into
                // the provider.
                editor.ApplyPropertyEditor(control);
            }
            Press(handler);
            // The text display choice shows a label window instead of the bar window seen in the
            // first test, and 70 percent gives 700.
            Assert.IsType<LabelVolumeWindow>(Osd);
            Assert.Equal(700, Controls.Volume);

            // Save, from the Ui helpers, is handed each SaveConfiguration method; the results are
            // loaded into new objects.
            VolumeHotKeyHandler loaded = new VolumeHotKeyHandler(m_provider);
            loaded.LoadConfiguration(Save(handler.SaveConfiguration));
            Assert.Equal(VolumeHotKeyAction.SetVolume, loaded.VolumeAction);
            Assert.Equal(70, loaded.Value);
            VolumeHotKeyHandlerProvider provider = new VolumeHotKeyHandlerProvider(m_manager);
            // Display type and size are read back from the provider's configuration, not the
            // handler's.
            provider.LoadConfiguration(Save(m_provider.SaveConfiguration));
            Assert.Equal(DisplayType.TextLabel, provider.DisplayType);
            Assert.Equal(3, provider.DisplaySize);
        }

        [Fact]
        public void FirstUseLinksRebindTheKeys()
        {
            VolumeTestManager manager = new VolumeTestManager();
            VolumeHotKeyHandlerProvider provider = new VolumeHotKeyHandlerProvider(manager);
            provider.Initialize();
            string text = null;
            // Run and When, from the Ui helpers, run Setup(true) and handle the HtmlForm it opens;
            // the callback must close the form for the run to end.
            Run(() => Assert.True(provider.Setup(true)), When<HtmlForm>(form =>
            {
                // Collects link labels from controls one level below the form and keeps those with
                // a link area; text holds the linked part of each label.
                LinkLabel[] links = form.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<LinkLabel>().Where(l => l.Links.Count > 0).ToArray();
                text = string.Join("|", links.Select(l => l.Text.Substring(l.Links[0].Start, l.Links[0].Length)));
                manager.EditedKey = Keys.F9;
                // The first link rebinds volume up to Ctrl+F9 and the fourth rebinds next device
                // to Ctrl+F11, while the count of bound keys stays at 4.
                Call(links[0], "OnLinkClicked", new LinkLabelLinkClickedEventArgs(links[0].Links[0]));
                manager.EditedKey = Keys.F11;
                Call(links[3], "OnLinkClicked", new LinkLabelLinkClickedEventArgs(links[3].Links[0]));
                form.Close();
            }));
            Assert.Equal("Volume up key|Volume down key|Volume mute key|Next output device key", text);
            Assert.Equal(VolumeHotKeyAction.RaiseVolume, ((VolumeHotKeyHandler)manager.Handler(Keys.F9, Keys.Control)).VolumeAction);
            Assert.Equal(VolumeHotKeyAction.ChangeDevice, ((VolumeHotKeyHandler)manager.Handler(Keys.F11, Keys.Control)).VolumeAction);
            Assert.Equal(4, manager.Bound.Count);
            provider.Dispose();
        }

        [Fact]
        public void MixerBackEndStepsMutesAndSetsThroughTheStandInMixer()
        {
            // This back end uses a 0 to 65535 scale with a step of 1024.
            WmmVolumeControls mixer = new WmmVolumeControls();
            mixer.Initialize();
            Controls = mixer;
            mixer.Volume = 0x8000;
            mixer.IsMute = false;
            Press(m_manager.Handler(Keys.VolumeUp));
            Assert.Equal(0x8000 + 1024, mixer.Volume);
            Press(m_manager.Handler(Keys.VolumeMute));
            Assert.True(mixer.IsMute);
            Press(new VolumeHotKeyHandler(m_provider, VolumeHotKeyAction.SetVolume) { Value = 50 });
            // 50 percent gives 32767, which is 65535 * 50 / 100 in integer arithmetic; setting the
            // level also unmutes.
            Assert.Equal(32767, mixer.Volume);
            Assert.False(mixer.IsMute);
            // 65000 plus 1024 would pass 65535, so the step stops at the top.
            mixer.Volume = 65000;
            Press(m_manager.Handler(Keys.VolumeUp));
            Assert.Equal(65535, mixer.Volume);
            mixer.Shutdown();
        }

        [Fact]
        public void ProviderSettingsAreClampedAndHandlerReadsTheLegacyActionElement()
        {
            XmlDocument document = new XmlDocument();
            // DisplaySize 12 is loaded as 9, while ScreenID 2 is kept.
            document.LoadXml("<Provider><Settings><DisplayType>TextLabel</DisplayType><DisplaySize>12</DisplaySize><ScreenID>2</ScreenID></Settings></Provider>");
            m_provider.LoadConfiguration(document.DocumentElement);
            Assert.Equal(DisplayType.TextLabel, m_provider.DisplayType);
            Assert.Equal(9, m_provider.DisplaySize);
            Assert.Equal(2, m_provider.ScreenID);

            VolumeHotKeyHandler handler = new VolumeHotKeyHandler(m_provider);
            // The older Action element names a key such as VolumeMute and still maps to the
            // matching action.
            document.LoadXml("<Handler><Action>VolumeMute</Action></Handler>");
            handler.LoadConfiguration(document.DocumentElement);
            Assert.Equal(VolumeHotKeyAction.MuteVolume, handler.VolumeAction);
            // With the older element, the handler ends with a Value of 0 even though the XML holds
            // 30.
            document.LoadXml("<Handler><Action>VolumeDown</Action><Value>30</Value></Handler>");
            handler.LoadConfiguration(document.DocumentElement);
            Assert.Equal(VolumeHotKeyAction.LowerVolume, handler.VolumeAction);
            Assert.Equal(0, handler.Value);
            // An unknown VolumeAction value leaves the earlier action in place, while Value is
            // still read.
            document.LoadXml("<Handler><VolumeAction>Bogus</VolumeAction><Value>30</Value></Handler>");
            handler.LoadConfiguration(document.DocumentElement);
            Assert.Equal(VolumeHotKeyAction.LowerVolume, handler.VolumeAction);
            Assert.Equal(30, handler.Value);
        }
    }
}
