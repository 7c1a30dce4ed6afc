/*
 * Builds a password-entry dialog in code through DialogLayout and moves data between it and a
 * PasswordLaunchableItem. ShowDialog must run first: it stores the provider that the Simple and
 * Complex handlers use to generate passwords, and it fills the three combo boxes and the fields
 * from the item. Only on OK does it copy every field back, replacing the password only if its text
 * changed. The OK button is enabled only while the title is non-empty: ShowDialog sets this once,
 * and the title's TextChanged handler keeps it up to date.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// Edits the fields of one password entry; OK needs a title, since the entry's name is built
	/// from it.
	/// </summary>
	internal class EditPasswordForm : BaseGradientForm
	{
		private TextBox m_titleTextBox = new TextBox() { Name = "TitleTextBox" };
		private ComboBox m_categoryCombo = new ComboBox() { Name = "CategoryCombo" };
		private ComboBox m_userNameCombo = new ComboBox() { Name = "UserNameCombo" };
		private ComboBox m_emailCombo = new ComboBox() { Name = "EmailCombo" };
		private TextBox m_passwordTextBox = new TextBox() { Name = "PasswordTextBox" };
		private CheckBox m_showPasswordCheck = new CheckBox();
		private TextBox m_addressTextBox = new TextBox() { Name = "AddressTextBox" };
		private TextBox m_notesTextBox = new TextBox() { Name = "NotesTextBox" };
		private SlimKeysButton m_simpleButton;
		private SlimKeysButton m_complexButton;
		private SlimKeysButton m_okButton;
		private SlimLaunchPasswordsProvider m_provider;

		public EditPasswordForm()
		{
			DialogLayout.Prepare(this, "Password");
			int top = DialogLayout.FirstTop;
			DialogLayout.AddField(this, "Title:", m_titleTextBox, ref top);
			DialogLayout.AddField(this, "Category:", m_categoryCombo, ref top);
			DialogLayout.AddField(this, "User name:", m_userNameCombo, ref top);
			DialogLayout.AddField(this, "E-mail:", m_emailCombo, ref top);
			// AddField places the input 18 pixels below top, the height AddLabel adds, so this is
			// the y of the password box; the check box and the two generator buttons line up on
			// it.
			int passwordTop = top + 18;
			DialogLayout.AddField(this, "Password:", m_passwordTextBox, ref top);
			// Narrowed to leave room on its row: the box spans x 12 to 136, Show 142 to 202,
			// Simple 204 to 284 and Complex 288 to 368. That ends at the same right margin as the
			// full-width fields (380 - 12).
			m_passwordTextBox.Width = DialogLayout.Width - 256;
			m_passwordTextBox.UseSystemPasswordChar = true;
			m_showPasswordCheck.Text = "Show";
			m_showPasswordCheck.BackColor = Color.Transparent;
			m_showPasswordCheck.Bounds = new Rectangle(DialogLayout.Width - 238, passwordTop, 60, 22);
			m_showPasswordCheck.CheckedChanged += new EventHandler(ShowPasswordCheck_CheckedChanged);
			this.Controls.Add(m_showPasswordCheck);
			m_simpleButton = DialogLayout.AddButton(this, "Simple", new Point(DialogLayout.Width - 176, passwordTop - 2));
			m_simpleButton.Name = "SimpleButton";
			m_simpleButton.Click += new EventHandler(SimpleButton_Click);
			m_complexButton = DialogLayout.AddButton(this, "Complex", new Point(DialogLayout.Width - 92, passwordTop - 2));
			m_complexButton.Name = "ComplexButton";
			m_complexButton.Click += new EventHandler(ComplexButton_Click);
			DialogLayout.AddField(this, "Address:", m_addressTextBox, ref top);
			m_notesTextBox.Multiline = true;
			m_notesTextBox.AcceptsReturn = true;
			m_notesTextBox.ScrollBars = ScrollBars.Vertical;
			m_notesTextBox.Height = 60;
			DialogLayout.AddField(this, "Notes:", m_notesTextBox, ref top);
			m_okButton = DialogLayout.AddButtons(this, top);
			// Subscribed only after AddButtons, since the handler reads m_okButton, which is null
			// until then.
			m_titleTextBox.TextChanged += new EventHandler(TitleTextBox_TextChanged);
		}

		/// <summary>
		/// Writes the fields back to the item on OK. The password is changed only when it was
		/// edited, so the previous password is kept otherwise.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window owner, SlimLaunchPasswordsProvider provider, PasswordLaunchableItem item, ICollection<string> categories, ICollection<string> userNames, ICollection<string> emails)
		{
			m_provider = provider;
			FillCombo(m_categoryCombo, categories, item.Category);
			FillCombo(m_userNameCombo, userNames, item.UserName);
			FillCombo(m_emailCombo, emails, item.Email);
			m_titleTextBox.Text = item.Title;
			m_addressTextBox.Text = item.UrlAddress;
			m_notesTextBox.Text = item.Notes;
			item.FillPassword(m_passwordTextBox);
			// Captured after FillPassword so that, on OK, an unchanged text box keeps the stored
			// password instead of protecting it again.
			string oldPassword = m_passwordTextBox.Text;
			// Needed because assigning the title above raises no TextChanged when the text is
			// already equal, such as an empty title on a new form.
			m_okButton.Enabled = m_titleTextBox.Text.Length > 0;
			provider.Manager.UpdateColors(this);
			// Any result other than OK returns Cancel without touching the item.
			if (ShowDialog(owner) != DialogResult.OK)
				return DialogResult.Cancel;

			item.Title = m_titleTextBox.Text;
			// The combo boxes give their Text, so a value typed in that is not in the list is
			// saved too.
			item.Category = m_categoryCombo.Text;
			item.UserName = m_userNameCombo.Text;
			item.Email = m_emailCombo.Text;
			item.UrlAddress = m_addressTextBox.Text;
			item.Notes = m_notesTextBox.Text;
			if (m_passwordTextBox.Text != oldPassword)
				item.ChangePassword(PasswordStore.ProtectPassword(m_passwordTextBox.Text));
			return DialogResult.OK;
		}

		private static void FillCombo(ComboBox combo, ICollection<string> values, string text)
		{
			foreach (string value in values)
			{
				// Empty values are left out of the list; the current value is still shown through
				// Text.
				if (value.Length > 0)
					combo.Items.Add(value);
			}
			combo.Text = text;
		}

		private void TitleTextBox_TextChanged(object sender, EventArgs e)
		{
			m_okButton.Enabled = m_titleTextBox.Text.Length > 0;
		}

		private void ShowPasswordCheck_CheckedChanged(object sender, EventArgs e)
		{
			m_passwordTextBox.UseSystemPasswordChar = !m_showPasswordCheck.Checked;
		}

		private void SimpleButton_Click(object sender, EventArgs e)
		{
			m_passwordTextBox.Text = m_provider.SimplePasswordScheme.Generate();
		}

		private void ComplexButton_Click(object sender, EventArgs e)
		{
			m_passwordTextBox.Text = m_provider.ComplexPasswordScheme.Generate();
		}
	}
}
