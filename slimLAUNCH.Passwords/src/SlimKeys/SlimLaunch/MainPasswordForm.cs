using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// Asks for the main password of a password store before it is decrypted.
	/// </summary>
	internal class MainPasswordForm : BaseGradientForm
	{
		private Label m_promptLabel;
		private TextBox m_passwordTextBox = new TextBox() { Name = "PasswordTextBox" };

		public MainPasswordForm()
		{
			DialogLayout.Prepare(this, "Main Password");
			this.TopMost = true;
			int top = DialogLayout.FirstTop;
			m_passwordTextBox.UseSystemPasswordChar = true;
			m_promptLabel = DialogLayout.AddField(this, string.Empty, m_passwordTextBox, ref top);
			DialogLayout.AddButtons(this, top);
		}

		/// <summary>
		/// Returns OK with the password entered, protected; otherwise Cancel and null.
		/// </summary>
		public DialogResult ShowDialog(string storeName, out byte[] protectedPassword)
		{
			m_promptLabel.Text = string.Format("Main password of the password store \"{0}\":", storeName);
			SlimLaunchPasswordsProvider.GlobalInstance.Manager.UpdateColors(this);
			if (ShowDialog() == DialogResult.OK)
			{
				protectedPassword = PasswordStore.ProtectPassword(m_passwordTextBox.Text);
				return DialogResult.OK;
			}
			protectedPassword = null;
			return DialogResult.Cancel;
		}
	}
}
