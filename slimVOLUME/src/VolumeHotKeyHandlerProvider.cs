/*
 * Drives the volume hotkeys: Initialize picks a volume-control backend from the OS major version
 * and process bitness, Setup registers the default media keys with the manager, and each press
 * reaches VolumeChanged through a VolumeHotKeyHandler. VolumeChanged computes and clamps the new
 * level on the backend, then shows it in a volume window created lazily from the stored display
 * type, size and screen. Changing any of those settings closes and drops the cached window so the
 * next press builds one with the new values, and m_lock guards the window against those changes.
 * Display settings are saved and loaded under a Settings element.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimVolume
{
    public class VolumeHotKeyHandlerProvider : HotKeyHandlerProvider, IHelpProvider
    {
        /// <summary>
        /// Shared by every provider instance; a failed load leaves it null so the next Icon access
        /// tries again.
        /// </summary>
        private static Icon mg_icon;
        /// <summary>
        /// Created on the first VolumeChanged after startup or after a display setting change, then
        /// reused for later presses.
        /// </summary>
        private VolumeWindow m_volumeWindow;
        /// <summary>
        /// Set only by Initialize; while it is null VolumeChanged does nothing.
        /// </summary>
        private VolumeControls m_volumeControls;
        private int m_screenID = 0;
        /// <summary>
        /// These hotkey and handler fields are non-null only during Setup, so the first-time help
        /// dialog's links can rebind the default keys; Setup clears them before returning.
        /// </summary>
        private HotKey m_volumeUpHotKey;
        private HotKey m_volumeDownHotKey;
        private HotKey m_volumeMuteHotKey;
        private HotKey m_nextPlaybackHotKey;
        private HotKeyHandler m_volumeUpHandler;
        private HotKeyHandler m_volumeDownHandler;
        private HotKeyHandler m_volumeMuteHandler;
        private HotKeyHandler m_nextPlaybackHandler;
        /// <summary>
        /// Guards m_volumeWindow together with the display type, size and screen it was built from.
        /// </summary>
        private Object m_lock = new Object();
        private DisplayType m_displayType = DisplayType.Bars;
        private int m_displaySize = 8;

        public VolumeHotKeyHandlerProvider(HotKeyManager manager) : base(manager) { }

        public override String Description
        {
            get { return Messages.ProviderDescription; }
        }

        internal int DisplaySize
        {
            get { return m_displaySize; }
            set
            {
                // Clamps to the same 1..9 range the bars window uses, so 12 stores 9 and 0 stores
                // 1.
                if (value < 1)
                {
                    value = 1;
                }
                else if (value > 9)
                {
                    value = 9;
                }

                lock (m_lock)
                {
                    // Only a real change closes the window, so reloading identical settings keeps
                    // the current one.
                    if (value != m_displaySize)
                    {
                        if (m_volumeWindow != null)
                        {
                            m_volumeWindow.Close();
                            m_volumeWindow = null;
                        }
                        m_displaySize = value;
                    }
                }
            }
        }

        internal DisplayType DisplayType
        {
            get { return m_displayType; }
            set
            {
                // Undefined values are ignored without any error.
                if (Enum.IsDefined(typeof(DisplayType), value))
                {
                    lock (m_lock)
                    {
                        if (m_displayType != value)
                        {
                            if (m_volumeWindow != null)
                            {
                                m_volumeWindow.Close();
                                m_volumeWindow = null;
                            }
                            m_displayType = value;
                        }
                    }
                }
            }
        }

        public override Icon Icon
        {
            get
            {
                if (mg_icon == null)
                {
                    try { mg_icon = new Icon(typeof(VolumeHotKeyHandlerProvider), "slimVOLUME.ico"); }
                    catch { }
                }
                return mg_icon;
            }
        }

        public override int LoadPriority
        {
            get { return 50; }
        }

        internal int ScreenID
        {
            get { return m_screenID; }
            set
            {
                // Only negatives are corrected here; an index past the last screen is passed on,
                // and the bars window then falls back to the primary screen.
                if (value < 0)
                {
                    value = 0;
                }
                lock (m_lock)
                {
                    if (value != m_screenID)
                    {
                        if (m_volumeWindow != null)
                        {
                            m_volumeWindow.Close();
                            m_volumeWindow = null;
                        }
                        m_screenID = value;
                    }
                }
            }
        }

        public override String Verb
        {
            get { return "slimVOLUME"; }
        }

        public override void Initialize()
        {
            // Major version 6 or later gets a Vista backend, picked by IntPtr.Size so a process
            // with 8-byte pointers uses the 64-bit variant; older versions use WmmVolumeControls.
            // This has to run before any press, or VolumeChanged finds no controls.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                if (IntPtr.Size == 8)
                {
                    m_volumeControls = new Vista64VolumeControls();
                }
                else
                {
                    m_volumeControls = new VistaVolumeControls();
                }
            }
            else
            {
                m_volumeControls = new WmmVolumeControls();
            }
            m_volumeControls.Initialize();
        }

        public override HotKeyHandler CreateInstance()
        {
            return new VolumeHotKeyHandler(this);
        }

        public override bool LoadConfiguration(XmlNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                // Only children named Settings are read and unknown setting names are skipped; the
                // method returns true whatever it finds.
                if (child.Name == "Settings")
                {
                    foreach (XmlNode setting in child.ChildNodes)
                    {
                        if (setting.Name == "DisplayType")
                        {
                            try
                            {
                                DisplayType = (DisplayType)Enum.Parse(typeof(DisplayType),
                                    setting.InnerText);
                            }
                            catch
                            {
                                Trace.WriteLine("Unknown display type value in configuration file.");
                            }
                        }
                        else if (setting.Name == "DisplaySize")
                        {
                            // TryParse overwrites the initial value; text that fails to parse
                            // leaves DisplaySize unchanged, and the clamp here repeats the one in
                            // the setter.
                            int displaySize = 2;
                            if (Int32.TryParse(setting.InnerText, out displaySize))
                            {
                                if (displaySize < 1)
                                {
                                    displaySize = 1;
                                }
                                else if (displaySize > 9)
                                {
                                    displaySize = 9;
                                }
                                DisplaySize = displaySize;
                            }
                        }
                        else if (setting.Name == "ScreenID")
                        {
                            int screenID = 0;
                            if (Int32.TryParse(setting.InnerText, out screenID))
                            {
                                ScreenID = screenID;
                            }
                        }
                    }
                }
            }
            return true;
        }

        public override void SaveConfiguration(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Writes the three settings LoadConfiguration reads back, inside the Settings element
            // it looks for.
            writer.WriteStartElement("Settings");

            writer.WriteElementString("DisplayType", DisplayType.ToString());
            writer.WriteElementString("DisplaySize", DisplaySize.ToString());
            writer.WriteElementString("ScreenID", ScreenID.ToString());

            writer.WriteEndElement();
        }

        public override bool Setup(bool showHelp)
        {
            // The default bindings are the plain volume keys with no modifier, each tied to a
            // handler for the matching action.
            m_volumeDownHotKey = Manager.CreateHotKey(Keys.VolumeDown, Keys.None);
            m_volumeUpHotKey = Manager.CreateHotKey(Keys.VolumeUp, Keys.None);
            m_volumeMuteHotKey = Manager.CreateHotKey(Keys.VolumeMute, Keys.None);

            m_volumeDownHandler = new VolumeHotKeyHandler(this, VolumeHotKeyAction.LowerVolume);
            m_volumeUpHandler = new VolumeHotKeyHandler(this, VolumeHotKeyAction.RaiseVolume);
            m_volumeMuteHandler = new VolumeHotKeyHandler(this, VolumeHotKeyAction.MuteVolume);

            Manager.AddHotKey(m_volumeDownHotKey, m_volumeDownHandler, true);
            Manager.AddHotKey(m_volumeUpHotKey, m_volumeUpHandler, true);
            Manager.AddHotKey(m_volumeMuteHotKey, m_volumeMuteHandler, true);

            // Win+Next Track for device switching is bound only on major version 6 or later,
            // matching the Vista backends; on older systems the /output help link finds null
            // fields and does nothing.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                m_nextPlaybackHotKey = Manager.CreateHotKey(Keys.MediaNextTrack, Keys.LWin);
                m_nextPlaybackHandler = new VolumeHotKeyHandler(this, VolumeHotKeyAction.ChangeDevice);
                Manager.AddHotKey(m_nextPlaybackHotKey, m_nextPlaybackHandler, true);
            }

            // The dialog has to open before the fields are cleared below, since its links edit
            // these hotkeys through HtmlForm_Navigating.
            if (showHelp)
            {
                ShowFirstTimeUse();
            }

            // Only this object's references are dropped; the registrations made with the manager
            // stay in place.
            m_volumeDownHotKey = null;
            m_volumeUpHotKey = null;
            m_volumeMuteHotKey = null;
            m_nextPlaybackHotKey = null;

            m_volumeDownHandler = null;
            m_volumeUpHandler = null;
            m_volumeMuteHandler = null;
            m_nextPlaybackHandler = null;

            return showHelp;
        }

        internal void VolumeChanged(VolumeHotKeyAction volumeAction, Int32 value)
        {
            if (m_volumeControls != null)
            {
                Int32 newValue = 0;
                Boolean changeValue = false;
                Boolean isMute = false;
                VolumeWindow newWindow;

                switch (volumeAction)
                {
                    // Raise and lower step one VolumeResolution from the current level and keep
                    // the mute state; for example volume 64000, resolution 2000 and maximum 65535
                    // give 66000, which the clamp below cuts to 65535.
                    case VolumeHotKeyAction.RaiseVolume:
                        newValue = m_volumeControls.Volume + m_volumeControls.VolumeResolution;
                        isMute = m_volumeControls.IsMute;
                        changeValue = true;
                        break;

                    case VolumeHotKeyAction.LowerVolume:
                        newValue = m_volumeControls.Volume - m_volumeControls.VolumeResolution;
                        isMute = m_volumeControls.IsMute;
                        changeValue = true;
                        break;

                    // Toggles only the mute flag and redisplays the unchanged volume, so
                    // changeValue stays false.
                    case VolumeHotKeyAction.MuteVolume:
                        newValue = m_volumeControls.Volume;
                        m_volumeControls.IsMute = isMute = !m_volumeControls.IsMute;
                        break;

                    // Reports the newly selected device in an alert, then displays that device's
                    // own volume and mute state without changing them.
                    case VolumeHotKeyAction.ChangeDevice:
                        m_volumeControls.SelectNextDevice();
                        Manager.DisplayAlert("slimVOLUME",
                            String.Format(Messages.ControlingDeviceFormat, m_volumeControls.DeviceName));
                        newValue = m_volumeControls.Volume;
                        isMute = m_volumeControls.IsMute;
                        break;

                    case VolumeHotKeyAction.SetVolume:
                        // Value is a percentage of the device maximum, so 50 of 65535 gives 32767;
                        // setting a volume also unmutes.
                        newValue = value * m_volumeControls.MaximumVolume / 100;
                        m_volumeControls.IsMute=isMute = false;
                        changeValue = true;
                        break;
                }

                // Keeps the level within 0..MaximumVolume whatever the action computed.
                if (newValue < 0)
                {
                    newValue = 0;
                }
                else if (newValue > m_volumeControls.MaximumVolume)
                {
                    newValue = m_volumeControls.MaximumVolume;
                }

                if (changeValue)
                {
                    m_volumeControls.Volume = newValue;
                }

                newWindow = null;

                // The window is created and read under the lock so a concurrent display setting
                // change cannot close it mid-creation; Show then runs outside the lock on the
                // local copy.
                lock (m_lock)
                {
                    if (m_volumeWindow == null)
                    {
                        switch (m_displayType)
                        {
                            case DisplayType.TextLabel:
                                m_volumeWindow = new LabelVolumeWindow(m_displaySize, m_screenID);
                                break;

                            case DisplayType.Bars:
                                m_volumeWindow = new TVBarsVolumeWindow(m_displaySize, m_screenID);
                                break;

                            default:
                                // Assert
                                Trace.Fail("Unknown display type.");
                                m_volumeWindow = new TVBarsVolumeWindow(m_displaySize, m_screenID);
                                break;

                        }
                    }
                    newWindow = m_volumeWindow;
                }

                // Converts back to a percentage for the window; 32767 of 65535 shows 49 because
                // integer division truncates.
                newWindow.Show(newValue * 100 / m_volumeControls.MaximumVolume, isMute);
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            try
            {
                // The backend and window are released only on explicit disposal, and the finally
                // disposes the base class even if Shutdown or Close throws.
                if (disposing)
                {
                    if (m_volumeControls != null)
                    {
                        m_volumeControls.Shutdown();
                        m_volumeControls = null;
                    }
                    if (m_volumeWindow != null)
                    {
                        m_volumeWindow.Close();
                        m_volumeWindow = null;
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #region IHelpProvider Members

        public bool ShowHelp(string context)
        {
            // Only a null or empty context shows the getting-started dialog and returns true; any
            // other context returns false without showing anything.
            return String.IsNullOrEmpty(context) && ShowGettingStarted();
        }

        private bool ShowGettingStarted()
        {
            using (HtmlForm form = new HtmlForm(Manager))
            {
                form.ShowDialog(Messages.HelpGettingStartedTitle,
                    Messages.HelpGettingStartedBody,
                    DialogResult.OK);
            }

            return true;
        }

        private bool ShowFirstTimeUse()
        {
            using (HtmlForm form = new HtmlForm(Manager))
            {
                // Attached only while the modal dialog is open, so link clicks reach
                // HtmlForm_Navigating only during first-time use.
                form.Navigating += HtmlForm_Navigating;
                form.ShowDialog(Messages.HelpFirstTimeUseTitle,
                    Messages.HelpFirstTimeUseBody,
                    DialogResult.OK);
                form.Navigating -= HtmlForm_Navigating;
            }

            return true;
        }

        /// <summary>
        /// Each link path, matched case-insensitively, lets the user pick a new key for one default
        /// binding; on confirmation the old registration is removed, a new hotkey is registered for
        /// the same handler, and the field is updated so a second click starts from the new
        /// binding. Paths whose fields are null do nothing.
        /// </summary>
        private void HtmlForm_Navigating(object sender, NavigatingEventArgs args)
        {
            if (String.Compare(args.Uri.AbsolutePath, "/up", true) == 0)
            {
                if (m_volumeUpHandler != null && m_volumeUpHotKey != null)
                {
                    Keys key = m_volumeUpHotKey.Key;
                    Keys modifiers = m_volumeUpHotKey.Modifiers;

                    // Key and modifiers start as the current binding and are passed by reference
                    // so EditHandler can return the chosen combination; rebinding happens only
                    // when it returns true.
                    if (Manager.EditHandler(ref key, ref modifiers, m_volumeUpHandler))
                    {
                        Manager.RemoveHotKey(m_volumeUpHotKey, m_volumeUpHandler);

                        m_volumeUpHotKey = Manager.CreateHotKey(key, modifiers);
                        Manager.AddHotKey(m_volumeUpHotKey, m_volumeUpHandler);
                    }
                }
            }
            else if (String.Compare(args.Uri.AbsolutePath, "/down", true) == 0)
            {
                if (m_volumeDownHandler != null && m_volumeDownHotKey != null)
                {
                    Keys key = m_volumeDownHotKey.Key;
                    Keys modifiers = m_volumeDownHotKey.Modifiers;

                    if (Manager.EditHandler(ref key, ref modifiers, m_volumeDownHandler))
                    {
                        Manager.RemoveHotKey(m_volumeDownHotKey, m_volumeDownHandler);

                        m_volumeDownHotKey = Manager.CreateHotKey(key, modifiers);
                        Manager.AddHotKey(m_volumeDownHotKey, m_volumeDownHandler);
                    }
                }
            }
            else if (String.Compare(args.Uri.AbsolutePath, "/mute", true) == 0)
            {
                if (m_volumeMuteHandler != null && m_volumeMuteHotKey != null)
                {
                    Keys key = m_volumeMuteHotKey.Key;
                    Keys modifiers = m_volumeMuteHotKey.Modifiers;

                    if (Manager.EditHandler(ref key, ref modifiers, m_volumeMuteHandler))
                    {
                        Manager.RemoveHotKey(m_volumeMuteHotKey, m_volumeMuteHandler);

                        m_volumeMuteHotKey = Manager.CreateHotKey(key, modifiers);
                        Manager.AddHotKey(m_volumeMuteHotKey, m_volumeMuteHandler);
                    }
                }
            }
            else if (String.Compare(args.Uri.AbsolutePath, "/output", true) == 0)
            {
                if (m_nextPlaybackHandler != null && m_nextPlaybackHotKey != null)
                {
                    Keys key = m_nextPlaybackHotKey.Key;
                    Keys modifiers = m_nextPlaybackHotKey.Modifiers;

                    if (Manager.EditHandler(ref key, ref modifiers, m_nextPlaybackHandler))
                    {
                        Manager.RemoveHotKey(m_nextPlaybackHotKey, m_nextPlaybackHandler);

                        m_nextPlaybackHotKey = Manager.CreateHotKey(key, modifiers);
                        Manager.AddHotKey(m_nextPlaybackHotKey, m_nextPlaybackHandler);
                    }
                }
            }
        }
        #endregion
    }
}
