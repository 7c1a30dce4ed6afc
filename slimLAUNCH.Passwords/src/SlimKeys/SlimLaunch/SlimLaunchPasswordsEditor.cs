/*
 * A Windows Forms user control for browsing and editing the password stores held by a
 * SlimLaunchPasswordsProvider. A combo lists the stores. Choosing one rebuilds a tree with one
 * node per category and one child node per password, and refills three lookup dictionaries beside
 * it. Buttons, menu items, keys, label edits and drag-and-drop all route into a few shared
 * methods. These change the selected store's Passwords collection and keep the tree and
 * dictionaries in step through AddItem and node removal. UpdateActions works out which controls
 * are enabled from the selected node, the selected store's Decrypted flag and the read-only flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimLaunch
{
	/// <summary>
	/// The parameterless constructor only builds the child controls. The other two constructors
	/// also fill the store combo and pick the starting store.
	/// </summary>
	internal class SlimLaunchPasswordsEditor : UserControl
	{
		/// <summary>
		/// Name of the store to preselect, compared ignoring case. An empty value picks the first
		/// store in the order the provider's Stores dictionary yields them.
		/// </summary>
		private string m_storeName = string.Empty;
		/// <summary>
		/// Supplies the Stores dictionary keyed by store name, the Manager used for alerts and
		/// dialog colours, and the two password schemes.
		/// </summary>
		private SlimLaunchPasswordsProvider m_provider;
		/// <summary>
		/// Set only by the three-argument constructor. The editing methods test it on entry and
		/// UpdateActions folds it into every enable decision it makes.
		/// </summary>
		private bool m_readOnly;
		/// <summary>
		/// Category lookup ignores case, so "Web" and "web" share one tree node, whose text keeps
		/// the first spelling added. The three dictionaries are emptied and refilled with the tree,
		/// and their keys are passed to the edit dialog.
		/// </summary>
		private Dictionary<string, CategoryTreeNode> m_categoryNodes = new Dictionary<string, CategoryTreeNode>(StringComparer.InvariantCultureIgnoreCase);
		/// <summary>
		/// User names are compared with case, so "Bob" and "bob" are both kept; e-mails below
		/// ignore case.
		/// </summary>
		private Dictionary<string, string> m_userNames = new Dictionary<string, string>(StringComparer.InvariantCulture);
		/// <summary>
		/// Like m_userNames, each value equals its key, so the dictionary serves as a set. Only its
		/// Keys collection is read, when it is handed to EditPasswordForm.
		/// </summary>
		private Dictionary<string, string> m_emails = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
		/// <summary>
		/// Holds the parent form's AcceptButton while the tree has focus. It is set on Enter, then
		/// restored and cleared on Leave.
		/// </summary>
		private IButtonControl m_defaultButton;

		/// <summary>
		/// Leaves m_provider null and the combo empty, so no store is selected until one is added.
		/// </summary>
		public SlimLaunchPasswordsEditor()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Stores are added in the provider's order. If several names match storeName ignoring
		/// case, the last one wins. With a nonempty name that matches nothing, no store is
		/// selected, SelectedIndexChanged never fires and the tree stays empty.
		/// </summary>
		public SlimLaunchPasswordsEditor(SlimLaunchPasswordsProvider provider, string storeName)
			: this()
		{
			if (provider == null)
				throw new System.ArgumentNullException("provider");
			if (storeName == null)
				throw new System.ArgumentNullException("storeName");
			m_provider = provider;
			m_storeName = storeName;
			foreach (PasswordStore store in m_provider.Stores.Values)
			{
				PasswordStoresCombo.Items.Add(store);
				// With an empty storeName the first store is selected; otherwise stores are
				// matched by name, ignoring case. Each SelectedItem change fills the tree through
				// SelectedIndexChanged.
				if (((m_storeName.Length == 0) && (PasswordStoresCombo.SelectedItem == null)) ||
					(string.Compare(store.Name, m_storeName, true) == 0))
					PasswordStoresCombo.SelectedItem = store;
			}
		}

		/// <summary>
		/// Same selection rules as the two-argument constructor, with the read-only flag applied
		/// before any store is selected.
		/// </summary>
		public SlimLaunchPasswordsEditor(SlimLaunchPasswordsProvider provider, string storeName, bool readOnly)
			: this()
		{
			if (provider == null)
				throw new System.ArgumentNullException("provider");
			if (storeName == null)
				throw new System.ArgumentNullException("storeName");
			m_provider = provider;
			m_storeName = storeName;
			// Must be set before the loop. Selecting a store runs UpdatePasswordList and then
			// UpdateActions, which reads this flag to enable or disable the edit controls.
			m_readOnly = readOnly;
			foreach (PasswordStore store in m_provider.Stores.Values)
			{
				PasswordStoresCombo.Items.Add(store);
				if (((m_storeName.Length == 0) && (PasswordStoresCombo.SelectedItem == null)) ||
					(string.Compare(store.Name, m_storeName, true) == 0))
					PasswordStoresCombo.SelectedItem = store;
			}
		}

		/// <summary>
		/// Fixed at construction, since there is no setter.
		/// </summary>
		public bool ReadOnly
		{
			get { return m_readOnly; }
		}

		/// <summary>
		/// This and the other small button, menu and key handlers only forward to the shared
		/// methods. The read-only and selection checks therefore live in one place.
		/// </summary>
		private void AddStoreButton_Click(object sender, System.EventArgs e)
		{
			AddStore();
		}

		private void DeleteStoreButton_Click(object sender, System.EventArgs e)
		{
			DeleteStore();
		}

		private void AddPasswordButton_Click(object sender, System.EventArgs e)
		{
			AddPassword();
		}

		/// <summary>
		/// Builds a blank item for the selected store and prefills its category from the tree
		/// selection. It is added to store.Passwords and the tree here only when the dialog returns
		/// OK.
		/// </summary>
		private void AddPassword()
		{
			if (m_readOnly)
				return;
			PasswordStore store = PasswordStoresCombo.SelectedItem as PasswordStore;
			if (store != null)
			{
				// Starts with an empty name, because the name can only be built once the dialog
				// has filled the fields.
				PasswordLaunchableItem item = new PasswordLaunchableItem(store, string.Empty);
				string category = string.Empty;
				CategoryTreeNode categoryNode;
				if (PasswordsTreeView.SelectedNode != null)
				{
					// If a password node is selected, its parent category is used. With no
					// selection the new entry has an empty category.
					categoryNode = PasswordsTreeView.SelectedNode as CategoryTreeNode;
					if (categoryNode == null)
						categoryNode = PasswordsTreeView.SelectedNode.Parent as CategoryTreeNode;
					if (categoryNode != null)
						category = categoryNode.Text;
				}
				item.Category = category;
				// The using block disposes the dialog whichever button closes it.
				using (EditPasswordForm frm = new EditPasswordForm())
				{
					if (frm.ShowDialog(this.ParentForm, m_provider, item, m_categoryNodes.Keys, m_userNames.Keys, m_emails.Keys) == DialogResult.OK)
					{
						// Built after the dialog so the name reflects the fields as edited.
						item.Name = store.BuildName(item);
						store.Passwords.Add(item);
						// Passing true sorts the tree and selects the new node, which raises
						// AfterSelect and refreshes the enabled actions.
						this.AddItem(item, true);
					}
				}
			}
		}

		private void EditPasswordButton_Click(object sender, System.EventArgs e)
		{
			EditPassword();
		}

		/// <summary>
		/// Acts only on a password node. With a category node or nothing selected, the method does
		/// nothing.
		/// </summary>
		private void EditPassword()
		{
			if (m_readOnly)
				return;
			PasswordTreeNode node = PasswordsTreeView.SelectedNode as PasswordTreeNode;
			if (node != null)
			{
				// Captured before the dialog runs, because the dialog receives node.Item itself
				// and the comparison below needs the category as it was.
				string oldCategory = node.Item.Category;
				using (EditPasswordForm frm = new EditPasswordForm())
				{
					if (frm.ShowDialog(this.ParentForm, m_provider, node.Item, m_categoryNodes.Keys, m_userNames.Keys, m_emails.Keys) == DialogResult.OK)
					{
						UpdateName(node.Item);
						// Same category: only the node text is refreshed. Otherwise the node is
						// taken out, its category node is dropped if left empty, and AddItem
						// places the item under the new category and selects it.
						if (oldCategory == node.Item.Category)
							node.Update();
						else
						{
							// The old node is detached from its category here. AddItem later
							// builds a fresh PasswordTreeNode for the same item.
							CategoryTreeNode categoryNode = node.Parent as CategoryTreeNode;
							if (categoryNode != null)
							{
								categoryNode.Nodes.Remove(node);
								if (categoryNode.Nodes.Count == 0)
								{
									// Keyed by the node's Text, which is the key AddItem or a
									// category rename stored it under.
									m_categoryNodes.Remove(categoryNode.Text);
									PasswordsTreeView.Nodes.Remove(categoryNode);
								}
							}
							// AddItem matches the new category ignoring case. It reuses an
							// existing category node or appends a new one.
							this.AddItem(node.Item, true);
						}
					}
				}
			}
		}

		private void DeletePasswordButton_Click(object sender, System.EventArgs e)
		{
			DeletePassword();
		}

		/// <summary>
		/// Deletes either the selected password or a whole selected category, each behind a Yes/No
		/// prompt. Answering No changes nothing.
		/// </summary>
		private void DeletePassword()
		{
			if (m_readOnly)
				return;
			PasswordStore store = PasswordStoresCombo.SelectedItem as PasswordStore;
			if (store != null)
			{
				// With nothing selected, both casts yield null and the method ends without a
				// prompt.
				CategoryTreeNode categoryNode = PasswordsTreeView.SelectedNode as CategoryTreeNode;
				if (categoryNode == null)
				{
					PasswordTreeNode itemNode = PasswordsTreeView.SelectedNode as PasswordTreeNode;
					if ((itemNode != null) &&
						(MessageBox.Show(string.Format(Messages.DeletePasswordFormat, itemNode.Item.Title, itemNode.Item.Category),
						Messages.DeletePasswordTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
					{
						categoryNode = itemNode.Parent as CategoryTreeNode;
						// The tree node is removed first. The item is still reachable through
						// itemNode to take it out of the store afterwards.
						itemNode.Remove();
						if ((categoryNode != null) && (categoryNode.Nodes.Count == 0))
						{
							m_categoryNodes.Remove(categoryNode.Text);
							categoryNode.Remove();
						}
						store.Passwords.Remove(itemNode.Item);
					}
				}
				else if (MessageBox.Show(string.Format(Messages.DeleteCategoryFormat, categoryNode.Text),
					Messages.DeleteCategoryTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// Deleting a category removes every password under it from the store, not just
					// the tree node.
					foreach (PasswordTreeNode itemNode in categoryNode.Nodes)
						store.Passwords.Remove(itemNode.Item);
					// Dropping the lookup entry means a later AddItem with the same category
					// builds a new node instead of reusing the removed one.
					m_categoryNodes.Remove(categoryNode.Text);
					categoryNode.Remove();
				}
			}
		}

		/// <summary>
		/// Fires for programmatic selection as well. The constructors and AddStore therefore fill
		/// the tree through this handler.
		/// </summary>
		private void PasswordStoresCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.UpdatePasswordList();
		}

		/// <summary>
		/// GetNodeAt returns null over empty space, which is what clears the selection.
		/// </summary>
		private void PasswordsTreeView_MouseDown(object sender, MouseEventArgs e)
		{
			// Right-click moves the selection to the node under the cursor, so the context menu
			// acts on it. Empty space clears the selection.
			if (e.Button == MouseButtons.Right)
        PasswordsTreeView.SelectedNode = PasswordsTreeView.GetNodeAt(e.X, e.Y);
		}

		/// <summary>
		/// Passes the newly selected node, so edit, delete, copy and launch track the current
		/// selection.
		/// </summary>
		private void PasswordsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			this.UpdateActions(e.Node);
		}

		/// <summary>
		/// Only keys pressed with no modifier act. Insert adds, Delete deletes, Return edits and F2
		/// starts a rename. e.Handled is left false, so the tree still sees every key.
		/// </summary>
		private void PasswordsTreeView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Modifiers == Keys.None)
			{
				if (e.KeyCode == Keys.Insert)
				{
					this.AddPassword();
				}
				else if (e.KeyCode == Keys.Delete)
				{
					this.DeletePassword();
				}
				else if (e.KeyCode == Keys.Return)
				{
					this.EditPassword();
				}
				else if (e.KeyCode == Keys.F2)
				{
					// The rename only sticks if AfterLabelEdit accepts the new label.
					if (PasswordsTreeView.SelectedNode != null)
						PasswordsTreeView.SelectedNode.BeginEdit();
				}
			}
		}

		/// <summary>
		/// Insert and Delete on the combo add or delete a whole store rather than a password.
		/// </summary>
		private void PasswordStoresCombo_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Modifiers == Keys.None)
			{
				if (e.KeyCode == Keys.Insert)
				{
					this.AddStore();
				}
				else if (e.KeyCode == Keys.Delete)
				{
					this.DeleteStore();
				}
			}
		}

		private void ImportButton_Click(object sender, System.EventArgs e)
		{
			ImportPasswords();
		}

		/// <summary>
		/// Rebuilds the tree and all three dictionaries from scratch for the selected store. No
		/// category, user name or e-mail key from a previous store survives a switch.
		/// </summary>
		private void UpdatePasswordList()
		{
			// Read before Clear. UpdateActions(null) runs below only when nothing was selected
			// beforehand.
			bool selectionPresent = PasswordsTreeView.SelectedNode != null;
			PasswordsTreeView.Nodes.Clear();
			m_categoryNodes.Clear();
			m_userNames.Clear();
			m_emails.Clear();
			PasswordStore store = this.PasswordStoresCombo.SelectedItem as PasswordStore;
			if (store != null)
			{
				PasswordsTreeView.BeginUpdate();
				try
				{
					// Items go in with selectItem false, so none is sorted or selected one at a
					// time. The single Sort in finally orders them all.
					foreach (PasswordLaunchableItem item in store.Passwords)
						this.AddItem(item, false);
				}
				finally
				{
					// Inside finally so the sort and EndUpdate always follow BeginUpdate, even if
					// AddItem throws partway through the store.
					PasswordsTreeView.Sort();
					PasswordsTreeView.EndUpdate();
				}
				// An undecrypted store shows a formatted label, and UpdateActions disables the
				// tree, add and import for it.
				if (store.Decrypted)
					FilenameLabel.Text = store.Filename;
				else
					FilenameLabel.Text = string.Format(Messages.NotDecryptedStoreFormat, store.Filename);
				DeleteStoreButton.Enabled = true;
				namingPatternButton.Enabled = true;
			}
			else
			{
				FilenameLabel.Text = string.Empty;
				DeleteStoreButton.Enabled = false;
				namingPatternButton.Enabled = false;
			}
			if (!selectionPresent)
				UpdateActions(null);
		}

		/// <summary>
		/// Takes the node as an argument rather than reading SelectedNode, so callers can pass null
		/// to reset. itemSelected is true only for a password node, while nodeSelected also covers
		/// category nodes. That is why delete is enabled for both kinds but edit only for
		/// passwords.
		/// </summary>
		private void UpdateActions(TreeNode node)
		{
			bool itemSelected = node is PasswordTreeNode;
			bool nodeSelected = node != null;
			// Read-only mode forces every editing action off. Copy and URL launch stay available
			// whenever a password node is selected.
			EditPasswordButton.Enabled = m_readOnly ? false : itemSelected;
			DeletePasswordButton.Enabled = m_readOnly ? false : nodeSelected;
			EditPasswordMenuItem.Enabled = m_readOnly ? false : itemSelected;
			DeletePasswordMenuItem.Enabled = m_readOnly ? false : nodeSelected;
			CopyUserNameMenuItem.Enabled = itemSelected;
			CopyEmailMenuItem.Enabled = itemSelected;
			CopyPasswordMenuItem.Enabled = itemSelected;
			LaunchUrlMenuItem.Enabled = itemSelected;
			PasswordStore store = PasswordStoresCombo.SelectedItem as PasswordStore;
			// Adding, importing and using the tree all need a decrypted store. A selected store
			// that is still locked counts as no store here.
			bool storeSelected = (store != null) && store.Decrypted;
			AddPasswordButton.Enabled = m_readOnly ? false : storeSelected;
			AddPasswordMenuItem.Enabled = m_readOnly ? false : storeSelected;
			ImportButton.Enabled = m_readOnly ? false : storeSelected;
			ImportPasswordsMenuItem.Enabled = m_readOnly ? false : storeSelected;
			PasswordsTreeView.Enabled = storeSelected;
			AddStoreButton.Enabled = !m_readOnly;
			// Deleting a store needs only a selection, whether or not the store is decrypted.
			DeleteStoreButton.Enabled = (!m_readOnly) && (store != null);
			changeMainPasswordButton.Enabled = !m_readOnly;
		}

		/// <summary>
		/// Places one item in the tree and feeds the lookup dictionaries. The category key ignores
		/// case, so items with categories Web, web and Mail give two category nodes. Web holds two
		/// children, and the node text is Web because that spelling came first.
		/// </summary>
		private void AddItem(PasswordLaunchableItem item, bool selectItem)
		{
			CategoryTreeNode categoryNode = null;
			if (m_categoryNodes.ContainsKey(item.Category))
				categoryNode = m_categoryNodes[item.Category];
			else
			{
				// A new category node is appended after the existing roots and moves into order at
				// the next Sort.
				categoryNode = new CategoryTreeNode(item.Category);
				this.PasswordsTreeView.Nodes.Add(categoryNode);
				m_categoryNodes.Add(item.Category, categoryNode);
			}
			// Dictionary.Add throws on a duplicate key, hence the checks. UserName and Email must
			// not be null here, because a null key also throws.
			if (!m_userNames.ContainsKey(item.UserName))
				m_userNames.Add(item.UserName, item.UserName);
			if (!m_emails.ContainsKey(item.Email))
				m_emails.Add(item.Email, item.Email);
			PasswordTreeNode itemNode = new PasswordTreeNode(item);
			categoryNode.Nodes.Add(itemNode);
			// Sorting happens only when one node is being selected. Bulk loads pass false and sort
			// once at the end.
			if (selectItem)
			{
				// Sort reorders the whole tree before the selection is set. Setting SelectedNode
				// raises AfterSelect, which runs UpdateActions.
				PasswordsTreeView.Sort();
				PasswordsTreeView.SelectedNode = itemNode;
			}
		}

		/// <summary>
		/// Rebuilds the launcher name after a field it is made of was changed.
		/// </summary>
		private void UpdateName(PasswordLaunchableItem item)
		{
			PasswordStore store = PasswordStoresCombo.SelectedItem as PasswordStore;
			// With no store selected, the item's name is left as it was.
			if (store != null)
				item.Name = store.BuildName(item);
		}

		/// <summary>
		/// Creates a new store through PasswordStore.Create, passing the existing store names, then
		/// registers it with the provider and the combo.
		/// </summary>
		private void AddStore()
		{
			if (m_readOnly)
				return;
			// A null result leaves the stores and the combo unchanged.
			PasswordStore store = PasswordStore.Create(m_provider.Manager, m_provider.Stores.Keys, string.Empty);
			if (store != null)
			{
				// Keyed by name, matching the removal in DeleteStore.
				m_provider.Stores.Add(store.Name, store);
				PasswordStoresCombo.Items.Add(store);
				// Selecting the new store raises SelectedIndexChanged, which rebuilds the tree for
				// it.
				PasswordStoresCombo.SelectedItem = store;
			}
		}

		/// <summary>
		/// Only the selected store can be deleted. Answering No at the prompt leaves the provider
		/// and the combo untouched.
		/// </summary>
		private void DeleteStore()
		{
			if (m_readOnly)
				return;
			PasswordStore store = PasswordStoresCombo.SelectedItem as PasswordStore;
			if ((store != null) &&
				(MessageBox.Show(string.Format(Messages.DeleteStoreFormat, store.Name),
				Messages.DeleteStoreTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
			{
				m_provider.Stores.Remove(store.Name);
				PasswordStoresCombo.Items.Remove(store);
				// Rebuilds the tree for whatever the combo now selects, or clears it when nothing
				// is selected.
				this.UpdatePasswordList();
			}
		}

		/// <summary>
		/// Opens the generator with the provider's simple and complex schemes. ShowDialog's result
		/// is not used, and this button does not check the read-only flag.
		/// </summary>
		private void passwordGenerationButton_Click(object sender, System.EventArgs e)
		{
			using (PasswordGenerationForm frm = new PasswordGenerationForm())
			{
				frm.ShowDialog(m_provider.Manager, m_provider.SimplePasswordScheme, m_provider.ComplexPasswordScheme);
			}
		}

		private void AddPasswordMenuItem_Click(object sender, EventArgs e)
		{
			this.AddPassword();
		}

		private void EditPasswordMenuItem_Click(object sender, EventArgs e)
		{
			this.EditPassword();
		}

		private void DeletePasswordMenuItem_Click(object sender, EventArgs e)
		{
			this.DeletePassword();
		}

		private void ImportPasswordMenuItem_Click(object sender, EventArgs e)
		{
			this.ImportPasswords();
		}

		/// <summary>
		/// Reads an XML file and appends one item to the selected store for each entry that has a
		/// title. Any exception from loading or reading stops the loop and is shown through
		/// DisplayAlert. Entries added before the failure stay in the store and the tree.
		/// </summary>
		private void ImportPasswords()
		{
			if (m_readOnly)
				return;
			PasswordStore store = PasswordStoresCombo.SelectedItem as PasswordStore;
			if (store != null && ImportFileDialog.ShowDialog() == DialogResult.OK)
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, the import cannot pull external DTDs or entities from disk or
				// the network while it loads.
				doc.XmlResolver = null;
				try
				{
					doc.Load(ImportFileDialog.FileName);
					// The root may sit at any depth. If it is absent, the ApplicationException
					// reaches the catch below and is shown as an alert.
					XmlNode rootNode = doc.SelectSingleNode("//passwordsafe");
					XmlAttribute attr;
					if (rootNode == null)
						throw new ApplicationException(Messages.InvalidPasswordSafeFile);
					// Each occurrence of this delimiter in notes becomes a newline. With delimiter
					// "|", "line1|line2" becomes "line1\nline2". An empty or missing attribute
					// leaves notes as they are.
					string delimiter = string.Empty;
					if ((attr = rootNode.Attributes["delimiter"]) != null)
						delimiter = attr.Value;
					// This XPath matches entry children of every passwordsafe element in the
					// document, not only the root found above.
					XmlNodeList itemNodes = doc.SelectNodes("//passwordsafe/entry");
					foreach (XmlNode itemNode in itemNodes)
					{
						string category = string.Empty;
						string title = string.Empty;
						string userName = string.Empty;
						string email = string.Empty;
						byte[] password = null;
						string comments = string.Empty;
						string url = string.Empty;
						XmlNode node;
						// .//group finds the first group element at any depth inside the entry.
						// The other fields are located the same way.
						node = itemNode.SelectSingleNode(".//group");
						if (node != null)
						{
							// An element with exactly one child is read through that child. The
							// same pattern repeats for every field below.
							if (node.ChildNodes.Count == 1)
								node = node.ChildNodes[0];
							category = node.InnerText;
						}
						node = itemNode.SelectSingleNode(".//title");
						if (node != null)
						{
							if (node.ChildNodes.Count == 1)
								node = node.ChildNodes[0];
							title = node.InnerText;
						}
						node = itemNode.SelectSingleNode(".//username");
						if (node != null)
						{
							if (node.ChildNodes.Count == 1)
								node = node.ChildNodes[0];
							userName = node.InnerText;
							// A user name containing '@' fills both the user name and the e-mail.
							// One without '@' leaves the e-mail empty.
							if (userName.Contains("@"))
								email = userName;
						}
						node = itemNode.SelectSingleNode(".//password");
						if (node != null)
						{
							if (node.ChildNodes.Count == 1)
								node = node.ChildNodes[0];
							// Only the protected bytes reach the item. A missing password element
							// leaves it null.
							password = PasswordStore.ProtectPassword(node.InnerText);
						}
						node = itemNode.SelectSingleNode(".//notes");
						if (node != null)
						{
							if (node.ChildNodes.Count == 1)
								node = node.ChildNodes[0];
							comments = node.InnerText;
							if (delimiter.Length > 0)
								comments = comments.Replace(delimiter, "\n");
						}
						node = itemNode.SelectSingleNode(".//url");
						if (node != null)
						{
							if (node.ChildNodes.Count == 1)
								node = node.ChildNodes[0];
							url = node.InnerText;
						}
						// Entries without a title are skipped.
						if (title.Length > 0)
						{
							PasswordLaunchableItem item = new PasswordLaunchableItem(store, title, title, category, userName, email,
									password, url, comments);
							// The name is built once the item has all its fields, as in
							// AddPassword.
							item.Name = store.BuildName(item);
							store.Passwords.Add(item);
							AddItem(item, false);
						}
					}
				}
				catch (Exception e)
				{
					this.m_provider.Manager.DisplayAlert(
						Messages.ImportPasswordsErrorTitle,
						e.Message);
				}
			}
		}

		/// <summary>
		/// This and the next three handlers act only on a password node. UpdateActions disables
		/// their menu items otherwise, and the null check covers other paths.
		/// </summary>
		private void CopyUserNameMenuItem_Click(object sender, EventArgs e)
		{
			PasswordTreeNode node = PasswordsTreeView.SelectedNode as PasswordTreeNode;
			if (node != null)
				node.Item.CopyUserNameToClipboard();
		}

		private void CopyPasswordMenuItem_Click(object sender, EventArgs e)
		{
			PasswordTreeNode node = PasswordsTreeView.SelectedNode as PasswordTreeNode;
			if (node != null)
				node.Item.CopyPasswordToClipboard();
		}

		private void CopyEmailMenuItem_Click(object sender, EventArgs e)
		{
			PasswordTreeNode node = PasswordsTreeView.SelectedNode as PasswordTreeNode;
			if (node != null)
				node.Item.CopyEmailToClipboard();
		}

		private void LaunchUrlMenuItem_Click(object sender, EventArgs e)
		{
			PasswordTreeNode node = PasswordsTreeView.SelectedNode as PasswordTreeNode;
			if (node != null)
				node.Item.LaunchUrl();
		}

		/// <summary>
		/// Starts an in-place edit on either kind of node. AfterLabelEdit then applies or cancels
		/// the new label.
		/// </summary>
		private void RenamePasswordMenuItem_Click(object sender, EventArgs e)
		{
			if (PasswordsTreeView.SelectedNode != null)
				PasswordsTreeView.SelectedNode.BeginEdit();
		}

		/// <summary>
		/// Lets the user replace the selected store's naming pattern. The dialog is coloured by the
		/// manager before it is shown.
		/// </summary>
		private void namingPatternButton_Click(object sender, EventArgs e)
		{
			if (m_readOnly)
				return;
			PasswordStore store = PasswordStoresCombo.SelectedItem as PasswordStore;
			if (store != null)
			{
				using (NamingPatternForm frm = new NamingPatternForm())
				{
					m_provider.Manager.UpdateColors(frm);
					string newPattern = frm.ShowDialog(this.ParentForm, store.NamingPattern);
					// A null result keeps the current pattern.
					if (newPattern != null)
						store.NamingPattern = newPattern;
				}
			}
		}

		/// <summary>
		/// Runs the main-password dialog for the selected store and confirms success with a message
		/// box.
		/// </summary>
		private void changeMainPasswordButton_Click(object sender, EventArgs e)
		{
			if (m_readOnly)
				return;
			PasswordStore store = PasswordStoresCombo.SelectedItem as PasswordStore;
			if (store != null)
			{
				using (ChangeMainPasswordForm frm = new ChangeMainPasswordForm())
				{
					m_provider.Manager.UpdateColors(frm);
					// The confirmation is shown only when the dialog returns true.
					if (frm.ShowDialog(this.ParentForm, store))
						MessageBox.Show(
							string.Format(Messages.ChangedMainPasswordFormat, store.Name),
							Messages.ChangedMainPasswordTitle,
							MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
		}

		/// <summary>
		/// On a category node, EditPassword finds no password node and does nothing.
		/// </summary>
		private void PasswordsTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			this.EditPassword();
		}

		/// <summary>
		/// Category and item renames are both saved through UpdateName, so launcher names follow
		/// the new title or category.
		/// </summary>
		private void PasswordsTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// An empty or null label, or any label in a read-only editor, cancels the edit.
			// Renaming a category rewrites Category on every item beneath it.
			if (!m_readOnly && !string.IsNullOrEmpty(e.Label))
			{
				CategoryTreeNode categoryNode = e.Node as CategoryTreeNode;
				if (categoryNode == null)
				{
					PasswordTreeNode itemNode = e.Node as PasswordTreeNode;
					if (itemNode != null)
					{
						itemNode.Item.Title = e.Label;
						UpdateName(itemNode.Item);
					}
				}
				else
				{
					foreach (PasswordTreeNode itemNode in categoryNode.Nodes)
					{
						itemNode.Item.Category = e.Label;
						UpdateName(itemNode.Item);
					}
					// The lookup follows the new name, so AddItem and the deletes find this node.
					m_categoryNodes.Remove(categoryNode.Text);
					// The indexer replaces rather than throws. Renaming Mail to web while Web
					// exists points the web key at this node instead of the old Web node.
					m_categoryNodes[e.Label] = categoryNode;
				}
			}
			else
				e.CancelEdit = true;
		}

		private void PasswordsTreeView_Enter(object sender, EventArgs e)
		{
			// ParentForm is null when the control is not hosted on a form. In that case
			// AcceptButton is left alone.
			if (this.ParentForm != null)
			{
				// While the tree has focus the form's AcceptButton is set aside, so Return reaches
				// the tree's KeyDown and edits the entry instead of pressing the default button.
				// Leave puts it back.
				m_defaultButton = this.ParentForm.AcceptButton;
				this.ParentForm.AcceptButton = null;
			}
		}

		private void PasswordsTreeView_Leave(object sender, EventArgs e)
		{
			if (this.ParentForm != null)
			{
				this.ParentForm.AcceptButton = m_defaultButton;
				m_defaultButton = null;
			}
		}

		/// <summary>
		/// The data object carries the PasswordTreeNode itself. DragOver and DragDrop look it up by
		/// that type.
		/// </summary>
		private void PasswordsTreeView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// Only password nodes can be dragged, and never in read-only mode.
			if (!m_readOnly && e.Item is PasswordTreeNode)
				this.DoDragDrop(e.Item, DragDropEffects.Move);
		}

		/// <summary>
		/// Tree drag data is always accepted on entry.
		/// </summary>
		private void PasswordsTreeView_DragEnter(object sender, DragEventArgs e)
		{
			Trace.WriteLine("DragEnter!");
			// Accepts on entry. DragOver decides the real effect for each position.
			e.Effect = DragDropEffects.Move;
		}

		private void PasswordsTreeView_DragDrop(object sender, DragEventArgs e)
		{
			// Data of any other type yields null, and the drop is ignored.
			PasswordTreeNode node = e.Data.GetData(typeof(PasswordTreeNode)) as PasswordTreeNode;
			if (node != null)
			{
				// Drop coordinates are in screen space and must be converted before hit-testing.
				// Dropping on a password node targets that node's category.
				TreeNode destNode = PasswordsTreeView.GetNodeAt(PasswordsTreeView.PointToClient(new Point(e.X, e.Y)));
				CategoryTreeNode destCategoryNode = destNode as CategoryTreeNode;
				if (destCategoryNode == null)
				{
					PasswordTreeNode destItemNode = destNode as PasswordTreeNode;
					// DragOver sets the effect to None over empty space, so a drop normally lands
					// on a node. The assert reports the case where it does not.
					Trace.Assert(destItemNode != null);
					if (destItemNode != null)
						destCategoryNode = destItemNode.Parent as CategoryTreeNode;
				}
				if (destCategoryNode != null)
				{
					// Move re-files the same item. Copy, chosen by holding Ctrl during DragOver,
					// clones the item into the current store under the target category.
					if (e.Effect == DragDropEffects.Move)
					{
						// As in EditPassword, a category node left empty is dropped.
						CategoryTreeNode oldCategoryNode = node.Parent as CategoryTreeNode;
						// Suppose the only item of Web is dropped back onto Web. Its removal
						// deletes the Web node, and AddItem then builds a new Web node for it.
						node.Remove();
						if ((oldCategoryNode != null) && (oldCategoryNode.Nodes.Count == 0))
						{
							m_categoryNodes.Remove(oldCategoryNode.Text);
							oldCategoryNode.Remove();
						}
						// The category takes the target node's displayed text, so the item adopts
						// that node's spelling.
						node.Item.Category = destCategoryNode.Text;
						UpdateName(node.Item);
						this.AddItem(node.Item, true);
					}
					else
					{
						// The clone is made for the currently selected store and gets the target
						// category and a fresh name. It then joins both the store and the tree,
						// and the original stays where it was.
						PasswordStore store = PasswordStoresCombo.SelectedItem as PasswordStore;
						if (store != null)
						{
							PasswordLaunchableItem newItem = node.Item.Clone(store);
							newItem.Category = destCategoryNode.Text;
							newItem.Name = store.BuildName(newItem);
							store.Passwords.Add(newItem);
							AddItem(newItem, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs repeatedly during a drag. The effect starts at None, so empty space or foreign data
		/// refuse the drop.
		/// </summary>
		private void PasswordsTreeView_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			if (e.Data.GetDataPresent(typeof(PasswordTreeNode)))
			{
				TreeNode node = PasswordsTreeView.GetNodeAt(PasswordsTreeView.PointToClient(new Point(e.X, e.Y)));
				if (node != null)
				{
					// Selecting the hovered node shows the user where the drop will land.
					PasswordsTreeView.SelectedNode = node;
					// Ctrl held while hovering gives Copy, otherwise Move. DragDrop reads this
					// effect to choose between cloning and moving.
					if ((e.KeyState & (8/*CTLR */)) != 0)
						e.Effect = DragDropEffects.Copy;
					else
						e.Effect = DragDropEffects.Move;
				}
			}
		}

		/// <summary>
		/// components owns the context menu, which was created with it as its container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates each child control, applies localized layout and text from the resources and
		/// wires events to the handlers above. AllowDrop and LabelEdit on the tree enable the drag
		/// and rename handlers.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlimLaunchPasswordsEditor));
            this.PasswordStoresCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.PasswordsTreeView = new System.Windows.Forms.TreeView();
            this.PasswordsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AddPasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EditPasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RenamePasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DeletePasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ImportPasswordsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.CopyUserNameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyEmailMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyPasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.LaunchUrlMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ImportFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.SaveSeparateFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.FilenameLabel = new System.Windows.Forms.Label();
            this.namingPatternButton = new AlneNex.SlimKeys.SlimKeysButton();
            this.passwordGenerationButton = new AlneNex.SlimKeys.SlimKeysButton();
            this.AddPasswordButton = new AlneNex.SlimKeys.SlimKeysButton();
            this.EditPasswordButton = new AlneNex.SlimKeys.SlimKeysButton();
            this.DeletePasswordButton = new AlneNex.SlimKeys.SlimKeysButton();
            this.ImportButton = new AlneNex.SlimKeys.SlimKeysButton();
            this.DeleteStoreButton = new AlneNex.SlimKeys.SlimKeysButton();
            this.AddStoreButton = new AlneNex.SlimKeys.SlimKeysButton();
            this.changeMainPasswordButton = new AlneNex.SlimKeys.SlimKeysButton();
            this.PasswordsContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // PasswordStoresCombo
            // 
            resources.ApplyResources(this.PasswordStoresCombo, "PasswordStoresCombo");
            this.PasswordStoresCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PasswordStoresCombo.FormattingEnabled = true;
            this.PasswordStoresCombo.Name = "PasswordStoresCombo";
            this.PasswordStoresCombo.SelectedIndexChanged += new System.EventHandler(this.PasswordStoresCombo_SelectedIndexChanged);
            this.PasswordStoresCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PasswordStoresCombo_KeyDown);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // PasswordsTreeView
            // 
            this.PasswordsTreeView.AllowDrop = true;
            resources.ApplyResources(this.PasswordsTreeView, "PasswordsTreeView");
            this.PasswordsTreeView.ContextMenuStrip = this.PasswordsContextMenu;
            this.PasswordsTreeView.LabelEdit = true;
            this.PasswordsTreeView.Name = "PasswordsTreeView";
            this.PasswordsTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.PasswordsTreeView_NodeMouseDoubleClick);
            this.PasswordsTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.PasswordsTreeView_AfterLabelEdit);
            this.PasswordsTreeView.Enter += new System.EventHandler(this.PasswordsTreeView_Enter);
            this.PasswordsTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.PasswordsTreeView_DragDrop);
            this.PasswordsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.PasswordsTreeView_AfterSelect);
            this.PasswordsTreeView.Leave += new System.EventHandler(this.PasswordsTreeView_Leave);
            this.PasswordsTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PasswordsTreeView_MouseDown);
            this.PasswordsTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.PasswordsTreeView_DragEnter);
            this.PasswordsTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PasswordsTreeView_KeyDown);
            this.PasswordsTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.PasswordsTreeView_ItemDrag);
            this.PasswordsTreeView.DragOver += new System.Windows.Forms.DragEventHandler(this.PasswordsTreeView_DragOver);
            // 
            // PasswordsContextMenu
            // 
            this.PasswordsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddPasswordMenuItem,
            this.EditPasswordMenuItem,
            this.RenamePasswordMenuItem,
            this.DeletePasswordMenuItem,
            this.ImportPasswordsMenuItem,
            this.toolStripMenuItem1,
            this.CopyUserNameMenuItem,
            this.CopyEmailMenuItem,
            this.CopyPasswordMenuItem,
            this.LaunchUrlMenuItem});
            this.PasswordsContextMenu.Name = "PasswordsContextMenu";
            resources.ApplyResources(this.PasswordsContextMenu, "PasswordsContextMenu");
            // 
            // AddPasswordMenuItem
            // 
            this.AddPasswordMenuItem.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Add16;
            this.AddPasswordMenuItem.Name = "AddPasswordMenuItem";
            resources.ApplyResources(this.AddPasswordMenuItem, "AddPasswordMenuItem");
            this.AddPasswordMenuItem.Click += new System.EventHandler(this.AddPasswordMenuItem_Click);
            // 
            // EditPasswordMenuItem
            // 
            this.EditPasswordMenuItem.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Edit16;
            this.EditPasswordMenuItem.Name = "EditPasswordMenuItem";
            resources.ApplyResources(this.EditPasswordMenuItem, "EditPasswordMenuItem");
            this.EditPasswordMenuItem.Click += new System.EventHandler(this.EditPasswordMenuItem_Click);
            // 
            // RenamePasswordMenuItem
            // 
            this.RenamePasswordMenuItem.Name = "RenamePasswordMenuItem";
            resources.ApplyResources(this.RenamePasswordMenuItem, "RenamePasswordMenuItem");
            this.RenamePasswordMenuItem.Click += new System.EventHandler(this.RenamePasswordMenuItem_Click);
            // 
            // DeletePasswordMenuItem
            // 
            this.DeletePasswordMenuItem.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Delete16;
            this.DeletePasswordMenuItem.Name = "DeletePasswordMenuItem";
            resources.ApplyResources(this.DeletePasswordMenuItem, "DeletePasswordMenuItem");
            this.DeletePasswordMenuItem.Click += new System.EventHandler(this.DeletePasswordMenuItem_Click);
            // 
            // ImportPasswordsMenuItem
            // 
            this.ImportPasswordsMenuItem.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Import16;
            this.ImportPasswordsMenuItem.Name = "ImportPasswordsMenuItem";
            resources.ApplyResources(this.ImportPasswordsMenuItem, "ImportPasswordsMenuItem");
            this.ImportPasswordsMenuItem.Click += new System.EventHandler(this.ImportPasswordMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // CopyUserNameMenuItem
            // 
            this.CopyUserNameMenuItem.Name = "CopyUserNameMenuItem";
            resources.ApplyResources(this.CopyUserNameMenuItem, "CopyUserNameMenuItem");
            this.CopyUserNameMenuItem.Click += new System.EventHandler(this.CopyUserNameMenuItem_Click);
            // 
            // CopyEmailMenuItem
            // 
            this.CopyEmailMenuItem.Name = "CopyEmailMenuItem";
            resources.ApplyResources(this.CopyEmailMenuItem, "CopyEmailMenuItem");
            this.CopyEmailMenuItem.Click += new System.EventHandler(this.CopyEmailMenuItem_Click);
            // 
            // CopyPasswordMenuItem
            // 
            this.CopyPasswordMenuItem.Name = "CopyPasswordMenuItem";
            resources.ApplyResources(this.CopyPasswordMenuItem, "CopyPasswordMenuItem");
            this.CopyPasswordMenuItem.Click += new System.EventHandler(this.CopyPasswordMenuItem_Click);
            // 
            // LaunchUrlMenuItem
            // 
            this.LaunchUrlMenuItem.Name = "LaunchUrlMenuItem";
            resources.ApplyResources(this.LaunchUrlMenuItem, "LaunchUrlMenuItem");
            this.LaunchUrlMenuItem.Click += new System.EventHandler(this.LaunchUrlMenuItem_Click);
            // 
            // ImportFileDialog
            // 
            this.ImportFileDialog.DefaultExt = "xml";
            resources.ApplyResources(this.ImportFileDialog, "ImportFileDialog");
            // 
            // SaveSeparateFileDialog
            // 
            this.SaveSeparateFileDialog.DefaultExt = "skps";
            resources.ApplyResources(this.SaveSeparateFileDialog, "SaveSeparateFileDialog");
            this.SaveSeparateFileDialog.OverwritePrompt = false;
            // 
            // FilenameLabel
            // 
            resources.ApplyResources(this.FilenameLabel, "FilenameLabel");
            this.FilenameLabel.AutoEllipsis = true;
            this.FilenameLabel.Name = "FilenameLabel";
            // 
            // namingPatternButton
            // 
            resources.ApplyResources(this.namingPatternButton, "namingPatternButton");
            this.namingPatternButton.Name = "namingPatternButton";
            this.namingPatternButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.namingPatternButton.Click += new System.EventHandler(this.namingPatternButton_Click);
            // 
            // passwordGenerationButton
            // 
            resources.ApplyResources(this.passwordGenerationButton, "passwordGenerationButton");
            this.passwordGenerationButton.Name = "passwordGenerationButton";
            this.passwordGenerationButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.passwordGenerationButton.Click += new System.EventHandler(this.passwordGenerationButton_Click);
            // 
            // AddPasswordButton
            // 
            resources.ApplyResources(this.AddPasswordButton, "AddPasswordButton");
            this.AddPasswordButton.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Add16;
            this.AddPasswordButton.Name = "AddPasswordButton";
            this.AddPasswordButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.AddPasswordButton.StretchImage = false;
            this.AddPasswordButton.Click += new System.EventHandler(this.AddPasswordButton_Click);
            // 
            // EditPasswordButton
            // 
            resources.ApplyResources(this.EditPasswordButton, "EditPasswordButton");
            this.EditPasswordButton.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Edit16;
            this.EditPasswordButton.Name = "EditPasswordButton";
            this.EditPasswordButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.EditPasswordButton.StretchImage = false;
            this.EditPasswordButton.Click += new System.EventHandler(this.EditPasswordButton_Click);
            // 
            // DeletePasswordButton
            // 
            resources.ApplyResources(this.DeletePasswordButton, "DeletePasswordButton");
            this.DeletePasswordButton.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Delete16;
            this.DeletePasswordButton.Name = "DeletePasswordButton";
            this.DeletePasswordButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.DeletePasswordButton.StretchImage = false;
            this.DeletePasswordButton.Click += new System.EventHandler(this.DeletePasswordButton_Click);
            // 
            // ImportButton
            // 
            resources.ApplyResources(this.ImportButton, "ImportButton");
            this.ImportButton.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Import16;
            this.ImportButton.Name = "ImportButton";
            this.ImportButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ImportButton.StretchImage = false;
            this.ImportButton.Click += new System.EventHandler(this.ImportButton_Click);
            // 
            // DeleteStoreButton
            // 
            resources.ApplyResources(this.DeleteStoreButton, "DeleteStoreButton");
            this.DeleteStoreButton.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Delete16;
            this.DeleteStoreButton.Name = "DeleteStoreButton";
            this.DeleteStoreButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.DeleteStoreButton.StretchImage = false;
            this.DeleteStoreButton.Click += new System.EventHandler(this.DeleteStoreButton_Click);
            // 
            // AddStoreButton
            // 
            resources.ApplyResources(this.AddStoreButton, "AddStoreButton");
            this.AddStoreButton.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Add16;
            this.AddStoreButton.Name = "AddStoreButton";
            this.AddStoreButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.AddStoreButton.StretchImage = false;
            this.AddStoreButton.Click += new System.EventHandler(this.AddStoreButton_Click);
            // 
            // changeMainPasswordButton
            // 
            resources.ApplyResources(this.changeMainPasswordButton, "changeMainPasswordButton");
            this.changeMainPasswordButton.Name = "changeMainPasswordButton";
            this.changeMainPasswordButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.changeMainPasswordButton.Click += new System.EventHandler(this.changeMainPasswordButton_Click);
            // 
            // SlimLaunchPasswordsEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.changeMainPasswordButton);
            this.Controls.Add(this.DeleteStoreButton);
            this.Controls.Add(this.ImportButton);
            this.Controls.Add(this.AddStoreButton);
            this.Controls.Add(this.PasswordsTreeView);
            this.Controls.Add(this.DeletePasswordButton);
            this.Controls.Add(this.EditPasswordButton);
            this.Controls.Add(this.FilenameLabel);
            this.Controls.Add(this.AddPasswordButton);
            this.Controls.Add(this.namingPatternButton);
            this.Controls.Add(this.PasswordStoresCombo);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.passwordGenerationButton);
            this.Controls.Add(this.label2);
            this.Name = "SlimLaunchPasswordsEditor";
            this.PasswordsContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		/// <summary>
		/// Created in InitializeComponent and disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox PasswordStoresCombo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TreeView PasswordsTreeView;
		/// <summary>
		/// Defaults to the xml extension and is shown only by ImportPasswords.
		/// </summary>
		private System.Windows.Forms.OpenFileDialog ImportFileDialog;
		private System.Windows.Forms.ContextMenuStrip PasswordsContextMenu;
		private System.Windows.Forms.ToolStripMenuItem AddPasswordMenuItem;
		private System.Windows.Forms.ToolStripMenuItem EditPasswordMenuItem;
		private System.Windows.Forms.ToolStripMenuItem DeletePasswordMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ImportPasswordsMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem CopyPasswordMenuItem;
		private System.Windows.Forms.SaveFileDialog SaveSeparateFileDialog;
		private System.Windows.Forms.Label FilenameLabel;
		private System.Windows.Forms.ToolStripMenuItem CopyUserNameMenuItem;
		private System.Windows.Forms.ToolStripMenuItem CopyEmailMenuItem;
		private System.Windows.Forms.ToolStripMenuItem LaunchUrlMenuItem;
		private AlneNex.SlimKeys.SlimKeysButton namingPatternButton;
		private AlneNex.SlimKeys.SlimKeysButton passwordGenerationButton;
		private AlneNex.SlimKeys.SlimKeysButton AddPasswordButton;
		private AlneNex.SlimKeys.SlimKeysButton EditPasswordButton;
		private AlneNex.SlimKeys.SlimKeysButton DeletePasswordButton;
		private AlneNex.SlimKeys.SlimKeysButton ImportButton;
		private AlneNex.SlimKeys.SlimKeysButton DeleteStoreButton;
		private AlneNex.SlimKeys.SlimKeysButton AddStoreButton;
		private AlneNex.SlimKeys.SlimKeysButton changeMainPasswordButton;
		/// <summary>
		/// UpdateActions never changes this item. Read-only mode is enforced instead in
		/// AfterLabelEdit, which cancels the edit.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem RenamePasswordMenuItem;
    }
}
