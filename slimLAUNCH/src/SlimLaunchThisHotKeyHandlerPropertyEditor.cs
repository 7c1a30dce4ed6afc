/*
 * Lets the user choose which launchable item a SlimLaunchThis handler runs and edit that item. On
 * Load it shows the item's provider name and, if the item implements IWindowsFormsEditor, hosts
 * the item's own editor control in InnerEditorPanel. ChangeItemButton picks a provider, disposes
 * the current item and swaps in a freshly created one with its editor. Apply pushes the hosted
 * editor's values into the item and then hands the item to the handler, so edits reach the handler
 * only when Apply is called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// This class provides a property editor with an editor interface for working with SlimLaunch HotKey objects.
	/// </summary>
	internal partial class SlimLaunchThisHotKeyHandlerPropertyEditor : UserControl
	{
		SlimLaunchThisHotKeyHandler m_handler;
		/// <summary>
		/// Working item; it is assigned to the handler only in Apply.
		/// </summary>
		LaunchableItem m_item;
		/// <summary>
		/// Editor control currently hosted in InnerEditorPanel; null while NoEditorLabel is shown.
		/// </summary>
		Control m_itemPropertyEditor;

		public SlimLaunchThisHotKeyHandlerPropertyEditor()
		{
			InitializeComponent();
		}
		public SlimLaunchThisHotKeyHandlerPropertyEditor(SlimLaunchThisHotKeyHandler handler, LaunchableItem item)
			: this()
		{
			// The item may be null, in which case no item type or editor is shown on Load.
			if (handler == null)
				throw new ArgumentNullException("handler");
			m_handler = handler;
			m_item = item;
		}

		private void SlimLaunchThisHotKeyHandlerPropertyEditor_Load(object sender, EventArgs e)
		{
			if (m_item != null)
			{
				this.ItemTypeLabel.Text = m_item.ProviderName;
				IWindowsFormsEditor editor = m_item as IWindowsFormsEditor;
				if (editor != null)
					ChangeItemPropertyEditor(editor.GetPropertyEditor());
			}
			// Locks the form's minimum size to its current size, so it can't shrink below the room
			// the hosted editor needs. This needs the control to sit on a form by Load.
			this.ParentForm.MinimumSize = this.ParentForm.Size;
		}
		public void Apply()
		{
			if (m_itemPropertyEditor != null)
			{
				IWindowsFormsEditor editor = m_item as IWindowsFormsEditor;
				if (editor != null)
					editor.ApplyPropertyEditor(m_itemPropertyEditor);
			}
			if (m_handler != null)
				m_handler.Item = m_item;
		}

		void ChangeItemPropertyEditor(Control itemPropertyEditor)
		{
			if (m_itemPropertyEditor != null)
			{
				this.InnerEditorPanel.Controls.Remove(m_itemPropertyEditor);
				m_itemPropertyEditor = null;
			}
			if (itemPropertyEditor == null)
				this.NoEditorLabel.Visible = true;
			else
			{
				this.NoEditorLabel.Visible = false;
				// Example: panel width 300 with margins of 3 on each side gives 294, so a 350-wide
				// editor widens the form by 56.
				int maxWidth = InnerEditorPanel.Width - InnerEditorPanel.Margin.Left - InnerEditorPanel.Margin.Right;
				if (itemPropertyEditor.Width > maxWidth)
					this.ParentForm.Width += itemPropertyEditor.Width - maxWidth;
				int maxHeight = InnerEditorPanel.Height - InnerEditorPanel.Margin.Top - InnerEditorPanel.Margin.Bottom;
				if (itemPropertyEditor.Height > maxHeight)
					this.ParentForm.Height += itemPropertyEditor.Height - maxHeight;
				itemPropertyEditor.Dock = DockStyle.Fill;
				this.InnerEditorPanel.Controls.Add(itemPropertyEditor);
				m_itemPropertyEditor = itemPropertyEditor;
				this.ParentForm.MinimumSize = this.ParentForm.Size;
			}
		}
		private void ChangeItemButton_Click(object sender, EventArgs e)
		{
			// Change the item type.
			if (m_handler != null)
			{
				HotKeyHandlerProvider[] sourceProviders = m_handler.Provider.Manager.GetProviders(typeof(ILaunchableItemProvider));
				if (sourceProviders.Length == 0)
					MessageBox.Show("There is no slimLAUNCH item provider installed.", "Cannot change item", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				else
				{
					using (SelectProviderForm selectProvider = new SelectProviderForm())
					{
						m_handler.Provider.Manager.UpdateColors(selectProvider);
						ILaunchableItemProvider provider = selectProvider.ShowDialog(m_handler.Provider.Manager, sourceProviders);
						if (provider != null)
						{
							// Runs before the old item is disposed; if it returns null, the old
							// item is still disposed and the label reads "No item selected".
							LaunchableItem newItem = provider.CreateItem();
							if (m_item != null)
							{
								m_item.Dispose();
								m_item = null;
							}
							m_item = newItem;
							if (m_item == null)
							{
								this.ItemTypeLabel.Text = "No item selected";
								this.ChangeItemPropertyEditor(null);
							}
							else
							{
								this.ItemTypeLabel.Text = m_item.ProviderName;
								IWindowsFormsEditor editor = m_item as IWindowsFormsEditor;
								ChangeItemPropertyEditor(editor != null ? editor.GetPropertyEditor() : null);
							}
						}
					}
				}
			}
		}
	}
}
