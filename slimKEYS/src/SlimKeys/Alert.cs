/*
 * Holds the title, message, icon and optional click callback for a tooltip-icon alert, checks them
 * once in the constructor and then exposes them read-only. The four-argument constructor chains to
 * the three-argument one, so the title, message and icon checks run first and only the handler
 * check is added.
 */
using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
    class Alert
    {
        string m_title;
        string m_message;
        ToolTipIcon m_icon;
        EventHandler m_clickHandler;

        public Alert(string title, string message, ToolTipIcon icon)
        {
            if (title == null)
            {
                throw new ArgumentNullException("title");
            }
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            // Any integer can be cast to ToolTipIcon, so Enum.IsDefined is what rejects values
            // outside the enum.
            if (!Enum.IsDefined(typeof(ToolTipIcon), icon))
            {
                throw new ArgumentException("Unknown tooltip icon value.", "icon");
            }
            m_title = title;
            m_message = message;
            m_icon = icon;
        }

        public Alert(string title, string message, ToolTipIcon icon, EventHandler clickHandler)
            : this(title, message, icon)
        {
            if (clickHandler == null)
            {
                throw new ArgumentNullException("clickHandler");
            }
            m_clickHandler = clickHandler;
        }

        /// <summary>
        /// Null when the three-argument constructor was used, since only the four-argument one sets
        /// it.
        /// </summary>
        public EventHandler ClickHandler
        {
            get { return m_clickHandler; }
        }

        public ToolTipIcon Icon
        {
            get { return m_icon; }
        }

        public string Message
        {
            get { return m_message; }
        }

        public string Title
        {
            get { return m_title; }
        }
    }
}
