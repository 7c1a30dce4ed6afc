using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// Lays out the small dialogs of this plug-in that have no designer layout: rows of a label
	/// above its control, under the caption, then OK and Cancel at the bottom right.
	/// </summary>
	internal static class DialogLayout
	{
		public const int Width = 380;
		public const int FirstTop = 36;

		public static void Prepare(BaseGradientForm form, string title)
		{
			form.Text = title;
			form.FormBorderStyle = FormBorderStyle.None;
			form.AllowResize = false;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
			form.StartPosition = FormStartPosition.CenterScreen;
		}

		public static Label AddLabel(Form form, string text, ref int top)
		{
			Label label = new Label();
			label.Text = text;
			label.BackColor = Color.Transparent;
			label.UseMnemonic = false;
			label.AutoSize = false;
			label.Bounds = new Rectangle(12, top, Width - 24, 16);
			form.Controls.Add(label);
			top += 18;
			return label;
		}

		public static Label AddField(Form form, string text, Control input, ref int top)
		{
			Label label = AddLabel(form, text, ref top);
			input.Location = new Point(12, top);
			input.Width = Width - 24;
			form.Controls.Add(input);
			top += input.Height + 8;
			return label;
		}

		public static SlimKeysButton AddButton(Form form, string text, Point location)
		{
			SlimKeysButton button = new SlimKeysButton();
			button.Text = text;
			button.Bounds = new Rectangle(location, new Size(80, 26));
			button.PressedBackColor = SystemColors.ButtonHighlight;
			form.Controls.Add(button);
			return button;
		}

		/// <summary>
		/// Adds OK and Cancel below top and sizes the form to end under them.
		/// </summary>
		public static SlimKeysButton AddButtons(Form form, int top)
		{
			SlimKeysButton okButton = AddButton(form, "OK", new Point(Width - 184, top + 4));
			okButton.DialogResult = DialogResult.OK;
			SlimKeysButton cancelButton = AddButton(form, "Cancel", new Point(Width - 96, top + 4));
			cancelButton.DialogResult = DialogResult.Cancel;
			form.AcceptButton = okButton;
			form.CancelButton = cancelButton;
			form.ClientSize = new Size(Width, top + 42);
			return okButton;
		}
	}
}
