/*
 * Modal, borderless login dialog for a user name and password with a remember option.
 * ShowDialog(userName, hasPassword, rememberPassword) fills the controls, shows a mask in place of
 * a stored password, clears the edit flag and then runs the form modally; the caller reads the
 * entered values from the properties afterwards. Edits to the password box raise TextChanged,
 * which sets the flag that tells a typed password apart from the untouched mask.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimGrab
{
	/// <summary>
	/// Borderless, topmost login dialog. Read UserName, Password, PasswordChanged and
	/// RememberPassword after ShowDialog returns.
	/// </summary>
	public class CredentialsForm : BaseGradientForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox userNameTextBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.CheckBox rememberPasswordCheckBox;
		private SlimKeysButton cancelButton;
		private SlimKeysButton acceptButton;

		/// <summary>
		/// Clean up any resources being used.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CredentialsForm));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.userNameTextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.rememberPasswordCheckBox = new System.Windows.Forms.CheckBox();
			this.cancelButton = new AlneNex.SlimKeys.SlimKeysButton();
			this.acceptButton = new AlneNex.SlimKeys.SlimKeysButton();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Name = "label2";
			// 
			// userNameTextBox
			// 
			resources.ApplyResources(this.userNameTextBox, "userNameTextBox");
			this.userNameTextBox.Name = "userNameTextBox";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Name = "label3";
			// 
			// passwordTextBox
			// 
			resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
			// 
			// rememberPasswordCheckBox
			// 
			resources.ApplyResources(this.rememberPasswordCheckBox, "rememberPasswordCheckBox");
			this.rememberPasswordCheckBox.BackColor = System.Drawing.Color.Transparent;
			this.rememberPasswordCheckBox.Name = "rememberPasswordCheckBox";
			this.rememberPasswordCheckBox.UseVisualStyleBackColor = false;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			// 
			// acceptButton
			// 
			resources.ApplyResources(this.acceptButton, "acceptButton");
			this.acceptButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.acceptButton.Name = "acceptButton";
			this.acceptButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			// 
			// CredentialsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AcceptButton = this.acceptButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.acceptButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.rememberPasswordCheckBox);
			this.Controls.Add(this.passwordTextBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.userNameTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "CredentialsForm";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		public CredentialsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			SlimGrabHotKeyHandlerProvider.GlobalInstance.Manager.UpdateColors(this);
		}

		/// <summary>
		/// Returns the box text as is, so it holds the mask when a stored password was shown and
		/// left alone; check PasswordChanged first.
		/// </summary>
		public string Password
		{
			get
			{
				return this.passwordTextBox.Text;
			}
		}

		/// <summary>
		/// Becomes true on any password edit made after the three-argument ShowDialog has reset it.
		/// </summary>
		public bool PasswordChanged
		{
			get { return m_passwordChanged; }
		}
		private bool m_passwordChanged;

		public bool RememberPassword
		{
			get
			{
				return this.rememberPasswordCheckBox.Checked;
			}
		}

		public string UserName
		{
			get
			{
				return this.userNameTextBox.Text;
			}
		}

		public DialogResult ShowDialog(string userName, bool hasPassword, bool rememberPassword)
		{
			this.userNameTextBox.Text = userName;
			// A mask stands in for a stored password, so the real one is never loaded into the
			// box.
			this.passwordTextBox.Text = (hasPassword ? "**********" : string.Empty);
			this.rememberPasswordCheckBox.Checked = rememberPassword;
			// Setting Text above raises TextChanged, so the flag must be reset after it.
			m_passwordChanged = false;

			// OK comes from the accept button or Enter, and Cancel from the cancel button or
			// Escape, through AcceptButton, CancelButton and each button's DialogResult.
			return this.ShowDialog();
		}
		private void passwordTextBox_TextChanged(object sender, EventArgs e)
		{
			// Any edit counts, even retyping the same text.
			m_passwordChanged = true;
		}
	}
}
