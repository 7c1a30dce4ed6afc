/*
 * Builds four fixed-position controls over one WebQuerySearchEntry and writes each edit straight
 * into that entry from the change handlers, so the entry always matches the boxes and this control
 * has no apply step of its own. The replacing-character box is enabled only while space
 * replacement is checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimSearch
{
	/// <summary>
	/// Edits the query pattern and the space replacement of a <see cref="WebQuerySearchEntry"/>.
	/// Changes are written to the entry as they are typed.
	/// </summary>
	internal class WebQuerySearchEntryEditor : UserControl
	{
		/// <summary>
		/// The entry itself is edited, not a copy made here; the caller decides which entry is
		/// passed in.
		/// </summary>
		private WebQuerySearchEntry m_entry;
		private Label queryPatternLabel;
		private TextBox queryPatternTextBox;
		private CheckBox replaceSpacesCheck;
		private TextBox replacingCharTextBox;

		public WebQuerySearchEntryEditor(WebQuerySearchEntry entry)
		{
			// A null entry is rejected before any control is built.
			if (entry == null)
				throw new ArgumentNullException("entry");
			this.m_entry = entry;

			this.queryPatternLabel = new Label();
			this.queryPatternLabel.Text = "Query pattern ({keywords} is replaced):";
			this.queryPatternLabel.Location = new Point(3, 3);
			this.queryPatternLabel.Size = new Size(294, 16);

			this.queryPatternTextBox = new TextBox();
			this.queryPatternTextBox.Location = new Point(3, 21);
			this.queryPatternTextBox.Size = new Size(294, 20);
			this.queryPatternTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// The text is set before the handler is attached, so filling in the box does not write
			// back into the entry; the same order is used for the other two controls.
			this.queryPatternTextBox.Text = entry.QueryPattern;
			this.queryPatternTextBox.TextChanged += new EventHandler(this.queryPatternTextBox_TextChanged);

			this.replaceSpacesCheck = new CheckBox();
			this.replaceSpacesCheck.Text = "Replace spaces with:";
			this.replaceSpacesCheck.Location = new Point(3, 47);
			this.replaceSpacesCheck.Size = new Size(150, 20);
			this.replaceSpacesCheck.Checked = entry.ReplaceSpaces;
			this.replaceSpacesCheck.CheckedChanged += new EventHandler(this.replaceSpacesCheck_CheckedChanged);

			this.replacingCharTextBox = new TextBox();
			this.replacingCharTextBox.Location = new Point(157, 47);
			this.replacingCharTextBox.Size = new Size(24, 20);
			// MaxLength 1 allows at most one typed character, which becomes ReplacingChar.
			this.replacingCharTextBox.MaxLength = 1;
			this.replacingCharTextBox.Text = entry.ReplacingChar.ToString();
			// Starts enabled only if replacement is on, matching the checkbox state.
			this.replacingCharTextBox.Enabled = entry.ReplaceSpaces;
			this.replacingCharTextBox.TextChanged += new EventHandler(this.replacingCharTextBox_TextChanged);

			this.Size = new Size(300, 70);
			this.Controls.Add(this.queryPatternLabel);
			this.Controls.Add(this.queryPatternTextBox);
			this.Controls.Add(this.replaceSpacesCheck);
			this.Controls.Add(this.replacingCharTextBox);
		}

		private void queryPatternTextBox_TextChanged(object sender, EventArgs e)
		{
			this.m_entry.QueryPattern = this.queryPatternTextBox.Text;
		}

		private void replaceSpacesCheck_CheckedChanged(object sender, EventArgs e)
		{
			this.m_entry.ReplaceSpaces = this.replaceSpacesCheck.Checked;
			// Unchecking only disables the box; the entry keeps its ReplacingChar for when
			// replacement is turned back on.
			this.replacingCharTextBox.Enabled = this.replaceSpacesCheck.Checked;
		}

		private void replacingCharTextBox_TextChanged(object sender, EventArgs e)
		{
			//  An empty box keeps the previous character: '\0' cannot be saved
			if (this.replacingCharTextBox.Text.Length > 0)
				this.m_entry.ReplacingChar = this.replacingCharTextBox.Text[0];
		}
	}
}
