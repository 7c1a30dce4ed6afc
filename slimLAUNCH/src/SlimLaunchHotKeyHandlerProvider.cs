using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using AlneNex.SlimKeys;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// slimLAUNCH/LAUNCHAPP Provider.
	/// </summary>
	public class SlimLaunchHotKeyHandlerProvider : HotKeyHandlerProvider, IHelpProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SlimLaunchHotKeyHandlerProvider"/> class.
		/// </summary>
		/// <param name="manager">Callback to the owning HotKeyManager.</param>
		public SlimLaunchHotKeyHandlerProvider(HotKeyManager manager)
			: base(manager)
		{
			// Nothing to do here.
		}

		#region Overriden HotKeyHandlerProvider Methods

		/// <summary>
		/// Gets whether or not the Provider supports adding HotKeys interactively.
		/// Determines enable of Add button on general Options page.
		/// False if Provider cannot add.
		/// </summary>
		public override bool CanAddNewHotKeys
		{
			// True enables the Add button on the general Options page for this provider.
			get { return true; }
		}

		/// <summary>
		/// Description for the functionality of this Provider.
		/// </summary>
		public override string Description
		{
			get { return Messages.ProviderDescription; }
		}

		/// <summary>
		/// Icon for this Provider.
		/// </summary>
		public override Icon Icon
		{
			get
			{
				if (mg_icon == null)
				{
					try
					{
						// Loaded once and shared; a failed load leaves it null and is tried again
						// on each later call.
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
			// Lower than the slimLAUNCHthis provider's value, so this one starts first.
			get { return 10; }
		}

		/// <summary>
		/// Verb for this Provider.
		/// </summary>
		public override string Verb
		{
			get { return "slimLAUNCH"; }
		}

		/// <summary>
		/// Creates the instance of this Provider's HotKeyHandler.
		/// </summary>
		/// <returns>HotKeyHandler instance.</returns>
		public override HotKeyHandler CreateInstance()
		{
			return new SlimLaunchHotKeyHandler(this);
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
			// Searches all descendants, not only direct children, and uses the first match.
			XmlNode node = parentNode.SelectSingleNode(".//FirstLaunchCommandOnly");

			// A missing element or text that is not a Boolean leaves the current setting
			// unchanged, so older or hand-edited configuration still loads.
			if (node != null)
			{
				bool val = false;

				if (Boolean.TryParse(node.InnerText, out val))
				{
					LaunchableItem.FirstLaunchCommandOnly = val;
				}
			}

			return true;
		}

		/// <summary>
		/// Saves global configuration for this Provider.
		/// </summary>
		/// <param name="writer">XmlWriter instance.</param>
		public override void SaveConfiguration(XmlWriter writer)
		{
			// Written with bool.ToString, which gives "True" or "False"; Boolean.TryParse accepts
			// these regardless of case, so LoadConfiguration reads it back.
			writer.WriteElementString("FirstLaunchCommandOnly", LaunchableItem.FirstLaunchCommandOnly.ToString());
		}

		/// <summary>
		/// Runs the setup/options dialog for this Provider.
		/// </summary>
		/// <param name="showHelp">Whether or not to show initial help.</param>
		/// <returns>True if configuration updated.</returns>
		public override bool Setup(bool showHelp)
		{
			// Setup has no options dialog; it only shows the first-time help when asked.
			if (showHelp)
			{
				ShowFirstTimeUse();
			}

			// Reports a configuration update exactly when the help was shown.
			return showHelp;
		}

		/// <summary>
		/// Releases resources held by this Provider.
		/// </summary>
		/// <param name="disposing">True if resources should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			// The finally block makes sure the base class is disposed even if cleanup is later
			// added to the try block and throws.
			try
			{
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

		internal ILaunchableItemProvider GetLaunchableItemProvider(string providerName)
		{
			// The lookup rule matches the slimLAUNCHthis provider: the first case-insensitive Name
			// match wins, with null when nothing matches.
			foreach (HotKeyHandlerProvider provider in Manager.GetProviders(typeof(ILaunchableItemProvider)))
			{
				ILaunchableItemProvider itemProvider = provider as ILaunchableItemProvider;

				Trace.Assert(
					itemProvider != null,
					"[A] SlimLaunchHotKeyHandlerProvider.GetLaunchableItemProvider: Item provider does not implement ILaunchableItemProvider.");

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
		/// <param name="subject">Context (hash code or verb) for help.</param>
		/// <returns>True if Provider handled request and other help should not be shown.</returns>
		public bool ShowHelp(string subject)
		{
			// Context is an individual launchable item hot key, so ignore those.
			return string.IsNullOrEmpty(subject) && ShowGettingStarted();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Shows the getting started help.
		/// </summary>
		/// <returns>True if a callback handled this.</returns>
		private bool ShowGettingStarted()
		{
			using (HtmlForm form = new HtmlForm(Manager))
			{
				form.ShowDialog(
					Messages.HelpGettingStartedTitle,
					Messages.HelpGettingStartedBody,
					System.Windows.Forms.DialogResult.OK);
			}

			return true;
		}

		/// <summary>
		/// Shows the first time use help.
		/// </summary>
		/// <returns>True if a callback handled this.</returns>
		private bool ShowFirstTimeUse()
		{
			using (HtmlForm form = new HtmlForm(Manager))
			{
				form.ShowDialog(
					Messages.HelpFirstTimeUseTitle,
					Messages.HelpFirstTimeUseBody,
					System.Windows.Forms.DialogResult.OK);
			}

			return true;
		}

		#endregion

		private static Icon mg_icon;
	}
}
