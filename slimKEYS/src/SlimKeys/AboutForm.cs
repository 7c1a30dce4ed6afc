/*
 * Shows a borderless, fixed-size about dialog whose controls are laid out from the form's
 * resources: a version line, labelled help, support and email links, and an OK button that closes
 * the dialog with DialogResult.OK and is also triggered by Enter. On Load it applies the shared
 * theme from GlobalHotKeyManager, then recolours the links and writes the version text. Each link
 * click passes a target to the shell through Process.Start. Launch errors are only written to
 * Trace.
 */
namespace AlneNex.SlimKeys {
    using System;
	using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    public class AboutForm : BaseGradientForm {

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label versionTitle;
        private System.Windows.Forms.Label VersionLabel;
		private System.Windows.Forms.Label supportTitle;
        private System.Windows.Forms.LinkLabel SupportLinkLabel;
		private System.Windows.Forms.Label copyrightLabel;
		private System.Windows.Forms.Label helpTitle;
        private System.Windows.Forms.LinkLabel HelpLinkLabel;
        private System.Windows.Forms.LinkLabel AlneNexLink;
        private SlimKeysButton okButton;
		private System.Windows.Forms.LinkLabel emailLinkLabel;
		private System.Windows.Forms.Label emailTitle;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it can be null here.
            if (disposing && components != null)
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
        private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
			this.versionTitle = new System.Windows.Forms.Label();
			this.VersionLabel = new System.Windows.Forms.Label();
			this.supportTitle = new System.Windows.Forms.Label();
			this.SupportLinkLabel = new System.Windows.Forms.LinkLabel();
			this.copyrightLabel = new System.Windows.Forms.Label();
			this.helpTitle = new System.Windows.Forms.Label();
			this.HelpLinkLabel = new System.Windows.Forms.LinkLabel();
			this.AlneNexLink = new System.Windows.Forms.LinkLabel();
			this.okButton = new SlimKeysButton();
			this.emailLinkLabel = new System.Windows.Forms.LinkLabel();
			this.emailTitle = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// versionTitle
			// 
			resources.ApplyResources(this.versionTitle, "versionTitle");
			this.versionTitle.BackColor = System.Drawing.Color.Transparent;
			this.versionTitle.Name = "versionTitle";
			// 
			// VersionLabel
			// 
			resources.ApplyResources(this.VersionLabel, "VersionLabel");
			this.VersionLabel.BackColor = System.Drawing.Color.Transparent;
			this.VersionLabel.Name = "VersionLabel";
			// 
			// supportTitle
			// 
			resources.ApplyResources(this.supportTitle, "supportTitle");
			this.supportTitle.BackColor = System.Drawing.Color.Transparent;
			this.supportTitle.Name = "supportTitle";
			// 
			// SupportLinkLabel
			// 
			resources.ApplyResources(this.SupportLinkLabel, "SupportLinkLabel");
			this.SupportLinkLabel.BackColor = System.Drawing.Color.Transparent;
			this.SupportLinkLabel.Name = "SupportLinkLabel";
			this.SupportLinkLabel.TabStop = true;
			this.SupportLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Generic_LinkClicked);
			// 
			// copyrightLabel
			// 
			resources.ApplyResources(this.copyrightLabel, "copyrightLabel");
			this.copyrightLabel.BackColor = System.Drawing.Color.Transparent;
			this.copyrightLabel.Name = "copyrightLabel";
			// 
			// helpTitle
			// 
			resources.ApplyResources(this.helpTitle, "helpTitle");
			this.helpTitle.BackColor = System.Drawing.Color.Transparent;
			this.helpTitle.Name = "helpTitle";
			// 
			// HelpLinkLabel
			// 
			resources.ApplyResources(this.HelpLinkLabel, "HelpLinkLabel");
			this.HelpLinkLabel.BackColor = System.Drawing.Color.Transparent;
			this.HelpLinkLabel.Name = "HelpLinkLabel";
			this.HelpLinkLabel.TabStop = true;
			this.HelpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Generic_LinkClicked);
			// 
			// AlneNexLink
			// 
			resources.ApplyResources(this.AlneNexLink, "AlneNexLink");
			this.AlneNexLink.BackColor = System.Drawing.Color.Transparent;
			this.AlneNexLink.Name = "AlneNexLink";
			this.AlneNexLink.TabStop = true;
			this.AlneNexLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.AlneNexLink_LinkClicked);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			// 
			// emailLinkLabel
			// 
			resources.ApplyResources(this.emailLinkLabel, "emailLinkLabel");
			this.emailLinkLabel.BackColor = System.Drawing.Color.Transparent;
			this.emailLinkLabel.Name = "emailLinkLabel";
			this.emailLinkLabel.TabStop = true;
			this.emailLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.emailLinkLabel_LinkClicked);
			// 
			// emailTitle
			// 
			resources.ApplyResources(this.emailTitle, "emailTitle");
			this.emailTitle.BackColor = System.Drawing.Color.Transparent;
			this.emailTitle.Name = "emailTitle";
			// 
			// AboutForm
			// 
			this.AcceptButton = this.okButton;
			this.AllowResize = false;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CaptionFont = new System.Drawing.Font("Verdana", 9.75F, ((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic)), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Controls.Add(this.emailLinkLabel);
			this.Controls.Add(this.emailTitle);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.AlneNexLink);
			this.Controls.Add(this.HelpLinkLabel);
			this.Controls.Add(this.helpTitle);
			this.Controls.Add(this.copyrightLabel);
			this.Controls.Add(this.SupportLinkLabel);
			this.Controls.Add(this.supportTitle);
			this.Controls.Add(this.VersionLabel);
			this.Controls.Add(this.versionTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.AboutForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

        /// <summary>
        /// InitializeComponent must run first because it creates every control that AboutForm_Load
        /// and the click handlers use.
        /// </summary>
        public AboutForm() {
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
		}
        #endregion

		private void AboutForm_Load(object sender, EventArgs e) {
            // Applies the shared theme to the whole form, so GlobalHotKeyManager.Instance must be
            // ready by the time the dialog loads.
            GlobalHotKeyManager.Instance.UpdateColors(this);
            // Set after UpdateColors so the links end up in the theme's primary fore colour.
            this.AlneNexLink.LinkColor = GlobalHotKeyManager.Instance.PrimaryForeColor;
            this.SupportLinkLabel.LinkColor = GlobalHotKeyManager.Instance.PrimaryForeColor;
            this.emailLinkLabel.LinkColor = GlobalHotKeyManager.Instance.PrimaryForeColor;
            this.HelpLinkLabel.LinkColor = GlobalHotKeyManager.Instance.PrimaryForeColor;

        	// Replaces any resource text, so the shown version comes only from VersionInfo.
        	this.VersionLabel.Text = VersionInfo.DynamicVersion;
		}

        private void AlneNexLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // A launch failure, such as no default handler, is only traced; the click never throws
            // and the dialog stays open.
            try {
                // The target comes only from Messages.AboutCompanyUrl, not from the label's text,
                // unlike the shared handler below.
                Process.Start(Messages.AboutCompanyUrl);
            }
            catch (Exception ex) {
                // Each handler writes an "[EX]" tag with its own name, then the exception message
                // on a second line; the stack trace is not recorded.
                Trace.WriteLine("[EX] AboutForm.AlneNexLink_LinkClicked:");
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Shared by every LinkLabel wired to it; each opens whatever it displays.
        /// </summary>
        private void Generic_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                // Determine which LinkLabel was clicked
                System.Windows.Forms.LinkLabel linkLabel = sender as System.Windows.Forms.LinkLabel;
                // A sender that is not a LinkLabel is skipped silently, so wiring this handler to
                // another control does nothing rather than throwing.
                if (linkLabel != null) {
                    // The label's own visible text goes straight to the shell, so the Support and
                    // Help texts in the resources must stay openable URLs; rewording them breaks
                    // the link.
                    Process.Start(linkLabel.Text);
                }
            }
            catch (Exception ex) {
                Trace.WriteLine("[EX] AboutForm.Generic_LinkClicked:");
                Trace.WriteLine(ex.Message);
            }
        }

        private void emailLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                // The target is a fixed mailto URI, so the system's default mail handler opens;
                // the label's displayed text plays no part.
                Process.Start("mailto:support@vendor.example");
            }
            catch (Exception ex) {
                Trace.WriteLine("[EX] AboutForm.emailLinkLabel_LinkClicked:");
                Trace.WriteLine(ex.Message);
            }
        }
	}

}
