/*
 * Registers a Win+V hot key whose handler reads text from the clipboard and types it into the
 * focused window as simulated keystrokes. The provider class supplies the description, icon and
 * verb, creates handler instances and registers the hot key in Setup, showing first-use help when
 * asked. The handler does the work on each press. It escapes SendKeys special characters, turns
 * line breaks into Enter, waits until the hot key and its modifier keys are released, and then
 * sends the result. A lock-guarded flag drops presses that arrive while an earlier press is still
 * being handled.
 */
namespace AlneNex.SlimKeys.SlimPaste
{
    using AlneNex.Win32;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Provider for the paste handler; it has no configuration of its own, so Initialize,
    /// LoadConfiguration and SaveConfiguration do nothing beyond reporting success.
    /// </summary>
    public class SlimPasteHotKeyHandlerProvider : HotKeyHandlerProvider, IHelpProvider
    {
        // Class Fields

        private static Icon mg_icon = null;

        // Constructors

        public SlimPasteHotKeyHandlerProvider (HotKeyManager manager)
            : base (manager)
        {

        }

        // Public Properties

        public override string Description
        {
            get
            {
                return Messages.HandlerDescription;
            }
        }

        public override Icon Icon
        {
            get
            {
                // The icon is cached in a static field shared by every provider instance. If
                // loading the embedded resource fails, the exception is swallowed and null is
                // returned, so the load is tried again on the next access.
                if (mg_icon == null)
                {
                    try
                    {
                        mg_icon = new Icon(typeof(SlimPasteHotKeyHandlerProvider), "slimPASTE.ico");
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
                return 60;
            }
        }

        public override string Verb
        {
            get
            {
                return "slimPASTE";
            }
        }

        // Public Methods

        public override void Initialize ()
        {
        }

        /// <summary>
        /// Creates one handler and binds it to Win+V through the manager. The return value simply
        /// echoes showHelp, so it is true only when the first-use dialog was shown.
        /// </summary>
        public override bool Setup (bool showHelp)
        {
            SlimPasteHotKeyHandler handler = CreateInstance() as SlimPasteHotKeyHandler;

            Keys key = Keys.V;
            Keys modifiers = Keys.LWin;

            Manager.AddHotKey(Manager.CreateHotKey(key, modifiers), handler, true);

            if (showHelp == true)
            {
                ShowFirstTimeUse();
            }
            return showHelp;
        }

        public override HotKeyHandler CreateInstance()
        {
            return new SlimPasteHotKeyHandler(this);
        }

        public override bool LoadConfiguration(XmlNode parentNode)
        {
            return true;
        }

        public override void SaveConfiguration(XmlWriter writer)
        {
        }

        public bool ShowHelp (string context)
        {
            // Only a null or empty context opens the getting-started dialog. Because &&
            // short-circuits, any other context returns false without showing anything.
            return String.IsNullOrEmpty(context) && ShowGettingStarted();
        }

        // Private Methods

        private bool ShowGettingStarted()
        {
            using (HtmlForm form = new HtmlForm(Manager))
            {
                form.ShowDialog(Messages.HelpGettingStartedTitle, Messages.HelpGettingStartedBody, DialogResult.OK);
            }
            return true;
        }

        private bool ShowFirstTimeUse()
        {
            using (HtmlForm form = new HtmlForm(Manager))
            {
                form.ShowDialog(Messages.HelpFirstTimeUseTitle, Messages.HelpFirstTimeUseBody, DialogResult.OK);
            }
            return true;
        }
    }

    /* ###################################################################################################################### */
    /* ###################################################################################################################### */
    /* ###################################################################################################################### */
    /* ###################################################################################################################### */
    /* ###################################################################################################################### */

    internal class SlimPasteHotKeyHandler : HotKeyHandler, IHelpProvider
    {
        // Instance Fields

        private bool m_processingKey = false;
        /// <summary>
        /// Guards m_processingKey, which is read and written from OnHotKeyPressed, so that the
        /// check and the set happen as one step.
        /// </summary>
        private object m_lock = new object();

        // Constructors

        public SlimPasteHotKeyHandler(SlimPasteHotKeyHandlerProvider provider)
            : base(provider)
        {
        }

        // Public Properties

        public override string Description
        {
            get
            {
                return Messages.HandlerDescription;
            }
        }

        public SlimPasteHotKeyHandlerProvider MyProvider
        {
            get
            {
                return Provider as SlimPasteHotKeyHandlerProvider;
            }
        }

        // Public Methods

        public override bool LoadConfiguration (XmlNode parentNode)
        {
            return base.LoadConfiguration(parentNode);
        }

        public override void SaveConfiguration (XmlWriter writer)
        {
            base.SaveConfiguration(writer);
        }

        public override void OnHotKeyPressed (object sender, HotKeyEventArgs args)
        {
            // Check-and-set under the lock means only one press can get past this point at a time.
            // A press that arrives while another is in progress returns at once and is dropped,
            // not queued.
            lock (m_lock)
            {
                if (m_processingKey == true)
                {
                    return;
                }
                m_processingKey = true;
            }

            try
            {
                // Get data from clipboard as text
                
                string text = String.Empty;
                // Unicode text is preferred, with plain text as the fallback. If the clipboard
                // holds neither, text stays empty and nothing is sent.
                if (Clipboard.ContainsText(TextDataFormat.UnicodeText))
                {
                    text = Clipboard.GetText(TextDataFormat.UnicodeText);
                }
                else if (Clipboard.ContainsText(TextDataFormat.Text))
                {
                    text = Clipboard.GetText(TextDataFormat.Text);
                }

                if (text.Length > 0)
                {
                    // Replace special characters with escape sequences and convert line breaks to Enter keystrokes

                    var sb = new System.Text.StringBuilder();
                    char prev = ' ';
                    foreach (char c in text)
                    {
                        // SendKeys gives these characters special meaning, and wrapping each one
                        // in braces makes it literal; for example, "50%" becomes "50{%}".
                        switch (c)
                        {
                            case '%':
                            case '(':
                            case ')':
                            case '+':
                            case '[':
                            case ']':
                            case '^':
                            case '{':
                            case '}':
                            case '~':
                                sb.Append('{');
                                sb.Append(c);
                                sb.Append('}');
                                break;
                             // "~" is the SendKeys code for Enter. A "\r\n" pair yields one Enter,
                             // because the "\n" is skipped when the previous character was "\r",
                             // while a lone "\r" or "\n" each yield one. For example, "a\r\nb\nc"
                             // becomes "a~b~c".
                             case '\r':
                                sb.Append('~');
                                break;
                            case '\n':
                                if (prev != '\r')
                                {
                                    sb.Append('~');
                                }
                                break;
                            default:
                                sb.Append(c);
                                break;
                        }
                        prev = c;
                    }

                    // Wait for keys to be released

                    List<Keys> keys = new List<Keys>();                    
                    // The list holds the hot key's own key plus the left, right and generic codes
                    // of each modifier in use. Keystrokes sent while these are still physically
                    // held would be read together with them, so sending waits until all are up.
                    keys.Add(args.HotKey.Key);

                    if ((args.HotKey.Modifiers & Keys.Shift) != 0)
                    {
                        keys.Add(Keys.LShiftKey);
                        keys.Add(Keys.RShiftKey);
                        keys.Add(Keys.ShiftKey);
                    }

                    if ((args.HotKey.Modifiers & Keys.Control) != 0)
                    {
                        keys.Add(Keys.LControlKey);
                        keys.Add(Keys.RControlKey);
                        keys.Add(Keys.ControlKey);
                    }

                    if ((args.HotKey.Modifiers & Keys.Alt) != 0)
                    {
                        keys.Add(Keys.LMenu);
                        keys.Add(Keys.RMenu);
                        keys.Add(Keys.Menu);
                    }

                    // There is no generic Windows-key code, so only the left and right keys are
                    // checked.
                    if ((args.HotKey.Modifiers & Keys.LWin) != 0)
                    {
                        keys.Add(Keys.LWin);
                        keys.Add(Keys.RWin);
                    }

                    bool success = true;
                    if (keys.Count > 0)
                    {
                        int timeout = 0;
                        do 
                        {
                            success = true;
                            foreach (Keys key in keys)
                            {
                                // The low bit of GetKeyState reports toggle state, such as Caps
                                // Lock being on. Masking with 0xfffe ignores that bit, so a
                                // toggled but released key does not count as held.
                                int result = User32.GetKeyState((int) key);
                                if ((result & 0xfffe) != 0)
                                {
                                    success = false;
                                    // The counter rises once for every key found still held, not
                                    // once per pass, so the total wait is at most 20 sleeps of 100
                                    // ms, about two seconds. On reaching 20, the alert is shown,
                                    // the foreach is left, and the loop condition ends the wait
                                    // with success false, so nothing is typed.
                                    if (++timeout >= 20)
                                    {
                                        Provider.Manager.DisplayAlert(Messages.TimeoutTitle, Messages.Timeout);
                                        break;
                                    }
                                    Thread.Sleep(100);
                                }
                            }
                        } while (success == false && timeout < 20);
                    }

                    // Send text

                    if (success == true)
                    {
                        try
                        {
                            // Exceptions thrown by SendKeys are reported in an alert rather than
                            // passed on to the caller.
                            SendKeys.Send(sb.ToString());
                        }
                        catch (Exception e)
                        {
                            Provider.Manager.DisplayAlert(Messages.PasteErrorTitle, e.Message);
                        }
                    }
                }
            }
            finally
            {
                // The flag is cleared in the finally block, so an exception or an early exit
                // cannot leave the handler ignoring every later press.
                lock (m_lock)
                {
                    m_processingKey = false;
                }
            }
        }

        public bool ShowHelp (string context)
        {
            // Help is delegated to the provider, so only a null or empty context shows the
            // getting-started dialog.
            return MyProvider.ShowHelp(context);
        }
    }
}
