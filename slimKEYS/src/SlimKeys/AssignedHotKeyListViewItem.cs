/*
 * A list view row that pairs one hot key with one handler and lays out its text and sub-items
 * according to the chosen view. The main text is bold and the description sub-item italic. The
 * image index is chosen from the handler's active state and the key's registration.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace AlneNex.SlimKeys {

	internal class AssignedHotKeyListViewItem : ListViewItem {
		public AssignedHotKeyListViewItem(GlobalHotKey hotKey, HotKeyHandler handler,
			HotKeyView view) {
			if (hotKey == null)
				throw new ArgumentNullException("hotKey");
			if (handler == null)
				throw new ArgumentNullException("handler");

			m_hotKey = hotKey;
			m_handler = handler;

			Font oldFont = this.Font;
			// Turned off so each sub-item keeps its own font, such as the italic description,
			// instead of taking the row's bold font.
			this.UseItemStyleForSubItems = false;
			this.Font = new Font(oldFont, FontStyle.Bold);

			switch (view) {
				case HotKeyView.Provider:
				case HotKeyView.ProviderSmall:

					this.Text = hotKey.ToString();
					this.SubItems.Add(Description).Font =
						new Font(oldFont, FontStyle.Italic);
					break;

				case HotKeyView.HotKeySmall:
					this.Text = hotKey.ToString();
					this.SubItems.Add(Description).Font =
						new Font(oldFont, FontStyle.Italic);
					this.SubItems.Add(handler.Provider.Verb);
					break;

				case HotKeyView.HotKey:
					this.Text = string.Format("{0} - {1}", handler.Provider.Verb,
						handler.Provider.Description);
					this.SubItems.Add(Description).Font =
						new Font(oldFont, FontStyle.Italic);
					break;
			}

			// Image 2 marks an inactive handler; for an active handler, 1 means the key is
			// registered and 0 means it is not.
			this.ImageIndex = handler.Active ?
				(hotKey.Registered ? 1 : 0) : 2;
		}

		public string Description {
			get {
				if (string.IsNullOrEmpty(m_handler.CustomDescription))
					return m_handler.Description;
				else
					return m_handler.CustomDescription;
			}
		}

		public GlobalHotKey HotKey {
			get { return m_hotKey; }
			set {
				if (value == null)
					throw new ArgumentNullException("HotKey");

				m_hotKey = value;
				this.Text = value.ToString();

				if (value.Registered)
					this.ImageIndex = 1;
				else
					this.ImageIndex = 0;
			}
		}

		public HotKeyHandler Handler {
			get { return m_handler; }
		}
		/// <summary>
		/// Sub-item 1 holds the description in all three layouts, because each layout adds it as
		/// the first sub-item.
		/// </summary>
		public void UpdateDescription() {
			this.SubItems[1].Text = Description;
		}
		private GlobalHotKey m_hotKey;
		private HotKeyHandler m_handler;
	}
}
