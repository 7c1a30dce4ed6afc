/*
 * A modal dialog for picking one hot key handler provider. ShowDialog fills a drop-down with the
 * providers' verbs, keeping only those that accept new hot keys unless every provider is
 * requested. It returns the chosen provider on OK and null otherwise. Changing the selection shows
 * that provider's description, and on load the dialog takes its colors from the shared
 * GlobalHotKeyManager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using AlneNex.SlimKeys.Utils;

namespace AlneNex.SlimKeys {
    public class SelectProviderForm : BaseGradientForm {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel HotKeyPropertyPanel;
        private System.Windows.Forms.Label ProviderLabel;
        private System.Windows.Forms.Label ProviderDescriptionLabel;
        private System.Windows.Forms.ComboBox ProvidersCombo;
        private SlimKeysButton cancelButton;
        private SlimKeysButton okButton;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(SelectProviderForm));
            this.HotKeyPropertyPanel = new System.Windows.Forms.Panel();
            this.ProviderDescriptionLabel = new System.Windows.Forms.Label();
            this.ProvidersCombo = new System.Windows.Forms.ComboBox();
            this.ProviderLabel = new System.Windows.Forms.Label();
            this.cancelButton = new SlimKeysButton();
            this.okButton = new SlimKeysButton();
            this.HotKeyPropertyPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // HotKeyPropertyPanel
            // 
            resources.ApplyResources(this.HotKeyPropertyPanel, "HotKeyPropertyPanel");
            this.HotKeyPropertyPanel.Controls.Add(this.ProviderDescriptionLabel);
            this.HotKeyPropertyPanel.Controls.Add(this.ProvidersCombo);
            this.HotKeyPropertyPanel.Controls.Add(this.ProviderLabel);
            this.HotKeyPropertyPanel.Name = "HotKeyPropertyPanel";
            // 
            // ProviderDescriptionLabel
            // 
            resources.ApplyResources(this.ProviderDescriptionLabel, "ProviderDescriptionLabel");
            this.ProviderDescriptionLabel.Name = "ProviderDescriptionLabel";
            // 
            // ProvidersCombo
            // 
            resources.ApplyResources(this.ProvidersCombo, "ProvidersCombo");
            this.ProvidersCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ProvidersCombo.FormattingEnabled = true;
            this.ProvidersCombo.Name = "ProvidersCombo";
            this.ProvidersCombo.SelectedIndexChanged += new System.EventHandler(this.ProvidersCombo_SelectedIndexChanged);
            // 
            // ProviderLabel
            // 
            resources.ApplyResources(this.ProviderLabel, "ProviderLabel");
            this.ProviderLabel.Name = "ProviderLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            // 
            // SelectProviderForm
            // 
            this.AcceptButton = this.okButton;
            this.AllowResize = false;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.CaptionFont = new System.Drawing.Font("Verdana", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.HotKeyPropertyPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectProviderForm";
            this.Load += new System.EventHandler(this.SelectProviderForm_Load);
            this.HotKeyPropertyPanel.ResumeLayout(false);
            this.HotKeyPropertyPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public SelectProviderForm() {
            InitializeComponent();
        } // SelectProviderForm

        /// <summary>
        /// Show the dialog.
        /// </summary>
        /// <param name="parentWindow">The owner window, or null to center the dialog on the screen.</param>
        /// <param name="providers">A collection of HotKeyHandlerProvider objects</param>
        /// <param name="allProviders">If true every provider will be shown in the combo box, even if 
        /// CanAddNewHotKeys is false.</param>
        /// <returns>The selected provider, or null if the dialog was cancelled.</returns>
        public HotKeyHandlerProvider ShowDialog(
            IWin32Window parentWindow,
            ICollection<HotKeyHandlerProvider> providers,
            bool allProviders) {

            this.ProvidersCombo.DisplayMember = "Text";
            this.ProvidersCombo.ValueMember = "Value";
            // Each item pairs a provider's Verb (the shown Text) with the provider itself (the
            // Value), matching the members set above.
            var items = new List<ComboBoxItem<HotKeyHandlerProvider>>();
            foreach (HotKeyHandlerProvider provider in providers) {
                if (allProviders || provider.CanAddNewHotKeys) {
                    items.Add(new ComboBoxItem<HotKeyHandlerProvider>(provider.Verb, provider));
                }
            }
            this.ProvidersCombo.DataSource = items;
            // An empty list leaves nothing selected, so OK then yields a null SelectedValue and
            // the method returns null.
            if (this.ProvidersCombo.Items.Count > 0) {
                this.ProvidersCombo.SelectedIndex = 0;
            }
            // With an owner, the start position stays as set by the resources.
            if (parentWindow == null) {
                this.StartPosition = FormStartPosition.CenterScreen;
            }
            // Calls Form.ShowDialog(IWin32Window); okButton and cancelButton carry DialogResult
            // values, so either one closes the dialog.
            if (this.ShowDialog(parentWindow) == DialogResult.OK) {
                return this.ProvidersCombo.SelectedValue as HotKeyHandlerProvider;
            }
            return null;
        }

        private void ProvidersCombo_SelectedIndexChanged(object sender, EventArgs e) {
            // SelectedValue can be null while the data source is being bound, which leaves the
            // last description in place.
            HotKeyHandlerProvider provider = this.ProvidersCombo.SelectedValue as HotKeyHandlerProvider;
            if (provider != null) {
                ProviderDescriptionLabel.Text = provider.Description;
            }
        }

        private void SelectProviderForm_Load(object sender, EventArgs e) {
            // Colors come from the static manager instance, not from an instance passed in.
            GlobalHotKeyManager.Instance.UpdateColors(this);

        }

        private void cancelButton_Click(object sender, EventArgs e) {

        }
    }
}
