using System;
using System.Xml;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// The action attached to a hot key. Handlers are created by their provider.
    /// </summary>
    public abstract class HotKeyHandler : IDisposable
    {
        private const string CustomDescriptionElement = "CustomDescription";

        private HotKeyHandlerProvider m_provider;
        private string m_customDescription;

        protected HotKeyHandler(HotKeyHandlerProvider provider)
        {
            m_provider = provider;
        }

        public HotKeyHandlerProvider Provider
        {
            get { return m_provider; }
        }

        /// <summary>
        /// The automatic description of what the handler does.
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// The name the user gave the handler; null or empty when the automatic description is used.
        /// </summary>
        public string CustomDescription
        {
            get { return m_customDescription; }
            set { m_customDescription = value; }
        }

        public virtual bool Active
        {
            get { return m_provider == null || m_provider.Active; }
        }

        /// <summary>
        /// Persistent handlers are saved with the configuration.
        /// </summary>
        public virtual bool Persistent
        {
            get { return true; }
        }

        /// <summary>
        /// Called when the handler is attached to a hot key, or detached (null).
        /// </summary>
        public virtual void OnHotKeyChanged(HotKey newHotKey)
        {
        }

        public abstract void OnHotKeyPressed(object sender, HotKeyEventArgs args);

        /// <summary>
        /// Reads the handler's settings from its Handler element.
        /// </summary>
        /// <returns>True when the handler can be used</returns>
        public virtual bool LoadConfiguration(XmlNode parentNode)
        {
            XmlNode node = parentNode.SelectSingleNode(CustomDescriptionElement);
            m_customDescription = node != null ? node.InnerText : null;
            return true;
        }

        /// <summary>
        /// Writes the handler's settings as child elements of its Handler element.
        /// </summary>
        public virtual void SaveConfiguration(XmlWriter writer)
        {
            if (!string.IsNullOrEmpty(m_customDescription))
            {
                writer.WriteElementString(CustomDescriptionElement, m_customDescription);
            }
        }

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
