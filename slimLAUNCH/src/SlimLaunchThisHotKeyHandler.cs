/*
 * A hotkey handler bound to one launchable item, which it launches when the hotkey is pressed. It
 * saves the item as an Item element tagged with its provider name. On load it asks that named
 * provider for a fresh item and lets the item read its own settings. A property editor lets the
 * user pick the target, and help requests go to the owning provider. The target may be null, and
 * then the description reports none and the hotkey does nothing.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimLaunch
{
    class SlimLaunchThisHotKeyHandler : HotKeyHandler, IWindowsFormsEditor, IHelpProvider
    {
        private LaunchableItem m_targetItem;

        #region IWindowsFormsEditor Members

        Control IWindowsFormsEditor.GetPropertyEditor()
        {
            // The editor gets the handler and its current target, and changes reach the handler
            // only through Apply.
            return new SlimLaunchThisHotKeyHandlerPropertyEditor(this, m_targetItem);
        }

        void IWindowsFormsEditor.ApplyPropertyEditor(Control propertyEditor)
        {
            SlimLaunchThisHotKeyHandlerPropertyEditor editor = propertyEditor as SlimLaunchThisHotKeyHandlerPropertyEditor;
            if (editor == null)
            {
                // Only editors of the type made by GetPropertyEditor are accepted.
                throw new ArgumentException("Invalid property editor.", "propertyEditor");
            }

            editor.Apply();
        }

        /// <summary>
        /// Cancelling leaves the handler as it is.
        /// </summary>
        void IWindowsFormsEditor.CancelPropertyEditor(Control propertyEditor)
        {
        }
        #endregion

        public SlimLaunchThisHotKeyHandler(SlimLaunchThisHotKeyHandlerProvider provider)
            : base(provider)
        {
        }

        /// <summary>
        /// This overload requires a target, while the single-argument constructor leaves it null
        /// until configured.
        /// </summary>
        public SlimLaunchThisHotKeyHandler(SlimLaunchThisHotKeyHandlerProvider provider, LaunchableItem targetItem)
            : this(provider)
        {
            if (targetItem == null)
            {
                throw new ArgumentNullException("targetItem");
            }

            m_targetItem = targetItem;
        }

        public override string Description
        {
            get
            {
                if (m_targetItem == null)
                {
                    return Messages.HandlerThisDescriptionNone;
                }
                return String.Format(Messages.HandlerThisDescriptionFormat, m_targetItem.Description);
            }
        }

        public LaunchableItem Item
        {
            get
            {
                return m_targetItem;
            }
            set
            {
                m_targetItem = value;
            }
        }

        public SlimLaunchThisHotKeyHandlerProvider MyProvider
        {
            get
            {
                // The cast yields null when the base provider is of another type.
                return Provider as SlimLaunchThisHotKeyHandlerProvider;
            }
        }

        public override bool LoadConfiguration(XmlNode parentNode)
        {
            // ".//Item" takes the first Item element at any depth below the parent, not only a
            // direct child.
            XmlNode itemNode = parentNode.SelectSingleNode(".//Item");
            if (itemNode != null)
            {
                XmlAttribute providerAttribute = itemNode.Attributes["Provider"];
                // A missing attribute falls back to the file system provider, but an empty value
                // skips loading the item.
                string providerName = (providerAttribute == null) ? "slimLAUNCH.FileSystem" : providerAttribute.Value;
                if (providerName.Length > 0)
                {
                    ILaunchableItemProvider provider = MyProvider.GetLaunchableItemProvider(providerName);
                    if (provider != null)
                    {
                        // Have a destination, get it to load its own configuration.
                        LaunchableItem item = provider.CreateItem();
                        if (item != null)
                        {
                            // An item that fails to load is disposed and the previous target stays
                            // in place.
                            if (item.LoadConfiguration(itemNode))
                            {
                                m_targetItem = item;
                            }
                            else
                            {
                                item.Dispose();
                            }
                        }
                    }
                }
            }
            // Base settings load whether or not the item did.
            return base.LoadConfiguration(parentNode);
        }

        /// <summary>
        /// Saves this handler's data as configuration data.
        /// </summary>
        public override void SaveConfiguration(XmlWriter writer)
        {
            if (m_targetItem != null)
            {
                // The item is written before the base settings, and LoadConfiguration finds it
                // again by its Item element name.
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("Provider", m_targetItem.ProviderName);
                m_targetItem.SaveConfiguration(writer);
                writer.WriteEndElement();
            }
            base.SaveConfiguration(writer);
        }

        public override void OnHotKeyPressed(object sender, HotKeyEventArgs args)
        {
            if (m_targetItem != null)
            {
                try
                {
                    // The launch passes an empty argument string and no modifier keys.
                    m_targetItem.Launch(Provider.Manager, string.Empty, Keys.None);
                }
                catch (Exception ex)
                {
                    // A failed launch is shown to the user with the item's name instead of being
                    // rethrown to the hotkey caller.
                    Provider.Manager.DisplayAlert(String.Format(Messages.LaunchErrorFormat, m_targetItem.Name), ex.Message);
                }
            }
        }

        public bool ShowHelp(string context)
        {
            return MyProvider.ShowHelp(context);
        }

    }
}
