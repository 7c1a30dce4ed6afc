/*
 * Keeps an ordered list of searches and a dated history of typed queries, opens the search window
 * on the hot key, and launches the entry the window picked with its keywords. The constructor
 * seeds the list with clones of the provider's predefined searches, and LoadConfiguration replaces
 * them whenever a Searches element is present. The history is trimmed by CleanUp before each
 * window opens and after loading, and a query is added only while HistoryDays is positive. m_form
 * is set only while the window is shown, so a second press just activates it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimSearch
{
	/// <summary>
	/// The slimSEARCH <see cref="HotKeyHandler"/>: its hot key opens the search window, which
	/// launches one of the handler's searches with the typed keywords.
	/// </summary>
	internal class SlimSearchHotKeyHandler : HotKeyHandler, IWindowsFormsEditor, IHelpProvider
	{
		/// <summary>
		/// The search window tries these entries in this order and falls back to the first one.
		/// </summary>
		private List<SearchEntry> m_searches = new List<SearchEntry>();
		/// <summary>
		/// The search window uses this collection as its auto-complete source, so queries added
		/// here are offered the next time the window opens.
		/// </summary>
		private HistoryAutoCompleteStringCollection m_history = new HistoryAutoCompleteStringCollection();
		private int m_historyDays = 30;
		private SlimSearchForm m_form;

		/// <summary>
		/// Initializes a new instance of the <see cref="SlimSearchHotKeyHandler"/> class with
		/// copies of the provider's predefined searches.
		/// </summary>
		public SlimSearchHotKeyHandler(SlimSearchHotKeyHandlerProvider provider)
			: base(provider)
		{
			// Each entry is cloned, so this handler gets its own entries to change.
			foreach (SearchEntry entry in ((ISearchEntryProvider)provider).PredefinedSearchEntries)
				this.m_searches.Add(entry.Clone());
		}

		public SlimSearchHotKeyHandlerProvider MyProvider
		{
			get
			{
				return this.Provider as SlimSearchHotKeyHandlerProvider;
			}
		}

		/// <summary>
		/// The searches of this handler, in the order they are tried.
		/// </summary>
		public List<SearchEntry> Searches
		{
			get
			{
				return this.m_searches;
			}
		}

		/// <summary>
		/// The number of days typed keywords are kept; 0 keeps none.
		/// </summary>
		public int HistoryDays
		{
			get
			{
				return this.m_historyDays;
			}
			set
			{
				this.m_historyDays = value;
			}
		}

		public HistoryAutoCompleteStringCollection History
		{
			get
			{
				return this.m_history;
			}
		}

		public override string Description
		{
			get
			{
				if (this.m_searches.Count == 0)
					return Messages.HandlerDescriptionEmpty;

				List<string> titles = new List<string>();
				foreach (SearchEntry entry in this.m_searches)
					titles.Add(entry.Title.Replace("&", string.Empty));
				return Messages.HandlerDescriptionBegin + string.Join(", ", titles.ToArray());
			}
		}

		public override void OnHotKeyPressed(object sender, HotKeyEventArgs args)
		{
			//  Already open: bring it back
			if (this.m_form != null)
			{
				// A second press while the window is open only activates it.
				this.m_form.Activate();
				return;
			}

			// Expired entries are dropped before the window binds the history as its auto-complete
			// source.
			this.m_history.CleanUp(this.m_historyDays);
			try
			{
				this.m_form = new SlimSearchForm(this);
				// A cancelled window, or one that found no search at all, returns here; the
				// finally block still disposes it.
				if (this.m_form.ShowDialog() != DialogResult.OK || this.m_form.Entry == null)
					return;

				// The whole typed text, prefix included, is stored rather than the stripped
				// keywords.
				if (this.m_historyDays > 0)
					this.m_history.AddOrUpdate(this.m_form.Query);

				//  A failing launch reaches the manager, which shows it as an alert
				this.m_form.Entry.Launch(this.m_form.Keywords);
			}
			finally
			{
				// Disposed and cleared even when Launch throws, so the next press opens a new
				// window.
				this.m_form.Dispose();
				this.m_form = null;
			}
		}

		public override bool LoadConfiguration(XmlNode parentNode)
		{
			bool returnValue = base.LoadConfiguration(parentNode);

			// The text is read with XmlConvert.ToInt32, so it must be an XML integer or this
			// method throws.
			XmlNode node = parentNode.SelectSingleNode("HistoryDays");
			if (node != null)
				this.m_historyDays = XmlConvert.ToInt32(node.InnerText);

			// A present Searches element replaces the predefined copies, even when it holds no
			// valid Search elements; an absent element keeps them.
			node = parentNode.SelectSingleNode("Searches");
			if (node != null)
			{
				this.m_searches.Clear();
				foreach (XmlNode searchNode in node.SelectNodes("Search"))
				{
					XmlAttribute typeAttribute = searchNode.Attributes["Type"];
					// A missing Type attribute defaults to WebQuerySearchEntry. Entries the
					// provider cannot create, or whose configuration fails to load, are dropped.
					SearchEntry entry = this.MyProvider.CreateSearchEntry(
						typeAttribute != null ? typeAttribute.Value : typeof(WebQuerySearchEntry).FullName);
					if (entry != null && entry.LoadConfiguration(searchNode))
						this.m_searches.Add(entry);
				}
			}

			// The history is rebuilt from scratch; for a duplicate item the first date read is
			// kept.
			this.m_history.Clear();
			foreach (XmlNode itemNode in parentNode.SelectNodes("History/Item"))
			{
				if (!this.m_history.Contains(itemNode.InnerText))
					this.m_history.Add(itemNode.InnerText,
						XmlConvert.ToDateTime(itemNode.Attributes["Date"].Value, XmlDateTimeSerializationMode.RoundtripKind));
			}
			// Items older than the configured number of days are dropped right after loading.
			this.m_history.CleanUp(this.m_historyDays);

			return returnValue;
		}

		public override void SaveConfiguration(XmlWriter writer)
		{
			base.SaveConfiguration(writer);

			writer.WriteElementString("HistoryDays", XmlConvert.ToString(this.m_historyDays));

			writer.WriteStartElement("Searches");
			foreach (SearchEntry entry in this.m_searches)
			{
				writer.WriteStartElement("Search");
				// The runtime type's full name is written as the Type attribute that
				// LoadConfiguration hands back to CreateSearchEntry.
				writer.WriteAttributeString("Type", entry.GetType().FullName);
				entry.SaveConfiguration(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writer.WriteStartElement("History");
			foreach (string item in this.m_history)
			{
				writer.WriteStartElement("Item");
				// Dates use RoundtripKind on both save and load, so the DateTimeKind read back
				// matches the kind that was written.
				writer.WriteAttributeString("Date",
					XmlConvert.ToString(this.m_history.DateOf(item), XmlDateTimeSerializationMode.RoundtripKind));
				writer.WriteString(item);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		#region IWindowsFormsEditor Members

		Control IWindowsFormsEditor.GetPropertyEditor()
		{
			return new SlimSearchPropertyEditor(this);
		}

		/// <summary>
		/// The cast throws InvalidCastException for any other control; otherwise the editor copies
		/// its changes into this handler.
		/// </summary>
		void IWindowsFormsEditor.ApplyPropertyEditor(Control propertyEditor)
		{
			((SlimSearchPropertyEditor)propertyEditor).ApplyChanges(this);
		}

		void IWindowsFormsEditor.CancelPropertyEditor(Control propertyEditor)
		{
			//  The editor worked on copies
		}

		#endregion

		#region IHelpProvider Members

		public bool ShowHelp(string context)
		{
			return this.MyProvider.ShowHelp(context);
		}

		#endregion
	}
}
