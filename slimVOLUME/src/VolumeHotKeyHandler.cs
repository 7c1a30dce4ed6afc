/*
 * Represents one volume hotkey binding: it holds the volume action to perform plus an integer
 * value used by the set-volume action, and forwards each key press to the owning
 * VolumeHotKeyHandlerProvider. Settings come from its property editor or from XML configuration,
 * which also reads an older layout that stored the triggering key instead of the action. The
 * editor writes display type, size and screen onto the shared provider, so those apply to every
 * handler of that provider.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimVolume
{
    internal class VolumeHotKeyHandler : HotKeyHandler, IWindowsFormsEditor, IHelpProvider
    {
        /// <summary>
        /// The single-argument constructor leaves this at the enum's zero value until the editor,
        /// the VolumeAction setter or configuration loading sets it.
        /// </summary>
        private VolumeHotKeyAction m_action;

        Control IWindowsFormsEditor.GetPropertyEditor()
        {
            return new VolumeHotKeyHandlerPropertyEditor(this);
        }

        void IWindowsFormsEditor.ApplyPropertyEditor(Control propertyEditor)
        {
            // Only editors created by GetPropertyEditor are accepted; any other control, or null,
            // raises ArgumentException.
            VolumeHotKeyHandlerPropertyEditor editor = propertyEditor as VolumeHotKeyHandlerPropertyEditor;
            if (editor == null)
            {
                throw new ArgumentException("Invalid property editor type.", "propertyEditor");
            }

            m_action = editor.VolumeAction;
            Value = editor.Value;
            // These go to the shared provider, whose setters close any open volume window when a
            // value changes so the next press rebuilds it with the new settings.
            MyProvider.DisplayType = editor.DisplayType;
            MyProvider.DisplaySize = editor.DisplaySize;
            MyProvider.ScreenID = editor.ScreenID;
        }

        void IWindowsFormsEditor.CancelPropertyEditor(Control propertyEditor)
        {
        }

        public VolumeHotKeyHandler(VolumeHotKeyHandlerProvider provider) : base(provider) { }

        public VolumeHotKeyHandler(VolumeHotKeyHandlerProvider provider, VolumeHotKeyAction volumeAction) : base(provider)
        {
            if (!Enum.IsDefined(typeof(VolumeHotKeyAction), volumeAction))
            {
                throw new ArgumentException("Unknown volume action.", "volumeAction");
            }
            m_action = volumeAction;
        }

        public override String Description
        {
            get
            {
                switch (m_action)
                {
                    case VolumeHotKeyAction.LowerVolume:
                        return Messages.LowerVolumeDescription;
                    case VolumeHotKeyAction.MuteVolume:
                        return Messages.MuteVolumeDescription;
                    case VolumeHotKeyAction.RaiseVolume:
                        return Messages.RaiseVolumeDescription;
                    case VolumeHotKeyAction.ChangeDevice:
                        return Messages.ChangeDeviceDescription;
                    case VolumeHotKeyAction.SetVolume:
                        return String.Format(Messages.SetVolumeDescriptionFormat, Value);
                    default:
                        return "Unknown action.";
                }
            }
        }

        /// <summary>
        /// Resolved through an as-cast on each access, so it yields null instead of throwing when
        /// the provider has another type.
        /// </summary>
        public VolumeHotKeyHandlerProvider MyProvider
        {
            get { return Provider as VolumeHotKeyHandlerProvider; }
        }

        /// <summary>
        /// Percentage handed to the provider for SetVolume, which scales it by the device maximum;
        /// the other actions ignore it.
        /// </summary>
        public Int32 Value
        {
            get;
            set;
        }

        public VolumeHotKeyAction VolumeAction
        {
            get { return m_action; }
            set
            {
                if (!Enum.IsDefined(typeof(VolumeHotKeyAction), value))
                {
                    throw new ArgumentException("Unknown volume action.", "VolumeAction");
                }
                m_action = value;
            }
        }

        public override bool LoadConfiguration(XmlNode parentNode)
        {
            // Version 1.2 and previous backward compatibility
            XmlNode node = parentNode.SelectSingleNode("VolumeAction");
            // Without a VolumeAction element the older layout is read, where an Action element
            // named a Keys value; VolumeDown, VolumeMute and VolumeUp map to lower, mute and
            // raise, while any other key, a parse failure or a missing element keeps the current
            // action, and Value is not read in this layout.
            if (node == null)
            {
                node = parentNode.SelectSingleNode("Action");
                if (node != null)
                {
                    Keys key = Keys.None;

                    try
                    {
                        key = (Keys)Enum.Parse(typeof(Keys), node.InnerText);

                        switch (key)
                        {
                            case Keys.VolumeDown:
                                m_action = VolumeHotKeyAction.LowerVolume;
                                break;
                            case Keys.VolumeMute:
                                m_action = VolumeHotKeyAction.MuteVolume;
                                break;
                            case Keys.VolumeUp:
                                m_action = VolumeHotKeyAction.RaiseVolume;
                                break;
                            default:
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                try
                {
                    // An unparsable action name is swallowed and the previous action kept; Value
                    // changes only when its element exists and holds a valid Int32.
                    m_action = (VolumeHotKeyAction)Enum.Parse(typeof(VolumeHotKeyAction), node.InnerText);
                }
                catch
                {
                }

                node = parentNode.SelectSingleNode("Value");
                if (node != null)
                {
                    Int32 val = 0;
                    if (Int32.TryParse(node.InnerText, out val))
                    {
                        Value = val;
                    }
                }
            }

            // The base class reads its own part of the node after the volume settings, and its
            // result is returned.
            return base.LoadConfiguration(parentNode);
        }

        public override void SaveConfiguration(XmlWriter writer)
        {
            // Writes the element names that the current branch of LoadConfiguration reads, using
            // the enum name and XmlConvert's culture-independent integer text.
            writer.WriteElementString("VolumeAction", m_action.ToString());
            writer.WriteElementString("Value", XmlConvert.ToString(Value));

            base.SaveConfiguration(writer);
        }

        public override void OnHotKeyPressed(Object sender, HotKeyEventArgs args)
        {
            MyProvider.VolumeChanged(VolumeAction, Value);
        }

        protected override void Dispose(Boolean disposing)
        {
            try
            {
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region IHelpProvider Members

        public bool ShowHelp(string context)
        {
            return MyProvider.ShowHelp(context);
        }

        #endregion
    }
}
