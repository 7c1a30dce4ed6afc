using System;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys;
using System.ComponentModel;
using System.Drawing;


namespace AlneNex.SlimKeys.SlimSize
{
    /// <summary>
    /// <para>
    /// Provides global hot key handlers to change the size and position of 
    /// the active window (or any window under the cursor) on the desktop. 
    /// </para>
    /// <para>
    /// If a window is changed <b>by this handler</b>, the handler can 
    /// remember the old size and position of the window and restore 
    /// it to that size later.
    /// </para>
    /// </summary>
    /// <remarks>
    /// Windows with the <see cref="Control.RightToLeft"/> property 
    /// set to <see cref="RightToLeft.Yes"/> always have a reversed horizontal 
    /// axis. This means <see cref="ContentAlignment.TopLeft"/> in fact is 
    /// the upper <b>right</b> corner. This reverse order is applied internally 
    /// by me.
    /// </remarks>
	public class SlimSizeHotKeyHandlerProvider : HotKeyHandlerProvider, IHelpProvider
	{
		/// <summary>
		/// Memorize the icon after it's loaded.
		/// </summary>
        private static Icon mg_icon = null;


        /// <summary>
        /// Create a new instance of the provider based on the given manager.
        /// </summary>
        /// <param name="manager">Our owner.</param>
		public SlimSizeHotKeyHandlerProvider( HotKeyManager manager ) : base(manager)
		{
		}

        /// <summary>
        /// The current description text
        /// </summary>
        public override string Description
        {
            get { return Messages.ProviderDescription; }
        }

        public override Icon Icon
        {
            get
            {
                // A failed load leaves mg_icon null, so the resource lookup is tried again on
                // every access and callers must cope with a null icon.
                if (mg_icon == null)
                {
                    try
                    {
                        // Any exception from the embedded resource lookup is swallowed by the
                        // empty catch below.
                        mg_icon = new Icon(typeof(SlimSizeHotKeyHandlerProvider), "slimSIZE.ico");
                    }
                    catch
                    {
                    }
                }
                return mg_icon;
            }
        }
	
        public override int LoadPriority
        {
            get
            {
                return 20;  // Besser spät als früh
            }
        }

        /// <summary>
        /// <para>
        /// Returns the verb <code>slimSIZE</code>.
        /// </para>
        /// <para>
        /// The verb is a unique identifier for a provider and will be used for 
        /// command description strings.
        /// </para>
        /// </summary>
		public override string Verb
		{
			get { return "slimSIZE"; }
		}

        /// <summary>
        /// Create a new (and functional) instance of the handler
        /// </summary>
        /// <returns>
        /// A new instance of <see cref="SlimSizeHotKeyHandler"/>.
        /// </returns>
        public override HotKeyHandler CreateInstance()
		{
			return new SlimSizeHotKeyHandler(this);
		}

        /// <summary>
        /// Called by the owner to initialize the provider. This method does nothing.
        /// </summary>
		public override void Initialize()
		{
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        /// <returns>True always.</returns>
		public override bool LoadConfiguration(System.Xml.XmlNode parentNode)
		{
            return true;
		}

        /// <summary>
        /// Does nothing.
        /// </summary>
        /// <param name="writer">writer</param>
		public override void SaveConfiguration(System.Xml.XmlWriter writer)
		{
		}

        /// <summary>
        /// <para>
        /// This method is called if no previous configuration could be loaded
        /// by <see cref="LoadConfiguration"/> or the older configuration is
        /// not supported by the current version.
        /// </para>
        /// <para>
        ///  It can be used to provide a default configuration or show a wizard.
        /// </para>
        /// </summary>
        /// <param name="showHelp">If true, the help form is shown.</param>
        /// <returns>
        /// True, if the setup was successful and false, if the setup was cancelled.
        /// </returns>
        public override bool Setup(bool showHelp)
		{
             // The three plain Windows-key numpad shortcuts differ only in ContentAlignment: left,
             // center and right.
             Manager.AddHotKey(Manager.CreateHotKey(Keys.NumPad4, Keys.LWin), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, true, ContentAlignment.MiddleLeft, 0, 0, -1, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, true, FormWindowState.Normal), true);
             Manager.AddHotKey(Manager.CreateHotKey(Keys.NumPad5, Keys.LWin), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, true, ContentAlignment.MiddleCenter, 0, 0, -1, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, true, FormWindowState.Normal), true);
             Manager.AddHotKey(Manager.CreateHotKey(Keys.NumPad6, Keys.LWin), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, true, ContentAlignment.MiddleRight, 0, 0, -1, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, true, FormWindowState.Normal), true);

            // Ctrl+Numpad 4 and 6 use Units.Percent with 50 for the first size value and 0 for the
            // second, and differ only in their alignment.
            Manager.AddHotKey(Manager.CreateHotKey(Keys.NumPad4, Keys.LWin | Keys.Control), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Percent, true, ContentAlignment.MiddleLeft, 0, 0, -1, ChangeMode.SetToSpecific, 50, ChangeMode.SetToSpecific, 00, false, true, FormWindowState.Normal), true);
            Manager.AddHotKey(Manager.CreateHotKey(Keys.NumPad6, Keys.LWin | Keys.Control), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Percent, true, ContentAlignment.MiddleRight, 0, 0, -1, ChangeMode.SetToSpecific, 50, ChangeMode.SetToSpecific, 00, false, true, FormWindowState.Normal), true);

            // The four corner shortcuts use 50 and 50 in percent, and differ only in
            // ContentAlignment.
            Manager.AddHotKey(Manager.CreateHotKey(Keys.NumPad1, Keys.LWin | Keys.Control), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Percent, true, ContentAlignment.BottomLeft, 0, 0, -1, ChangeMode.SetToSpecific, 50, ChangeMode.SetToSpecific, 50, false, true, FormWindowState.Normal), true);
            Manager.AddHotKey(Manager.CreateHotKey(Keys.NumPad3, Keys.LWin | Keys.Control), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Percent, true, ContentAlignment.BottomRight, 0, 0, -1, ChangeMode.SetToSpecific, 50, ChangeMode.SetToSpecific, 50, false, true, FormWindowState.Normal), true);
            Manager.AddHotKey(Manager.CreateHotKey(Keys.NumPad7, Keys.LWin | Keys.Control), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Percent, true, ContentAlignment.TopLeft, 0, 0, -1, ChangeMode.SetToSpecific, 50, ChangeMode.SetToSpecific, 50, false, true, FormWindowState.Normal), true);
            Manager.AddHotKey(Manager.CreateHotKey(Keys.NumPad9, Keys.LWin | Keys.Control), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Percent, true, ContentAlignment.TopRight, 0, 0, -1, ChangeMode.SetToSpecific, 50, ChangeMode.SetToSpecific, 50, false, true, FormWindowState.Normal), true);

            // This centering shortcut uses Units.Pixels with both size values set to 0, unlike the
            // percent-based shortcuts around it.
            Manager.AddHotKey(Manager.CreateHotKey(Keys.NumPad5, Keys.LWin | Keys.Control), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, true, ContentAlignment.MiddleCenter, 0, 0, -1, ChangeMode.SetToSpecific, 00, ChangeMode.SetToSpecific, 00, false, true, FormWindowState.Normal), true);

            // Add and Subtract take the longer constructor and differ only in WindowOrder,
            // AlwaysOnTop against NotAlwaysOnTop.
            Manager.AddHotKey(Manager.CreateHotKey(Keys.Add, Keys.LWin), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, false, ContentAlignment.BottomLeft, 0, 0, -2, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, false, FormWindowState.Normal, false, 255, true, WindowOrder.AlwaysOnTop), true);
            Manager.AddHotKey(Manager.CreateHotKey(Keys.Subtract, Keys.LWin), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, false, ContentAlignment.BottomLeft, 0, 0, -2, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, false, FormWindowState.Normal, false, 255, true, WindowOrder.NotAlwaysOnTop), true);


            HotKey hk = Manager.CreateHotKey(Keys.Up, Keys.LWin);
            HotKeyHandler hh = new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, false, ContentAlignment.MiddleCenter, 0, 0, -1, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, true, FormWindowState.Maximized);
            // If the Windows-key-plus-Up registration is refused, the same handler instance is
            // kept and offered again under Ctrl+Windows+Up, so this shortcut gets a second chance
            // instead of being dropped.
            if (!Manager.AddHotKey(hk, hh, true))
            {
                // The failed pair is removed first, so the handler is not left attached to the
                // refused key before it is reused for the new key.
                Manager.RemoveHotKey(hk, hh);
                hk = Manager.CreateHotKey(Keys.Up, Keys.LWin | Keys.Control);
                // The result of this second attempt is not checked, so if it also fails the
                // handler stays undisposed.
                Manager.AddHotKey(hk, hh, true);
            }

            hk = Manager.CreateHotKey(Keys.Down, Keys.LWin);
            hh = new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, false, ContentAlignment.MiddleCenter, 0, 0, -2, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, true, FormWindowState.Minimized);
            // Unlike the Up shortcut there is no fallback here; a refused registration simply
            // loses this shortcut.
            if (!Manager.AddHotKey(hk, hh, true))
            {
                Manager.RemoveHotKey(hk, hh);
                // The handler is disposed only after it has been removed from the manager, so the
                // manager never holds a disposed handler.
                hh.Dispose();
            }

            hk = Manager.CreateHotKey(Keys.Right, Keys.LWin);
            hh = new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, false, ContentAlignment.MiddleCenter, 0, 0, -1, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, true, FormWindowState.Normal);
            if (!Manager.AddHotKey(hk, hh, true))
            {
                // Same pattern as the Down shortcut: remove, then dispose, with no alternative key
                // tried.
                Manager.RemoveHotKey(hk, hh);
                hh.Dispose();
            }


            // Multiply and Divide differ only in the byte value, 255 against 64.
            Manager.AddHotKey(Manager.CreateHotKey(Keys.Multiply, Keys.LWin), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, false, ContentAlignment.BottomLeft, 0, 0, -2, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, false, FormWindowState.Normal, true, 255, false, WindowOrder.Normal), true);
            Manager.AddHotKey(Manager.CreateHotKey(Keys.Divide, Keys.LWin), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, false, ContentAlignment.BottomLeft, 0, 0, -2, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, false, FormWindowState.Normal, true, 64, false, WindowOrder.Normal), true);

            // PageUp and PageDown pass ChangeMode.Increment with +10 and -10 percent, so repeated
            // presses step the value up or down by 10 each time.
            Manager.AddHotKey(Manager.CreateHotKey(Keys.PageUp, Keys.LWin | Keys.Control), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Percent, false, ContentAlignment.MiddleCenter, 0, 0, -2, ChangeMode.Increment, 10, ChangeMode.Increment, 10, false, true, FormWindowState.Normal, false, 255, false, WindowOrder.Normal), true);
            Manager.AddHotKey(Manager.CreateHotKey(Keys.PageDown, Keys.LWin | Keys.Control), new SlimSizeHotKeyHandler(this, WindowSelection.ActiveWindow, String.Empty, Units.Percent, false, ContentAlignment.MiddleCenter, 0, 0, -2, ChangeMode.Increment, -10, ChangeMode.Increment, -10, false, true, FormWindowState.Normal, false, 255, false, WindowOrder.Normal), true);

            if (showHelp)
                this.ShowGettingStarted();
			// Setup is never cancelled: the default shortcuts are added whether or not help is shown.
			return true;
		}

        /// <summary>
        /// Releases the resources of the provider.
        /// </summary>
        /// <param name="disposing">dispose</param>
        protected override void Dispose(bool disposing)
        {
            // The empty try keeps base.Dispose in a finally, so it still runs if cleanup is later
            // added here and that cleanup throws.
            try
            {
            }
            finally
            {
                base.Dispose(disposing);
            }
        }


        public bool ShowHelp(string context)
        {
            // Only a null or empty context opens the getting-started page; any other context
            // returns false, meaning no help is offered for it.
            if (String.IsNullOrEmpty(context))
                return ShowGettingStarted();
            return false;
        }

        public bool ShowGettingStarted()
        {
            // The form is disposed as soon as the modal dialog closes, because ShowDialog blocks
            // until then.
            using (HtmlForm form = new HtmlForm(Manager))
                form.ShowDialog(Messages.HelpGettingStartedTitle, Messages.HelpGettingStartedBody, DialogResult.OK);
            // This always returns true once the dialog has closed, whatever button was used.
            return true;
        }
    }
}
