/*
 * Exposes the passwords of one named store, held by a SlimLaunchPasswordsProvider, as a launchable
 * item source. The store name is the only persisted state; every lookup goes through the
 * provider's Stores dictionary by that name. A name with no matching store yields no items and
 * skips updates. PauseUpdate and ResumeUpdate work as a pair bracketing a pause.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	internal class SlimLaunchPasswordsSource : ILaunchableItemSource, IDisposable
	{
		SlimLaunchPasswordsProvider m_provider;
		string m_storeName = string.Empty;
		/// <summary>
		/// Because this starts at MinValue, a ResumeUpdate with no earlier pause sees any
		/// LatestModification as newer and calls UpdateFile.
		/// </summary>
		DateTime m_pauseTime = DateTime.MinValue;

		public SlimLaunchPasswordsSource(SlimLaunchPasswordsProvider provider)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");

			m_provider = provider;
		}

		/// <summary>
		/// This constructor rejects an empty name. The one-argument form leaves the name empty,
		/// which Name and Description report as unassigned.
		/// </summary>
		public SlimLaunchPasswordsSource(SlimLaunchPasswordsProvider provider, string storeName)
			: this(provider)
		{
			if (storeName == null)
				throw new ArgumentNullException("storeName");
			if (storeName.Length == 0)
				throw new ArgumentException("The store name cannot be empty.", "storeName");

			m_storeName = storeName;
		}

		#region ILaunchableItemSource Members

		public SlimLaunchPasswordsProvider MyProvider
		{
			get { return m_provider; }
		}

		public string StoreName
		{
			get { return m_storeName; }
			// Only null is rejected here, so an empty name is allowed, unlike in the constructor.
			set 
			{
				if (value == null)
					throw new ArgumentNullException("StoreName");
				m_storeName = value; 
			}
		}

		string ILaunchableItemSource.Description
		{
			get
			{
				if (string.IsNullOrEmpty(m_storeName))
					return Messages.UnassignedSourceDescription;

				return string.Format(Messages.SourceDescriptionFormat, m_storeName);
			}
		}

		IEnumerable<LaunchableItem> ILaunchableItemSource.Items
		{
			get 
			{
				if (m_provider.Stores.ContainsKey(m_storeName))
					return new EnumerableAs<PasswordLaunchableItem, LaunchableItem>(m_provider.Stores[m_storeName].Passwords);
				else
					return new LaunchableItem[0];
			}
		}

		string ILaunchableItemSource.Name
		{
			get { 
				if (string.IsNullOrEmpty(m_storeName))
					return Messages.UnassignedSourceName;
				
				return string.Format(Messages.SourceNameFormat, m_storeName);
			}
		}

		ILaunchableItemProvider ILaunchableItemSource.Provider
		{
			get { return m_provider; }
		}

		/// <summary>
		/// The name is replaced only when the dialog returns OK; otherwise the source is unchanged.
		/// </summary>
		bool ILaunchableItemSource.Edit(SlimKeys.HotKeyManager manager)
		{
			using (EditPasswordSourceForm f = new EditPasswordSourceForm())
			{
				if (f.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					m_storeName = f.StoreName;
					return true;
				}
			}
			return false;
		}

		bool ILaunchableItemSource.LoadConfiguration(System.Xml.XmlNode parentNode)
		{
			// The ".//" path matches the first StoreName descendant in document order. A missing
			// element resets the name to empty.
			XmlNode node = parentNode.SelectSingleNode(".//StoreName");
			if (node == null)
			{
				m_storeName = string.Empty;
			}
			else
			{
				m_storeName = node.InnerText;
			}
			return true;
		}

		void ILaunchableItemSource.PauseUpdate()
		{
			if (m_provider.Stores.ContainsKey(m_storeName))
				m_provider.Stores[m_storeName].UpdateDecryptedData();
			m_pauseTime = DateTime.Now;
		}

		void ILaunchableItemSource.ResumeUpdate()
		{
			if (m_provider.Stores.ContainsKey(m_storeName))
			{
				PasswordStore store = m_provider.Stores[m_storeName];
				// The comparison is ">=", so a modification stamped exactly at the pause time
				// still writes the file.
				if (store.LatestModification >= m_pauseTime)
				{
					store.UpdateFile();
				}
			}
		}

		void ILaunchableItemSource.SaveConfiguration(System.Xml.XmlWriter writer)
		{
			writer.WriteElementString("StoreName", m_storeName);
		}

		void ILaunchableItemSource.StartUpdate()
		{
		}

		#endregion

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}

		#endregion
	}
}
