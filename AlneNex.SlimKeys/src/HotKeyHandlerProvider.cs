using System;
using System.Drawing;
using System.Xml;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// A plug-in's entry point: it creates the handlers of one verb. Every provider has a public
    /// constructor taking the HotKeyManager, and is created once per process.
    /// </summary>
    public abstract class HotKeyHandlerProvider : IDisposable
    {
        private HotKeyManager m_manager;

        protected HotKeyHandlerProvider(HotKeyManager manager)
        {
            m_manager = manager;
        }

        public HotKeyManager Manager
        {
            get { return m_manager; }
        }

        public abstract string Description { get; }

        public abstract string Verb { get; }

        /// <summary>
        /// Providers are loaded in ascending order of this value.
        /// </summary>
        public abstract int LoadPriority { get; }

        public virtual Icon Icon
        {
            get { return null; }
        }

        public virtual bool CanAddNewHotKeys
        {
            get { return true; }
        }

        public virtual bool Active
        {
            get { return true; }
        }

        /// <summary>
        /// Called for every provider before any configuration is loaded.
        /// </summary>
        public abstract void Initialize();

        public abstract HotKeyHandler CreateInstance();

        /// <summary>
        /// Reads the provider's settings from its own Provider element.
        /// </summary>
        public abstract bool LoadConfiguration(XmlNode parentNode);

        public abstract void SaveConfiguration(XmlWriter writer);

        /// <summary>
        /// Creates the default hot keys of a provider that has no configuration yet.
        /// </summary>
        /// <param name="showHelp">Show the first-use help</param>
        public abstract bool Setup(bool showHelp);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
