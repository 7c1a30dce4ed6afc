/*
 * Tests the screen-dimming provider and its hot-key handler against real windows: the full-screen
 * smoke window placed just below the focused window, the highlight frame around that window, the
 * alpha dissolve of other windows, the live property editor, the help pages, the hot-key actions,
 * colour naming and XML configuration. xUnit builds a new instance per test, so each test gets its
 * own manager and provider from the constructor. Dispose switches the effects off on every
 * provider made. Window, Focus, Place, Pump and Rect come from the statically imported helper
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys.SlimSmoke;
using AlneNex.Win32;
using Xunit;
using static AlneNex.SlimKeys.Tests.SizeTestManager;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    public class SmokeTests : IDisposable
    {
        /// <summary>
        /// Every provider in the class is built on this one manager, so the hot key that Setup
        /// binds can be looked up through it with Handler.
        /// </summary>
        private readonly SizeTestManager m_manager = new SizeTestManager();
        /// <summary>
        /// Holds every provider made, including those from NewProvider in the round-trip test, so
        /// Dispose can switch all of them off.
        /// </summary>
        private readonly List<SlimSmokeProvider> m_providers = new List<SlimSmokeProvider>();
        private readonly SlimSmokeProvider m_provider;

        public SmokeTests()
        {
            m_provider = NewProvider();
        }

        /// <summary>A provider of its own: the program makes one only, so the last one is forgotten first.</summary>
        private SlimSmokeProvider NewProvider()
        {
            // GetSetMethod(true) returns the non-public setter, and the null target works because
            // the property is static.
            typeof(SlimSmokeProvider).GetProperty("GlobalInstance").GetSetMethod(true).Invoke(null, new object[] { null });
            m_providers.Add(new SlimSmokeProvider(m_manager));
            return m_providers.Last();
        }

        public void Dispose()
        {
            // In the chained assignment the setters run Highlight first, then Blur, then Smoke,
            // each receiving false.
            foreach (SlimSmokeProvider provider in m_providers)
                provider.Smoke = provider.Blur = provider.Highlight = false;
        }

        /// <summary>
        /// Reads a private Form field of m_provider only, so the round-trip test reads the fields
        /// of its second provider through Field directly.
        /// </summary>
        private Form Part(string field)
        {
            return Field<Form>(m_provider, field);
        }

        /// <summary>
        /// GW_HWNDNEXT returns the window just below hWnd in z-order, so the rectangle is the
        /// bounds of whatever sits directly beneath it.
        /// </summary>
        private static Rectangle Below(IntPtr hWnd)
        {
            return Rect(User32.GetWindow(hWnd, GetWindowCommands.GW_HWNDNEXT));
        }

        /// <summary>
        /// Checks that a window covering the whole virtual screen lies directly below hWnd, and
        /// that a visible highlight frame extends 3 pixels past the window on each side: a window
        /// at 500,400 with size 200x100 expects 497,397 with size 206x106.
        /// </summary>
        private void AssertClear(IntPtr hWnd)
        {
            Assert.Equal(SystemInformation.VirtualScreen, Below(hWnd));
            Rectangle frame = Rect(hWnd);
            frame.Inflate(3, 3);
            Assert.True(Part("m_highlightWindow").Visible);
            Assert.Equal(frame, Part("m_highlightWindow").Bounds);
        }

        [Fact]
        public void HotKeyDimsAllButTheFocusedWindowFollowsFocusAndSwitchesOff()
        {
            using (Form first = Window("smoke-first"))
            using (Form second = Window("smoke-second"))
            {
                IntPtr firstWnd = Hwnd(first), secondWnd = Hwnd(second);
                // Moves the second window away from the first so that the two expected highlight
                // frames differ.
                Place(secondWnd, new Rectangle(500, 400, 200, 100));
                Focus(firstWnd);
                m_provider.Setup(false);
                Assert.True(m_provider.Smoke && m_provider.Highlight);
                AssertClear(firstWnd);
                Focus(secondWnd);
                // The 400 is twice the default UpdateInterval of 200 that the cancel case below
                // expects, which gives the provider time to follow the focus change.
                Pump(400);
                AssertClear(secondWnd);
                // Presses the Ctrl+Win+M handler that Setup bound, and expects every effect and
                // both windows to be off afterwards.
                m_manager.Handler(Keys.M, Keys.Control | Keys.LWin).OnHotKeyPressed(null, null);
                Assert.False(m_provider.Smoke || m_provider.Blur || m_provider.Highlight);
                Assert.False(Part("m_smokeWindow").Visible || Part("m_highlightWindow").Visible);
            }
        }

        [Fact]
        public void SmokeAloneGoesBehindTheActiveWindowAtOnce()
        {
            using (Form form = Window("smoke-alone"))
            {
                Focus(Hwnd(form));
                m_provider.Smoke = true;
                // No Pump here: the smoke window must already be below the active window once the
                // setter returns.
                Assert.Equal(SystemInformation.VirtualScreen, Below(Hwnd(form)));
            }
        }

        [Fact]
        public void DissolveDimsOtherWindowsEvenWithoutExtendedStylesAndRestoresThem()
        {
            using (Form active = Window("dissolve-active"))
            using (Form other = Window("dissolve-other"))
            {
                IntPtr otherWnd = Hwnd(other);
                // Clearing every extended style also drops WS_EX_LAYERED, so the dissolve has to
                // make the window layered itself before it can set an alpha.
                User32.SetWindowLong(otherWnd, GWL.GWL_EXSTYLE, 0);
                Focus(Hwnd(active));
                // Reads the other window's current layered alpha on each call and passes no
                // colour-key pointer.
                Func<byte> alpha = delegate { byte a; LWA flags; User32.GetLayeredWindowAttributes_Alpha(otherWnd, IntPtr.Zero, out a, out flags); return a; };
                m_provider.Dissolve = true;
                Assert.Equal(128, alpha());
                m_provider.Dissolve = false;
                Assert.Equal(255, alpha());
            }
        }

        [Fact]
        public void PropertiesChangeLiveCancelRestoresApplyKeeps()
        {
            SlimSmokeHandler handler = (SlimSmokeHandler)m_provider.CreateInstance();
            IWindowsFormsEditor editable = handler;
            // Cancel runs first, so the apply pass starts from the defaults that the cancel
            // restored. In the reverse order, the cancel pass would restore the applied values and
            // its expected defaults would fail.
            foreach (bool apply in new[] { false, true })
            {
                using (Form host = new Form())
                {
                    Control editor = editable.GetPropertyEditor();
                    host.Controls.Add(editor);
                    editor.Controls["smokeColorCombo"].Text = "Red";
                    ((TrackBar)editor.Controls["smokeOpacityTrackBar"]).Value = 30;
                    editor.Controls["highlightColorCombo"].Text = "#00FF00";
                    ((NumericUpDown)editor.Controls["updateIntervalUpDown"]).Value = 500;
                    ((ComboBox)editor.Controls["actionCombo"]).SelectedValue = VisualStateAction.Enumerate;
                    ((CheckBox)editor.Controls["affectsBlurCheckBox"]).Checked = false;
                    // The editor changes take effect before any apply: a trackbar value of 30
                    // becomes an opacity of 0.3, and the text #00FF00 becomes colour 0,255,0.
                    Assert.Equal(Color.Red, Part("m_smokeWindow").BackColor);
                    Assert.Equal(0.3, Part("m_smokeWindow").Opacity, 2);
                    Assert.Equal(Color.FromArgb(0, 255, 0), Part("m_highlightWindow").BackColor);
                    if (apply)
                        editable.ApplyPropertyEditor(editor);
                    else
                        editable.CancelPropertyEditor(editor);
                }
                // Cancel must give back the defaults (Black, 70, OrangeRed, 200, Toggle, blur
                // affected), while apply keeps every edited value.
                Assert.Equal(apply ? "Red,30,#00FF00,500,Enumerate,False" : "Black,70,OrangeRed,200,Toggle,True", string.Join(",", SlimSmokeHandler.ColorName(m_provider.SmokeColor),
                    m_provider.SmokeOpacity, SlimSmokeHandler.ColorName(m_provider.HighlightColor), m_provider.UpdateInterval, handler.Action, handler.AffectsBlur));
            }
        }

        [Fact]
        public void HelpShowsGettingStartedAndFirstTimeUse()
        {
            List<string> pages = new List<string>();
            Action<HtmlForm> close = form =>
            {
                // Records the dialog title and the text of the controls two levels down, then
                // closes the dialog so that the call which showed it can return.
                pages.Add(form.Text + ": " + string.Join(" ", form.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).Select(c => c.Text)));
                form.Close();
            };
            Run(() => Assert.True(((IHelpProvider)m_provider.CreateInstance()).ShowHelp(null)), When(close));
            // This call shows no page; the count of two below confirms it.
            Assert.False(m_provider.ShowHelp("elsewhere"));
            // Setup(true) shows the first-time page, while Setup(false) in the first test shows no
            // dialog.
            Run(() => m_provider.Setup(true), When(close));
            Assert.Equal(2, pages.Count);
            Assert.StartsWith("Getting started: ", pages[0]);
            Assert.StartsWith("First time use: ", pages[1]);
            Assert.All(pages, page => Assert.Contains("Ctrl+Win+M", page));
        }

        [Fact]
        public void ActionsChangeOnlyTheAffectedEffects()
        {
            SlimSmokeHandler handler = (SlimSmokeHandler)m_provider.CreateInstance();
            Func<string, string> press = delegate(string before)
            {
                m_provider.Smoke = before.Contains("S");
                m_provider.Blur = before.Contains("B");
                m_provider.Highlight = before.Contains("H");
                handler.OnHotKeyPressed(null, null);
                return (m_provider.Smoke ? "S" : "") + (m_provider.Blur ? "B" : "") + (m_provider.Highlight ? "H" : "");
            };
            handler.Action = VisualStateAction.Set;
            handler.AffectsBlur = false;
            // With blur unaffected, Set turns on only smoke and highlight, Unset turns off only
            // those two, and Toggle flips each of them: SB becomes BH.
            Assert.Equal("SH", press(""));
            handler.Action = VisualStateAction.Unset;
            Assert.Equal("B", press("SBH"));
            handler.Action = VisualStateAction.Toggle;
            Assert.Equal("BH", press("SB"));
            handler.Action = VisualStateAction.Enumerate;
            handler.AffectsBlur = true;
            string state = "", cycle = "";
            for (int i = 0; i < 8; i++)
                cycle += (state = press(state)) + "|";
            // Enumerate counts through the affected effects in binary, with smoke as 1, blur as 2
            // and highlight as 4. Eight presses run through 1 to 7 and wrap to 0, the empty state.
            Assert.Equal("S|B|SB|H|SH|BH|SBH||", cycle);
            handler.AffectsSmoke = false;
            // With smoke unaffected, S stays on and the count moves over blur and highlight only,
            // so B (1) becomes H (2), giving SH.
            Assert.Equal("SH", press("SB"));
        }

        [Fact]
        public void ColorsAreSavedByNameOrHexAndReadBack()
        {
            Assert.Equal("Red", SlimSmokeHandler.ColorName(Color.Red));
            // Unnamed colours are written as upper-case #RRGGBB. An unknown name or a malformed
            // hex value reads back as Color.Empty.
            Assert.Equal("#0A0B0C", SlimSmokeHandler.ColorName(Color.FromArgb(10, 11, 12)));
            Assert.Equal(Color.FromArgb(255, 255, 128, 0), SlimSmokeHandler.ColorValue("#FF8000"));
            Assert.Equal(Color.Navy, SlimSmokeHandler.ColorValue("Navy"));
            Assert.Equal(Color.Empty, SlimSmokeHandler.ColorValue("NoSuchColor"));
            Assert.Equal(Color.Empty, SlimSmokeHandler.ColorValue("#XYZ"));
        }

        [Fact]
        public void ProviderAndHandlerConfigurationRoundTripAndLegacyElementsAreRead()
        {
            m_provider.SmokeColor = Color.FromArgb(1, 2, 3);
            m_provider.SmokeOpacity = 40;
            m_provider.HighlightColor = Color.Navy;
            m_provider.HighlightInnerWidth = 2;
            m_provider.HighlightOpacity = 40;
            m_provider.UpdateInterval = 1000;
            m_provider.ClearAllProcessWindows = true;
            m_provider.Highlight = true;
            XmlNode saved = Save(m_provider.SaveConfiguration);
            // NewProvider clears the global instance first, so the loaded copy is independent of
            // m_provider.
            SlimSmokeProvider loaded = NewProvider();
            Assert.True(loaded.LoadConfiguration(saved));
            // Saving the loaded provider must reproduce the saved XML exactly, and a
            // HighlightOpacity of 40 must reach the highlight window as an opacity of 0.4.
            Assert.Equal(saved.OuterXml, Save(loaded.SaveConfiguration).OuterXml);
            Assert.Equal(0.4, Field<Form>(loaded, "m_highlightWindow").Opacity, 2);

            SlimSmokeHandler handler = (SlimSmokeHandler)loaded.CreateInstance();
            handler.Action = VisualStateAction.Unset;
            handler.AffectsHighlight = false;
            saved = Save(handler.SaveConfiguration);
            HotKeyHandler reloaded = loaded.CreateInstance();
            reloaded.LoadConfiguration(saved);
            Assert.Equal(saved.OuterXml, Save(reloaded.SaveConfiguration).OuterXml);

            handler = (SlimSmokeHandler)loaded.CreateInstance();
            // Legacy elements in handler XML set the provider's colour, opacity and interval, and
            // a ToggleCombinaisons value of true selects Enumerate.
            handler.LoadConfiguration(Xml("<Handler><SmokeColor>Green</SmokeColor><Opacity>55</Opacity><UpdateInterval>300</UpdateInterval><ToggleCombinaisons>true</ToggleCombinaisons></Handler>"));
            Assert.Equal(VisualStateAction.Enumerate, handler.Action);
            Assert.Equal("Green,55,300", loaded.SmokeColor.Name + "," + loaded.SmokeOpacity + "," + loaded.UpdateInterval);
            // An Action element of 0 alongside ToggleCombinaisons yields Set, so the Action
            // element decides the action here.
            handler.LoadConfiguration(Xml("<Handler><ToggleCombinaisons>true</ToggleCombinaisons><Action>0</Action></Handler>"));
            Assert.Equal(VisualStateAction.Set, handler.Action);
        }
    }
}
