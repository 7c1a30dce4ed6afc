/*
 * Binds one key and modifier combination to a list of handlers and keeps a system-wide
 * registration, made through the manager, only while handlers are attached. Adding a handler
 * registers the combination if it is not yet registered, using the instance's unique ID, which is
 * also its hash code. Removing the last handler unregisters it, detaches it from the manager and
 * disposes it. OnHotKeyPressed calls each handler in turn and turns a handler's exception into an
 * alert, so the remaining handlers still run. Handlers are read from and written to XML Handler
 * elements keyed by their provider's verb.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using AlneNex.Win32;
using System.Xml;
using System.Text;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// Provides hotkeys with associated events that are raised
    /// even if the application does not have focus.
    /// </summary>
    class GlobalHotKey : HotKey
    {
        /// <summary>
        /// Supplies the unique ID, the provider lookup, the system registration calls and the alert
        /// display used below.
        /// </summary>
        GlobalHotKeyManager m_manager;
        /// <summary>
        /// Taken from the manager's NextUniqueID at construction and returned by GetHashCode. It is
        /// the ID passed to both RegisterHotKey and UnregisterHotKey, so both calls refer to the
        /// same registration.
        /// </summary>
        int m_uniqueID;

        Keys m_key;
        Keys m_modifiers;

        /// <summary>
        /// Kept in insertion order, which is the order OnHotKeyPressed calls handlers and
        /// SaveConfiguration writes them. List.Add accepts duplicates, so a handler added twice is
        /// called twice.
        /// </summary>
        List<HotKeyHandler> m_handlers = new List<HotKeyHandler>();
        /// <summary>
        /// Set only from the manager's RegisterHotKey result and cleared by Unregister.
        /// </summary>
        bool m_registered;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of GlobalHotKey.
        /// </summary>
        public GlobalHotKey(GlobalHotKeyManager manager, Keys key, Keys modifiers)
        {
            // The manager is read at once for the unique ID, so a null one is rejected before any
            // field is set.
            if (manager == null)
            {
                throw new ArgumentNullException("manager");
            }

            this.m_manager = manager;
            this.m_uniqueID = m_manager.NextUniqueID;
            this.m_key = key;
            this.m_modifiers = modifiers;

            // no configuration behaviour is needed,
            // so we don't install ConfigurationChanged handler.
        }

        /// <summary>
        /// With Keys.None for both key and modifiers, IsEmpty is true and Register never attempts a
        /// registration.
        /// </summary>
        public GlobalHotKey(GlobalHotKeyManager manager)
            : this(manager, Keys.None, Keys.None)
        {
        }
        #endregion

        #region Public access to members

        public ICollection<HotKeyHandler> Handlers
        {
            // Wraps the live list, so callers see later changes but cannot add or remove handlers
            // except through AddHandler and RemoveHandler.
            get { return m_handlers.AsReadOnly(); }
        }

        /// <summary>
        /// Gets whether this HotKey has no characters.
        /// </summary>
        public bool IsEmpty
        {
            get { return m_key == Keys.None && m_modifiers == Keys.None; }
        }

        /// <summary>
        /// True as soon as any attached handler reports itself active, and false when no handlers
        /// are attached.
        /// </summary>
        public override bool Active
        {
            get
            {
                foreach (HotKeyHandler handler in m_handlers)
                    if (handler.Active)
                        return true;
                return false;
            }
        }
        #endregion

        #region Global Hotkey Methods

        #region Public access to members

        public override Keys Key
        {
            get { return m_key; }
        }

        public override Keys Modifiers
        {
            get { return m_modifiers; }
        }

        public bool Registered { get { return m_registered; } }
        #endregion

        #region Private access to members

        uint SystemKey
        {
            // A WinForms Keys value for a plain key equals the Windows virtual-key code, so a
            // direct cast gives the code to register.
            get { return (uint)Key; }
        }

        AlneNex.Win32.Modifiers SystemModifiers
        {
            get
            {
                // Translates WinForms modifier flags into the Win32 modifier flags. For example,
                // Keys.Control | Keys.Shift yields Control | Shift.
                AlneNex.Win32.Modifiers result = 0;
                if ((Modifiers & Keys.Alt) == Keys.Alt)
                    result |= AlneNex.Win32.Modifiers.Alt;
                if ((Modifiers & Keys.Control) == Keys.Control)
                    result |= AlneNex.Win32.Modifiers.Control;
                if ((Modifiers & Keys.Shift) == Keys.Shift)
                    result |= AlneNex.Win32.Modifiers.Shift;
                if ((Modifiers & (Keys.LWin | Keys.RWin)) != 0)
                    result |= AlneNex.Win32.Modifiers.Win;
                return result;
            }
        }
        #endregion


        #endregion

        #region General members

        /// <summary>
        /// Adds the specified HotKeyHandler to the manager, to be activated
        /// when this HotKey is pressed and registered.
        /// </summary>
        /// <param name="hotKeyHandler">The HotKeyHandler to add</param>
        /// <returns>Whether the HotKey was successfully registered.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="hotKeyHandler"/>
        /// was null.</exception>
        public bool AddHandler(HotKeyHandler hotKeyHandler)
        {
            try
            {
                // The handler stays in the list even when registration fails. The method returns
                // true if the hotkey was already registered; otherwise it returns the result of
                // this registration attempt.
                m_handlers.Add(hotKeyHandler);
                if (!m_registered)
                    return Register();
                else
                    return true;
            }
            finally
            {
                // Runs in finally, so the handler hears about its new hotkey even if Register
                // threw.
                hotKeyHandler.OnHotKeyChanged(this);
            }
        }

        /// <summary>
        /// Removes the specified HotKeyHandler from the manager.
        /// </summary>
        /// <param name="hotKeyHandler">The HotKeyHandler to remove</param>
        public void RemoveHandler(HotKeyHandler hotKeyHandler)
        {
            try
            {
                m_handlers.Remove(hotKeyHandler);
                // Once the list is empty, the system registration is dropped first; then the
                // hotkey is detached from the manager and disposed.
                if (m_registered && m_handlers.Count == 0)
                    Unregister();
                if (m_handlers.Count == 0)
                {
                    m_manager.RemoveHotKey(this);
                    Dispose();
                }
            }
            finally
            {
                // Tells the handler it has no hotkey any more, even if unregistering or disposal
                // threw.
                hotKeyHandler.OnHotKeyChanged(null);
            }
        }

        /// <summary>
        /// Loads a list of handlers for this hotkey from configuration.
        /// </summary>
        /// <param name="node">The node contining an XML representation of a list
        /// of hotkey handlers</param>
        public void LoadConfiguration(XmlNode node)
        {
            // A Handler element is skipped if its Provider attribute is missing or empty, and an
            // unknown provider is only traced. A handler whose own LoadConfiguration returns false
            // is dropped.
            foreach (XmlNode handlerNode in node.SelectNodes("Handler"))
            {
                XmlAttribute providerAttrib = handlerNode.Attributes["Provider"];
                string providerID = (providerAttrib == null ? null : providerAttrib.Value);
                if (!string.IsNullOrEmpty(providerID))
                {
                    if (m_manager.Providers.ContainsKey(providerID))
                    {
                        HotKeyHandlerProvider provider = m_manager.Providers[providerID];
                        HotKeyHandler handler = provider.CreateInstance();
                        // Only handlers that loaded successfully are attached, and they are
                        // attached through the manager.
                        if (handler.LoadConfiguration(handlerNode))
                            m_manager.AddHotKey(this, handler);
                    }
                    else
                    {
                        Trace.WriteLine("[E] GlobalHotKey.LoadConfiguration: Cannot create hotkey handler " + providerID);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the configuration of all persistent handlers to some XML represenation.
        /// </summary>
        public void SaveConfiguration(XmlWriter writer)
        {
            // Non-persistent handlers are left out. Each written element carries the provider's
            // verb in the Provider attribute that LoadConfiguration reads back.
            foreach (HotKeyHandler handler in m_handlers)
            {
                if (handler.Persistent)
                {
                    writer.WriteStartElement("Handler");
                    writer.WriteAttributeString("Provider", handler.Provider.Verb);
                    handler.SaveConfiguration(writer);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Raises the HotKeyPressed event for each HotKeyHandler associated with
        /// this HotKey, handling any exceptions generated from these events.
        /// </summary>
        public void OnHotKeyPressed()
        {
            // A single args object, built around this hotkey, is shared by every handler call.
            HotKeyEventArgs args = new HotKeyEventArgs(this);
            foreach (HotKeyHandler handler in m_handlers)
            {
                try
                {
                    handler.OnHotKeyPressed(this, args);
                }
                catch (Exception ex)
                {
                    // The alert names the provider's verb and the exception message, and then the
                    // loop continues with the next handler.
                    m_manager.DisplayAlert(Messages.PlugInErrorTitle,
                        string.Format(Messages.PlugInErrorFormat,
                        handler.Provider.Verb + ": " + ex.Message));
                }
            }
        }
        #endregion


        /// <summary>
        /// Overriden. See <see cref="System.Object.GetHashCode"/>
        /// </summary>
        /// <returns>An exclusive 32-bit identifier.</returns>
        public override int GetHashCode()
        {
            return m_uniqueID;
        }

        /// <summary>
        /// Overriden. See <see cref="System.Object.ToString"/>.
        /// </summary>
        /// <returns>A string representation of this hotkey keystroke</returns>
        public override string ToString()
        {
            // Modifiers print in the fixed order Alt, Ctrl, Shift, Win, where only LWin gives Win.
            // Keys D0 to D9 print as bare digits, so Control|Shift with D5 gives "Ctrl + Shift +
            // 5".
            StringBuilder result = new StringBuilder();
            if ((m_modifiers & Keys.Alt) == Keys.Alt)
                result.Append("Alt + ");
            if ((m_modifiers & Keys.Control) == Keys.Control)
                result.Append("Ctrl + ");
            if ((m_modifiers & Keys.Shift) == Keys.Shift)
                result.Append("Shift + ");
            if ((m_modifiers & Keys.LWin) == Keys.LWin)
                result.Append("Win + ");
            if (m_key >= Keys.D0 && m_key <= Keys.D9)
                result.Append((m_key - Keys.D0).ToString());
            else
                result.Append(m_key.ToString());
            return result.ToString();
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Disposable handlers are collected and the list is cleared before any handler
                    // is disposed, so handler Dispose code never runs while the list is being
                    // enumerated.
                    List<IDisposable> handlersToDispose = new List<IDisposable>();
                    foreach (HotKeyHandler h in m_handlers)
                    {
                        IDisposable disposable = h as IDisposable;
                        if (disposable != null)
                            handlersToDispose.Add(disposable);
                    }
                    m_handlers.Clear();

                    foreach (IDisposable h in handlersToDispose)
                        h.Dispose();

                    // Unregister does nothing if the hotkey was never registered.
                    Unregister();
                }
            }
            finally
            {
                // Runs in finally, so the base class is disposed even if a handler's Dispose
                // throws.
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Private methods

        bool Register()
        {
            // Registration happens only when the hotkey is not yet registered and a key is set. A
            // hotkey with modifiers but no key stays unregistered, and Register returns false.
            if (!Registered && Key != Keys.None)
            {
                m_registered = m_manager.RegisterHotKey(this.GetHashCode(),
                    SystemModifiers, SystemKey);
            }
            return m_registered;
        }

        void Unregister()
        {
            // The flag is cleared only after an actual unregistration, so a second call does
            // nothing.
            if (Registered)
            {
                m_manager.UnregisterHotKey(this.GetHashCode());
                m_registered = false;
            }
        }

        #endregion
    }
}
