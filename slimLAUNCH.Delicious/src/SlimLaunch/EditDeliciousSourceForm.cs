/*
 * A fixed-size dialog for a del.icio.us source's user name, password, item naming pattern and two
 * options. ShowDialog(DeliciousSource) copies the source's values into the controls, colours the
 * form through the provider's manager and shows it modally. Only an OK result writes the values
 * back to the source.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// Edits the account and options of a del.icio.us source. The password is written to the
	/// source only when one was typed, so a stored password is kept otherwise.
	/// </summary>
	internal class EditDeliciousSourceForm : BaseGradientForm
	{
		private TextBox UserNameTextBox = new TextBox();
		private TextBox PasswordTextBox = new TextBox();
		/// <summary>
		/// Shown only when the source reports a stored password.
		/// </summary>
		private Label PasswordStoredLabel = new Label();
		private ComboBox NamingPatternCombo = new ComboBox();
		private CheckBox RememberLaunchCommandsCheck = new CheckBox();
		private CheckBox CheckForUpdatesCheck = new CheckBox();
		private SlimKeysButton okButton = new SlimKeysButton();
		private SlimKeysButton cancelButton = new SlimKeysButton();

		public EditDeliciousSourceForm()
		{
			this.SuspendLayout();

			AddLabel("User name:", 40);
			this.UserNameTextBox.Bounds = new Rectangle(120, 40, 228, 20);
			this.UserNameTextBox.TabIndex = 0;

			AddLabel("Password:", 68);
			this.PasswordTextBox.Bounds = new Rectangle(120, 68, 228, 20);
			this.PasswordTextBox.UseSystemPasswordChar = true;
			this.PasswordTextBox.TabIndex = 1;

			this.PasswordStoredLabel.BackColor = Color.Transparent;
			this.PasswordStoredLabel.Bounds = new Rectangle(120, 90, 228, 16);
			this.PasswordStoredLabel.Text = "Stored; leave empty to keep it.";

			AddLabel("Item names:", 112);
			this.NamingPatternCombo.Bounds = new Rectangle(120, 112, 228, 21);
			// DropDown style lets the user type any pattern as well as pick a suggested one.
			this.NamingPatternCombo.DropDownStyle = ComboBoxStyle.DropDown;
			this.NamingPatternCombo.Items.AddRange(DeliciousSource.SuggestedNamingPatterns);
			this.NamingPatternCombo.TabIndex = 2;

			this.RememberLaunchCommandsCheck.BackColor = Color.Transparent;
			this.RememberLaunchCommandsCheck.Bounds = new Rectangle(12, 144, 336, 20);
			this.RememberLaunchCommandsCheck.Text = "Remember launch commands";
			this.RememberLaunchCommandsCheck.TabIndex = 3;

			this.CheckForUpdatesCheck.BackColor = Color.Transparent;
			this.CheckForUpdatesCheck.Bounds = new Rectangle(12, 168, 336, 20);
			this.CheckForUpdatesCheck.Text = "Check for updates when slimLAUNCH opens";
			this.CheckForUpdatesCheck.TabIndex = 4;

			this.okButton.Bounds = new Rectangle(176, 200, 80, 26);
			this.okButton.Text = "OK";
			// OK and Cancel close the dialog through their DialogResult values.
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.TabIndex = 5;

			this.cancelButton.Bounds = new Rectangle(268, 200, 80, 26);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.TabIndex = 6;

			// Enter acts as OK and Escape as Cancel.
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(360, 252);
			this.Controls.AddRange(new Control[] {
				this.UserNameTextBox, this.PasswordTextBox, this.PasswordStoredLabel, this.NamingPatternCombo,
				this.RememberLaunchCommandsCheck, this.CheckForUpdatesCheck, this.okButton, this.cancelButton });
			this.FormBorderStyle = FormBorderStyle.None;
			this.AllowResize = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditDeliciousSourceForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "del.icio.us bookmarks";
			this.ResumeLayout(false);
		}

		private void AddLabel(string text, int top)
		{
			Label label = new Label();
			label.BackColor = Color.Transparent;
			// Labels sit 3 pixels below the top of their field so the text lines up with it.
			label.Bounds = new Rectangle(12, top + 3, 104, 16);
			label.Text = text;
			this.Controls.Add(label);
		}

		/// <summary>
		/// Shows the source's settings and, on OK, writes them back to it.
		/// </summary>
		public DialogResult ShowDialog(DeliciousSource source)
		{
			// The password box is not filled from the source; only the label shows that a password
			// is stored.
			this.UserNameTextBox.Text = source.UserName;
			this.PasswordStoredLabel.Visible = source.HasPassword;
			this.NamingPatternCombo.Text = source.NamingPattern;
			this.RememberLaunchCommandsCheck.Checked = source.RememberLaunchCommands;
			this.CheckForUpdatesCheck.Checked = source.CheckForUpdates;
			// The form takes its colours from the del.icio.us provider's manager before it is
			// shown.
			DeliciousProvider.GlobalInstance.Manager.UpdateColors(this);

			DialogResult result = ShowDialog();
			if (result == DialogResult.OK)
			{
				source.UserName = this.UserNameTextBox.Text;
				if (this.PasswordTextBox.Text.Length > 0)
					source.SetPassword(this.PasswordTextBox.Text);
				// The combo's text is saved as typed, including a pattern that is not among the
				// suggestions.
				source.NamingPattern = this.NamingPatternCombo.Text;
				source.RememberLaunchCommands = this.RememberLaunchCommandsCheck.Checked;
				source.CheckForUpdates = this.CheckForUpdatesCheck.Checked;
			}
			return result;
		}
	}
}
