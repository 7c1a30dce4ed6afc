using System;
using System.Drawing;
using System.Windows.Forms;
using AlneNex.Win32;

namespace AlneNex.SlimKeys
{
	/// <summary>
	/// Captures the key and modifiers of a hot key; the Windows key is kept as Keys.LWin.
	/// </summary>
	internal class HotKeyEditForm : BaseGradientForm
	{
		GlobalHotKeyManager m_manager;
		Label m_promptLabel;
		TextBox m_keyText;
		SlimKeysButton m_okButton;
		SlimKeysButton m_cancelButton;
		Keys m_key;
		Keys m_modifiers;

		public HotKeyEditForm(GlobalHotKeyManager manager, HotKeyHandler handler)
		{
			m_manager = manager;
			this.Text = handler.Provider.Verb + " - "
				+ (string.IsNullOrEmpty(handler.CustomDescription) ? handler.Description : handler.CustomDescription);
			this.AllowResize = false;
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ShowInTaskbar = false;
			this.ClientSize = new Size(360, 150);
			this.KeyPreview = true;

			m_promptLabel = new Label();
			m_promptLabel.BackColor = Color.Transparent;
			m_promptLabel.Location = new Point(14, 42);
			m_promptLabel.Size = new Size(330, 18);
			m_promptLabel.Text = "Press the new hot key:";

			m_keyText = new TextBox();
			m_keyText.Location = new Point(14, 64);
			m_keyText.Size = new Size(330, 22);
			m_keyText.ReadOnly = true;
			m_keyText.TabIndex = 0;

			this.Controls.Add(m_promptLabel);
			this.Controls.Add(m_keyText);
			m_okButton = AddButton(DialogResult.OK, 178);
			m_cancelButton = AddButton(DialogResult.Cancel, 264);
			this.AcceptButton = m_okButton;
			this.CancelButton = m_cancelButton;
		}

		SlimKeysButton AddButton(DialogResult result, int left)
		{
			SlimKeysButton button = new SlimKeysButton();
			button.DialogResult = result;
			button.Location = new Point(left, 108);
			button.Size = new Size(80, 26);
			button.Text = result.ToString();
			button.TabIndex = this.Controls.Count;
			this.Controls.Add(button);
			return button;
		}

		public Keys Key
		{
			get { return m_key; }
			set { m_key = value; UpdateText(); }
		}

		public Keys Modifiers
		{
			get { return m_modifiers; }
			set { m_modifiers = value; UpdateText(); }
		}

		protected override void OnLoad(EventArgs e)
		{
			m_manager.UpdateColors(this);
			base.OnLoad(e);
		}

		/// <summary>
		/// Plain Enter, Escape and Tab keep their dialog meaning; any other key with the
		/// modifiers held becomes the hot key.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			Keys code = e.KeyCode;
			if (code != Keys.ShiftKey && code != Keys.ControlKey && code != Keys.Menu && code != Keys.LWin && code != Keys.RWin
				&& !(e.Modifiers == Keys.None && !WindowsKeyDown
					&& (code == Keys.Enter || code == Keys.Escape || code == Keys.Tab)))
			{
				m_key = code;
				m_modifiers = e.Modifiers | (WindowsKeyDown ? Keys.LWin : Keys.None);
				UpdateText();
				e.Handled = e.SuppressKeyPress = true;
			}
			base.OnKeyDown(e);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Modified Enter, Escape and Tab are captured as hot keys by OnKeyDown.
			if ((keyData & Keys.Modifiers) != Keys.None || WindowsKeyDown)
				return false;
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Key events carry no Windows key modifier, so its state is asked for.
		/// </summary>
		static bool WindowsKeyDown
		{
			get { return User32.GetKeyState((int)Keys.LWin) < 0 || User32.GetKeyState((int)Keys.RWin) < 0; }
		}

		void UpdateText()
		{
			m_keyText.Text = m_key == Keys.None ? string.Empty : new GlobalHotKey(m_manager, m_key, m_modifiers).ToString();
			m_okButton.Enabled = m_key != Keys.None;
		}
	}
}
