/*
 * Edits the program settings: the start, tray icon and tracing options on the slimKEYS provider,
 * and the UI language, eleven colours and window opacity on the manager. CancelChanges copies the
 * current values into the controls and into m_colors, a buffer edited by the colour combo, the
 * colour button and the theme combo. The constructor calls CancelChanges so the editor opens
 * showing the stored values. ApplyChanges writes the controls and the buffer back, then recolours
 * the hosting form. Colours are read and written by reflection, so each entry of s_colorNames must
 * exist as a property on HotKeyManager, a Set method on GlobalHotKeyManager and a field on
 * ColorTheme.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
	/// <summary>
	/// Edits the program settings of the slimKEYS provider and its manager; nothing changes
	/// until ApplyChanges.
	/// </summary>
	internal class OpenSlimKeysHotKeyHandlerPropertyEditor : UserControl
	{
		/// <summary>
		/// This order sets the index shared by m_colors and the colour combo items.
		/// </summary>
		static readonly string[] s_colorNames = new string[] {
			"PrimaryBackColor", "PrimaryGradientBackColor", "PrimaryForeColor",
			"AlternateBackColor", "AlternateGradientBackColor", "AlternateForeColor",
			"ControlBackColor", "ControlForeColor",
			"CaptionBackColor", "CaptionGradientBackColor", "CaptionForeColor" };

		OpenSlimKeysHotKeyHandler m_handler;
		CheckBox m_startOnLoginCheck;
		CheckBox m_startMinimizedCheck;
		CheckBox m_hideTrayIconCheck;
		CheckBox m_tracingCheck;
		ComboBox m_languageCombo;
		ComboBox m_themeCombo;
		ComboBox m_colorCombo;
		Button m_colorButton;
		NumericUpDown m_opacityUpDown;
		/// <summary>
		/// Working copy of the colours, in s_colorNames order; nothing reaches the manager before
		/// ApplyChanges.
		/// </summary>
		Color[] m_colors = new Color[s_colorNames.Length];

		public OpenSlimKeysHotKeyHandlerPropertyEditor(OpenSlimKeysHotKeyHandler handler)
		{
			m_handler = handler;
			this.Size = new Size(640, 110);
			this.BackColor = Color.Transparent;

			m_startOnLoginCheck = AddCheckBox("Start slimKEYS when I log on", 0);
			m_startMinimizedCheck = AddCheckBox("Start minimized", 1);
			m_hideTrayIconCheck = AddCheckBox("Hide the tray icon", 2);
			m_tracingCheck = AddCheckBox("Tracing (slimKEYS.log)", 3);

			m_languageCombo = AddComboBox("Language:", 0);
			m_languageCombo.FormattingEnabled = true;
			foreach (CultureInfo culture in GlobalHotKeyManager.SupportedCultures)
				m_languageCombo.Items.Add(culture);
			// The items stay CultureInfo objects so ApplyChanges can use them directly; only their
			// display name is shown.
			m_languageCombo.Format += delegate(object sender, ListControlConvertEventArgs e) { e.Value = ((CultureInfo)e.ListItem).DisplayName; };

			m_themeCombo = AddComboBox("Colour theme:", 1);
			m_themeCombo.Items.Add(ColorTheme.WindowsTheme);
			m_themeCombo.SelectedIndexChanged += new EventHandler(ThemeCombo_SelectedIndexChanged);

			m_colorCombo = AddComboBox("Colour:", 2);
			m_colorCombo.Items.AddRange(s_colorNames);
			m_colorCombo.Width = 190;
			// Math.Max guards against index -1 when the selection is cleared.
			m_colorCombo.SelectedIndexChanged += delegate { m_colorButton.BackColor = m_colors[Math.Max(0, m_colorCombo.SelectedIndex)]; };
			m_colorButton = new Button();
			// Places the button just right of the colour combo, at the same height.
			m_colorButton.Location = new Point(m_colorCombo.Right + 6, m_colorCombo.Top);
			m_colorButton.Size = new Size(40, m_colorCombo.Height);
			m_colorButton.FlatStyle = FlatStyle.Flat;
			m_colorButton.Click += new EventHandler(ColorButton_Click);
			this.Controls.Add(m_colorButton);

			Label opacityLabel = new Label();
			// 3 * 25 puts opacity on the fourth row of the 25 pixel grid used by AddCheckBox and
			// AddComboBox.
			opacityLabel.Location = new Point(260, 3 * 25 + 3);
			opacityLabel.AutoSize = true;
			opacityLabel.Text = "Window opacity (%):";
			this.Controls.Add(opacityLabel);
			m_opacityUpDown = new NumericUpDown();
			m_opacityUpDown.Location = new Point(390, 3 * 25);
			m_opacityUpDown.Width = 60;
			// Opacity is edited in percent, from 10 to 100.
			m_opacityUpDown.Minimum = 10;
			m_opacityUpDown.Maximum = 100;
			this.Controls.Add(m_opacityUpDown);

			CancelChanges();
		}

		/// <summary>
		/// Check boxes fill the left column, one per 25 pixel row.
		/// </summary>
		CheckBox AddCheckBox(string text, int row)
		{
			CheckBox check = new CheckBox();
			check.Location = new Point(0, row * 25);
			check.AutoSize = true;
			check.Text = text;
			this.Controls.Add(check);
			return check;
		}

		/// <summary>
		/// Each label sits at x 260, 3 pixels below its combo at x 390, with the same row spacing.
		/// </summary>
		ComboBox AddComboBox(string text, int row)
		{
			Label label = new Label();
			label.Location = new Point(260, row * 25 + 3);
			label.AutoSize = true;
			label.Text = text;
			this.Controls.Add(label);
			ComboBox combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.Location = new Point(390, row * 25);
			combo.Width = 226;
			this.Controls.Add(combo);
			return combo;
		}

		GlobalHotKeyManager Manager
		{
			get { return m_handler.MyProvider.GlobalManager; }
		}

		public void ApplyChanges()
		{
			OpenSlimKeysHotKeyHandlerProvider provider = m_handler.MyProvider;
			GlobalHotKeyManager manager = Manager;
			provider.StartOnLogin = m_startOnLoginCheck.Checked;
			provider.StartMinimized = m_startMinimizedCheck.Checked;
			provider.HideTrayIcon = m_hideTrayIconCheck.Checked;
			provider.Tracing = m_tracingCheck.Checked;
			// With no language selected, the thread culture stays as it is; otherwise the change
			// takes effect on the current thread at once.
			if (m_languageCombo.SelectedItem != null)
				Thread.CurrentThread.CurrentUICulture = (CultureInfo)m_languageCombo.SelectedItem;

			// Each colour has a Set<name> method on the manager.
			for (int i = 0; i < s_colorNames.Length; i++)
				typeof(GlobalHotKeyManager).GetMethod("Set" + s_colorNames[i]).Invoke(manager, new object[] { m_colors[i] });
			// A value of 80 percent becomes an opacity of 0.8.
			manager.SetWindowOpacity((float)m_opacityUpDown.Value / 100f);

			// The form is recoloured only when the editor is hosted in one.
			Form form = this.FindForm();
			if (form != null)
				manager.UpdateColors(form);
		}

		/// <summary>
		/// Shows the current settings again, dropping what was changed here.
		/// </summary>
		public void CancelChanges()
		{
			OpenSlimKeysHotKeyHandlerProvider provider = m_handler.MyProvider;
			GlobalHotKeyManager manager = Manager;
			m_startOnLoginCheck.Checked = provider.StartOnLogin;
			m_startMinimizedCheck.Checked = provider.StartMinimized;
			m_hideTrayIconCheck.Checked = provider.HideTrayIcon;
			m_tracingCheck.Checked = provider.Tracing;
			// If the current UI culture is not in the list, the combo is left with no selection.
			m_languageCombo.SelectedItem = Thread.CurrentThread.CurrentUICulture;
			// No theme is shown as chosen, and the colours below come from the manager rather than
			// from a theme.
			m_themeCombo.SelectedIndex = -1;
			for (int i = 0; i < s_colorNames.Length; i++)
				m_colors[i] = (Color)typeof(HotKeyManager).GetProperty(s_colorNames[i]).GetValue(manager, null);
			ShowColor();
			// Opacity is truncated to a whole percent and clamped to the range; 0.955 shows 95 and
			// 0.05 shows 10.
			m_opacityUpDown.Value = Math.Max(m_opacityUpDown.Minimum, Math.Min(m_opacityUpDown.Maximum, (decimal)(int)(manager.WindowOpacity * 100)));
		}

		void ShowColor()
		{
			// Falls back to the first colour when nothing is selected, which also keeps the index
			// in ColorButton_Click valid.
			if (m_colorCombo.SelectedIndex < 0)
				m_colorCombo.SelectedIndex = 0;
			m_colorButton.BackColor = m_colors[m_colorCombo.SelectedIndex];
		}

		void ThemeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Choosing a theme only fills the buffer; the manager changes only in ApplyChanges.
			ColorTheme theme = m_themeCombo.SelectedItem as ColorTheme;
			if (theme != null)
			{
				// The theme's fields carry the same names as the manager's colours.
				for (int i = 0; i < s_colorNames.Length; i++)
					m_colors[i] = (Color)typeof(ColorTheme).GetField(s_colorNames[i]).GetValue(theme);
				ShowColor();
			}
		}

		void ColorButton_Click(object sender, EventArgs e)
		{
			using (ColorDialog dialog = new ColorDialog())
			{
				// Edits the buffer entry for the selected colour and shows the result on the
				// button.
				dialog.Color = m_colors[m_colorCombo.SelectedIndex];
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					m_colors[m_colorCombo.SelectedIndex] = dialog.Color;
					m_colorButton.BackColor = dialog.Color;
				}
			}
		}
	}
}
