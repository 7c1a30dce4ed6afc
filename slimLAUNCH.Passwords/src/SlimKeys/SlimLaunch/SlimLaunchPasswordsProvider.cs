/*
 * Manages a set of named password stores for a hot-key framework: it reads and writes them, two
 * password schemes and the store editor's window placement as XML configuration, and registers hot
 * keys for them. Edits use a begin, then commit or cancel sequence. BeginStoreChanges sets a flag
 * under a lock and clones every store into a backup list. Commit writes each store to its file,
 * and cancel puts the clones back. The constructor rejects a second instance, and the help
 * dialogs' "/add" link creates a store and attaches it as a source to the "slimLAUNCH" provider's
 * handler.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimLaunch
{
	public class SlimLaunchPasswordsProvider : HotKeyHandlerProvider, ILaunchableItemProvider, IDisposable, IHelpProvider
	{
		public const string ProviderName = "slimLAUNCH.Passwords";

		/// <summary>
		/// Sentinel for "no saved location". SaveConfiguration writes Left and Top only when the
		/// location differs from it.
		/// </summary>
		public static readonly Point EmptyPoint = new Point(-10000, -10000);

		/// <summary>
		/// Class-wide lock that serializes the single-instance check and the icon load across
		/// constructor calls.
		/// </summary>
		static object mg_lock = new object();

		object m_lock = new object();
		private SlimLaunchPasswordsHandler m_handler;
		/// <summary>
		/// True from a successful BeginStoreChanges until the matching commit or cancel. It is read
		/// and written under m_lock, so only one edit session is open at a time.
		/// </summary>
		private bool m_changing;
		Dictionary<string, PasswordStore> m_stores = new Dictionary<string, PasswordStore>(StringComparer.InvariantCultureIgnoreCase);
		List<PasswordStore> m_backupStores = new List<PasswordStore>();
		static SlimLaunchPasswordsProvider mg_globalInstance;
		static Icon mg_icon;
		/// <summary>
		/// Set by BeginStoreChanges. HasChanges compares each store's LatestModification against
		/// it, so before any session has begun, any modification time later than MinValue counts as
		/// a change.
		/// </summary>
		private DateTime m_changeStart = DateTime.MinValue;
		private PasswordScheme m_simpleScheme = new PasswordScheme(true);
		private PasswordScheme m_complexScheme = new PasswordScheme(false);
		private Point m_editStoresLastLocation = EmptyPoint;
		private Size m_editStoresLastSize = Size.Empty;

		public SlimLaunchPasswordsProvider(HotKeyManager manager)
			: base(manager)
		{
			lock (mg_lock)
			{
				// The instance is registered before the icon loads, so a failed icon load does not
				// undo the registration. mg_icon then keeps its previous value, which is null on
				// first use.
				if (mg_globalInstance != null)
					throw new NotSupportedException("Only one instance of each provider should be created.");
				mg_globalInstance = this;

				try
				{
					mg_icon = new Icon(typeof(SlimLaunchPasswordsProvider), ProviderName + ".ico");
				}
				catch
				{
					Trace.Fail("Error loading icon");
				}
			}
		}

		public override bool CanAddNewHotKeys
		{
			get { return true; }
		}

		internal PasswordScheme ComplexPasswordScheme
		{
			get { return m_complexScheme; }
		}

		public override string Description
		{
			get { return Messages.ProviderDescription; }
		}

		internal Point EditStoresLastLocation
		{
			get { return m_editStoresLastLocation; }
			set { m_editStoresLastLocation = value; }
		}

		internal Size EditStoresLastSize
		{
			get { return m_editStoresLastSize; }
			set { m_editStoresLastSize = value; }
		}

		internal bool HasChanges
		{
			get
			{
				foreach (PasswordStore store in m_stores.Values)
				{
					if (store.LatestModification > m_changeStart)
						return true;
				}
				return false;
			}
		}

		public override Icon Icon
		{
			get { return GlobalIcon; }
		}

		public override int LoadPriority
		{
			get { return 13; }
		}

		internal PasswordScheme SimplePasswordScheme
		{
			get { return m_simpleScheme; }
		}

		public override string Verb
		{
			get { return ProviderName; }
		}

		internal static SlimLaunchPasswordsProvider GlobalInstance
		{
			get { return mg_globalInstance; }
		}

		internal static Icon GlobalIcon
		{
			get { return mg_icon; }
		}

		internal Dictionary<string, PasswordStore> Stores
		{
			get { return m_stores; }
		}

		public override HotKeyHandler CreateInstance()
		{
			// The handler is cached, and Setup relies on m_handler still being null to register
			// its default hot key only once.
			return m_handler ?? (m_handler = new SlimLaunchPasswordsHandler(this)); // Only one instance needed.
		}

		internal bool BeginStoreChanges()
		{
			lock (m_lock)
			{
				// Returns false instead of waiting, so GetPropertyEditor can fall back to a
				// read-only editor.
				if (m_changing)
					return false;

				m_changing = true;
			}

			// If cloning throws, the flag is cleared and the exception rethrown, so a later call
			// can start a new session.
			try
			{
				m_backupStores.Clear();
				m_changeStart = DateTime.Now;
				foreach (PasswordStore store in m_stores.Values)
				{
					m_backupStores.Add(store.Clone());
				}
				return true;
			}
			catch
			{
				lock (m_lock)
				{
					m_changing = false;
				}
				throw;
			}
		}

		/// <summary>
		/// Clears the backups first, then writes every store. If one UpdateFile throws, the
		/// remaining stores are not written, but the finally block still ends the session.
		/// </summary>
		internal void CommitStoreChanges()
		{
			try
			{
				m_backupStores.Clear();
				foreach (PasswordStore store in m_stores.Values)
				{
					store.UpdateFile();
				}
			}
			finally
			{
				lock (m_lock)
				{
					m_changing = false;
				}
			}
		}

		internal void CancelStoreChanges()
		{
			try
			{
				// Rebuilds the dictionary from the clones, keyed by each clone's Name. Stores
				// added during the session are dropped, and the store objects from before the
				// cancel are no longer in m_stores.
				m_stores.Clear();
				foreach (PasswordStore store in m_backupStores)
				{
					m_stores.Add(store.Name, store);
				}
				m_backupStores.Clear();
			}
			finally
			{
				lock (m_lock)
				{
					m_changing = false;
				}
			}
		}

		public override void Initialize()
		{
		}

		public override bool LoadConfiguration(XmlNode parentNode)
		{
			XmlNodeList list = parentNode.SelectNodes(".//Stores/Store");
			foreach (XmlNode node in list)
			{
				XmlAttribute nameNode = node.Attributes["Name"];
				XmlAttribute filenameNode = node.Attributes["Filename"];
				// Entries whose Name or Filename attribute is missing or empty are skipped.
				if (nameNode != null && nameNode.Value.Length > 0 && filenameNode != null && filenameNode.Value.Length > 0)
				{
					string name = nameNode == null ? "Default" : nameNode.Value;
					if (m_stores.ContainsKey(name))
					{
						// A duplicate name gets a numbered suffix; for example, a second "Home"
						// becomes "Home (#2)". If "#2" through "#99" are all taken, the name stays
						// as read and the Add below throws for the duplicate key.
						for (int i = 2; i < 100; i++)
						{
							string text = string.Format("{0} (#{1})", name, i.ToString());
							if (!m_stores.ContainsKey(text))
							{
								name = text;
								break;
							}
						}
					}
					// The filename is resolved to an absolute path here, and SaveConfiguration
					// turns it back into a relative one. The store is kept only if its own
					// LoadConfiguration returns true.
					PasswordStore store = new PasswordStore(name, Manager.MakeAbsolutePath(filenameNode.Value));
					if (store.LoadConfiguration(node))
					{
						m_stores.Add(name, store);
					}
				}
			}

			XmlNode settingsNode = parentNode.SelectSingleNode(".//Settings/EditStores");
			if (settingsNode != null)
			{
				// 1048575 marks values that were not read. Location is applied only when both Left
				// and Top parse, and size only when both Width and Height parse; for example, Left
				// alone leaves EmptyPoint in place.
				Point location = new Point(1048575, 1048575);
				Size size = new Size(1048575, 1048575);
				int val = 0;
				foreach (XmlNode node in settingsNode.ChildNodes)
				{
					if (node.Name == "Left")
					{
						if (int.TryParse(node.InnerText, out val))
							location.X = val;
					}
					else if (node.Name == "Top")
					{
						if (int.TryParse(node.InnerText, out val))
							location.Y = val;
					}
					else if (node.Name == "Width")
					{
						if (int.TryParse(node.InnerText, out val))
							size.Width = val;
					}
					else if (node.Name == "Height")
					{
						if (int.TryParse(node.InnerText, out val))
							size.Height = val;
					}
				}
				if (location.X != 1048575 && location.Y != 1048575)
					m_editStoresLastLocation = location;
				if (size.Width != 1048575 && size.Height != 1048575)
					m_editStoresLastSize = size;
			}

			// Both scheme nodes are optional, and when one is absent the scheme keeps the defaults
			// set by its constructor.
			settingsNode = parentNode.SelectSingleNode(".//Settings/SimplePasswordScheme");
			if (settingsNode != null)
				m_simpleScheme.Load(settingsNode);

			settingsNode = parentNode.SelectSingleNode(".//Settings/ComplexPasswordScheme");
			if (settingsNode != null)
				m_complexScheme.Load(settingsNode);

			return true;
		}

		public override void SaveConfiguration(XmlWriter writer)
		{
			// Writes Stores and then Settings, the element paths that LoadConfiguration finds with
			// its descendant queries.
			writer.WriteStartElement("Stores");
			foreach (PasswordStore store in m_stores.Values)
			{
				writer.WriteStartElement("Store");
				writer.WriteAttributeString("Name", store.Name);
				writer.WriteAttributeString("Filename", Manager.MakeRelativePath(store.Filename));
				store.SaveConfiguration(writer);
				writer.WriteEndElement(); // Store
			}
			writer.WriteEndElement();

			writer.WriteStartElement("Settings");
			writer.WriteStartElement("EditStores");
			if (m_editStoresLastLocation != EmptyPoint)
			{
				writer.WriteElementString("Left", m_editStoresLastLocation.X.ToString());
				writer.WriteElementString("Top", m_editStoresLastLocation.Y.ToString());
			}
			// Size.IsEmpty is true only when width and height are both zero, so any other size is
			// written.
			if (!m_editStoresLastSize.IsEmpty)
			{
				writer.WriteElementString("Width", m_editStoresLastSize.Width.ToString());
				writer.WriteElementString("Height", m_editStoresLastSize.Height.ToString());
			}
			writer.WriteEndElement();
			writer.WriteStartElement("SimplePasswordScheme");
			m_simpleScheme.Save(writer);
			writer.WriteEndElement();
			writer.WriteStartElement("ComplexPasswordScheme");
			m_complexScheme.Save(writer);
			writer.WriteEndElement();
			writer.WriteEndElement(); // Settings
		}

		public override bool Setup(bool showHelp)
		{
			if (m_handler == null)
			{
				// Tries Win+Ctrl+P first. If registration fails, it removes and disposes that key
				// and falls back to Win+Ctrl+O, whose AddHotKey result is not checked.
				HotKey hotKey = Manager.CreateHotKey(Keys.P, Keys.LWin | Keys.Control);
				HotKeyHandler instance = this.CreateInstance();
				if (!Manager.AddHotKey(hotKey, instance, true))
				{
					Manager.RemoveHotKey(hotKey, instance);
					hotKey.Dispose();
					hotKey = Manager.CreateHotKey(Keys.O, Keys.LWin | Keys.Control);
					Manager.AddHotKey(hotKey, instance, true);
				}
			}

			// With help, the first-use dialog can create stores through its "/add" link; without
			// help, a default store is created at once with the default hot key, with no prompt.
			if (showHelp)
			{
				ShowFirstTimeUse();
			}
			else
			{
				CreatePasswordStore(false);
			}

			return showHelp;
		}

		void HtmlForm_Navigating(object sender, NavigatingEventArgs args)
		{
			// The path comparison ignores case, so "/ADD" also creates a store.
			if (string.Compare(args.Uri.AbsolutePath, "/add", true) == 0)
			{
				CreatePasswordStore(true);
			}
		}

		void CreatePasswordStore(bool editHotKey)
		{
			// If Create returns null, nothing is added.
			PasswordStore store = PasswordStore.Create(Manager, null, "Default");
			if (store != null)
			{
				try
				{
					m_stores.Add(store.Name, store);
					// The new store becomes a source of the "slimLAUNCH" handler, with Win+Ctrl+B
					// as the default key. If the provider is not found, the store stays without a
					// hot key. If the user cancels the key edit, the handler instance is disposed
					// and the store removed.
					HotKeyHandlerProvider prov = Manager.FindProvider("slimLAUNCH");
					if (prov != null)
					{
						HotKeyHandler instance = prov.CreateInstance();
						ILaunchableItemSourceHandler sourceHandler = instance as ILaunchableItemSourceHandler;
						sourceHandler.Sources.Add(new SlimLaunchPasswordsSource(this, store.Name));
						Keys modifier = Keys.LWin | Keys.Control;
						Keys key = Keys.B;
						if (!editHotKey || Manager.EditHandler(ref key, ref modifier, instance))
						{
							Manager.AddHotKey(Manager.CreateHotKey(key, modifier), instance);
						}
						else
						{
							instance.Dispose();
							m_stores.Remove(store.Name);
						}
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine("Hidden exception:");
					Trace.WriteLine(e.ToString());
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Asserts that no edit session still holds backups when the provider is
					// disposed.
					Trace.Assert(m_backupStores.Count == 0);
					foreach (PasswordStore store in m_stores.Values)
					{
						store.Dispose();
					}
					m_stores.Clear();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		internal SlimLaunchPasswordsEditor GetPropertyEditor(string storeName)
		{
			// The first caller gets a writable editor, and callers during an open session get a
			// read-only one.
			if (BeginStoreChanges())
				return new SlimLaunchPasswordsEditor(this, storeName);
			return new SlimLaunchPasswordsEditor(this, storeName, true); // Read Only
		}

		internal void ApplyPropertyEditor(SlimLaunchPasswordsEditor propertyEditor)
		{
			// Only a writable editor ends the session, so closing a read-only editor cannot commit
			// or cancel another editor's changes.
			if (propertyEditor != null && !propertyEditor.ReadOnly)
				CommitStoreChanges();
		}

		internal void CancelPropertyEditor(SlimLaunchPasswordsEditor propertyEditor)
		{
			if (propertyEditor != null && !propertyEditor.ReadOnly)
				CancelStoreChanges();
		}

		#region ILaunchableItemProvider Members

		string ILaunchableItemProvider.Description
		{
			get { return Messages.ItemProviderDescription; }
		}

		Icon ILaunchableItemProvider.Icon
		{
			get { return GlobalIcon; }
		}

		string ILaunchableItemProvider.Name
		{
			get { return ProviderName; }
		}

		LaunchableItem ILaunchableItemProvider.CreateItem()
		{
			return null;
		}

		ILaunchableItemSource ILaunchableItemProvider.CreateSource()
		{
			// Uses the first store in dictionary enumeration order. With no stores, StoreName
			// keeps the value the source's constructor gave it.
			SlimLaunchPasswordsSource src = new SlimLaunchPasswordsSource(this);
			foreach (PasswordStore store in m_stores.Values)
			{
				src.StoreName = store.Name;
				break;
			}
			return src;
		}

		#endregion

		#region IHelpProvider implementation

		public bool ShowHelp(string context)
		{
			// Only a null or empty context shows the getting-started dialog; any other context
			// returns false.
			return (string.IsNullOrEmpty(context)) && ShowGettingStarted();
		}

		private bool ShowGettingStarted()
		{
			using (HtmlForm form = new HtmlForm(Manager))
			{
				// The handler is attached only while the dialog is open, so "/add" there creates a
				// store and lets the user edit its hot key.
				form.Navigating += new NavigatingEventHandler(HtmlForm_Navigating);
				form.ShowDialog(
					Messages.HelpGettingStartedTitle,
					Messages.HelpGettingStartedBody,
					DialogResult.OK);
				form.Navigating -= new NavigatingEventHandler(HtmlForm_Navigating);
			}
			return true;
		}

		private bool ShowFirstTimeUse()
		{
			using (HtmlForm form = new HtmlForm(Manager))
			{
				form.Navigating += new NavigatingEventHandler(HtmlForm_Navigating);
				form.ShowDialog(
					Messages.HelpFirstTimeUseTitle,
					Messages.HelpFirstTimeUseBody,
					DialogResult.OK);
				form.Navigating -= new NavigatingEventHandler(HtmlForm_Navigating);
			}
			return true;
		}

		#endregion
	}
}
