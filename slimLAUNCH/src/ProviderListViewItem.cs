/*
 * Shows a launchable item provider as a list row, with its name as text, its description in
 * italics in a second column, and an image keyed by its name.
 */
using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
    internal class ProviderListViewItem : ListViewItem
    {
        private ILaunchableItemProvider m_provider;

        public ProviderListViewItem(ILaunchableItemProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            m_provider = provider;

            this.Text = provider.Name;
            ListViewItem.ListViewSubItem subItem = this.SubItems.Add(provider.Description);
            // Without this, the sub-item's italic font would be replaced by the row's style.
            this.UseItemStyleForSubItems = false;
            subItem.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Italic);
            // The image appears only if the list's image list holds an entry under the provider
            // name.
            this.ImageKey = provider.Name;
        }

        public ILaunchableItemProvider Provider
        {
            get
            {
                return m_provider;
            }
        }
    }
}
