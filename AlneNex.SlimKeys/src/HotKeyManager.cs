using System;
using System.Drawing;
using System.Windows.Forms;
using System.Web;
using System.Xml.Serialization;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// This class defines and implements the API used to manage HotKeys registered
    /// by different classes.
    /// </summary>
    public abstract class HotKeyManager
    {
        /// <summary>
        /// The current primary background color
        /// </summary>
        public abstract Color PrimaryBackColor { get; }
        /// <summary>
        /// The current primary gradient background color
        /// </summary>
        public abstract Color PrimaryGradientBackColor { get; }
        /// <summary>
        /// The current primary foreground color
        /// </summary>
        public abstract Color PrimaryForeColor { get; }

        /// <summary>
        /// The current alternate background color
        /// </summary>
        public abstract Color AlternateBackColor { get; }
        /// <summary>
        /// The current alternate gradient background color
        /// </summary>
        public abstract Color AlternateGradientBackColor { get; }
        /// <summary>
        /// The current alternate foreground color
        /// </summary>
        public abstract Color AlternateForeColor { get; }

        /// <summary>
        /// The current title background color
        /// </summary>
        public abstract Color CaptionBackColor { get; }
        /// <summary>
        /// The current title gradient background color
        /// </summary>
        public abstract Color CaptionGradientBackColor { get; }
        /// <summary>
        /// The current title foreground color
        /// </summary>
        public abstract Color CaptionForeColor { get; }

        /// <summary>
        /// The current control backcolor
        /// </summary>
        public abstract Color ControlBackColor { get; }
        /// <summary>
        /// The current control forecolor
        /// </summary>
        public abstract Color ControlForeColor { get; }

        /// <summary>
        /// Current status of the license registration
        /// </summary>
        public abstract bool IsRegistered { get; }

        /// <summary>
        /// The default opacity to use whan fading in windows
        /// </summary>
        public abstract float WindowOpacity { get; }


        /// <summary>
        /// Create a registered HotKey structure with the provided key and modifiers
        /// </summary>
        /// <param name="key">The key value to create</param>
        /// <param name="modifiers">The modifiers to apply to the key</param>
        /// <returns>A HotKey structure that can be used to register a handler</returns>
		public abstract HotKey CreateHotKey(Keys key,Keys modifiers);

        /// <summary>
        /// Register a call back to be called when the specified hot key is pressed
        /// </summary>
        /// <param name="hotKey">The hot key that should be registered for the handler</param>
        /// <param name="handler">A call back delegate to be initiated when the hot key is pressed</param>
        /// <returns>True if the hot key was registered, otherwise, false</returns>
		public abstract bool AddHotKey(HotKey hotKey, HotKeyHandler handler);

        /// <summary>
        /// Register a call back to be called when the specified hot key is pressed
        /// </summary>
        /// <param name="hotKey">The hot key that should be registered for the handler</param>
        /// <param name="handler">A call back delegate to be initiated when the hot key is pressed</param>
        /// <returns>True if the hot key was registered, otherwise, false</returns>
        public abstract bool AddHotKey(HotKey hotKey, HotKeyHandler handler,bool silent);

        /// <summary>
        /// Unregister a previously registered hot key / handler pair
        /// </summary>
        /// <param name="hotKey">The hot key to be unregistered</param>
        /// <param name="handler">The call back delegate to be unregistered</param>
        public abstract void RemoveHotKey(HotKey hotKey, HotKeyHandler handler);


        /// <summary>
        /// Allows a call back delegate to edit the hot key settings in place
        /// </summary>
        /// <param name="key">The key value to edit</param>
        /// <param name="modifiers">The modifiers to apply to the key</param>
        /// <param name="handler">The call back delegate to call when editing key/modifier pair</param>
        /// <returns>True if the edit completed, otherwise, false</returns>
        public abstract bool EditHandler(ref Keys key, ref Keys modifiers, HotKeyHandler handler);

        /// <summary>
        /// Display a message alert on the system screen
        /// </summary>
        /// <param name="title">The title of the page to display</param>
        /// <param name="message">The message to display</param>
        public abstract void DisplayAlert(string title, string message);

        /// <summary>
        /// Get all the hot key provieders registered for the specified call back type
        /// </summary>
        /// <param name="type">The call back type for the providers that are requested</param>
        /// <returns>An array containing all the providers for the specified type</returns>
        public abstract HotKeyHandlerProvider[] GetProviders(Type type);

        /// <summary>
        /// Locate and return the provider that implements the specified verb
        /// </summary>
        /// <param name="verbName">The name of the verb to locate</param>
        /// <returns>An instance of the provider, er... provideing the specified verb</returns>
        public abstract HotKeyHandlerProvider FindProvider(String verbName);

        /// <summary>
        /// Normalize the path provided to use the "special" directories implementation
        /// described in the ShellFilePath class.
        /// </summary>
        /// <param name="filename">The file name to normalize</param>
        /// <returns>A string that describes the file name</returns>
        public abstract String MakeRelativePath(String filename);

        /// <summary>
        /// Expand the path provided into absolute from...
        /// </summary>
        /// <param name="filename">The "special" file name to expand</param>
        /// <returns>A pathname constructed by App, the ShellPath, etc.</returns>
        public abstract String MakeAbsolutePath(String filename);

        /// <summary>
        /// Update using the colors of the HotKeyManager to update the form provided
        /// </summary>
        /// <param name="form">The WinForm window to update with the colors manager on this class instance.</param>
        public virtual void UpdateColors(Form form)
        {
            // The "as" cast yields null instead of throwing when the form is not a
            // BaseGradientForm. A null form also yields null here. Either way the method does
            // nothing and raises no exception. Callers can therefore pass any Form, including
            // plain Windows Forms windows, without checking its type first.
            BaseGradientForm gradientForm = form as BaseGradientForm;
            // Only BaseGradientForm instances carry the trial flag, so every other form leaves
            // this method unchanged. In this base version no colour property is applied to any
            // form. Any colour work must come from an override.
            if (gradientForm != null)
            {
                // The trial flag is the inverse of the licence status, read at the moment of this
                // call. A registered copy sets DisplayTrial to false and an unregistered one sets
                // it to true. The flag is a snapshot and does not follow later changes to
                // IsRegistered. A form already shown keeps its old value until UpdateColors is
                // called on it again. Overrides that extend this method should call the base
                // version so the flag stays in step with the licence.
                gradientForm.DisplayTrial = !IsRegistered;
            }
        }
    }
}
