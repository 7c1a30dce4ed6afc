/*
 * Ranks the items of a list of sources against a typed command and shows a modal launcher window
 * when the hot key is pressed. Sources are created from provider names in the configuration or
 * handed over by the property editor; each kept source is started, and it is disposed when
 * removed, when a cancelled edit never applied it, or when the handler is disposed. UpdateCommand
 * rebuilds the list that MatchingItems returns. PauseUpdate and ResumeUpdate forward to every
 * source, but ResumeUpdate does nothing while m_form is set, so OnHotKeyPressed clears m_form and
 * resumes the sources once ShowDialog returns. The window's last location and size round-trip
 * through the configuration, with EmptyPoint and Size.Empty meaning never saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// The slimLAUNCH hot key: shows the launcher over the items of its sources.
    /// </summary>
    internal class SlimLaunchHotKeyHandler : HotKeyHandler, ILaunchableItemSourceHandler, IWindowsFormsEditor, IHelpProvider
    {
        /// <summary>
        /// Marks a location that was never saved.
        /// </summary>
        public static readonly Point EmptyPoint = new Point(-10000, -10000);

        /// <summary>
        /// Owned by the handler: every source in it has been started, and it is disposed when it
        /// leaves the list or when the handler is disposed. The order is load order followed by the
        /// order of additions.
        /// </summary>
        private List<ILaunchableItemSource> m_sources = new List<ILaunchableItemSource>();
        /// <summary>
        /// Reused by every UpdateCommand, which clears it first; it holds the same item objects
        /// that the sources return.
        /// </summary>
        private List<LaunchableItem> m_matchingItems = new List<LaunchableItem>();
        /// <summary>
        /// Stays EmptyPoint until configuration or the setter supplies a value; while it equals
        /// EmptyPoint, SaveConfiguration writes no Left or Top.
        /// </summary>
        private Point m_lastLocation = EmptyPoint;
        /// <summary>
        /// Size.Empty means no Width or Height is written.
        /// </summary>
        private Size m_lastSize = Size.Empty;
        /// <summary>
        /// Non-null only while the launcher is shown. A second hot key press then activates this
        /// form instead of opening another, and ResumeUpdate returns early.
        /// </summary>
        private SlimLaunchForm m_form;
        /// <summary>
        /// Guards the test-and-set of m_form in OnHotKeyPressed and the clearing of it afterwards.
        /// </summary>
        private Object m_lock = new Object();

        public SlimLaunchHotKeyHandler(SlimLaunchHotKeyHandlerProvider provider)
            : base(provider)
        {
        }

        public SlimLaunchHotKeyHandlerProvider MyProvider
        {
            get { return Provider as SlimLaunchHotKeyHandlerProvider; }
        }

        public override string Description
        {
            get
            {
                // With no sources a fixed message is returned; otherwise the source names are
                // joined into the format, e.g. two sources give "A, B".
                if (m_sources.Count == 0)
                {
                    return Messages.HandlerDescriptionNone;
                }
                List<string> names = new List<string>();
                foreach (ILaunchableItemSource source in m_sources)
                {
                    names.Add(source.Name);
                }
                return String.Format(Messages.HandlerDescriptionFrom, String.Join(", ", names.ToArray()));
            }
        }

        public Point LastLocation
        {
            get { return m_lastLocation; }
            set { m_lastLocation = value; }
        }

        public Size LastSize
        {
            get { return m_lastSize; }
            set { m_lastSize = value; }
        }

        public IList<ILaunchableItemSource> Sources
        {
            get { return m_sources; }
        }

        /// <summary>
        /// The items matched by the last UpdateCommand, strongest first.
        /// </summary>
        public IEnumerable<LaunchableItem> MatchingItems
        {
            get { return m_matchingItems; }
        }

        /// <summary>
        /// Ranks the items of all sources against the command. An empty command matches nothing.
        /// </summary>
        public void UpdateCommand(string command)
        {
            // Cleared before the empty check, so an empty or null command leaves MatchingItems
            // empty rather than showing the previous results.
            m_matchingItems.Clear();
            if (String.IsNullOrEmpty(command))
            {
                return;
            }
            foreach (ILaunchableItemSource source in m_sources)
            {
                foreach (LaunchableItem item in source.Items)
                {
                    if (item.RequiresUpdate)
                    {
                        // Items flagged RequiresUpdate are refreshed before they are scored, so
                        // the strength is computed on current information.
                        item.UpdateInformation();
                    }
                    // Only a strength above zero counts as a match; zero and negative strengths
                    // are left out.
                    if (item.UpdateStrength(command) > 0)
                    {
                        m_matchingItems.Add(item);
                    }
                }
            }
            // The order comes from LaunchableItem's own comparison. List.Sort is not stable, so
            // items that compare equal can come out in any order.
            m_matchingItems.Sort();
        }

        public void PauseUpdate()
        {
            // Each source is paused in turn; an exception from one is traced and the loop goes on.
            ForEachSource(delegate(ILaunchableItemSource source) { source.PauseUpdate(); }, "PauseUpdate");
        }

        /// <summary>
        /// Resumes the sources, but not while the launcher's ShowDialog runs: Mono raises
        /// FormClosed inside Close, before the launcher launches the item, and a source must see
        /// the new launch command when it resumes. OnHotKeyPressed resumes them afterwards.
        /// </summary>
        public void ResumeUpdate()
        {
            if (m_form != null)
            {
                return;
            }
            ForEachSource(delegate(ILaunchableItemSource source) { source.ResumeUpdate(); }, "ResumeUpdate");
        }

        /// <summary>
        /// Calls every source; one failing source does not keep the others from being called.
        /// </summary>
        private void ForEachSource(Action<ILaunchableItemSource> action, string name)
        {
            foreach (ILaunchableItemSource source in m_sources)
            {
                try
                {
                    action(source);
                }
                catch (Exception e)
                {
                    // Traces the operation name with the message, e.g. "[EX]
                    // SlimLaunchHotKeyHandler.PauseUpdate: <message>".
                    Trace.WriteLine("[EX] SlimLaunchHotKeyHandler." + name + ": " + e.Message);
                }
            }
        }

        public override bool LoadConfiguration(XmlNode parentNode)
        {
            // Each Sources/Source element yields at most one source. A missing Provider attribute,
            // a provider name that the lookup does not know, or a null from CreateSource skips the
            // element.
            foreach (XmlNode sourceNode in parentNode.SelectNodes("Sources/Source"))
            {
                // A source of a provider that is not installed is dropped.
                XmlAttribute providerAttribute = sourceNode.Attributes["Provider"];
                ILaunchableItemProvider provider = (providerAttribute == null) ? null : MyProvider.GetLaunchableItemProvider(providerAttribute.Value);
                ILaunchableItemSource source = (provider == null) ? null : provider.CreateSource();
                if (source == null)
                {
                    continue;
                }
                // Only a source whose configuration loads is kept and started; any other is
                // disposed at once, since nothing else holds it.
                if (source.LoadConfiguration(sourceNode))
                {
                    m_sources.Add(source);
                    source.StartUpdate();
                }
                else
                {
                    source.Dispose();
                }
            }

            // Works on copies, so a missing or non-integer element keeps the earlier coordinate.
            // Example: a Left of 100 with no Top gives (100, -10000), which no longer equals
            // EmptyPoint and is then saved in full.
            Point location = m_lastLocation;
            Size size = m_lastSize;
            int val;
            XmlNode node = parentNode.SelectSingleNode("Window/Left");
            if (node != null && int.TryParse(node.InnerText, out val))
                location.X = val;
            node = parentNode.SelectSingleNode("Window/Top");
            if (node != null && int.TryParse(node.InnerText, out val))
                location.Y = val;
            node = parentNode.SelectSingleNode("Window/Width");
            if (node != null && int.TryParse(node.InnerText, out val))
                size.Width = val;
            node = parentNode.SelectSingleNode("Window/Height");
            if (node != null && int.TryParse(node.InnerText, out val))
                size.Height = val;
            m_lastLocation = location;
            m_lastSize = size;

            // The base configuration is read after this handler's own, and only its result is
            // returned.
            return base.LoadConfiguration(parentNode);
        }

        public override void SaveConfiguration(XmlWriter writer)
        {
            // Each Source element carries the provider's name as its Provider attribute, which
            // LoadConfiguration passes back to GetLaunchableItemProvider; the source writes its
            // own content inside that element.
            writer.WriteStartElement("Sources");
            foreach (ILaunchableItemSource source in m_sources)
            {
                writer.WriteStartElement("Source");
                writer.WriteAttributeString("Provider", source.Provider.Name);
                source.SaveConfiguration(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // Nothing is written for a location or size that was never set.
            writer.WriteStartElement("Window");
            // Left and Top are written together, and so are Width and Height. Size.IsEmpty is true
            // only when both the width and the height are zero.
            if (m_lastLocation != EmptyPoint)
            {
                writer.WriteElementString("Left", m_lastLocation.X.ToString());
                writer.WriteElementString("Top", m_lastLocation.Y.ToString());
            }
            if (!m_lastSize.IsEmpty)
            {
                writer.WriteElementString("Width", m_lastSize.Width.ToString());
                writer.WriteElementString("Height", m_lastSize.Height.ToString());
            }
            // The Window element is always closed here, and stays empty when neither test above
            // passed.
            writer.WriteEndElement();

            base.SaveConfiguration(writer);
        }

        /// <summary>
        /// Shows the launcher modally, or activates it if it is already shown.
        /// </summary>
        public override void OnHotKeyPressed(object sender, HotKeyEventArgs args)
        {
            // Non-null only in the call that created the window; that call alone shows it, clears
            // m_form and disposes it.
            SlimLaunchForm form = null;
            // Under the lock, two presses cannot both see m_form as null and open two launchers.
            lock (m_lock)
            {
                if (m_form == null)
                {
                    form = m_form = new SlimLaunchForm(this);
                }
                else
                {
                    // A press that finds the window open only activates it and returns without
                    // waiting.
                    m_form.Activate();
                }
            }
            if (form != null)
            {
                try
                {
                    // Blocks until the launcher closes; the finally block runs even when
                    // ShowDialog throws.
                    form.ShowDialog();
                }
                finally
                {
                    // m_form must be null before ResumeUpdate is called, because ResumeUpdate
                    // returns at once while it is set. This call is what resumes the sources after
                    // the window closes.
                    lock (m_lock)
                    {
                        m_form = null;
                    }
                    ResumeUpdate();
                    // Disposed last, after the sources have been resumed.
                    form.Dispose();
                }
            }
        }

        #region IWindowsFormsEditor Members

        public Control GetPropertyEditor()
        {
            // A new editor bound to this handler is returned on every call.
            return new SlimLaunchHotKeyHandlerPropertyEditor(this);
        }

        public void ApplyPropertyEditor(Control propertyEditor)
        {
            // A control of any other type causes an ArgumentException, before anything has
            // changed.
            SlimLaunchHotKeyHandlerPropertyEditor editor = propertyEditor as SlimLaunchHotKeyHandlerPropertyEditor;
            if (editor == null)
            {
                throw new ArgumentException("Invalid property editor.", "propertyEditor");
            }

            // A removed source may be one added in the same session, so it is disposed either way.
            foreach (ILaunchableItemSource source in editor.RemovedSources)
            {
                m_sources.Remove(source);
                source.Dispose();
            }
            // An editor applied twice hands the same sources again.
            foreach (ILaunchableItemSource source in editor.AddedSources)
            {
                if (!m_sources.Contains(source))
                {
                    m_sources.Add(source);
                    // A newly accepted source starts updating just as a loaded one does.
                    source.StartUpdate();
                }
            }
            // The flag is static on LaunchableItem, so it applies to every item, not only to this
            // handler's items.
            LaunchableItem.FirstLaunchCommandOnly = editor.FirstCommandOnly;
        }

        public void CancelPropertyEditor(Control propertyEditor)
        {
            // Added sources not applied before were never handed to the handler; removed ones
            // stay in use.
            SlimLaunchHotKeyHandlerPropertyEditor editor = propertyEditor as SlimLaunchHotKeyHandlerPropertyEditor;
            if (editor != null)
            {
                // Only added sources that are not in m_sources are disposed; those already applied
                // belong to the handler and stay alive.
                foreach (ILaunchableItemSource source in editor.AddedSources)
                {
                    if (!m_sources.Contains(source))
                    {
                        source.Dispose();
                    }
                }
            }
        }

        #endregion

        public bool ShowHelp(string context)
        {
            return MyProvider.ShowHelp(context);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // On the disposing path every source is disposed and the list is emptied, so
                // Description and UpdateCommand see no sources afterwards.
                foreach (ILaunchableItemSource source in m_sources)
                {
                    source.Dispose();
                }
                m_sources.Clear();
            }
            // The base class is called on both paths.
            base.Dispose(disposing);
        }
    }
}
