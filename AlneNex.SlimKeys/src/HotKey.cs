using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// A key and modifier combination that handlers are attached to. The Windows key is
    /// carried as Keys.LWin in the modifiers.
    /// </summary>
    public abstract class HotKey : IDisposable
    {
        private bool m_disposed;

        public abstract Keys Key { get; }

        public abstract Keys Modifiers { get; }

        /// <summary>
        /// True while the key is registered with the system.
        /// </summary>
        public abstract bool Active { get; }

        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
