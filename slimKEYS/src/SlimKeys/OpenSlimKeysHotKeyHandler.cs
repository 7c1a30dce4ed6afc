using System;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// Provides the hotkey handler to open slimKEYS.
    /// </summary>
    class OpenSlimKeysHotKeyHandler : HotKeyHandler, IWindowsFormsEditor, IHelpProvider
    {
        /// <summary>
        /// Each call builds a new editor bound to this handler. The apply and cancel members below
        /// accept only this editor type and throw ArgumentException for any other.
        /// </summary>
        Control IWindowsFormsEditor.GetPropertyEditor()
        {
            return new OpenSlimKeysHotKeyHandlerPropertyEditor(this);
        }

        void IWindowsFormsEditor.ApplyPropertyEditor(Control propertyEditor)
        {
            OpenSlimKeysHotKeyHandlerPropertyEditor p = propertyEditor as OpenSlimKeysHotKeyHandlerPropertyEditor;
            if (p == null)
            {
                throw new ArgumentException("Invalid property editor type");
            }
            p.ApplyChanges();
        }

        void IWindowsFormsEditor.CancelPropertyEditor(Control propertyEditor)
        {
            OpenSlimKeysHotKeyHandlerPropertyEditor p = propertyEditor as OpenSlimKeysHotKeyHandlerPropertyEditor;
            if (p == null)
            {
                throw new ArgumentException("Invalid property editor type");
            }
            p.CancelChanges();
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of OpenSlimKeysHotKeyHandler.
        /// </summary>
        /// <param name="provider">The HotKeyHandlerProvider of this HotKeyHandler</param>
        public OpenSlimKeysHotKeyHandler(OpenSlimKeysHotKeyHandlerProvider provider)
            : base(provider)
        {
            // no personalized initialization is needed
        }
        #endregion

        #region Public access to members

        public override string Description
        {
            get { return Messages.HandlerDescription; }
        }

        public OpenSlimKeysHotKeyHandlerProvider MyProvider
        {
            // Yields null when Provider is of another type. The members below dereference it
            // without a check, so they depend on the provider type required by the constructor.
            get { return Provider as OpenSlimKeysHotKeyHandlerProvider; }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Overriden. See <see cref="HotKeyHandler.OnHotKeyChanged"/>
        /// </summary>
        /// <param name="newHotKey">The new Hotkey this HotKeyHandler is associated
        /// with, or null if it is no longer attached to a Hotkey.</param>
        public override void OnHotKeyChanged(HotKey newHotKey)
        {
            // A null hotkey means the handler was detached, so the tray icon is updated with
            // false. Otherwise the hotkey must be a GlobalHotKey, or the cast throws
            // InvalidCastException.
            MyProvider.GlobalManager.MessageForm.UpdateTrayIcon(
                newHotKey != null && ((GlobalHotKey)newHotKey).Registered);
        }

        /// <summary>
        /// Overriden. See <see cref="HotKeyHandler.OnHotKeyPressed"/>.
        /// </summary>
        public override void OnHotKeyPressed(object sender, HotKeyEventArgs args)
        {
            MyProvider.GlobalManager.ViewHotKeys();
        }

        /// <summary>
        /// Overriden. See <see cref="HotKeyHandler.LoadConfiguration"/>.
        /// </summary>
        /// <param name="parentNode">The node holding the handler's configuration</param>
        /// <returns>Whether the configuration was loaded.</returns>
        public override bool LoadConfiguration(XmlNode parentNode)
        {
            // This handler keeps no settings of its own, so both loading and saving are left
            // entirely to the base class.
            return base.LoadConfiguration(parentNode);
        }

        /// <summary>
        /// Overriden. See <see cref="HotKeyHandler.SaveConfiguration"/>
        /// </summary>
        /// <param name="writer">The writer receiving the handler's configuration</param>
        public override void SaveConfiguration(XmlWriter writer)
        {
            base.SaveConfiguration(writer);
        }

        public bool ShowHelp(string context)
        {
            // Help requests are answered by the provider, not by this handler.
            return this.MyProvider.ShowHelp(context);
        }
        #endregion
    }
}
