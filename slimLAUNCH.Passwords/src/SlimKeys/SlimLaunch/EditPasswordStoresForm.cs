/*
 * Shows a store's property editor, obtained from a SlimLaunchPasswordsProvider, inside a
 * borderless modal dialog, then hands the editor back to the provider to apply it on OK or cancel
 * it otherwise. ShowDialog(provider, storeName) restores the saved location and size, grows the
 * form to fit the editor, and shows it. While the form is visible, the Move and Resize handlers
 * write its position and size back to the provider. FormClosing decides whether a close counts as
 * acceptance or needs confirmation before changes are discarded. The provider field is set only by
 * that overload, so the handlers do nothing until it has run.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace AlneNex.SlimKeys.SlimLaunch
{
    class EditPasswordStoresForm : BaseGradientForm
    {
        #region Designer Fields

        private IContainer components;
        private Panel HostPanel;
        private SlimKeysButton okButton;
        private SlimKeysButton cancelButton;

        #endregion

        #region Private Fields

        /// <summary>
        /// Set by ShowDialog. It stores the window position and size and is asked for HasChanges
        /// when the form closes.
        /// </summary>
        private SlimLaunchPasswordsProvider m_provider;
        /// <summary>
        /// Copied from the editor. When true, closing without OK skips the discard prompt.
        /// </summary>
        private bool m_readOnly;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditPasswordStoresForm));
            this.HostPanel = new Panel();
            this.okButton = new SlimKeysButton();
            this.cancelButton = new SlimKeysButton();
            this.SuspendLayout();
            // 
            // HostPanel
            // 
            resources.ApplyResources(this.HostPanel, "HostPanel");
            this.HostPanel.Name = "HostPanel";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.PressedBackColor = SystemColors.ButtonHighlight;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.PressedBackColor = SystemColors.ButtonHighlight;
            // 
            // EditPasswordStoresForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.HostPanel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditPasswordStoresForm";
            this.Move += this.EditPasswordStoresForm_Move;
            this.FormClosing += this.EditPasswordStoresForm_FormClosing;
            this.Resize += this.EditPasswordStoresForm_Resize;
            this.ResumeLayout(false);
        }

        #endregion

        #region Constructors

        public EditPasswordStoresForm()
        {
            InitializeComponent();
        }

        #endregion

        #region Public And Protected Methods

        /// <summary>
        /// The try/finally makes sure the editor is always either applied or cancelled, even if
        /// sizing, hosting or showing throws. Because result starts as Cancel, any exception ends
        /// in CancelPropertyEditor.
        /// </summary>
        public void ShowDialog(SlimLaunchPasswordsProvider provider, String storeName)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            m_provider = provider;
            DialogResult result = DialogResult.Cancel;
            // The location is restored only when the saved value differs from the provider's
            // EmptyPoint marker. Failures are traced rather than thrown, so the dialog still
            // opens.
            if (provider.EditStoresLastLocation != SlimLaunchPasswordsProvider.EmptyPoint)
            {
                try
                {
                    StartPosition = FormStartPosition.Manual;
                    Location = provider.EditStoresLastLocation;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("[EX] EditPasswordStoresForm.ShowDialog:");
                    Trace.WriteLine(e.Message);
                }
            }
            // An empty saved size keeps the size set in the designer.
            if (!provider.EditStoresLastSize.IsEmpty)
            {
                try
                {
                    Size = provider.EditStoresLastSize;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("[EX] EditPasswordStoresForm.ShowDialog: Setting size threw an " +
                        "error.");
                    Trace.WriteLine(e.Message);
                }
            }
            SlimLaunchPasswordsEditor editor = provider.GetPropertyEditor(storeName);
            try
            {
                m_readOnly = editor.ReadOnly;
                // Size is a struct, so both dimensions are adjusted on a local copy and assigned
                // back once.
                Size size = Size;
                // Grows the form by however much the editor exceeds the panel's inner area, and
                // never shrinks it. For example, an editor 500 wide with a panel 400 wide and 20
                // of padding adds 120 to the width.
                int excess = editor.Width - HostPanel.Width + HostPanel.Padding.Size.Width;
                if (excess > 0)
                {
                    size.Width += excess;
                }
                excess = editor.Height - HostPanel.Height + HostPanel.Padding.Size.Height;
                if (excess > 0)
                {
                    size.Height += excess;
                }
                Size = size;
                // Fill makes the editor follow later resizes of the panel.
                editor.Dock = DockStyle.Fill;
                HostPanel.Controls.Add(editor);
                provider.Manager.UpdateColors(this);
                result = ShowDialog();
            }
            finally
            {
                if (result == DialogResult.OK)
                {
                    provider.ApplyPropertyEditor(editor);
                }
                else
                {
                    provider.CancelPropertyEditor(editor);
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                // Brings the dialog to the foreground each time it becomes visible.
                Activate();
            }
            base.OnVisibleChanged(e);
        }

        #endregion

        #region Event Handlers

        private void EditPasswordStoresForm_Move(Object sender, EventArgs e)
        {
            // The Visible check skips Move events raised while ShowDialog sets the location before
            // the form appears, so only positions the form actually shows at are saved.
            if (Visible && m_provider != null)
            {
                m_provider.EditStoresLastLocation = Location;
            }
        }

        private void EditPasswordStoresForm_Resize(Object sender, EventArgs e)
        {
            // As with Move, sizes applied during setup before the form is shown are not written
            // back.
            if (Visible && m_provider != null)
            {
                m_provider.EditStoresLastSize = Size;
            }
        }

        private void EditPasswordStoresForm_FormClosing(Object sender, FormClosingEventArgs e)
        {
            if (m_provider == null)
            {
                return;
            }
            // Closes forced by the owner, the application, shutdown or Task Manager are treated as
            // OK, so the finally block in ShowDialog applies the editor rather than dropping the
            // edits.
            switch (e.CloseReason)
            {
                case CloseReason.FormOwnerClosing:
                case CloseReason.ApplicationExitCall:
                case CloseReason.WindowsShutDown:
                case CloseReason.TaskManagerClosing:
                    DialogResult = DialogResult.OK;
                    break;
                case CloseReason.UserClosing:
                case CloseReason.None:
                    // For user and unspecified closes, a prompt appears only when the result is
                    // not OK, the editor is writable and the provider reports changes. Any answer
                    // other than Yes cancels the close and leaves the dialog open.
                    if (DialogResult != DialogResult.OK && !m_readOnly && m_provider.HasChanges &&
                        MessageBox.Show(this, Messages.DiscardModificationsQuestion,
                        Messages.DiscardModificationsTitle, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        e.Cancel = true;
                    }
                    break;
            }
        }

        #endregion
    }
}
