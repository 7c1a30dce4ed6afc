/*
 * Offers bookmark items and sources to the launcher, but cannot create hot-key handlers itself.
 * Setup therefore borrows the "slimLAUNCH" provider's handler and adds a new DeliciousSource to
 * it. Only one instance may exist: the constructor stores it in a static field, which items use
 * for alerts and the shared icon. A reference count around a single wait-notice form lets
 * overlapping work show the form once and hide it when the last caller finishes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimLaunch
{
	public class DeliciousProvider :
		HotKeyHandlerProvider, ILaunchableItemProvider, IHelpProvider, IDisposable
	{
		#region Section: Public Members

		public const string ProviderName = "slimLAUNCH.Delicious";

		public override bool CanAddNewHotKeys
		{
			get { return false; }
		}

		public override string Description
		{
			get { return Messages.ProviderDescription; }
		}

		public override Icon Icon
		{
			get { return ProviderIcon; }
		}

		public override int LoadPriority
		{
			get { return 14; }
		}

		public override string Verb
		{
			get { return ProviderName; }
		}

		public override HotKeyHandler CreateInstance()
		{
			throw new NotSupportedException(
				"This HotKeyHandlerProvider does not support creation of HotKeyHandlers.");
		}

		public override void Initialize()
		{
		}

		public override bool LoadConfiguration(XmlNode parentNode)
		{
			return true;
		}

		public override void SaveConfiguration(XmlWriter writer)
		{
		}

		/// <summary>
		/// With help, the first-time page is shown, and its "/add" link calls AddHotKey(true) so
		/// the user can choose the key. Without help, a hot key is added at once with the default
		/// key. The return value is simply showHelp.
		/// </summary>
		public override bool Setup(bool showHelp)
		{
			if (showHelp)
				this.ShowFirstTimeUse();
			else
				this.AddHotKey(false);

			return showHelp;
		}

		#endregion

		#region Section: Internal Members

		internal static DeliciousProvider GlobalInstance
		{
			get { return s_globalInstance; }
		}

		internal static Icon ProviderIcon
		{
			get { return s_icon; }
		}

		internal void DisplayWaitNotice()
		{
			// The count lets overlapping calls share one form. Two Display calls take it to 1
			// (shown) and then 2; two Hide calls take it to 1 and then 0 (hidden). Every Display
			// needs a matching Hide.
			if (Interlocked.Increment(ref m_waitNoticeCount) == 1)
				m_waitNoticeForm.Show();
		}

		internal void HideWaitNotice()
		{
			if (Interlocked.Decrement(ref m_waitNoticeCount) == 0)
				m_waitNoticeForm.Hide();
		}

		#endregion

		#region Section: Constructor, Fields, and Finalizer

		static Icon s_icon;
		static DeliciousProvider s_globalInstance;

		int m_waitNoticeCount;
		WaitNoticeForm m_waitNoticeForm;

		public DeliciousProvider(HotKeyManager manager)
			: base(manager)
		{
			// The static field is set once and never cleared, so a second construction in the same
			// process throws.
			if (s_globalInstance != null)
			{
				throw new NotSupportedException(
					"Only one instance of each provider should be created.");
			}
			else
				s_globalInstance = this;

			try
			{
				// The icon is loaded from an embedded resource. On failure it stays null, and
				// DeliciousItem.DrawIcon skips drawing in that case.
				s_icon = new Icon(
					typeof(DeliciousProvider),
					"slimLAUNCH.Delicious.ico");
			}
			catch (Exception except)
			{
				Trace.WriteLine(
					"[EX] DeliciousProvider.ctor: Error loading icon.");
				Trace.WriteLine(except.Message);
			}

			m_waitNoticeForm = new WaitNoticeForm(Manager);
		}

		#endregion

		#region Section: ILaunchableItemProvider Members

		string ILaunchableItemProvider.Description
		{
			get { return Messages.ProviderDescription; }
		}

		Icon ILaunchableItemProvider.Icon
		{
			get { return ProviderIcon; }
		}

		string ILaunchableItemProvider.Name
		{
			get { return DeliciousProvider.ProviderName; }
		}

		LaunchableItem ILaunchableItemProvider.CreateItem()
		{
			return new DeliciousItem();
		}

		ILaunchableItemSource ILaunchableItemProvider.CreateSource()
		{
			return new DeliciousSource(this);
		}

		#endregion

		#region Section: IHelpProvider Members

		public bool ShowHelp(string context)
		{
			// Only a null or empty context is handled, by showing the getting-started page; any
			// other context returns false.
			return (String.IsNullOrEmpty(context)) ? ShowGettingStarted() : false;
		}

		public bool ShowGettingStarted()
		{
			using (HtmlForm form = new HtmlForm(Manager))
			{
				form.ShowDialog(
					Messages.HelpGettingStartedTitle,
					Messages.HelpGettingStartedBody,
					DialogResult.OK);
			}

			return true;
		}

		public bool ShowFirstTimeUse()
		{
			using (HtmlForm form = new HtmlForm(Manager))
			{
				form.Navigating += HtmlForm_Navigating;
				form.ShowDialog(
					Messages.HelpFirstTimeUseTitle,
					Messages.HelpFirstTimeUseBody,
					DialogResult.OK);
				// The handler is unhooked after the modal dialog closes and before the using block
				// disposes the form.
				form.Navigating -= HtmlForm_Navigating;
			}

			return true;
		}

		void HtmlForm_Navigating(object sender, NavigatingEventArgs args)
		{
			// The check is a case-insensitive match on the path alone, so any link with the path
			// "/add" starts the add flow while the dialog is open.
			if (String.Compare(args.Uri.AbsolutePath, "/add", true) == 0)
				AddHotKey(true);
		}

		#endregion

		#region Section: Private Methods

		/// <summary>
		/// The user edits a new source first. If the edit is cancelled, or the "slimLAUNCH"
		/// provider is not found, the source is disposed and nothing is added.
		/// </summary>
		private void AddHotKey(bool editHotKey)
		{
			try
			{
				ILaunchableItemSource source = new DeliciousSource(this);
				if (source.Edit(Manager))
				{
					HotKeyHandlerProvider provider =
						Manager.FindProvider("slimLAUNCH");
					if (provider == null)
					{
						source.Dispose();
						return;
					}
					
					HotKeyHandler handler = provider.CreateInstance();
					ILaunchableItemSourceHandler launchHandler = handler as ILaunchableItemSourceHandler;
					launchHandler.Sources.Add(source);
					// Updating starts only after the source has been added to the handler's
					// sources.
					source.StartUpdate();

					// The default key is Win+Ctrl+D. When editHotKey is true the user may change
					// it, and cancelling disposes the handler instead of registering it.
					Keys key = Keys.D;
					Keys modifiers = Keys.LWin | Keys.Control;

					if (!editHotKey || Manager.EditHandler(ref key, ref modifiers, handler))
						Manager.AddHotKey(Manager.CreateHotKey(key, modifiers), handler, true);
					else
						handler.Dispose();
				}
				else
					source.Dispose();
			}
			catch (Exception except)
			{
				// Any failure in this flow is only traced, so Setup's caller sees no error.
				Trace.WriteLine("[EX] DeliciousProvider.Setup:");
				Trace.WriteLine(except.Message);
			}
		}

		#endregion
	}
}
