using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimSearch
{
	/// <summary>
	/// The search window: a keyword box with the history as auto-complete. Enter picks the first
	/// search whose prefix matches, else the first search, and closes with OK; Esc closes.
	/// </summary>
	internal class SlimSearchForm : BaseGradientForm
	{
		private SlimSearchHotKeyHandler m_handler;
		private TextBox keywordsTextBox;
		private SearchEntry m_entry;
		private string m_keywords;

		public SlimSearchForm(SlimSearchHotKeyHandler handler)
		{
			this.m_handler = handler;

			this.keywordsTextBox = new TextBox();
			this.keywordsTextBox.Dock = DockStyle.Top;
			this.keywordsTextBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			this.keywordsTextBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
			this.keywordsTextBox.AutoCompleteCustomSource = handler.History;
			this.keywordsTextBox.KeyDown += new KeyEventHandler(this.keywordsTextBox_KeyDown);

			this.Text = handler.Provider.Verb;
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Size = new Size(420, 80);
			this.Padding = new Padding(10, 34, 10, 16);
			this.Controls.Add(this.keywordsTextBox);

			handler.MyProvider.Manager.UpdateColors(this);
		}

		/// <summary>
		/// The picked search, or null.
		/// </summary>
		public SearchEntry Entry
		{
			get { return this.m_entry; }
		}

		/// <summary>
		/// The keywords for the picked search, without its prefix.
		/// </summary>
		public string Keywords
		{
			get { return this.m_keywords; }
		}

		/// <summary>
		/// The text as typed.
		/// </summary>
		public string Query
		{
			get { return this.keywordsTextBox.Text; }
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			this.Activate();
			this.keywordsTextBox.Focus();
		}

		private void keywordsTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.DialogResult = DialogResult.Cancel;
			}
			else if (e.KeyCode == Keys.Enter)
			{
				e.SuppressKeyPress = true;
				foreach (SearchEntry entry in this.m_handler.Searches)
				{
					string keywords = this.Query;
					if (entry.ProcessPrefix(ref keywords))
					{
						this.m_entry = entry;
						this.m_keywords = keywords;
						break;
					}
				}
				if (this.m_entry == null && this.m_handler.Searches.Count > 0)
				{
					this.m_entry = this.m_handler.Searches[0];
					this.m_keywords = this.Query;
				}
				this.DialogResult = DialogResult.OK;
			}
		}
	}
}
