using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// Edits the pattern that builds the launcher names of a store's entries.
	/// </summary>
	internal class NamingPatternForm : BaseGradientForm
	{
		private ComboBox m_patternCombo = new ComboBox() { Name = "PatternCombo" };

		public NamingPatternForm()
		{
			DialogLayout.Prepare(this, "Naming Pattern");
			int top = DialogLayout.FirstTop;
			m_patternCombo.DropDownStyle = ComboBoxStyle.DropDown;
			m_patternCombo.Items.AddRange(PasswordStore.SuggestedNamingPatterns);
			DialogLayout.AddField(this, "Names of the entries in slimLAUNCH:", m_patternCombo, ref top);
			DialogLayout.AddLabel(this, "<title>, <category>, <username>, <email> and <address>", ref top);
			DialogLayout.AddLabel(this, "are replaced by the fields of the entry.", ref top);
			DialogLayout.AddButtons(this, top);
		}

		/// <summary>
		/// Returns the new pattern, or null when cancelled.
		/// </summary>
		public string ShowDialog(IWin32Window owner, string pattern)
		{
			m_patternCombo.Text = pattern;
			if (ShowDialog(owner) == DialogResult.OK)
				return m_patternCombo.Text;
			return null;
		}
	}
}
