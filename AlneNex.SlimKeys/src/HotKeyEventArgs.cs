using System;

namespace AlneNex.SlimKeys
{
    public class HotKeyEventArgs : EventArgs
    {
        private HotKey m_hotKey;

        public HotKeyEventArgs(HotKey hotKey)
        {
            m_hotKey = hotKey;
        }

        /// <summary>
        /// The hot key that was pressed.
        /// </summary>
        public HotKey HotKey
        {
            get { return m_hotKey; }
        }
    }
}
