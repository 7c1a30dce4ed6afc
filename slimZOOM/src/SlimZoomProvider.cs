/*
 * Plugs a zoom feature into the hotkey manager. Setup registers Win+A bound to a new
 * SlimZoomHandler and can show a first-time help dialog. The class also supplies the description,
 * icon, load priority and verb, and opens HTML help dialogs. Loading and saving configuration do
 * nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys;

namespace AlneNex.SlimKeys.SlimZoom
{
    public class SlimZoomProvider : HotKeyHandlerProvider, IHelpProvider
    {
        /// <summary>
        /// Shared by all instances and loaded lazily on first Icon access.
        /// </summary>
        private static Icon mg_icon;

        public SlimZoomProvider(HotKeyManager manager) :
            base(manager)
        {
        }

        #region HotKeyHandlerProvider Members

        public override string Description
        {
            get { return Messages.ProviderDescription; }
        }

        public override Icon Icon
        {
            get
            {
                if (SlimZoomProvider.mg_icon == null)
                {
                    // If loading the embedded resource fails, the error is swallowed, the field
                    // stays null and the next access tries again.
                    try { SlimZoomProvider.mg_icon = new Icon(typeof(SlimZoomProvider), "slimZOOM.ico"); }
                    catch { }
                }
                return SlimZoomProvider.mg_icon;
            }
        }

        public override int LoadPriority
        {
            get { return 80; }
        }

        public override string Verb
        {
            get { return "slimZOOM"; }
        }

        public override void Initialize()
        {
        }

        public override bool Setup(bool showHelp)
        {
            // Each Setup call binds Win+A to a freshly created handler.
            this.Manager.AddHotKey(this.Manager.CreateHotKey(Keys.A, Keys.LWin), this.CreateInstance(), true);

            if (showHelp)
                this.ShowFirstTimeUse();

            // True only when the first-time help dialog was shown.
            return showHelp;
        }

        public override HotKeyHandler CreateInstance()
        {
            return new SlimZoomHandler(this);
        }

        public override bool LoadConfiguration(XmlNode parentNode)
        {
            // Reads no settings and always reports success.
            return true;
        }

        public override void SaveConfiguration(XmlWriter writer)
        {
        }

        #endregion

        #region IHelpProvider Members

        public bool ShowHelp(string context)
        {
            // Only a null or empty context opens the getting-started dialog; any other context
            // returns false.
            return String.IsNullOrEmpty(context) ?
                  this.ShowGettingStarted()
                : false;
        }

        private bool ShowGettingStarted()
        {
            // The form is disposed once the modal dialog closes.
            using (HtmlForm form = new HtmlForm(this.Manager))
                form.ShowDialog(Messages.HelpGettingStartedTitle, Messages.HelpGettingStartedBody, DialogResult.OK);
            return true;
        }

        private bool ShowFirstTimeUse()
        {
            using (HtmlForm form = new HtmlForm(this.Manager))
                form.ShowDialog(Messages.HelpFirstTimeUseTitle, Messages.HelpFirstTimeUseBody, DialogResult.OK);
            return true;
        }

        #endregion
    }
}
