/*
 * Collects the current password and a new password typed twice, then changes the main password of
 * a given store. ShowDialog(owner, store) puts the store's name and file in the labels, runs
 * validation, and shows the form modally. On OK it calls the store's ChangePassword, and an
 * exception is shown in a message box and reported as false. The TextChanged handler of each of
 * the three text boxes reruns UpdateState, which enables OK and hides the warning only while all
 * checks pass.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// Dialog that changes a store's main password after the current one is entered.
	/// </summary>
	internal class ChangeMainPasswordForm : BaseGradientForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Designer components are released only on an explicit Dispose, not when called from the
		/// finalizer.
		/// </summary>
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
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeMainPasswordForm));
        	this.cancelButton = new AlneNex.SlimKeys.SlimKeysButton();
        	this.okButton = new AlneNex.SlimKeys.SlimKeysButton();
        	this.warningLabel = new System.Windows.Forms.Label();
        	this.noticeLabel = new System.Windows.Forms.Label();
        	this.mainPasswordAgainTextBox = new System.Windows.Forms.TextBox();
        	this.label3 = new System.Windows.Forms.Label();
        	this.mainPasswordTextBox = new System.Windows.Forms.TextBox();
        	this.label2 = new System.Windows.Forms.Label();
        	this.label1 = new System.Windows.Forms.Label();
        	this.passwordStoreNameLabel = new System.Windows.Forms.Label();
        	this.passwordStoreLocationLabel = new System.Windows.Forms.Label();
        	this.label5 = new System.Windows.Forms.Label();
        	this.currentPasswordTextBox = new System.Windows.Forms.TextBox();
        	this.label4 = new System.Windows.Forms.Label();
        	this.SuspendLayout();
        	// 
        	// cancelButton
        	// 
        	resources.ApplyResources(this.cancelButton, "cancelButton");
        	this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        	this.cancelButton.Name = "cancelButton";
        	this.cancelButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
        	// 
        	// okButton
        	// 
        	resources.ApplyResources(this.okButton, "okButton");
        	this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        	this.okButton.Name = "okButton";
        	this.okButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
        	// 
        	// warningLabel
        	// 
        	resources.ApplyResources(this.warningLabel, "warningLabel");
        	this.warningLabel.BackColor = System.Drawing.Color.Transparent;
        	this.warningLabel.Name = "warningLabel";
        	// 
        	// noticeLabel
        	// 
        	resources.ApplyResources(this.noticeLabel, "noticeLabel");
        	this.noticeLabel.BackColor = System.Drawing.Color.Transparent;
        	this.noticeLabel.Name = "noticeLabel";
        	// 
        	// mainPasswordAgainTextBox
        	// 
        	resources.ApplyResources(this.mainPasswordAgainTextBox, "mainPasswordAgainTextBox");
        	this.mainPasswordAgainTextBox.Name = "mainPasswordAgainTextBox";
        	this.mainPasswordAgainTextBox.TextChanged += new System.EventHandler(this.mainPasswordAgainTextBox_TextChanged);
        	// 
        	// label3
        	// 
        	resources.ApplyResources(this.label3, "label3");
        	this.label3.BackColor = System.Drawing.Color.Transparent;
        	this.label3.Name = "label3";
        	// 
        	// mainPasswordTextBox
        	// 
        	resources.ApplyResources(this.mainPasswordTextBox, "mainPasswordTextBox");
        	this.mainPasswordTextBox.Name = "mainPasswordTextBox";
        	this.mainPasswordTextBox.TextChanged += new System.EventHandler(this.mainPasswordTextBox_TextChanged);
        	// 
        	// label2
        	// 
        	resources.ApplyResources(this.label2, "label2");
        	this.label2.BackColor = System.Drawing.Color.Transparent;
        	this.label2.Name = "label2";
        	// 
        	// label1
        	// 
        	resources.ApplyResources(this.label1, "label1");
        	this.label1.BackColor = System.Drawing.Color.Transparent;
        	this.label1.Name = "label1";
        	// 
        	// passwordStoreNameLabel
        	// 
        	this.passwordStoreNameLabel.BackColor = System.Drawing.Color.Transparent;
        	resources.ApplyResources(this.passwordStoreNameLabel, "passwordStoreNameLabel");
        	this.passwordStoreNameLabel.Name = "passwordStoreNameLabel";
        	// 
        	// passwordStoreLocationLabel
        	// 
        	this.passwordStoreLocationLabel.AutoEllipsis = true;
        	this.passwordStoreLocationLabel.BackColor = System.Drawing.Color.Transparent;
        	resources.ApplyResources(this.passwordStoreLocationLabel, "passwordStoreLocationLabel");
        	this.passwordStoreLocationLabel.Name = "passwordStoreLocationLabel";
        	this.passwordStoreLocationLabel.UseMnemonic = false;
        	// 
        	// label5
        	// 
        	resources.ApplyResources(this.label5, "label5");
        	this.label5.BackColor = System.Drawing.Color.Transparent;
        	this.label5.Name = "label5";
        	// 
        	// currentPasswordTextBox
        	// 
        	resources.ApplyResources(this.currentPasswordTextBox, "currentPasswordTextBox");
        	this.currentPasswordTextBox.Name = "currentPasswordTextBox";
        	this.currentPasswordTextBox.TextChanged += new System.EventHandler(this.currentPasswordTextBox_TextChanged);
        	// 
        	// label4
        	// 
        	resources.ApplyResources(this.label4, "label4");
        	this.label4.BackColor = System.Drawing.Color.Transparent;
        	this.label4.Name = "label4";
        	// 
        	// ChangeMainPasswordForm
        	// 
        	this.AcceptButton = this.okButton;
        	this.AllowResize = false;
        	resources.ApplyResources(this, "$this");
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        	this.CancelButton = this.cancelButton;
        	this.Controls.Add(this.currentPasswordTextBox);
        	this.Controls.Add(this.label4);
        	this.Controls.Add(this.passwordStoreLocationLabel);
        	this.Controls.Add(this.label5);
        	this.Controls.Add(this.passwordStoreNameLabel);
        	this.Controls.Add(this.label1);
        	this.Controls.Add(this.cancelButton);
        	this.Controls.Add(this.okButton);
        	this.Controls.Add(this.warningLabel);
        	this.Controls.Add(this.noticeLabel);
        	this.Controls.Add(this.mainPasswordAgainTextBox);
        	this.Controls.Add(this.label3);
        	this.Controls.Add(this.mainPasswordTextBox);
        	this.Controls.Add(this.label2);
        	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        	this.MaximizeBox = false;
        	this.MinimizeBox = false;
        	this.Name = "ChangeMainPasswordForm";
        	this.ResumeLayout(false);
        	this.PerformLayout();
		}
		#endregion

		private SlimKeysButton cancelButton;
		private SlimKeysButton okButton;
		private Label warningLabel;
		private Label noticeLabel;
		private TextBox mainPasswordAgainTextBox;
		private Label label3;
		private TextBox mainPasswordTextBox;
		private Label label2;
		private Label label1;
		private Label passwordStoreNameLabel;
		private Label passwordStoreLocationLabel;
		private Label label5;
		private TextBox currentPasswordTextBox;
		private Label label4;

		public ChangeMainPasswordForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returns true only when the user pressed OK and ChangePassword did not throw; Cancel or a
		/// failed change returns false. A null store throws before any label is set or the form is
		/// shown.
		/// </summary>
		public bool ShowDialog(IWin32Window owner, PasswordStore store)
		{
			if (store == null)
				throw new ArgumentNullException("store");

			passwordStoreNameLabel.Text = store.Name;
			passwordStoreLocationLabel.Text = store.Filename;
			// Called before the dialog is shown so OK starts disabled and the warning is visible.
			UpdateState();
			if (ShowDialog(owner) == DialogResult.OK)
			{
				try
				{
					// The repeat box can be passed because OK is enabled only when both
					// new-password boxes match. A failure, such as a wrong current password, is
					// shown and reported as false.
					store.ChangePassword(currentPasswordTextBox.Text, mainPasswordAgainTextBox.Text);
					return true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, Messages.ChangePasswordErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			return false;
		}

		private void currentPasswordTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		private void mainPasswordTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		private void mainPasswordAgainTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		/// <summary>
		/// Example: current "a", new "x", repeat "xy" reaches the third branch, so the mismatch
		/// warning shows and OK is disabled. Typing the repeat as "x" leaves valid true, enables OK
		/// and hides the warning.
		/// </summary>
		private void UpdateState()
		{
			bool valid = true;
			// The current password is checked first, so its warning hides any new-password
			// problem.
			if (this.currentPasswordTextBox.Text.Length == 0)
			{
				valid = false;
				this.warningLabel.Text = Messages.EmptyOldPassword;
			}
			else if (this.mainPasswordTextBox.Text.Length == 0)
			{
				valid = false;
				this.warningLabel.Text = Messages.EmptyNewPassword;
			}
			else if (this.mainPasswordTextBox.Text != this.mainPasswordAgainTextBox.Text)
			{
				valid = false;
				this.warningLabel.Text = Messages.MismatchedPasswords;
			}
			this.okButton.Enabled = valid;
			this.warningLabel.Visible = !valid;
		}
	}
}
