using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// This class provides a property editor with an editor interface for working with slimLAUNCH HotKey objects.
	/// </summary>
	internal partial class SlimLaunchHotKeyHandlerPropertyEditor : UserControl
	{
		/// <summary>
		/// Sources created by this editor that are still in the list. The caller applies
		/// AddedSources and RemovedSources; this editor does not change the handler's own source
		/// list.
		/// </summary>
		List<ILaunchableItemSource> m_addedSources = new List<ILaunchableItemSource>();
		List<ILaunchableItemSource> m_removedSources = new List<ILaunchableItemSource>();
		SlimLaunchHotKeyHandler m_handler;
		HotKeyHandlerProvider[] m_sourceProviders;

		/// <summary>
		/// Initializes a new instance of the <see cref="SlimLaunchHotKeyHandlerPropertyEditor"/> class.
		/// </summary>
		public SlimLaunchHotKeyHandlerPropertyEditor()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SlimLaunchHotKeyHandlerPropertyEditor"/> class.
		/// </summary>
		/// <param name="handler">The <see cref="SlimLaunchHotKeyHandler"/> to be edited by this property editor.</param>
		public SlimLaunchHotKeyHandlerPropertyEditor(SlimLaunchHotKeyHandler handler)
			: this()
		{
			if (handler == null)
				throw new ArgumentNullException("handler");
			m_handler = handler;
			m_sourceProviders = handler.Provider.Manager.GetProviders(typeof(ILaunchableItemProvider));
			foreach (ILaunchableItemSource src in handler.Sources)
				this.LaunchSourcesListView.Items.Add(new LaunchableItemSourceListViewItem(src));
			// Add is only offered when at least one item provider is installed. Edit and Delete
			// wait for a selection.
			this.addSourceButton.Enabled = this.addSourceMenuItem.Enabled = (m_sourceProviders != null && m_sourceProviders.Length > 0);
			// Starts from the shared LaunchableItem setting. The choice is only read back through
			// FirstCommandOnly.
			this.FirstLaunchCommandCheck.Checked = LaunchableItem.FirstLaunchCommandOnly;
		}

		/// <summary>
		/// Gets the sources that were added by this editor.
		/// </summary>
		/// <value>The added sources.</value>
		public IList<ILaunchableItemSource> AddedSources
		{
			get { return m_addedSources.AsReadOnly(); }
		}
		/// <summary>
		/// Gets the sources that were removed by this editor.
		/// </summary>
		/// <value>The removed sources.</value>
		public IList<ILaunchableItemSource> RemovedSources
		{
			get { return m_removedSources.AsReadOnly(); }
		}
		/// <summary>
		/// Gets a value indicating whether only to send the first command from items.
		/// </summary>
		/// <value><c>true</c> to only execute the first command, or <c>false</c> to execute each command.</value>
		public Boolean FirstCommandOnly
		{
			get { return this.FirstLaunchCommandCheck.Checked; }
		}

		#region Events

		/// <summary>
		/// The buttons and the context menu items share these handlers, so both paths behave the
		/// same.
		/// </summary>
		void AddSourceControl_Click(object sender, EventArgs e)
		{
			AddSource();
		}
		void DeleteSourceControl_Click(object sender, EventArgs e)
		{
			DeleteSource();
		}
		void EditSourceControl_Click(object sender, EventArgs e)
		{
			EditSource();
		}

		#endregion
		#region Methods

		void AddSource()
		{
			if (m_handler != null && m_sourceProviders != null && m_sourceProviders.Length > 0)
			{
				// Add a source.
				using (SelectProviderForm selectProvider = new SelectProviderForm())
				{
					m_handler.Provider.Manager.UpdateColors(selectProvider);
					ILaunchableItemProvider provider = selectProvider.ShowDialog(m_handler.Provider.Manager, m_sourceProviders);
					if (provider != null)
					{
						ILaunchableItemSource targetSource = provider.CreateSource();
						if (targetSource == null)
							m_handler.Provider.Manager.DisplayAlert(Messages.CreateSourceErrorTitle, Messages.CreateSourceError);
						else if (targetSource.Edit(m_handler.Provider.Manager))
						{
							// Only sources whose first edit was confirmed are kept. A cancelled
							// new source is disposed below.
							m_addedSources.Add(targetSource);
							ListViewItem lvi = new LaunchableItemSourceListViewItem(targetSource);
							LaunchSourcesListView.Items.Add(lvi);
							lvi.Selected = true;
							lvi.Focused = true;
						}
						else
							targetSource.Dispose();
					}
				}
			}
		}
		void EditSource()
		{
			if (m_handler != null && LaunchSourcesListView.SelectedItems.Count > 0)
			{
				// Edit the selected source.
				LaunchableItemSourceListViewItem lvi = LaunchSourcesListView.SelectedItems[0] as LaunchableItemSourceListViewItem;
				// The row text is refreshed only when the edit was confirmed.
				if (lvi.Source.Edit(m_handler.Provider.Manager))
					lvi.Update();
			}
		}
		void DeleteSource()
		{
			if (LaunchSourcesListView.SelectedItems.Count > 0)
			{
				// Delete the selected source.
				LaunchableItemSourceListViewItem lvi = LaunchSourcesListView.SelectedItems[0] as LaunchableItemSourceListViewItem;
				// A deleted source is always recorded as removed, even one added in this session.
				// It is also dropped from the added list, so it never appears in both lists.
				lvi.Remove();
				m_removedSources.Add(lvi.Source);
				if (m_addedSources.Contains(lvi.Source))
					m_addedSources.Remove(lvi.Source);
			}
		}
		#endregion

		private void LaunchSourcesListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			Boolean hasSelection = LaunchSourcesListView.SelectedItems.Count > 0;
			this.editSourceButton.Enabled = hasSelection;
			this.editSourceMenuItem.Enabled = hasSelection;
			this.deleteSourceButton.Enabled = hasSelection;
			this.deleteSourceMenuItem.Enabled = hasSelection;
		}

		private void LaunchSourcesListView_KeyDown(object sender, KeyEventArgs e)
		{
			// Only the plain Insert and Delete keys act. Any modifier is ignored.
			if (e.Modifiers == Keys.None)
			{
				if (e.KeyCode == Keys.Insert)
					AddSource();
				else if (e.KeyCode == Keys.Delete)
					DeleteSource();
			}
		}

		private void LaunchSourcesListView_ItemActivate(object sender, EventArgs e)
		{
			EditSource();
		}

		private void LaunchSourcesListView_Resize(object sender, EventArgs e)
		{
			// Fills the list minus 25 pixels, but never narrower than 100. For example, a width of
			// 300 gives 275, and a width of 110 gives 100.
			this.descriptionColumn.Width = Math.Max(this.LaunchSourcesListView.Width - 25, 100);
		}
	}
}
