using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimLaunch
{
	internal class DeliciousItem : LaunchableItem
	{
		private readonly DeliciousSource m_source = null;
		private string m_address = String.Empty;
		private string m_title = String.Empty;
		private string m_hash = String.Empty;
		private string m_tag = String.Empty;
		/// <summary>
		/// Built on first read by Description, where null means not built yet; LoadConfiguration
		/// sets it back to null after changing fields.
		/// </summary>
		private string m_cachedDescription = null;
		private DateTime m_time = DateTime.MinValue;

		public DeliciousItem()
		{
		}

		public DeliciousItem(DeliciousSource source)
		{
			m_source = source;
		}

		public DeliciousItem(
			DeliciousSource source, string name, string address, string title,
			string hash, string tag, DateTime lastUpdate)
			: base(name)
		{
			m_source = source;
			m_address = address;
			m_title = title;
			m_hash = hash;
			m_tag = tag;
			m_time = lastUpdate;
		}

		public string Address
		{
			get { return m_address; }
		}

		public override string Description
		{
			get
			{
				if (m_cachedDescription == null)
				{
					if (m_source == null)
						m_cachedDescription = Address;
					else
						m_cachedDescription = String.Format(
							"in {0}, {1}",
							m_source.UserName, Address);
				}

				return m_cachedDescription;
			}
		}

		public string Hash
		{
			get { return m_hash; }
		}

		public DateTime LastUpdate
		{
			get { return m_time; }
		}

		public override string ProviderName
		{
			get { return DeliciousProvider.ProviderName; }
		}

		public override string SupportedKeys
		{
			get { return Messages.SupportedKeys; }
		}

		public string Tag
		{
			get { return m_tag; }
		}

		public string Title
		{
			get { return m_title; }
		}

		public override LaunchableItem Clone()
		{
			// The clone gets the same source reference, and its description is rebuilt on first
			// use.
			return new DeliciousItem(
				m_source, this.Name, this.Address,
				this.Title, this.Hash, this.Tag, this.LastUpdate);
		}

		public override void DrawIcon(Graphics graphics, int x, int y)
		{
			Icon icon = DeliciousProvider.ProviderIcon;
			if (icon != null)
				graphics.DrawIcon(icon, x, y);
		}

		public override void Launch(HotKeyManager manager, string command, Keys modifiers)
		{
			// Only base.Launch records the launch command, so recording is skipped when the source
			// says not to remember commands; an item with no source always records.
			if (m_source == null || m_source.RememberLaunchCommands)
				base.Launch(manager, command, modifiers);

			try
			{
				// A failure here is shown as an alert through the singleton provider's manager
				// rather than thrown to the caller.
				System.Diagnostics.Process.Start(Address);
			}
			catch (Exception except)
			{
				DeliciousProvider.GlobalInstance.Manager.DisplayAlert(
					Messages.OpenPageErrorTitle,
					String.Format(
						Messages.OpenPageErrorFormat,
						Address, except.Message));
			}
		}

		public override bool LoadConfiguration(XmlNode parentNode)
		{
			XmlNode node;

			// Each lookup with ".//" takes the first matching descendant anywhere below
			// parentNode; a missing element leaves the field unchanged.
			node = parentNode.SelectSingleNode(".//Address");
			if (node != null)
				m_address = node.InnerText;

			node = parentNode.SelectSingleNode(".//Title");
			if (node != null)
				m_title = node.InnerText;

			node = parentNode.SelectSingleNode(".//Hash");
			if (node != null)
				m_hash = node.InnerText;

			node = parentNode.SelectSingleNode(".//Tag");
			if (node != null)
				m_tag = node.InnerText;

			node = parentNode.SelectSingleNode(".//LastUpdate");
			if (node != null)
			{
				try
				{
					// The text is read in UTC mode to match SaveConfiguration; text that cannot be
					// parsed keeps the previous time.
					m_time = XmlConvert.ToDateTime(
						node.InnerText, XmlDateTimeSerializationMode.Utc);
				}
				catch
				{
					// do nothing; if load fails, keep current value
				}
			}

			node = parentNode.SelectSingleNode(".//LastLaunchCommand");
			if (node != null)
				this.LastLaunchCommand = node.InnerText;

			m_cachedDescription = null;
			// For tag "news" and title "Front", the name becomes "news : Front".
			this.Name = String.Format("{0} : {1}", Tag, Title);

			return true;
		}

		public override bool ProcessKey(HotKeyManager manager, Keys key, Keys modifiers)
		{
			// Only Control alone matches. Ctrl+Shift+E, or either key on an item with no source,
			// falls through to the base handling.
			if (modifiers == Keys.Control)
			{
				if (key == Keys.E)
				{
					if (m_source != null)
					{
						m_source.ShowTagPage(Tag);
						return true;
					}
				}
				else if (key == Keys.I)
				{
					if (m_source != null)
					{
						m_source.ShowPostPage(Address);
						return true;
					}
				}
			}

			return base.ProcessKey(manager, key, modifiers);
		}

		public override void SaveConfiguration(XmlWriter writer)
		{
			writer.WriteElementString("Address", this.Address);
			writer.WriteElementString("Title", this.Title);
			writer.WriteElementString("Hash", this.Hash);
			writer.WriteElementString("Tag", this.Tag);
			writer.WriteElementString(
				"LastUpdate", XmlConvert.ToString(this.LastUpdate, XmlDateTimeSerializationMode.Utc));
			writer.WriteElementString("LastLaunchCommand", this.LastLaunchCommand);
		}
	}
}
