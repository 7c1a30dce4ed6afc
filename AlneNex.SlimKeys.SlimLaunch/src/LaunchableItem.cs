using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// Base class of an item that is <i>SlimLaunch</i>-able.
    /// </summary>
    public abstract class LaunchableItem
        : IComparable<LaunchableItem>, IDisposable
    {
        #region private fields
        private string m_name;
        private int m_strength;
        /// <summary>
        /// Never null: the constructors, the setter and Launch all keep it so, and UpdateStrength
        /// reads it without a check.
        /// </summary>
        private string m_lastLaunch = string.Empty;
        private Match m_bestMatch;
        /// <summary>
        /// Static, so one setting applies to every item of every derived type.
        /// </summary>
        private static bool mg_firstLaunchCommandOnly;
        private bool m_active = true;
        #endregion

        #region public properties
        /// <summary>
        /// Gets or sets a value indicating whether to allow processing
        /// of the <i>LaunchableItem</i>.
        /// </summary>
        /// <value></value>
        public bool Active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        /// <summary>
        /// Holds the winning match from the most recent UpdateStrength call. It is null when the
        /// item is inactive or no match scored above 0, and changing Name does not refresh it.
        /// </summary>
        internal Match BestMatch
        {
            get { return m_bestMatch; }
        }

        /// <summary>
        /// Gets a textual description of the <i>LaunchableItem</i>
        /// </summary>
        /// <value></value>
        public abstract string Description { get; }

        /// <summary>
        /// Gets the name of the provider of the <i>LaunchableItem</i>.
        /// </summary>
        /// <value>The provider name.</value>
        public abstract string ProviderName { get; }

        /// <summary>
        /// Indicates whether only the first launch command should
        /// be stored in the history for fast match.
        /// </summary>
        /// <value>
        /// <c>true</c> if only the first launch command should be
        /// used for matching, otherwise <c>false</c>.
        /// </value>
        /// <remarks>
        /// This setting will affect all <i>LaunchableItem</i> objects.
        /// </remarks>
        public static bool FirstLaunchCommandOnly
        {
            get { return mg_firstLaunchCommandOnly; }
            set { mg_firstLaunchCommandOnly = value; }
        }

        /// <summary>
        /// Gets or sets the last launch command.
        /// </summary>
        /// <value>The last launch command.</value>
        public string LastLaunchCommand
        {
            get { return m_lastLaunch; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("LastLaunchCommand");
                }

                m_lastLaunch = value;
            }
        }

        /// <summary>
        /// Gets the current match strength.
        /// </summary>
        /// <value><remarks>
        /// The match strength is updated by calling UpdateStrength.
        /// </remarks>The match strength.</value>
        public int MatchStrength
        {
            // Valid only for the most recent UpdateStrength call. It is not refreshed when Name or
            // LastLaunchCommand changes.
            get { return m_strength; }
        }

        /// <summary>
        /// Gets or sets the name of the launchable item.
        /// </summary>
        /// <value>The name of the item.</value>
        /// <remarks>
        /// The name will be used for matching. If the name is changed,
        /// objects using the match strength and best match should call
        /// UpdateStrength to refresh these values.
        /// </remarks>
        public string Name
        {
            get { return m_name; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("Name");
                }

                m_name = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <i>Update</i> function should
        /// be called prior to matching.
        /// </summary>
        /// <value>
        /// if set to <c>true</c> the <see cref="UpdateInformation"/> is
        /// called just before matching starts.
        /// </value>
        /// <remarks>
        /// <para>
        /// <b>NOTE:</b> This property must be implemented in a thread-safe
        /// manner, since it is queried by all plug-ins simultaneously.
        /// </para>
        /// <para>
        /// If this property is set to <b>false</b>, it is the responsibility
        /// of the implementation to keep the launchable item up-to-date.
        /// </para>
        /// </remarks>
        public virtual bool RequiresUpdate
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a string containing additional keyboard commands supporte
        /// by the launchable item.
        /// </summary>
        /// <value>The keyboard commands.</value>
        /// <remarks>
        /// <para>
        /// If a keyboard command is supported, a dialog must be launched when
        /// the <see cref="ProcessKey"/> method is called from SlimLaunch.
        /// </para>
        /// </remarks>
        public virtual string SupportedKeys
        {
            get { return string.Empty; }
        }
        #endregion

        #region protected constructors and destructor
        /// <summary>
        /// Constructor to be called by derived classes. Initializes a new
        /// instance of the <see cref="LaunchableItem"/> class.
        /// </summary>
        protected LaunchableItem()
            : this("noname")
        {
        }

        /// <summary>
        /// Constructor to be called by derived classes. Initializes a new
        /// instance of the <see cref="LaunchableItem"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        protected LaunchableItem(string name)
        {
            if (null == name)
            {
                throw new ArgumentNullException("name");
            }

            m_name = name;
        }

        /// <summary>
        /// Constructor to be called by derived classes. Initializes a new
        /// instance of the <see cref="LaunchableItem"/> class.
        /// </summary>
        /// <param name="name">The NAME of the LaunchableItem.</param>
        /// <param name="lastLaunchCommand">The last launch COMMAND.</param>
        protected LaunchableItem(string name, string lastLaunchCommand)
            : this(name)
        {
            if (null == lastLaunchCommand)
            {
                throw new ArgumentNullException("lastLaunchCommand");
            }

            m_lastLaunch = lastLaunchCommand;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Clones the specified LaunchableItem.
        /// </summary>
        /// <returns>Returns the cloned LaunchableItem.</returns>
        public abstract LaunchableItem Clone();

        /// <summary>
        /// Draws the icon.
        /// </summary>
        /// <param name="graphics">The graphics object to use.</param>
        /// <param name="x">The x destination.</param>
        /// <param name="y">The y destination.</param>
        public virtual void DrawIcon(Graphics graphics, int x, int y)
        {
            // can be overridden to draw icon
        }

        /// <summary>
        /// Launches the specified command. Default implementation stores the
        /// full launch command as last command used.
        /// </summary>
        /// <param name="manager">The launching host.</param>
        /// <param name="command">The full command.</param>
        /// <param name="modifiers">The modifier keys.</param>
        public virtual void Launch(
            HotKeyManager manager,
            string command,
            Keys modifiers
            )
        {
            // Store the launched command (could be changed by the derived
            // LaunchableItem).
            if (!FirstLaunchCommandOnly || (0 == m_lastLaunch.Length))
            {
                // A null command is stored as empty, so m_lastLaunch stays non-null for the Length
                // and StartsWith calls in UpdateStrength. With FirstLaunchCommandOnly set, only
                // the first command is kept, and later launches leave it unchanged while it is
                // non-empty.
                m_lastLaunch = (null != command) ? command : string.Empty;
            }
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        public abstract bool LoadConfiguration(XmlNode parentNode);

        /// <summary>
        /// Processes a key. Default implementation does nothing.
        /// </summary>
        /// <param name="manager">The manager handling the event.</param>
        /// <param name="key">The key input.</param>
        /// <param name="modifiers">The modifier keys.</param>
        /// <returns>
        /// <c>True</c> if the input is handled, otherwise <c>false</c>.
        /// </returns>
        public virtual bool ProcessKey(
            HotKeyManager manager,
            Keys key,
            Keys modifiers
            )
        {
            // can be overridden to process symbolic-key input
            return false;
        }

        /// <summary>
        /// Saves the configuration.
        /// </summary>
        /// <param name="writer">The XML writer to use.</param>
        public abstract void SaveConfiguration(XmlWriter writer);

        /// <summary>
        /// Updates the information in the launching object. The default
        /// implementation does nothing.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This function is called when the property <b>RequiresUpdate</b>
        /// is true prior to matching.
        /// </para></remarks>
        public virtual void UpdateInformation()
        {
            // can be overridden to do something
        }

        /// <summary>
        /// Processes a command and updates the strength member.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>
        /// The strength of the result of processing the command.
        /// </returns>
        public int UpdateStrength(string command)
        {
            // Reset first, so an inactive item, or one that fails to match, reports 0 and a null
            // BestMatch rather than values left from an earlier command.
            m_strength = 0;
            m_bestMatch = null;

            // Inactive items skip everything below, including the last-launch bonus.
            if (!Active)
            {
                return 0;
            }

            // Name is never null, because the constructors and the setter reject null, and IndexOf
            // in FindMatches relies on that.
            IList<Match> matches = FindMatches(Name, command);

            if (null != matches)
            {
                int s;

                foreach (Match m in matches)
                {
                    s = m.CalculateStrength(Name);
                    // Strictly greater keeps the first match on a tie, which is the one with the
                    // leftmost start. A strength of 0 or less never selects a match.
                    if (s > m_strength)
                    {
                        m_strength = s;
                        m_bestMatch = m;
                    }
                }
            }

            // Is the command covered by the last launch?
            if (m_lastLaunch.
                StartsWith(command, StringComparison.InvariantCultureIgnoreCase)
                )
            {
                // This bonus is added even when no letters of the name matched, so the last
                // command alone can rank an item. Typing a prefix of it adds the length squared,
                // and typing all of it doubles that. With last command "note", "no" adds 4 and
                // "note" adds 16 + 16 = 32.
                m_strength += command.Length * command.Length;
                // Equal length after a successful prefix test means the whole last command was
                // typed.
                if (command.Length == m_lastLaunch.Length)
                {
                    m_strength += command.Length * command.Length;
                }
            }

            return m_strength;
        }

        /// <summary>
        /// Performs a comparison of this object with the passed object
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns>
        /// An integer that indicates the relative value of the other object,
        /// as shown here:<br/><br/>
        /// <list type="table">
        /// <listheader>
        /// <term>
        /// Value
        /// </term>
        /// <description>
        /// Meaning
        /// </description>
        /// </listheader>
        /// <item>
        /// <term>
        /// Less than zero
        /// </term>
        /// <description>
        /// This instance is less than value.
        /// </description>
        /// </item>
        /// <item>
        /// <term>
        /// Zero
        /// </term>
        /// <description>
        /// This instance is equal to value.
        /// </description>
        /// </item>
        /// <item>
        /// <term>
        /// Greater than zero
        /// </term>
        /// <description>
        /// This instance is greater than value.
        /// </description>
        /// </item>
        /// </list>
        /// </returns>
        int IComparable<LaunchableItem>.CompareTo(LaunchableItem other)
        {
            // The order is reversed, so sorting puts the strongest item first. Equal strengths
            // compare as 0, and their order is left to the sort. other must not be null.
            int thisStrength = this.MatchStrength;
            int otherStrength = other.MatchStrength;

            if (thisStrength < otherStrength)
            {
                return 1;
            }

            if (thisStrength > otherStrength)
            {
                return -1;
            }

            return 0;
        }
        #endregion

        #region private members
        /// <summary>
        /// Recursive step: tries every position after previousMatch.Index for the command's first
        /// character and attaches only those positions whose remaining characters also fit. Returns
        /// whether at least one such position exists, so dead branches never reach the tree. With
        /// repeated letters the tree holds every ordered placement of the command, one branch each.
        /// </summary>
        private static bool FindSubMatches(
            Match previousMatch,
            string name,
            string command
            )
        {
            // The whole command has been placed, so the path ending at previousMatch is complete.
            if (0 == command.Length)
            {
                return true;
            }

            bool anyMatch = false;
            int nextIndex = previousMatch.Index;
            string subCommand = command.Substring(1);
            Match subMatch;

            // Starting one past the previous index keeps positions strictly increasing, so a
            // single character of the name is never used twice.
            while ((nextIndex = name.IndexOf(
                        command[0].ToString(),
                        nextIndex + 1,
                        StringComparison.InvariantCultureIgnoreCase
                        )) != -1)
            {
                subMatch = new Match(nextIndex);
                if (FindSubMatches(subMatch, name, subCommand))
                {
                    previousMatch.NextMatches.Add(subMatch);
                    anyMatch = true;
                }
            }

            return anyMatch;
        }

        /// <summary>
        /// Returns one root Match for each position of the command's first character in the name. A
        /// root is kept only when the rest of the command can follow at strictly later positions,
        /// compared case-insensitively. For "notepad" and "np", the root sits at 0 with one next
        /// match at 4. The result is never null; no match gives an empty list. The command must
        /// hold at least one character, since command[0] and Substring(1) need it.
        /// </summary>
        private static IList<Match> FindMatches(string name, string command)
        {
            List<Match> matches = new List<Match>();
            // Starting from -1 makes the first search begin at index 0.
            int beforeIndex = -1;
            string subCommand = command.Substring(1);
            Match subMatch;

            while ((beforeIndex = name.IndexOf(
                        command[0].ToString(),
                        beforeIndex + 1,
                        StringComparison.InvariantCultureIgnoreCase
                        )) != -1)
            {
                subMatch = new Match(beforeIndex);
                if (FindSubMatches(subMatch, name, subCommand))
                {
                    matches.Add(subMatch);
                }
            }
            return matches;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true"/> to release both managed and unmanaged
        /// resources;
        /// <see langword="false"/> to release only unmanaged resources.
        /// </param>
        /// <remarks>
        /// If disposing equals <c>true</c>, the method has been
        /// called directly or indirectly by a user's code. Managed
        /// and unmanaged resources can be disposed.
        /// If disposing equals <c>false</c>, the method has been
        /// called by the runtime from inside the finalizer and you
        /// should not reference other objects. Only unmanaged resources
        /// can be disposed.
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            // Base LaunchableItem does not hold resources
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Do not call Dispose twice - derived classes can override
            // 'bool disposing'.
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor, called by the runtime when cleaning up unreferenced
        /// objects.
        /// </summary>
        ~LaunchableItem()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
        #endregion
    }
}
