using System;
using System.Drawing;
using System.Xml;
using System.Diagnostics;
using AlneNex.SlimKeys;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// slimLAUNCHthis Provider.
	/// </summary>
	public class SlimLaunchThisHotKeyHandlerProvider : HotKeyHandlerProvider, IHelpProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SlimLaunchThisHotKeyHandlerProvider"/> class.
		/// </summary>
		/// <param name="manager">Callback to the owning HotKeyManager.</param>
		public SlimLaunchThisHotKeyHandlerProvider(HotKeyManager manager)
			: base(manager)
		{
			// The lock makes the check and the assignment of the single running instance one step,
			// so two providers built at once cannot both pass the check.
			lock (mg_lock)
			{
				if (mg_runningInstance != null)
				{
					// A second construction always throws, so any later code can rely on Instance
					// naming the one provider built first.
					throw new ApplicationException("slimLAUNCHthis provider created more than once.");
				}

				mg_runningInstance = this;
			}
		}

		/// <summary>
		/// Null until the constructor has run; callers must allow for that.
		/// </summary>
		internal static SlimLaunchThisHotKeyHandlerProvider Instance
		{
			get { return mg_runningInstance; }
		}

		#region Overriden HotKeyHandlerProvider Methods

		/// <summary>
		/// Description for the functionality of this Provider.
		/// </summary>
		public override string Description
		{
			get { return Messages.ProviderThisDescription; }
		}

		/// <summary>
		/// Icon for this Provider.
		/// </summary>
		public override Icon Icon
		{
			get
			{
				// The icon is shared by all instances and loaded once; if loading fails it stays
				// null and loading is tried again on the next call.
				if (mg_icon == null)
				{
					try
					{
						// Loads the resource through the other provider's type, so both providers
						// show the same embedded icon.
						mg_icon = new Icon(typeof(SlimLaunchHotKeyHandlerProvider), "slimLAUNCH.ico");
					}
					catch
					{
					}
				}

				return mg_icon;
			}
		}

		/// <summary>
		/// Sequence in which to start this Provider.
		/// </summary>
		public override int LoadPriority
		{
			// One above the slimLAUNCH provider's priority, so this provider starts after it.
			get { return 11; }
		}

		/// <summary>
		/// Verb for this Provider.
		/// </summary>
		public override string Verb
		{
			get { return "slimLAUNCHthis"; }
		}

		/// <summary>
		/// Creates the instance of this Provider's HotKeyHandler.
		/// </summary>
		/// <returns>HotKeyHandler instance.</returns>
		public override HotKeyHandler CreateInstance()
		{
			return new SlimLaunchThisHotKeyHandler(this);
		}

		/// <summary>
		/// Initializes the Provider.
		/// </summary>
		public override void Initialize()
		{
			// Nothing to do here.
		}

		/// <summary>
		/// Loads or re-loads global configuration for this Provider.
		/// </summary>
		/// <param name="parentNode">Element of Provider config.</param>
		/// <returns>True for real-time loading (no restart).</returns>
		public override bool LoadConfiguration(XmlNode parentNode)
		{
			// Nothing is read, but returning true reports that reloading needs no restart.
			return true;
		}

		/// <summary>
		/// Saves global configuration for this Provider.
		/// </summary>
		/// <param name="writer">XmlWriter instance.</param>
		public override void SaveConfiguration(XmlWriter writer)
		{
			// Nothing to do here.
		}

		/// <summary>
		/// Runs the setup/options dialog for this Provider.
		/// </summary>
		/// <param name="showHelp">Whether or not to show initial help.</param>
		/// <returns>True if configuration updated.</returns>
		public override bool Setup(bool showHelp)
		{
			// Shows no dialog and always reports that configuration was not changed.
			return false;
		}

		#endregion

		internal ILaunchableItemProvider GetLaunchableItemProvider(string providerName)
		{
			// Walks every provider the manager lists for the interface and returns the first whose
			// Name matches without regard to case; if none match, the result is null.
			foreach (HotKeyHandlerProvider provider in Manager.GetProviders(typeof(ILaunchableItemProvider)))
			{
				ILaunchableItemProvider itemProvider = provider as ILaunchableItemProvider;

				// A listed provider that does not implement the interface raises an assertion but
				// is then skipped instead of failing the lookup.
				Trace.Assert(
					itemProvider != null,
					"[A] SlimLaunchThisHotKeyHandlerProvider.GetLaunchableItemProvider: Item provider does not implement ILaunchableItemProvider.");

				if (itemProvider != null && string.Compare(itemProvider.Name, providerName, true) == 0)
				{
					return itemProvider;
				}
			}

			return null;
		}

		#region IHelpProvider Members

		/// <summary>
		/// Handles already-wired up F1 request for help on a specific context.
		/// </summary>
		/// <param name="context">Help topic requested.</param>
		/// <returns>True if Provider handled request and other help should not be shown.</returns>
		public bool ShowHelp(string context)
		{
			// Context is an individual launchable item hot key, so ignore those.
			return string.IsNullOrEmpty(context) && ShowGettingStarted();
		}

		#endregion

		#region Help Methods

		/// <summary>
		/// Shows the getting started help.
		/// </summary>
		/// <returns>True if a callback handled this.</returns>
		public bool ShowGettingStarted()
		{
			using (HtmlForm form = new HtmlForm(Manager))
			{
				form.ShowDialog(
					Messages.HelpGettingStartedTitle,
					Messages.HelpGettingStartedBody,
					System.Windows.Forms.DialogResult.OK);
			}

			// Always true, so any help request with an empty context is treated as handled.
			return true;
		}

		#endregion

		private static Icon mg_icon;
		private static SlimLaunchThisHotKeyHandlerProvider mg_runningInstance;
		private static Object mg_lock = new Object();
	}
}
