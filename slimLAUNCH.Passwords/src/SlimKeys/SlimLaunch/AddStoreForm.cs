/*
 * A modal dialog that collects a new store's name, file path and main password (typed twice), and
 * returns the password only as the bytes produced by PasswordStore.ProtectPassword. Callers use
 * the ShowDialog overload, which records the names already taken, pre-fills the name, applies the
 * manager's colours and then shows the form. Each text box's change handler runs UpdateState,
 * which enables OK only when every check passes. After OK, the caller reads Filename and StoreName
 * from the properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	internal class AddStoreForm : BaseGradientForm
	{
		/// <summary>
		/// Names that UpdateState treats as taken. Null turns off the duplicate check, and matching
		/// uses the collection's own Contains.
		/// </summary>
		private ICollection<string> m_existingNames;

		public AddStoreForm()
		{
			InitializeComponent();
		}

		public string Filename
		{
			get { return this.FilenameTextBox.Text; }
		}

		public string StoreName
		{
			get { return this.StoreNameTextBox.Text; }
		}

		/// <summary>
		/// Throws if manager is null; existingNames may be null. A null parentWindow centres the
		/// form on screen. Any result other than OK returns Cancel and sets the out value to null.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window parentWindow, HotKeyManager manager, ICollection<string> existingNames, string storeName, out byte[] protectedPassword)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");

			m_existingNames = existingNames;
			StoreNameTextBox.Text = storeName;
			manager.UpdateColors(this);
			// The warning label takes the alternate colours so that it stands apart from the rest
			// of the form.
			this.WarningLabel.BackColor = manager.AlternateBackColor;
			this.WarningLabel.ForeColor = manager.AlternateForeColor;
			if (parentWindow == null)
				StartPosition = FormStartPosition.CenterScreen;
			if (ShowDialog(parentWindow) == DialogResult.OK)
			{
				protectedPassword = PasswordStore.ProtectPassword(MainPasswordTextBox.Text);
				return DialogResult.OK;
			}
			protectedPassword = null;
			return DialogResult.Cancel;
		}

		private void StoreNameTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		private void MainPasswordTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		private void MainPasswordAgainTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		/// <summary>
		/// The checks run in a fixed order and only the first failure is shown. For example, an
		/// empty name together with mismatched passwords shows only EmptyName. Once all checks
		/// pass, the warning is hidden and OK is enabled.
		/// </summary>
		private void UpdateState()
		{
			bool valid = true;
			if (StoreNameTextBox.Text.Length == 0)
			{
				valid = false;
				this.WarningLabel.Text = Messages.EmptyName;
			}
			else if (m_existingNames != null && m_existingNames.Contains(StoreNameTextBox.Text))
			{
				valid = false;
				this.WarningLabel.Text = Messages.NameInUse;
			}
			else if (this.FilenameTextBox.Text.Length == 0)
			{
				valid = false;
				this.WarningLabel.Text = Messages.EmptyFilename;
			}
			else if (MainPasswordTextBox.Text.Length == 0)
			{
				valid = false;
				this.WarningLabel.Text = Messages.EmptyPassword;
			}
			else if (MainPasswordTextBox.Text != MainPasswordAgainTextBox.Text)
			{
				valid = false;
				this.WarningLabel.Text = Messages.MismatchedPasswords;
			}
			this.okButton.Enabled = valid;
			this.WarningLabel.Visible = !valid;
		}

		private void FilenameTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		/// <summary>
		/// Seeds the save dialog with the current path. If GetDirectoryName throws on text that is
		/// not a valid path, the exception is ignored so the dialog still opens.
		/// </summary>
		private void BrowseFilenameButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (FilenameTextBox.Text.Length > 0)
				{
					BrowseFilenameDialog.FileName = FilenameTextBox.Text;
					BrowseFilenameDialog.InitialDirectory = System.IO.Path.GetDirectoryName(FilenameTextBox.Text);
				}
			}
			catch { }
			// The dialog does not prompt on overwrite, so an existing file can be chosen.
			// Assigning the text fires FilenameTextBox_TextChanged, which revalidates the form.
			if (BrowseFilenameDialog.ShowDialog(this) == DialogResult.OK)
			{
				FilenameTextBox.Text = BrowseFilenameDialog.FileName;
			}
		}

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
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddStoreForm));
        	this.label1 = new System.Windows.Forms.Label();
        	this.StoreNameTextBox = new System.Windows.Forms.TextBox();
        	this.label2 = new System.Windows.Forms.Label();
        	this.MainPasswordTextBox = new System.Windows.Forms.TextBox();
        	this.MainPasswordAgainTextBox = new System.Windows.Forms.TextBox();
        	this.label3 = new System.Windows.Forms.Label();
        	this.label4 = new System.Windows.Forms.Label();
        	this.FilenameTextBox = new System.Windows.Forms.TextBox();
        	this.NoticeLabel = new System.Windows.Forms.Label();
        	this.WarningLabel = new System.Windows.Forms.Label();
        	this.BrowseFilenameDialog = new System.Windows.Forms.SaveFileDialog();
        	this.okButton = new AlneNex.SlimKeys.SlimKeysButton();
        	this.cancelButton = new AlneNex.SlimKeys.SlimKeysButton();
        	this.BrowseFilenameButton = new AlneNex.SlimKeys.SlimKeysButton();
        	this.SuspendLayout();
        	// 
        	// label1
        	// 
        	resources.ApplyResources(this.label1, "label1");
        	this.label1.BackColor = System.Drawing.Color.Transparent;
        	this.label1.Name = "label1";
        	// 
        	// StoreNameTextBox
        	// 
        	resources.ApplyResources(this.StoreNameTextBox, "StoreNameTextBox");
        	this.StoreNameTextBox.Name = "StoreNameTextBox";
        	this.StoreNameTextBox.TextChanged += new System.EventHandler(this.StoreNameTextBox_TextChanged);
        	// 
        	// label2
        	// 
        	resources.ApplyResources(this.label2, "label2");
        	this.label2.BackColor = System.Drawing.Color.Transparent;
        	this.label2.Name = "label2";
        	// 
        	// MainPasswordTextBox
        	// 
        	resources.ApplyResources(this.MainPasswordTextBox, "MainPasswordTextBox");
        	this.MainPasswordTextBox.Name = "MainPasswordTextBox";
        	this.MainPasswordTextBox.TextChanged += new System.EventHandler(this.MainPasswordTextBox_TextChanged);
        	// 
        	// MainPasswordAgainTextBox
        	// 
        	resources.ApplyResources(this.MainPasswordAgainTextBox, "MainPasswordAgainTextBox");
        	this.MainPasswordAgainTextBox.Name = "MainPasswordAgainTextBox";
        	this.MainPasswordAgainTextBox.TextChanged += new System.EventHandler(this.MainPasswordAgainTextBox_TextChanged);
        	// 
        	// label3
        	// 
        	resources.ApplyResources(this.label3, "label3");
        	this.label3.BackColor = System.Drawing.Color.Transparent;
        	this.label3.Name = "label3";
        	// 
        	// label4
        	// 
        	resources.ApplyResources(this.label4, "label4");
        	this.label4.BackColor = System.Drawing.Color.Transparent;
        	this.label4.Name = "label4";
        	// 
        	// FilenameTextBox
        	// 
        	resources.ApplyResources(this.FilenameTextBox, "FilenameTextBox");
        	this.FilenameTextBox.Name = "FilenameTextBox";
        	this.FilenameTextBox.TextChanged += new System.EventHandler(this.FilenameTextBox_TextChanged);
        	// 
        	// NoticeLabel
        	// 
        	resources.ApplyResources(this.NoticeLabel, "NoticeLabel");
        	this.NoticeLabel.BackColor = System.Drawing.Color.Transparent;
        	this.NoticeLabel.Name = "NoticeLabel";
        	// 
        	// WarningLabel
        	// 
        	resources.ApplyResources(this.WarningLabel, "WarningLabel");
        	this.WarningLabel.BackColor = System.Drawing.Color.Transparent;
        	this.WarningLabel.Name = "WarningLabel";
        	// 
        	// BrowseFilenameDialog
        	// 
        	this.BrowseFilenameDialog.DefaultExt = "skps";
        	resources.ApplyResources(this.BrowseFilenameDialog, "BrowseFilenameDialog");
        	this.BrowseFilenameDialog.OverwritePrompt = false;
        	// 
        	// okButton
        	// 
        	resources.ApplyResources(this.okButton, "okButton");
        	this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        	this.okButton.Name = "okButton";
        	this.okButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
        	// 
        	// cancelButton
        	// 
        	resources.ApplyResources(this.cancelButton, "cancelButton");
        	this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        	this.cancelButton.Name = "cancelButton";
        	this.cancelButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
        	// 
        	// BrowseFilenameButton
        	// 
        	resources.ApplyResources(this.BrowseFilenameButton, "BrowseFilenameButton");
        	this.BrowseFilenameButton.Name = "BrowseFilenameButton";
        	this.BrowseFilenameButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
        	this.BrowseFilenameButton.Click += new System.EventHandler(this.BrowseFilenameButton_Click);
        	// 
        	// AddStoreForm
        	// 
        	this.AcceptButton = this.okButton;
        	this.AllowResize = false;
        	resources.ApplyResources(this, "$this");
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        	this.CancelButton = this.cancelButton;
        	this.Controls.Add(this.BrowseFilenameButton);
        	this.Controls.Add(this.cancelButton);
        	this.Controls.Add(this.okButton);
        	this.Controls.Add(this.WarningLabel);
        	this.Controls.Add(this.NoticeLabel);
        	this.Controls.Add(this.FilenameTextBox);
        	this.Controls.Add(this.label4);
        	this.Controls.Add(this.MainPasswordAgainTextBox);
        	this.Controls.Add(this.label3);
        	this.Controls.Add(this.MainPasswordTextBox);
        	this.Controls.Add(this.label2);
        	this.Controls.Add(this.StoreNameTextBox);
        	this.Controls.Add(this.label1);
        	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        	this.MaximizeBox = false;
        	this.MinimizeBox = false;
        	this.Name = "AddStoreForm";
        	this.ResumeLayout(false);
        	this.PerformLayout();
		}

		#endregion
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		private Label label1;
		private TextBox StoreNameTextBox;
		private Label label2;
		private TextBox MainPasswordTextBox;
		private TextBox MainPasswordAgainTextBox;
		private Label label3;
		private Label label4;
		private TextBox FilenameTextBox;
		private Label NoticeLabel;
		private Label WarningLabel;
		private SaveFileDialog BrowseFilenameDialog;
		private SlimKeysButton okButton;
		private SlimKeysButton cancelButton;
		private SlimKeysButton BrowseFilenameButton;
	}
}
