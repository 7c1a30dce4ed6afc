using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimSearch
{

	/// <summary>
	/// This class represents the slimSEARCH <see cref="HotKeyHandlerProvider"/>.
	/// </summary>
	public class SlimSearchHotKeyHandlerProvider : HotKeyHandlerProvider, ISearchEntryManager, ISearchEntryProvider, IHelpProvider
	{
		/// <summary>
		/// Set once by the constructor and read through GlobalInstance; a second construction
		/// throws, so it always refers to the first provider created.
		/// </summary>
		private static SlimSearchHotKeyHandlerProvider mg_globalInstance;
		private static Icon mg_icon;

		private SlimSearchHotKeyHandler m_defaultHandler;
		private HotKey m_defaultHotKey;
		/// <summary>
		/// Keyed by title, ignoring case, so "&amp;Google" and "&amp;GOOGLE" are the same entry.
		/// Re-adding defaults skips titles already present, while loading replaces them, so a saved
		/// entry wins over the default of the same title.
		/// </summary>
		private Dictionary<string, SearchEntry> m_searchHistory = new Dictionary<string, SearchEntry>(
				StringComparer.InvariantCultureIgnoreCase
			);

		/// <summary>
		/// CreateSearchEntry walks this list in order, and the first provider listing the requested
		/// type name creates the entry. Initialize adds this provider to it.
		/// </summary>
		private List<ISearchEntryProvider> m_searchEntryProviders = new List<ISearchEntryProvider>();

		/// <summary>
		/// Every title here must be distinct, because the constructor adds them with
		/// Dictionary.Add, which throws on a duplicate key. The same instances are put into the
		/// history each time, with no Clone.
		/// </summary>
		static readonly SearchEntry[] DefaultSearchEntries = new SearchEntry[]
		{
			new WebQuerySearchEntry(
				"&Google",
				"http://www.google.com/search?hl=en&q={keywords}",
				true,
				"g",
				true
			),
			new WebQuerySearchEntry(
				"&Live",
				"http://search.live.com/results.aspx?q={keywords}&mkt=en-ca&FORM=LVSP",
				true,
				"l",
				true
			),
			new WebQuerySearchEntry(
				"&Yahoo",
				"http://search.yahoo.com/search?p={keywords}",
				true,
				"y",
				true
			),
			new WebQuerySearchEntry(
				"&Answers",
				"http://www.answers.com/{keywords}",
				true,
				"a",
				true
			),
			new WebQuerySearchEntry(
				"&Wikipedia",
				"http://en.wikipedia.org/wiki/{keywords}",
				true,
				"w",
				true
			),
			new WebQuerySearchEntry(
				"Wikipédia (&Français)",
				"http://fr.wikipedia.org/wiki/{keywords}",
				true,
				"f",
				true
			),
			new WebQuerySearchEntry(
				"Wi&ktionary",
				"http://en.wiktionary.org/wiki/{keywords}",
				true,
				"k",
				true
			),
			new WebQuerySearchEntry(
				"Wik&tionnaire (Français)",
				"http://fr.wiktionary.org/wiki/{keywords}",
				true,
				"kf",
				true
			),
			new WebQuerySearchEntry(
				"Google &Images",
				"http://images.google.com/images?hl=en&q={keywords}&btnG=Search+Images&gbv=2",
				true,
				"gi",
				true
			),
			new WebQuerySearchEntry(
				"Google Lo&cal",
				"http://local.google.com/maps?f=q&hl=en&geocode=&q={keywords}&ie=UTF8",
				true,
				"gl",
				true
			),
			new WebAddressSearchEntry(),
			new StartProcessSearchEntry("&Start new process", true, "!", false),
		};

		/// <summary>
		/// Every type listed here needs a matching branch in ISearchEntryProvider.CreateInstance,
		/// or entries saved with that type cannot be recreated.
		/// </summary>
		static readonly Type[] SearchTypes = new Type[]
		{
			typeof(WebQuerySearchEntry),
			typeof(WebAddressSearchEntry),
			typeof(StartProcessSearchEntry),
		};

		/// <summary>
		/// Guards the single-instance check in the constructor.
		/// </summary>
		static object mg_lock = new object();


		/// <summary>
		/// Initializes a new instance of the <see cref="SlimSearchHotKeyHandlerProvider"/> class.
		/// </summary>
		/// <param name="manager">The <see cref="HotKeyManager"/> that owns this provider.</param>
		public SlimSearchHotKeyHandlerProvider(HotKeyManager manager)
			: base(manager)
		{
			//  Make sure only one instance of this class exists
			lock(mg_lock)
			{
				// The null test and the assignment share one lock, so two threads constructing at
				// once cannot both pass the test.
				if(mg_globalInstance != null)
					throw new NotSupportedException("Only one instance of each provider should be created.");
				mg_globalInstance = this;
			}

			//  Fill the initial search entries
			foreach(SearchEntry entry in DefaultSearchEntries)
				this.m_searchHistory.Add(entry.Title, entry);
		}


		/// <summary>
		/// Returns the description of this class.
		/// </summary>
		/// <value></value>
		/// <see cref="HotKeyHandlerProvider.ToString"/>
		public override string Description
		{
			get
			{
				return Messages.ProviderDescription;
			}
		}


		internal static SlimSearchHotKeyHandlerProvider GlobalInstance
		{
			get
			{
				return mg_globalInstance;
			}
		}


		/// <summary>
		/// Gets the icon associated with this provider.
		/// </summary>
		/// <value></value>
		/// <see cref="HotKeyHandlerProvider.Icon"/>
		public override Icon Icon
		{
			get
			{
				if (mg_icon == null)
				{
					try
					{
						// If the embedded icon cannot be loaded, mg_icon stays null and the load
						// is tried again on the next access.
						mg_icon = new Icon(typeof(SlimSearchHotKeyHandlerProvider), "slimSEARCH.ico");
					}
					catch
					{
					}
				}
				return mg_icon;
			}
		}


		/// <summary>
		/// Gets the provider loading priority.
		/// Providers with lower priority will be loaded first.
		/// </summary>
		/// <value></value>
		/// <see cref="HotKeyHandlerProvider.LoadPriority"/>
		public override int LoadPriority
		{
			get
			{
				return 30;
			}
		}


		internal Dictionary<string, SearchEntry> SearchHistory
		{
			get
			{
				return this.m_searchHistory;
			}
		}

		/// <summary>
		/// Gets the default search verb. This will be used to identify our hotkey handler.
		/// This must be unique among hotkey handler providers, be short and easy to remember.
		/// </summary>
		/// <value></value>
		/// <see cref="HotKeyHandlerProvider.Verb"/>
		public override string Verb
		{
			get
			{
				//  The localization will be done by the handler itself.
				//  The handler will be identified by its description.
				return "slimSEARCH";
			}
		}


		/// <summary>
		/// Creates an instance of a hotkey handler.
		/// </summary>
		/// <returns>A newly created instance of the hotkey handler associated with this <see cref="HotKeyHandlerProvider"/>.</returns>
		public override HotKeyHandler CreateInstance()
		{
			return new SlimSearchHotKeyHandler(this);
		}


		/// <summary>
		/// We're interested into the 'configuration loaded' event.
		/// </summary>
		/// <see cref="HotKeyHandlerProvider.Initialize"/>
		public override void Initialize()
		{
			//  Make sure we're not missing any default search entry
			this.AddDefaultSearchEntries();

			//  Register our search entry type(s) to allow configuration cross-plugin loading
			this.RegisterSearchEntryTypes();
		}


		/// <summary>
		/// Loads the user provider plugin-specific configuration.
		/// </summary>
		/// <param name="parentNode">XML node where the configuration data for this provider can be found.</param>
		/// <returns>true if loading was successful;otherwise false.</returns>
		/// <see cref="HotKeyHandlerProvider.LoadConfiguration(XmlNode)"/>
		public override bool LoadConfiguration(XmlNode parentNode)
		{
			// ".//" matches PredefinedSearches/Search at any depth below parentNode, which covers
			// the layout SaveConfiguration writes.
			XmlNodeList searchEntryList = parentNode.SelectNodes(".//PredefinedSearches/Search");
			foreach (XmlNode searchEntryNode in searchEntryList)
			{
				//  Create the search entry object
				XmlAttribute typeAttribute = searchEntryNode.Attributes["Type"];
				// A Search element without a Type attribute is read as a WebQuerySearchEntry.
				string typeName = typeof(WebQuerySearchEntry).FullName;
				if (typeAttribute != null)
					typeName = typeAttribute.Value;

				//  Ask every registered search entry provider to create such an instance
				//  from its own list of registered search entry types
				SearchEntry entry = this.CreateSearchEntry(typeName);
				if ((entry == null) || !entry.LoadConfiguration(searchEntryNode))
					continue;	//  Could not create such a search entry, or could not load its configuration

				//  If it is a valid entry, add it to our history, in place of a default of the same title
				this.m_searchHistory[entry.Title] = entry;
			}
			// Returns true even when every entry was skipped. Entries that cannot be created or
			// configured are dropped one by one.
			return true;
		}

		/// <summary>
		/// Save the user provider plugin-specific configuration.
		/// </summary>
		/// <param name="writer">XML writer where the configuration data for this provider must be saved.</param>
		/// <see cref="HotKeyHandlerProvider.SaveConfiguration(XmlWriter)"/>
		public override void SaveConfiguration(XmlWriter writer)
		{
			writer.WriteStartElement("PredefinedSearches");
			foreach (KeyValuePair<string, SearchEntry> pair in this.m_searchHistory)
			{
				writer.WriteStartElement("Search");
				// The full type name written here is what LoadConfiguration hands to
				// CreateSearchEntry to rebuild the entry.
				writer.WriteAttributeString("Type", pair.Value.GetType().FullName);
				pair.Value.SaveConfiguration(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Adds all our default search entries
		/// </summary>
		private void AddDefaultSearchEntries()
		{
			//  We do not want to (re)set the user search entries, but only
			//  re-add those which could have been accidently removed
			foreach (SearchEntry entry in DefaultSearchEntries)
			{
				// Matching is by title only, so a user entry that reuses a default's title keeps
				// the user's version.
				if (!this.m_searchHistory.ContainsKey(entry.Title))
					this.m_searchHistory.Add(entry.Title, entry);
			}
		}


		/// <summary>
		/// Type names must match FullName exactly, case included. Returns null when no registered
		/// provider lists the name, or when that provider's CreateInstance returns null.
		/// </summary>
		internal SearchEntry CreateSearchEntry(string typeName)
		{
			foreach (ISearchEntryProvider searchEntryProvider in this.m_searchEntryProviders)
			{
				foreach (Type searchEntryType in searchEntryProvider.SearchEntryTypes)
				{
					if (searchEntryType.FullName == typeName)
					{
						return searchEntryProvider.CreateInstance(searchEntryType);
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Prepares the hotkey to use slimSEARCH
		/// </summary>
		public override bool Setup(bool showHelp)
		{
			//  Create slimSEARCH
			this.m_defaultHandler = new SlimSearchHotKeyHandler(this);

			//  Associate the default hotkey to it
			this.m_defaultHotKey = this.Manager.CreateHotKey(Keys.S, Keys.LWin | Keys.Control);
			this.Manager.AddHotKey(this.m_defaultHotKey, this.m_defaultHandler, true);

			//  First-time use, tell how to get started
			if (showHelp)
				this.ShowFirstTimeUse();

			//  Release the default handler
			this.m_defaultHandler = null;
			// Both fields are non-null only while Setup runs. HtmlForm_Navigating checks them for
			// null, so the hotkey can be edited only while the first-time help dialog is open.
			this.m_defaultHotKey = null;

			return showHelp;
		}

		/// <summary>
		/// Clears the history and default search entries.
		/// </summary>
		internal void Reset()
		{
			// The defaults are re-added right after clearing, so the history is never left empty.
			this.m_searchHistory.Clear();
			this.AddDefaultSearchEntries();
		}


		/// <summary>
		/// Registers our search entry type(s)
		/// </summary>
		private void RegisterSearchEntryTypes()
		{
			((ISearchEntryManager) this).Providers.Add(this);
		}

		/// <summary>
		/// Adding a provider to this collection is what lets its search entry types be loaded from
		/// the configuration.
		/// </summary>
		ICollection<ISearchEntryProvider> ISearchEntryManager.Providers
		{
			get
			{
				return this.m_searchEntryProviders;
			}
		}

		IEnumerable<SearchEntry> ISearchEntryProvider.PredefinedSearchEntries
		{
			get
			{
				return SlimSearchHotKeyHandlerProvider.DefaultSearchEntries;
			}
		}

		IEnumerable<Type> ISearchEntryProvider.SearchEntryTypes
		{
			get
			{
				return SlimSearchHotKeyHandlerProvider.SearchTypes;
			}
		}

		/// <summary>
		/// Must stay in step with SearchTypes. An unlisted type hits Trace.Fail and yields null, so
		/// LoadConfiguration skips that entry.
		/// </summary>
		SearchEntry ISearchEntryProvider.CreateInstance(Type searchEntryType)
		{
			//  This is quite ugly, but we don't want to expose more than
			//  we have to to configure the search
			if (searchEntryType == typeof(WebQuerySearchEntry))
				return new WebQuerySearchEntry();
			else if (searchEntryType == typeof(WebAddressSearchEntry))
				return new WebAddressSearchEntry();
			else if (searchEntryType == typeof(StartProcessSearchEntry))
				return new StartProcessSearchEntry();
			else
				System.Diagnostics.Trace.Fail("Unknown search entry type.");
			return null;
		}
		#region IHelpProvider Members

		public bool ShowHelp(string context)
		{
			// Only a null or empty context is handled; any other context returns false.
			if (string.IsNullOrEmpty(context))
				return this.ShowGettingStarted();

			return false;
		}

		#endregion

		private bool ShowGettingStarted()
		{
			using (HtmlForm form = new HtmlForm(this.Manager))
			{
				form.ShowDialog(Messages.HelpGettingStartedTitle, Messages.HelpGettingStartedBody, DialogResult.OK);
			}
			return true;
		}

		private bool ShowFirstTimeUse()
		{
			using (HtmlForm form = new HtmlForm(this.Manager))
			{
				// Subscribed only while the dialog is shown, and removed before the form is
				// disposed.
				form.Navigating += new NavigatingEventHandler(this.HtmlForm_Navigating);
				form.ShowDialog(Messages.HelpFirstTimeUseTitle, Messages.HelpFirstTimeUseBody, DialogResult.OK);
				form.Navigating -= new NavigatingEventHandler(this.HtmlForm_Navigating);
			}
			return true;
		}

		private void HtmlForm_Navigating(object sender, NavigatingEventArgs args)
		{
			// Only a link whose path is "/edit", in any case, opens the hotkey editor.
			if (string.Compare(args.Uri.AbsolutePath, "/edit", true) == 0
					&& this.m_defaultHandler != null
					&& this.m_defaultHotKey != null
				)
			{
				Keys newKey = this.m_defaultHotKey.Key;
				Keys newModifiers = this.m_defaultHotKey.Modifiers;
				// On success the old hotkey is removed before the new one is added.
				// m_defaultHotKey is updated, so a second edit in the same dialog starts from the
				// new keys.
				if (this.Manager.EditHandler(ref newKey, ref newModifiers, this.m_defaultHandler))
				{
					//  Remove previous one
					this.Manager.RemoveHotKey(this.m_defaultHotKey, this.m_defaultHandler);

					//  Set new one
					this.m_defaultHotKey = this.Manager.CreateHotKey(newKey, newModifiers);
					this.Manager.AddHotKey(this.m_defaultHotKey, this.m_defaultHandler);
				}
			}
		}
	}
}
