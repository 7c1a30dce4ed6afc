using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimSearch
{
    /// <summary>
    /// A specialized <see cref="AutoCompleteStringCollection"/> that tracks the insertion
    /// dates of items.
    /// </summary>
    internal class HistoryAutoCompleteStringCollection : AutoCompleteStringCollection
    {
        /// <summary>
        /// We do not want to allow changes to occur when performing maintenance actions
        /// such as cleaning up.
        /// </summary>
        private bool m_preventChanges;

        /// <summary>
        /// The dates of items are tracked using a dictionary instance.
        /// </summary>
        private Dictionary<string, DateTime> m_dates = new Dictionary<string, DateTime>();

        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryAutoCompleteStringCollection"/> class.
        /// </summary>
        public HistoryAutoCompleteStringCollection()
        {
            // Every add, remove or clear made through the base class raises this event, so items
            // added without a date still get one here.
            this.CollectionChanged += new CollectionChangeEventHandler(this_CollectionChanged);
        }

        /// <summary>
        /// Adds the specified value along with an insertion date.
        /// </summary>
        /// <param name="value">The string to add to the collection.</param>
        /// <param name="date">The date associated with the item.</param>
        public void Add(string value, DateTime date)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            else if (value.Length == 0)
                return;

            // The base Add raises CollectionChanged synchronously; the flag stops the handler from
            // stamping DateTime.Now over the supplied date.
            m_preventChanges = true;

            try
            {
                // The duplicate check is made before base.Add, so a rejected value leaves both the
                // base list and the dictionary unchanged.
                if (m_dates.ContainsKey(value))
                    throw new ArgumentException("An item with the same value already exists.", "value");

                base.Add(value);
                m_dates.Add(value, date);
            }
            finally
            {
                // Reset in finally so an exception cannot leave the handler switched off for later
                // base-class changes.
                m_preventChanges = false;
            }
        }

        /// <summary>
        /// Adds the specified value to the collection, or if one already exists, updates
        /// its insertion date.
        /// </summary>
        /// <param name="value">The string to add to the collection.</param>
        public void AddOrUpdate(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            else if (value.Length == 0)
                return;

            m_preventChanges = true;

            try
            {
                if (value.Length > 0)
                {
                    // An existing value only has its date refreshed; it is not added to the base
                    // list a second time.
                    if (m_dates.ContainsKey(value))
                        m_dates[value] = DateTime.Now;
                    else
                    {
                        base.Add(value);
                        m_dates.Add(value, DateTime.Now);
                    }
                }
            }
            finally
            {
                m_preventChanges = false;
            }
        }

        /// <summary>
        /// Removes all items that were added more than the specified number of days.
        /// </summary>
        /// <param name="days">The number of days.</param>
        public void CleanUp(int days)
        {
            m_preventChanges = true;

            try
            {
                // With days = 7, an item dated eight days ago falls before earlyDate and is
                // removed. A zero value removes everything dated before this call.
                DateTime earlyDate = DateTime.Now.Subtract(new TimeSpan(days, 0, 0, 0));

                // Build list of old items
                List<string> oldItems = new List<string>();
                // Keys are collected first because removing from m_dates while enumerating it
                // would throw.
                foreach (KeyValuePair<string, DateTime> item in m_dates)
                {
                    if (item.Value < earlyDate)
                        oldItems.Add(item.Key);
                }

                // Remove
                foreach (string oldItem in oldItems)
                {
                    // The base removal also raises CollectionChanged, but the flag is set, so the
                    // date entry is removed explicitly on the next line.
                    Remove(oldItem);
                    m_dates.Remove(oldItem);
                }
            }
            finally
            {
                m_preventChanges = false;
            }
        }

        /// <summary>
        /// Determines the first date at which the specified item was added.
        /// </summary>
        /// <param name="keyword">The item to check the add date of.</param>
        /// <returns>The date the specified item was added.</returns>
        public DateTime DateOf(string keyword)
        {
            // Unknown keywords return DateTime.MinValue instead of throwing, so callers must treat
            // MinValue as "not tracked".
            if (m_dates.ContainsKey(keyword))
                return m_dates[keyword];
            else
                return DateTime.MinValue;
        }

        /// <summary>
        /// Called when this collection is changed.  Updates the <see cref="m_dates"/>
        /// dictionary to keep history tracking in sync with the base class items.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Arguments indicating the change that has occurred.</param>
        private void this_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            if (!m_preventChanges)
            {
                // Element is cast directly; the collection holds only strings.
                string keyword = (string)e.Element;

                switch (e.Action)
                {
                    case CollectionChangeAction.Remove:
                        // Handle removal
                        if (m_dates.ContainsKey(keyword))
                            m_dates.Remove(keyword);
                        break;

                    case CollectionChangeAction.Add:
                        // Adding a new item?
                        if (!m_dates.ContainsKey(keyword))
                            m_dates.Add(keyword, DateTime.Now); // Yes, use current date
                        else
                        {
                            // No, base class overwrote a previous entry with a new
                            // one - so update our add date with the current date
                            m_dates[keyword] = DateTime.Now;
                        }
                        break;

                    case CollectionChangeAction.Refresh:
                        // Refreshes are raised by the base class when the collection
                        // is cleared.  Thus, clear if the count is zero.  AddRange raises one
                        // too while items remain: the added items get the current date.
                        if (Count == 0)
                            m_dates.Clear();
                        else
                            foreach (string item in this)
                                if (!m_dates.ContainsKey(item))
                                    m_dates.Add(item, DateTime.Now);
                        break;
                }
            }
        }
    }
}
