/*
 * Registers the slimGRAB handler with a HotKeyManager and supplies its description, icon and help
 * pages. The constructor records the one instance in GlobalInstance, and Setup binds
 * Win+PrintScreen to a handler from CreateInstance and may show first-time help. Configuration
 * loading and saving store nothing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys;

namespace AlneNex.SlimKeys.SlimGrab
{
  public class SlimGrabHotKeyHandlerProvider : HotKeyHandlerProvider, IHelpProvider
  {
    #region .ctor

    public SlimGrabHotKeyHandlerProvider(HotKeyManager manager)
      : base(manager)
    {
      // A second construction trips the assertion and then overwrites GlobalInstance.
      Trace.Assert(GlobalInstance == null);
      GlobalInstance = this;
    }

    #endregion

    internal static SlimGrabHotKeyHandlerProvider GlobalInstance { get; private set; }

    #region ISlimHandlerProvider Implementation

    // Properties

    public override string Description
    {
      get { return Messages.HandlerDescription; }
    }

    public override int LoadPriority
    {
      get { return 40; }
    }

    public override string Verb
    {
      get { return "slimGRAB"; }
    }

    /// <summary>
    /// Shared by all instances and loaded on the first Icon access.
    /// </summary>
    static Icon mg_icon;

    public override Icon Icon
    {
      get
      {
        // If loading the embedded resource throws, the field stays null, so each later get retries
        // and may return null.
        if (mg_icon == null)
        {
          try
          {
            mg_icon = new Icon(typeof(SlimGrabHotKeyHandlerProvider), "slimGRAB.ico");
          }
          catch {} // Maybe a file is missing
        }
        return mg_icon;
      }
    }

    // Methods

    public override void Initialize() 
    {
    }

    public override bool Setup(bool showHelp)
    {
      SlimGrabHotKeyHandler slimHandler = CreateInstance() as SlimGrabHotKeyHandler;

      // The default binding is the left Windows key plus Print Screen.
      Keys keyCode = Keys.PrintScreen;
      Keys modifers = Keys.LWin;

      Manager.AddHotKey(Manager.CreateHotKey(keyCode, modifers), slimHandler, true);

      if (showHelp)
        ShowFirstTimeUse();

      // The result reports whether the first-time help dialog was shown.
      return showHelp;
    }

    public override HotKeyHandler CreateInstance()
    {
      return new SlimGrabHotKeyHandler(this);
    }

    public override bool LoadConfiguration(XmlNode parentNode)
    {
      // Any node is accepted without being read, since the provider keeps no settings.
      return true;
    }

    public override void SaveConfiguration(XmlWriter writer)
    {
    }

    #endregion

    #region IHelpProvider Members

    public bool ShowHelp(string context)
    {
      // Only a null or empty context shows the getting-started page and returns true; any other
      // context returns false without showing anything.
      return String.IsNullOrEmpty(context) && ShowGettingStarted();
    }

    private bool ShowGettingStarted()
    {
      using (HtmlForm helpForm = new HtmlForm(Manager))
      {
        helpForm.ShowDialog(Messages.HelpGettingStartedTitle, Messages.HelpGettingStartedBody, new DialogResult[] { DialogResult.OK });
      }

      return true;
    }

    private bool ShowFirstTimeUse()
    {
      using (HtmlForm helpForm = new HtmlForm(Manager))
      {
        helpForm.ShowDialog(Messages.HelpFirstTimeTitle, Messages.HelpFirstTimeBody, new DialogResult[] { DialogResult.OK });
      }

      return true;
    }

    #endregion
  }

}
