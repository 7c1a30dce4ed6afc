using System;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys;
using AlneNex.Utils;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// Handler that displays the form used to edit the password stores.
    /// </summary>
    internal class SlimLaunchPasswordsHandler :
        HotKeyHandler,
        IWindowsFormsEditor, IHelpProvider
    {
        /// <summary>
        /// Non-null only while the editor is open. It is read and written under m_lock, so a second
        /// hot key press brings the open form forward instead of opening another.
        /// </summary>
        private EditPasswordStoresForm m_editForm = null;
        /// <summary>
        /// Used to lock access to the editor form.
        /// </summary>
        private Object m_lock = new Object();

        /// <summary>
        /// Initializes a new instance of the SlimLaunchPasswordsHandler class.
        /// </summary>
        /// <param name="provider">The instance of the SlimLaunchPasswordsProvider class that describes this handler.</param>
        public SlimLaunchPasswordsHandler(
            SlimLaunchPasswordsProvider provider
            ) : base(provider)
        {
        }

        /// <summary>
        /// Gets a string that describes what this handler does.
        /// </summary>
        public override string Description
        {
            get
            {
                return Messages.HandlerDescription;
            }
        }

        /// <summary>
        /// Gets the provider of this handler as a SlimLaunchPasswordsProvider.
        /// </summary>
        public SlimLaunchPasswordsProvider MyProvider
        {
            get
            {
                return Provider as SlimLaunchPasswordsProvider;
            }
        }

        public override bool LoadConfiguration(XmlNode parentNode)
        {
            return base.LoadConfiguration(parentNode);
        }

        public override void SaveConfiguration(XmlWriter writer)
        {
            base.SaveConfiguration(writer);
        }

        /// <summary>
        /// Displays the password stores editor, or activates it if it is already displayed.
        /// </summary>
        /// <param name="sender">The object that sent this command.</param>
        /// <param name="args">Arguments for the command.</param>
        public override void OnHotKeyPressed(Object sender, HotKeyEventArgs args)
        {
            // If the form isn't already displayed, create it, else activate
            // the existing form.
            EditPasswordStoresForm editForm = null;
            // Only the press that creates the form shows it. Any other press just activates the
            // form already on screen.
            lock (m_lock)
            {
                if (m_editForm == null)
                {
                    editForm = m_editForm = new EditPasswordStoresForm();
                }
                else
                {
                    m_editForm.Activate();
                }
            }
            // ShowDialog runs outside the lock because it blocks until the form closes. Holding
            // the lock would stall every later press until then.
            if (editForm != null)
            {
                // The finally block clears the field even if ShowDialog throws. Otherwise every
                // later press would keep trying to activate a form that is gone.
                try
                {
                    editForm.ShowDialog(MyProvider, String.Empty);
                }
                finally
                {
                    // The field is cleared before Dispose, so a later press creates a new form and
                    // never calls Activate on a disposed one.
                    lock (m_lock)
                    {
                        m_editForm = null;
                    }
                    editForm.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets a control that is used to edit the provider's properties.
        /// </summary>
        /// <returns>A control, or null if no control is available.</returns>
        public Control GetPropertyEditor()
        {
            return MyProvider.GetPropertyEditor(String.Empty);
        }

        /// <summary>
        /// Applies changes from a property editor to the object whose properties the editor is editing.
        /// </summary>
        /// <param name="propertyEditor">The control being edited.</param>
        public void ApplyPropertyEditor(Control propertyEditor)
        {
            // Any control that isn't a SlimLaunchPasswordsEditor reaches the provider as null.
            MyProvider.ApplyPropertyEditor(propertyEditor as SlimLaunchPasswordsEditor);
        }

        /// <summary>
        /// Handles any user interface work that is required to cancel editing a handler's property editor.
        /// </summary>
        /// <param name="propertyEditor">The control being edited.</param>
        public void CancelPropertyEditor(Control propertyEditor)
        {
            MyProvider.CancelPropertyEditor(propertyEditor as SlimLaunchPasswordsEditor);
        }

        /// <summary>
        /// Performs any user interface work that is required to show help for the current condition.
        /// </summary>
        /// <param name="context">An application-defined value that identifies the context in which help 
        /// should be displayed.</param>
        /// <returns>True if the request was handled, false otherwise.</returns>
        public bool ShowHelp(String context)
        {
            return MyProvider.ShowHelp(context);
        }
    }
}
