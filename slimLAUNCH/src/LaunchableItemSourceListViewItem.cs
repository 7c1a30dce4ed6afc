using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// A custom <see cref="ListViewItem"/> that represents an ILaunchableItemSource.
    /// </summary>
    internal class LaunchableItemSourceListViewItem : ListViewItem
    {
        private ILaunchableItemSource m_source;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="source">An <b>ILaunchableItemSource</b>.</param>
        public LaunchableItemSourceListViewItem(ILaunchableItemSource source)
        {
            // Set the information to be displayed in this item.
            this.Text = source.Description;

            // Source is not checked for null here; a null source already throws when its
            // description is read above.
            m_source = source;
        }

        /// <summary>
        /// The <see cref="ILaunchableItemSource"/> for this item.
        /// </summary>
        public ILaunchableItemSource Source
        {
            get
            {
                return m_source;
            }
        }

        /// <summary>
        /// Copies the source's current description into the item text; call after the source
        /// changes, since the text set in the constructor is never refreshed otherwise.
        /// </summary>
        public void Update()
        {
            this.Text = m_source.Description;
        }
    }
}
