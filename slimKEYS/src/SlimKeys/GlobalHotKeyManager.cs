/*
 * Acts as the running program's hot key manager: Windows hot keys are registered on the message
 * form's window, and the form passes each WM_HOTKEY id to OnHotKey, which picks the GlobalHotKey
 * whose hash code equals it. Providers come from the plug-in folder, are constructed once per
 * type, indexed by verb and initialized in ascending LoadPriority. LoadConfiguration reads the
 * disabled list before loading plug-ins, then feeds each provider its Provider element and
 * rebuilds the hot keys. MonitorPlugIns uses whether that load succeeded to treat a run as the
 * first, so it belongs after it. Changes are written back through UpdateConfiguration, and colors,
 * alerts and path conversion are served to forms and providers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using AlneNex.Win32;

namespace AlneNex.SlimKeys
{
	/// <summary>
	/// The program's HotKeyManager: registers the hot keys on the message form's window, loads
	/// the plug-ins and keeps the configuration file.
	/// </summary>
	internal class GlobalHotKeyManager : HotKeyManager, IDisposable
	{
		/// <summary>
		/// Any non-empty constant; LicenseKey keeps it without using it.
		/// </summary>
		const string LicenseSalt = "slimKEYS";

		/// <summary>
		/// Folder of the plug-in assemblies.
		/// </summary>
		internal static string PlugInFolder = OpenSlimKeysHotKeyHandlerProvider.PlugInFolder;

		/// <summary>
		/// Set by the constructor, so Instance returns the most recently constructed manager, or
		/// null before any exists.
		/// </summary>
		static GlobalHotKeyManager s_instance;
		/// <summary>
		/// Only the invariant culture is listed.
		/// </summary>
		static readonly CultureInfo[] s_supportedCultures = new CultureInfo[] { CultureInfo.InvariantCulture };

		MainMessageForm m_messageForm;
		/// <summary>
		/// Verb to provider, the lookup used by FindProvider; disabling a plug-in removes its verbs
		/// here.
		/// </summary>
		Dictionary<string, HotKeyHandlerProvider> m_providers = new Dictionary<string, HotKeyHandlerProvider>();
		/// <summary>
		/// Hot keys in the order they were added, which is also the order UpdateConfiguration saves
		/// them in.
		/// </summary>
		List<GlobalHotKey> m_hotKeys = new List<GlobalHotKey>();
		/// <summary>
		/// Incremented before each read by NextUniqueID, so the first id handed out is 1.
		/// </summary>
		int m_nextUniqueID;

		/// <summary>
		/// No defaults here; the constructor fills every color from the Windows theme.
		/// </summary>
		Color m_primaryBackColor, m_primaryGradientBackColor, m_primaryForeColor;
		Color m_alternateBackColor, m_alternateGradientBackColor, m_alternateForeColor;
		Color m_controlBackColor, m_controlForeColor;
		Color m_captionBackColor, m_captionGradientBackColor, m_captionForeColor;
		/// <summary>
		/// 1 means fully opaque; the constructor leaves it unchanged.
		/// </summary>
		float m_windowOpacity = 1f;

		/// <summary>
		/// Empty while no license key is set.
		/// </summary>
		string m_licenseKey = string.Empty;
		AlneNex.Licensing.LicenseKey m_license;

		// Plug-in name (file name without extension) -> its assembly, or null while disabled.
		Dictionary<string, Assembly> m_plugIns;
		/// <summary>
		/// Plug-in name to the providers built from it, filled only for plug-ins with at least one
		/// provider.
		/// </summary>
		Dictionary<string, List<HotKeyHandlerProvider>> m_plugInProviders = new Dictionary<string, List<HotKeyHandlerProvider>>();
		// Every provider type is constructed once per process.
		Dictionary<Type, HotKeyHandlerProvider> m_createdProviders = new Dictionary<Type, HotKeyHandlerProvider>();
		/// <summary>
		/// Keeps Initialize from running twice when a plug-in is deactivated and activated again.
		/// </summary>
		List<HotKeyHandlerProvider> m_initializedProviders = new List<HotKeyHandlerProvider>();
		/// <summary>
		/// Read from the PlugIns/Disabled elements before loading and written back by
		/// UpdateConfiguration.
		/// </summary>
		List<string> m_disabledPlugIns = new List<string>();
		// Verbs that had a Provider element in the loaded configuration.
		List<string> m_configuredVerbs = new List<string>();
		/// <summary>
		/// Set only when LoadConfiguration completes; MonitorPlugIns treats false as the first run.
		/// </summary>
		bool m_configurationLoaded;

		/// <summary>
		/// Signature used to re-post DisplayAlert onto the form's thread.
		/// </summary>
		delegate void AlertHandler(string title, string message);

		/// <summary>
		/// Registers itself as the shared instance and takes all colors from the current Windows
		/// theme.
		/// </summary>
		public GlobalHotKeyManager(MainMessageForm form)
		{
			m_messageForm = form;
			s_instance = this;

			ColorTheme theme = ColorTheme.WindowsTheme;
			SetPrimaryBackColor(theme.PrimaryBackColor);
			SetPrimaryGradientBackColor(theme.PrimaryGradientBackColor);
			SetPrimaryForeColor(theme.PrimaryForeColor);
			SetAlternateBackColor(theme.AlternateBackColor);
			SetAlternateGradientBackColor(theme.AlternateGradientBackColor);
			SetAlternateForeColor(theme.AlternateForeColor);
			SetControlBackColor(theme.ControlBackColor);
			SetControlForeColor(theme.ControlForeColor);
			SetCaptionBackColor(theme.CaptionBackColor);
			SetCaptionGradientBackColor(theme.CaptionGradientBackColor);
			SetCaptionForeColor(theme.CaptionForeColor);
		}

		#region Public access to members

		public static GlobalHotKeyManager Instance
		{
			get { return s_instance; }
		}

		public static IEnumerable<CultureInfo> SupportedCultures
		{
			get { return s_supportedCultures; }
		}

		public MainMessageForm MessageForm
		{
			get { return m_messageForm; }
		}

		/// <summary>
		/// The live dictionary, so callers that change it change the manager's lookup table.
		/// </summary>
		public Dictionary<string, HotKeyHandlerProvider> Providers
		{
			get { return m_providers; }
		}

		public ICollection<GlobalHotKey> HotKeys
		{
			// A read-only wrapper over the live list, so it reflects later additions and removals.
			get { return m_hotKeys.AsReadOnly(); }
		}

		/// <summary>
		/// A new id on every read, for RegisterHotKey and GlobalHotKey.GetHashCode.
		/// </summary>
		public int NextUniqueID
		{
			// Pre-increment: with the counter at 0 the reads return 1, then 2, and so on.
			get { return ++m_nextUniqueID; }
		}

		public string LicenseKey
		{
			get { return m_licenseKey; }
			set
			{
				// Empty means unregistered; an invalid key throws and leaves the previous one.
				if (string.IsNullOrEmpty(value))
				{
					m_license = null;
					m_licenseKey = string.Empty;
					return;
				}
				m_license = new AlneNex.Licensing.LicenseKey(value, LicenseSalt);
				m_licenseKey = value;
			}
		}

		public override bool IsRegistered
		{
			// Both conditions are needed: a license for another product counts as unregistered.
			get { return m_license != null && m_license.Product == AlneNex.Licensing.Product.SlimKeys; }
		}

		public override float WindowOpacity
		{
			get { return m_windowOpacity; }
		}

		public override Color PrimaryBackColor { get { return m_primaryBackColor; } }
		public override Color PrimaryGradientBackColor { get { return m_primaryGradientBackColor; } }
		public override Color PrimaryForeColor { get { return m_primaryForeColor; } }
		public override Color AlternateBackColor { get { return m_alternateBackColor; } }
		public override Color AlternateGradientBackColor { get { return m_alternateGradientBackColor; } }
		public override Color AlternateForeColor { get { return m_alternateForeColor; } }
		public override Color ControlBackColor { get { return m_controlBackColor; } }
		public override Color ControlForeColor { get { return m_controlForeColor; } }
		public override Color CaptionBackColor { get { return m_captionBackColor; } }
		public override Color CaptionGradientBackColor { get { return m_captionGradientBackColor; } }
		public override Color CaptionForeColor { get { return m_captionForeColor; } }

		public void SetPrimaryBackColor(Color color) { m_primaryBackColor = color; }
		public void SetPrimaryGradientBackColor(Color color) { m_primaryGradientBackColor = color; }
		public void SetPrimaryForeColor(Color color) { m_primaryForeColor = color; }
		public void SetAlternateBackColor(Color color) { m_alternateBackColor = color; }
		public void SetAlternateGradientBackColor(Color color) { m_alternateGradientBackColor = color; }
		public void SetAlternateForeColor(Color color) { m_alternateForeColor = color; }
		public void SetControlBackColor(Color color) { m_controlBackColor = color; }
		public void SetControlForeColor(Color color) { m_controlForeColor = color; }
		public void SetCaptionBackColor(Color color) { m_captionBackColor = color; }
		public void SetCaptionGradientBackColor(Color color) { m_captionGradientBackColor = color; }
		public void SetCaptionForeColor(Color color) { m_captionForeColor = color; }
		public void SetWindowOpacity(float opacity) { m_windowOpacity = opacity; }

		#endregion

		#region Hot keys

		/// <summary>
		/// Returns false when Windows refuses the combination, for example when another
		/// registration already holds it.
		/// </summary>
		public bool RegisterHotKey(int id, AlneNex.Win32.Modifiers modifiers, uint key)
		{
			// Tying the registration to the form's handle makes WM_HOTKEY arrive at that form.
			return User32.RegisterHotKey(m_messageForm.Handle, id, modifiers, key);
		}

		public void UnregisterHotKey(int id)
		{
			User32.UnregisterHotKey(m_messageForm.Handle, id);
		}

		/// <summary>
		/// Called with the id of a WM_HOTKEY message.
		/// </summary>
		public void OnHotKey(int id)
		{
			// A copy is walked because a handler may add or remove hot keys while it runs; only
			// the first match fires.
			foreach (GlobalHotKey hotKey in m_hotKeys.ToArray())
			{
				if (hotKey.GetHashCode() == id)
				{
					hotKey.OnHotKeyPressed();
					break;
				}
			}
		}

		/// <summary>
		/// Returns the hot key already holding this combination, so its handlers share one
		/// registration.
		/// </summary>
		public override HotKey CreateHotKey(Keys key, Keys modifiers)
		{
			// Key and modifiers must both match exactly, so Control+Shift+A and Control+A are
			// different hot keys.
			foreach (GlobalHotKey hotKey in m_hotKeys)
			{
				if (hotKey.Key == key && hotKey.Modifiers == modifiers)
					return hotKey;
			}
			// The new hot key joins m_hotKeys only when AddHotKey is called with it.
			return new GlobalHotKey(this, key, modifiers);
		}

		public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler)
		{
			return AddHotKey(hotKey, handler, false);
		}

		/// <summary>
		/// The handler stays attached even when the key cannot be registered.
		/// </summary>
		public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler, bool silent)
		{
			// Only GlobalHotKey instances, as made by CreateHotKey, are accepted; any other HotKey
			// throws InvalidCastException here.
			GlobalHotKey globalHotKey = (GlobalHotKey)hotKey;
			// A shared hot key gaining a second handler is already listed, so the check keeps the
			// list free of duplicates.
			if (!m_hotKeys.Contains(globalHotKey))
				m_hotKeys.Add(globalHotKey);
			bool registered = globalHotKey.AddHandler(handler);
			if (!registered && !silent)
			{
				// The warning names the handler by its custom description when one is set, else by
				// its default description.
				MessageBox.Show(string.Format(Messages.HotKeyInUseErrorFormat, globalHotKey,
					string.IsNullOrEmpty(handler.CustomDescription) ? handler.Description : handler.CustomDescription),
					Messages.HotKeyInUseErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			// The form is refreshed whether or not registration succeeded.
			m_messageForm.UpdateHotKeys();
			return registered;
		}

		public override void RemoveHotKey(HotKey hotKey, HotKeyHandler handler)
		{
			((GlobalHotKey)hotKey).RemoveHandler(handler);
			m_messageForm.UpdateHotKeys();
		}

		/// <summary>
		/// Called by a hot key that lost its last handler.
		/// </summary>
		public void RemoveHotKey(GlobalHotKey hotKey)
		{
			// Only the list entry is dropped; the hot key handles its own state.
			m_hotKeys.Remove(hotKey);
		}

		public override bool EditHandler(ref Keys key, ref Keys modifiers, HotKeyHandler handler)
		{
			// key and modifiers are written back only on OK, so a cancelled dialog leaves the
			// caller's values untouched.
			using (HotKeyEditForm form = new HotKeyEditForm(this, handler))
			{
				form.Key = key;
				form.Modifiers = modifiers;
				if (form.ShowDialog() != DialogResult.OK)
					return false;
				key = form.Key;
				modifiers = form.Modifiers;
				return true;
			}
		}

		public void ViewHotKeys()
		{
			m_messageForm.ShowHotKeys();
		}

		#endregion

		#region Providers

		public override HotKeyHandlerProvider[] GetProviders(Type type)
		{
			List<HotKeyHandlerProvider> result = new List<HotKeyHandlerProvider>();
			// type may be a base class or interface; matches come back in ascending LoadPriority.
			foreach (HotKeyHandlerProvider provider in SortedProviders(m_providers.Values))
			{
				if (type.IsInstanceOfType(provider))
					result.Add(provider);
			}
			return result.ToArray();
		}

		public override HotKeyHandlerProvider FindProvider(string verbName)
		{
			HotKeyHandlerProvider provider;
			// TryGetValue leaves provider null for an unknown verb, so the caller receives null.
			m_providers.TryGetValue(verbName, out provider);
			return provider;
		}

		static List<HotKeyHandlerProvider> SortedProviders(IEnumerable<HotKeyHandlerProvider> providers)
		{
			List<HotKeyHandlerProvider> sorted = new List<HotKeyHandlerProvider>(providers);
			// A stable sort keeps providers of equal priority in their found order.
			for (int i = 1; i < sorted.Count; i++)
			{
				HotKeyHandlerProvider provider = sorted[i];
				int j = i - 1;
				// Insertion sort; the strict comparison moves only larger priorities. Example:
				// priorities 2a, 1, 2b give 1, 2a, 2b because 2a is not greater than 2b.
				for (; j >= 0 && sorted[j].LoadPriority > provider.LoadPriority; j--)
					sorted[j + 1] = sorted[j];
				sorted[j + 1] = provider;
			}
			return sorted;
		}

		/// <summary>
		/// Plug-in names with their assembly, or null for a disabled plug-in (for PlugInsForm).
		/// </summary>
		public Dictionary<string, Assembly> PlugIns
		{
			get
			{
				LoadPlugIns();
				// Returns a copy, so callers cannot change the manager's own map.
				return new Dictionary<string, Assembly>(m_plugIns);
			}
		}

		/// <summary>
		/// Loads the plug-ins once: every provider is constructed, registered and initialized
		/// in ascending LoadPriority before any configuration is given to them.
		/// </summary>
		void LoadPlugIns()
		{
			// A non-null map marks loading as done, even when the folder did not exist.
			if (m_plugIns != null)
				return;
			m_plugIns = new Dictionary<string, Assembly>();
			StringBuilder errors = new StringBuilder();
			// Providers registered before loading pass through the same sorting and initialization
			// as plug-in providers.
			List<HotKeyHandlerProvider> loaded = new List<HotKeyHandlerProvider>(m_providers.Values);
			if (Directory.Exists(PlugInFolder))
			{
				string[] files = Directory.GetFiles(PlugInFolder, "*.dll");
				// Sorting by name gives a fixed load order, and with the stable sort, equal
				// priorities keep file-name order.
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string file in files)
				{
					string name = Path.GetFileNameWithoutExtension(file);
					// A disabled plug-in is listed with null and its file is not loaded.
					if (m_disabledPlugIns.Contains(name))
						m_plugIns[name] = null;
					else
						loaded.AddRange(LoadPlugIn(name, errors));
				}
			}
			// Disabled names with no file still appear, so they stay listed and are saved again.
			foreach (string name in m_disabledPlugIns)
			{
				if (!m_plugIns.ContainsKey(name))
					m_plugIns[name] = null;
			}
			// Initialization waits until every file is loaded, so the priority order spans all
			// plug-ins.
			InitializeProviders(loaded, errors);
			// All load and initialization errors appear together in one message box.
			ShowPlugInErrors(errors);
		}

		/// <summary>
		/// Loads one plug-in assembly and constructs its providers; assemblies without
		/// providers are not plug-ins and are skipped.
		/// </summary>
		List<HotKeyHandlerProvider> LoadPlugIn(string name, StringBuilder errors)
		{
			List<HotKeyHandlerProvider> providers = new List<HotKeyHandlerProvider>();
			Type[] types;
			Assembly assembly;
			try
			{
				// A full path, so the Location comparison below compares like with like.
				string file = Path.GetFullPath(Path.Combine(PlugInFolder, name + ".dll"));
				// Reads the assembly identity without loading it; a file that is not an assembly
				// throws and is skipped below.
				string assemblyName = AssemblyName.GetAssemblyName(file).Name;
				// A copy of an assembly the program already uses (the SDK, AlneNex.Win32) would
				// bring a second set of its types.
				foreach (Assembly loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					// An assembly of the same name already loaded from another path, or dynamic,
					// means the file is skipped with no providers; the same path proceeds.
					if (loadedAssembly.GetName().Name == assemblyName && (loadedAssembly.IsDynamic || loadedAssembly.Location != file))
						return providers;
				}
				assembly = Assembly.LoadFrom(file);
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				Trace.WriteLine("[EX] GlobalHotKeyManager.LoadPlugIn: " + name + ": " + ex.Message);
				assembly = null;
				// Keeps the types that did load; the failed ones are null and filtered below, and
				// the assembly is recovered from a provider at 538.
				types = ex.Types;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("[EX] GlobalHotKeyManager.LoadPlugIn: " + name + ": " + ex.Message);
				// Any other failure skips the plug-in with only a trace line and no message to the
				// user.
				return providers;
			}
			foreach (Type type in types)
			{
				if (type == null || type.IsAbstract || !typeof(HotKeyHandlerProvider).IsAssignableFrom(type))
					continue;
				HotKeyHandlerProvider provider;
				// A reactivated plug-in reuses the instance built earlier, so each provider type
				// is constructed once.
				if (!m_createdProviders.TryGetValue(type, out provider))
				{
					// A provider must have a public constructor taking a HotKeyManager; without
					// one it is reported and skipped.
					ConstructorInfo constructor = type.GetConstructor(new Type[] { typeof(HotKeyManager) });
					if (constructor == null)
					{
						errors.AppendLine(string.Format(Messages.InvalidProviderBadConstructorErrorFormat, type.FullName));
						continue;
					}
					try
					{
						provider = (HotKeyHandlerProvider)constructor.Invoke(new object[] { this });
					}
					catch (TargetInvocationException ex)
					{
						// Invoke wraps the constructor's exception, so the inner exception's
						// message is reported.
						errors.AppendLine(string.Format(Messages.ProviderCreateErrorFormat, type.FullName, ex.InnerException.Message));
						continue;
					}
					m_createdProviders[type] = provider;
				}
				providers.Add(provider);
			}
			if (providers.Count > 0)
			{
				// After a partial type load the assembly variable is null, so it is taken from the
				// first provider's type.
				m_plugIns[name] = assembly ?? providers[0].GetType().Assembly;
				m_plugInProviders[name] = providers;
			}
			return providers;
		}

		/// <summary>
		/// Registers the providers by verb and calls Initialize on each, ascending LoadPriority.
		/// </summary>
		void InitializeProviders(List<HotKeyHandlerProvider> providers, StringBuilder errors)
		{
			// All verbs are registered before any Initialize, so a provider can find the others by
			// verb; for a shared verb the later, higher-priority provider wins.
			List<HotKeyHandlerProvider> sorted = SortedProviders(providers);
			foreach (HotKeyHandlerProvider provider in sorted)
				m_providers[provider.Verb] = provider;
			foreach (HotKeyHandlerProvider provider in sorted)
			{
				if (m_initializedProviders.Contains(provider))
					continue;
				// Recorded before Initialize, so a provider that throws is not initialized again.
				m_initializedProviders.Add(provider);
				try
				{
					provider.Initialize();
				}
				catch (Exception ex)
				{
					errors.AppendLine(string.Format(Messages.ProviderCreateErrorFormat, provider.GetType().FullName, ex.Message));
				}
			}
		}

		static void ShowPlugInErrors(StringBuilder errors)
		{
			if (errors.Length > 0)
			{
				MessageBox.Show(string.Format(Messages.PlugInErrorFormat, errors.ToString()),
					Messages.PlugInErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Creates the default hot keys of providers that had no configuration: directly on the
		/// first run, after asking on later runs.
		/// </summary>
		public void MonitorPlugIns(bool showHelp)
		{
			// Ensures plug-ins are loaded even when LoadConfiguration failed or was never called.
			LoadPlugIns();
			SetupNewProviders(m_providers.Values, !m_configurationLoaded, showHelp);
			// Saving makes the new hot keys and Provider elements count as configured on the next
			// run.
			UpdateConfiguration();
			if (showHelp)
				m_messageForm.ShowConfiguration();
		}

		void SetupNewProviders(IEnumerable<HotKeyHandlerProvider> providers, bool firstRun, bool showHelp)
		{
			StringBuilder errors = new StringBuilder();
			foreach (HotKeyHandlerProvider provider in SortedProviders(providers))
			{
				if (provider == OpenSlimKeysHotKeyHandlerProvider.GlobalInstance || m_configuredVerbs.Contains(provider.Verb))
					continue;
				// Recorded before Setup, so a provider that fails or is declined is not asked
				// again in this run.
				m_configuredVerbs.Add(provider.Verb);
				try
				{
					// First run: Setup runs directly with showHelp. Later runs: only a Yes to the
					// question, naming the plug-in file and verb, runs Setup(true).
					if (firstRun)
					{
						provider.Setup(showHelp);
					}
					else if (MessageBox.Show(string.Format(Messages.NewPlugInQuestionFormat,
						Path.GetFileNameWithoutExtension(provider.GetType().Assembly.Location), provider.Verb),
						Messages.NewPlugInQuestionTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						provider.Setup(true);
					}
				}
				catch (Exception ex)
				{
					errors.AppendLine(string.Format(Messages.SetupProviderErrorFormat, provider.Verb, ex.Message));
				}
			}
			if (errors.Length > 0)
			{
				MessageBox.Show(errors.ToString(), Messages.SetupProviderErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Applies the choices of PlugInsForm. A plug-in whose providers still have hot keys is
		/// not disabled.
		/// </summary>
		public void ChangePlugIns(IList<string> activated, IList<string> disabled)
		{
			foreach (string name in disabled)
			{
				// Every name passed in must have providers here, or the indexer throws
				// KeyNotFoundException.
				List<HotKeyHandlerProvider> providers = m_plugInProviders[name];
				if (InUse(providers))
				{
					MessageBox.Show(Messages.DeletedInUsePlugInWarning, Messages.DeletedInUsePlugInWarningTitle,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					continue;
				}
				foreach (HotKeyHandlerProvider provider in providers)
				{
					// The providers stay in m_createdProviders and m_initializedProviders, so
					// reactivation neither constructs nor initializes them again.
					m_providers.Remove(provider.Verb);
					m_configuredVerbs.Remove(provider.Verb);
				}
				m_plugIns[name] = null;
				m_disabledPlugIns.Add(name);
			}
			StringBuilder errors = new StringBuilder();
			List<HotKeyHandlerProvider> loaded = new List<HotKeyHandlerProvider>();
			foreach (string name in activated)
			{
				// Removed from the disabled list before loading; removing the verbs at 640 means
				// reactivated providers are offered setup again.
				m_disabledPlugIns.Remove(name);
				loaded.AddRange(LoadPlugIn(name, errors));
			}
			InitializeProviders(loaded, errors);
			ShowPlugInErrors(errors);
			SetupNewProviders(loaded, false, false);
			UpdateConfiguration();
			m_messageForm.UpdateHotKeys();
		}

		bool InUse(List<HotKeyHandlerProvider> providers)
		{
			// Any handler of any hot key that belongs to one of these providers makes the plug-in
			// in use.
			foreach (GlobalHotKey hotKey in m_hotKeys)
			{
				foreach (HotKeyHandler handler in hotKey.Handlers)
				{
					if (providers.Contains(handler.Provider))
						return true;
				}
			}
			return false;
		}

		#endregion

		#region Configuration

		/// <summary>
		/// Loads the plug-ins, then each provider's Provider element, then the hot keys.
		/// </summary>
		/// <returns>false when the file could not be read</returns>
		public bool LoadConfiguration(string fileName)
		{
			XmlDocument document = new XmlDocument();
			try
			{
				document.Load(fileName);
				// Disabled names are merged before LoadPlugIns, which runs once, so they take
				// effect only if plug-ins were not loaded yet.
				foreach (XmlNode node in document.DocumentElement.SelectNodes("PlugIns/Disabled"))
				{
					if (!m_disabledPlugIns.Contains(node.InnerText))
						m_disabledPlugIns.Add(node.InnerText);
				}
				LoadPlugIns();

				StringBuilder errors = new StringBuilder();
				// Each provider takes the first Provider element with its verb; the break below
				// ignores later duplicates.
				foreach (HotKeyHandlerProvider provider in SortedProviders(m_providers.Values))
				{
					foreach (XmlElement node in document.DocumentElement.SelectNodes("Providers/Provider"))
					{
						if (node.GetAttribute("Verb") != provider.Verb)
							continue;
						// Marks the verb as configured, so SetupNewProviders will skip this
						// provider.
						if (!m_configuredVerbs.Contains(provider.Verb))
							m_configuredVerbs.Add(provider.Verb);
						try
						{
							provider.LoadConfiguration(node);
						}
						catch (Exception ex)
						{
							errors.AppendLine(string.Format(Messages.ProviderCreateErrorFormat, provider.GetType().FullName, ex.Message));
						}
						break;
					}
				}

				foreach (XmlElement node in document.DocumentElement.SelectNodes("HotKeys/HotKey"))
				{
					// Parses the names written by ToString at 773; an unknown name throws into the
					// outer catch, which abandons the rest and returns false.
					GlobalHotKey hotKey = (GlobalHotKey)CreateHotKey(
						(Keys)Enum.Parse(typeof(Keys), node.GetAttribute("Key")),
						(Keys)Enum.Parse(typeof(Keys), node.GetAttribute("Modifiers")));
					List<string> verbs = new List<string>();
					foreach (XmlElement handlerNode in node.SelectNodes("Handler"))
					{
						verbs.Add(handlerNode.GetAttribute("Provider"));
						// A missing provider is reported, but the hot key's own configuration is
						// still loaded.
						if (!m_providers.ContainsKey(handlerNode.GetAttribute("Provider")))
							errors.AppendLine(string.Format(Messages.MissingPlugInErrorFormat, hotKey));
					}
					try
					{
						hotKey.LoadConfiguration(node);
					}
					catch (Exception ex)
					{
						errors.AppendLine(string.Format(Messages.ProviderLoadErrorFormat, hotKey, string.Join(", ", verbs.ToArray()), ex.Message));
					}
				}
				ShowPlugInErrors(errors);
				// Reached only when the whole file was processed.
				m_configurationLoaded = true;
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("[EX] GlobalHotKeyManager.LoadConfiguration: " + fileName);
				Trace.WriteLine(ex.Message);
				// Also covers a missing file or malformed XML; m_configurationLoaded stays false.
				return false;
			}
		}

		/// <summary>
		/// Writes the configuration to "&lt;file&gt;.backup" first, then copies it over the file.
		/// </summary>
		public void UpdateConfiguration()
		{
			// The file is built as the .backup copy first, so an exception while writing leaves
			// the existing configuration file untouched.
			string fileName = Program.ConfigFileName;
			string backupFile = fileName + ".backup";
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// Creates the folder on first save; no effect when it exists.
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			using (XmlWriter writer = XmlWriter.Create(backupFile, settings))
			{
				// The layout mirrors what LoadConfiguration reads: Providers/Provider with Verb,
				// HotKeys/HotKey with Key and Modifiers, and PlugIns/Disabled.
				writer.WriteStartElement("slimKEYS");
				writer.WriteStartElement("Providers");
				foreach (HotKeyHandlerProvider provider in SortedProviders(m_providers.Values))
				{
					writer.WriteStartElement("Provider");
					writer.WriteAttributeString("Verb", provider.Verb);
					// Each provider writes its own content inside its Provider element.
					provider.SaveConfiguration(writer);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteStartElement("HotKeys");
				foreach (GlobalHotKey hotKey in m_hotKeys)
				{
					writer.WriteStartElement("HotKey");
					writer.WriteAttributeString("Key", hotKey.Key.ToString());
					writer.WriteAttributeString("Modifiers", hotKey.Modifiers.ToString());
					hotKey.SaveConfiguration(writer);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteStartElement("PlugIns");
				foreach (string name in m_disabledPlugIns)
					writer.WriteElementString("Disabled", name);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			// Overwrites the real file; the backup file stays beside it.
			File.Copy(backupFile, fileName, true);
		}

		#endregion

		#region Display

		/// <summary>
		/// Queues the alert on the message form's thread: a tray balloon, or a notification
		/// window where no tray icon is shown.
		/// </summary>
		public override void DisplayAlert(string title, string message)
		{
			if (m_messageForm.InvokeRequired)
			{
				// BeginInvoke queues the call and returns at once, so the calling thread never
				// waits for the alert.
				m_messageForm.BeginInvoke(new AlertHandler(DisplayAlert), title, message);
				return;
			}
			if (m_messageForm.TrayIconShown)
				m_messageForm.ShowAlert(new Alert(title, message, ToolTipIcon.Info));
			else
				new NotificationForm().Show(title, message, true, true);
		}

		public override void UpdateColors(Form form)
		{
			// A null form only reaches the base call.
			if (form != null)
			{
				form.BackColor = PrimaryBackColor;
				form.ForeColor = PrimaryForeColor;
				form.Opacity = WindowOpacity;
				BaseGradientForm gradientForm = form as BaseGradientForm;
				if (gradientForm != null)
				{
					// A gradient form's second back color comes from PrimaryGradientBackColor.
					gradientForm.AlternateBackColor = PrimaryGradientBackColor;
					gradientForm.CaptionBackColor = CaptionBackColor;
					gradientForm.AlternateCaptionBackColor = CaptionGradientBackColor;
					gradientForm.CaptionForeColor = CaptionForeColor;
				}
				UpdateControlColors(form.Controls);
			}
			// The base sets the trial strip from IsRegistered.
			base.UpdateColors(form);
		}

		void UpdateControlColors(Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				// Only editable and list-style controls get the control colors; others keep what
				// they inherit.
				if (control is TextBoxBase || control is ListControl || control is ListView
					|| control is TreeView || control is UpDownBase)
				{
					control.BackColor = ControlBackColor;
					control.ForeColor = ControlForeColor;
				}
				// Recurses into every child collection, whether or not the parent matched.
				UpdateControlColors(control.Controls);
			}
		}

		/// <summary>
		/// With /r, paths on the disk slimKEYS was started from are kept without their root.
		/// </summary>
		public override string MakeRelativePath(string filename)
		{
			if (string.IsNullOrEmpty(Program.RelativePath) || string.IsNullOrEmpty(filename))
				return filename;
			string root = Path.GetPathRoot(Program.RelativePath);
			// Example: RelativePath E:\slimKEYS gives root E:\, so e:\Music\a.mp3 becomes
			// Music\a.mp3, while C:\x stays as given.
			if (filename.StartsWith(root, StringComparison.OrdinalIgnoreCase))
				return filename.Substring(root.Length);
			return filename;
		}

		public override string MakeAbsolutePath(string filename)
		{
			if (string.IsNullOrEmpty(Program.RelativePath) || string.IsNullOrEmpty(filename) || Path.IsPathRooted(filename))
				return filename;
			// Reverses MakeRelativePath: Music\a.mp3 becomes E:\Music\a.mp3; rooted paths were
			// returned unchanged above.
			return Path.Combine(Path.GetPathRoot(Program.RelativePath), filename);
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// A copy is walked so list changes made while a hot key disposes do not break the
			// loop.
			foreach (GlobalHotKey hotKey in m_hotKeys.ToArray())
				hotKey.Dispose();
			m_hotKeys.Clear();
			// Disposes every provider this manager constructed, including those of disabled
			// plug-ins.
			foreach (HotKeyHandlerProvider provider in m_createdProviders.Values)
				provider.Dispose();
		}

		#endregion
	}
}
