/*
 * Lets the user pick a password store for a source from the names in its provider's Stores,
 * preselecting the one that equals the source's current StoreName, ignoring case.
 */
using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// Chooses the password store that a slimLAUNCH source searches.
	/// </summary>
	internal class EditPasswordSourceForm : BaseGradientForm
	{
		private ComboBox m_storeCombo = new ComboBox() { Name = "StoreCombo" };

		public EditPasswordSourceForm()
		{
			DialogLayout.Prepare(this, "Password Source");
			int top = DialogLayout.FirstTop;
			// DropDownList allows only listed names, so StoreName is always one of the provider's
			// store names or empty.
			m_storeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			DialogLayout.AddField(this, "Password store:", m_storeCombo, ref top);
			DialogLayout.AddButtons(this, top);
		}

		public string StoreName
		{
			get { return m_storeCombo.SelectedItem as string ?? string.Empty; }
		}

		public DialogResult ShowDialog(SlimLaunchPasswordsSource source)
		{
			foreach (string name in source.MyProvider.Stores.Keys)
			{
				m_storeCombo.Items.Add(name);
				if (string.Compare(name, source.StoreName, true) == 0)
					m_storeCombo.SelectedItem = name;
			}
			source.MyProvider.Manager.UpdateColors(this);
			return ShowDialog();
		}
	}
}
