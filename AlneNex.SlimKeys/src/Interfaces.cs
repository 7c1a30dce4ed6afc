using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
    public interface IHelpProvider
    {
        /// <summary>
        /// Shows the help page of the given context (null for the main page).
        /// </summary>
        bool ShowHelp(string context);
    }

    /// <summary>
    /// A handler whose settings are edited in the hot-keys window.
    /// </summary>
    public interface IWindowsFormsEditor
    {
        Control GetPropertyEditor();
        void ApplyPropertyEditor(Control propertyEditor);
        void CancelPropertyEditor(Control propertyEditor);
    }

    /// <summary>
    /// An object that creates its own editor control.
    /// </summary>
    public interface IWindowsFormsEditable
    {
        Control CreateEditor(bool mustUpdateLive);
        void ApplyEditor(Control editor);
        void CancelEditor(Control editor);
    }

    public delegate void NavigatingEventHandler(object sender, NavigatingEventArgs args);
}
