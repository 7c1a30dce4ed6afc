/*
 * Builds the main window and keeps three views of the manager's hot keys in step: a tree of
 * providers with their handlers, a list grouped by provider or by hot key in one of four layouts,
 * and a property pane for one handler. RefreshHotKeyList rebuilds the tree and the list from
 * m_manager, and ShowHandler fills the pane. m_handler and m_hotKey hold the pair being shown, and
 * Delete, Change key, Apply and Cancel act on that pair. Add and Change key update the manager,
 * call UpdateConfiguration, then go through SelectHandler so the pane is set before the views are
 * rebuilt. The chosen view, the column widths and the window bounds are read from the slimKEYS
 * provider's global settings and written back to them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlneNex.Utils;

namespace AlneNex.SlimKeys
{
	/// <summary>
	/// The hot keys window: providers and their hot keys in a tree, the assigned hot keys in a
	/// list with four views, and a property pane for the selected handler.
	/// </summary>
	internal class HotKeysForm : BaseGradientForm
	{
		/// <summary>
		/// Source of providers, hot keys, plug-ins and colours; most toolbar actions go through it.
		/// </summary>
		GlobalHotKeyManager m_manager;
		ToolStrip m_toolStrip;
		ToolStripButton m_addButton;
		ToolStripButton m_deleteButton;
		ToolStripButton m_plugInsButton;
		ToolStripButton m_settingsButton;
		ToolStripButton m_registerButton;
		ToolStripButton m_infoButton;
		ToolStripButton m_helpButton;
		ToolStripButton m_shutdownButton;
		ToolStripComboBox m_viewCombo;
		SplitContainer m_paneSplit;
		SplitContainer m_listSplit;
		TreeView m_tree;
		ListView m_list;
		Panel m_propertyPane;
		Label m_handlerLabel;
		Button m_changeKeyButton;
		RadioButton m_automaticRadio;
		RadioButton m_customRadio;
		TextBox m_customText;
		Panel m_editorPanel;
		SlimKeysButton m_applyButton;
		SlimKeysButton m_cancelButton;

		/// <summary>
		/// Handler shown in the property pane, or null; ShowHandler sets it together with m_hotKey.
		/// </summary>
		HotKeyHandler m_handler;
		/// <summary>
		/// Hot key the shown handler is bound to. It may be null while m_handler is set, because
		/// OpenConfiguration passes null when the slimKEYS handler has no hot key.
		/// </summary>
		GlobalHotKey m_hotKey;
		/// <summary>
		/// Editor control returned by the handler's GetPropertyEditor and owned by this form:
		/// ShowHandler removes and disposes it before another handler is shown.
		/// </summary>
		Control m_editor;

		public HotKeysForm(GlobalHotKeyManager manager)
		{
			m_manager = manager;
			this.Text = "slimKEYS";
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Size = new Size(780, 560);
			this.MinimumSize = new Size(480, 360);
			this.Padding = new Padding(8, 30, 8, 16);

			m_toolStrip = new ToolStrip();
			m_toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			m_toolStrip.BackColor = Color.Transparent;
			m_toolStrip.ImageScalingSize = new Size(24, 24);
			m_addButton = AddButton("Add", Resources.slimKEYSAddDark24, new EventHandler(AddButton_Click));
			m_deleteButton = AddButton("Delete", Resources.slimKEYSDeleteDark24, new EventHandler(DeleteButton_Click));
			m_toolStrip.Items.Add(new ToolStripSeparator());
			m_plugInsButton = AddButton("Plug-ins", Resources.slimKEYSPlugInsDark24, new EventHandler(PlugInsButton_Click));
			m_settingsButton = AddButton("Settings", Resources.slimKEYSSettingsDark24, new EventHandler(SettingsButton_Click));
			m_registerButton = AddButton("Register", Resources.slimKEYSRegisterDark24, new EventHandler(RegisterButton_Click));
			m_infoButton = AddButton("About", Resources.slimKEYSInfoDark24, new EventHandler(InfoButton_Click));
			m_helpButton = AddButton("Help", null, new EventHandler(HelpButton_Click));
			m_toolStrip.Items.Add(new ToolStripSeparator());
			m_viewCombo = new ToolStripComboBox();
			m_viewCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			m_viewCombo.Size = new Size(170, 24);
			// In the order of HotKeyView.
			m_viewCombo.Items.AddRange(new object[] { "By provider", "By hot key", "By provider (details)", "By hot key (details)" });
			// The saved index must be a valid combo index from 0 to 3, because the setter throws
			// otherwise and RefreshHotKeyList casts it to HotKeyView.
			m_viewCombo.SelectedIndex = OpenSlimKeysHotKeyHandlerProvider.GlobalInstance.LastView;
			// Widths are saved first because the list still has the old view's columns;
			// RefreshHotKeyList then clears them and builds the new columns from the stored
			// widths.
			m_viewCombo.SelectedIndexChanged += delegate { SaveColumnWidths(); RefreshHotKeyList(); };
			m_toolStrip.Items.Add(m_viewCombo);
			m_shutdownButton = AddButton("Quit", Resources.slimKEYSShutdownDark24, new EventHandler(ShutdownButton_Click));
			m_shutdownButton.Alignment = ToolStripItemAlignment.Right;

			m_tree = new TreeView();
			m_tree.Dock = DockStyle.Fill;
			m_tree.DrawMode = TreeViewDrawMode.OwnerDrawAll;
			m_tree.FullRowSelect = true;
			m_tree.HideSelection = false;
			m_tree.ShowLines = false;
			m_tree.ItemHeight = 20;
			// HandlerTreeNode lines its labels up at the width measured in 8 point bold.
			m_tree.Font = new Font(this.Font.FontFamily, 8f);
			m_tree.ImageList = new ImageList();
			m_tree.ImageList.ColorDepth = ColorDepth.Depth32Bit;
			m_tree.ImageList.Images.Add(HandlerTreeNode.ActiveKey, Resources.ActiveHotKey2);
			m_tree.ImageList.Images.Add(HandlerTreeNode.InactiveKey, Resources.InactiveHotKey2);
			// The slimKEYS provider's tree image is keyed by its verb.
			m_tree.ImageList.Images.Add(OpenSlimKeysHotKeyHandlerProvider.GlobalInstance.Verb, Resources.slimKEYS);
			m_tree.DrawNode += new DrawTreeNodeEventHandler(Tree_DrawNode);
			m_tree.AfterSelect += new TreeViewEventHandler(Tree_AfterSelect);

			m_list = new ListView();
			m_list.Dock = DockStyle.Fill;
			m_list.FullRowSelect = true;
			m_list.HideSelection = false;
			m_list.MultiSelect = false;
			m_list.ShowGroups = true;
			m_list.TileSize = new Size(320, 40);
			// Image 0: key not registered, 1: registered, 2: inactive handler.
			m_list.SmallImageList = new ImageList();
			m_list.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;
			m_list.SmallImageList.Images.Add(Resources.InactiveHotKey2.ToBitmap());
			m_list.SmallImageList.Images.Add(Resources.ActiveHotKey2.ToBitmap());
			m_list.SmallImageList.Images.Add(ToolStripRenderer.CreateDisabledImage(Resources.InactiveHotKey2.ToBitmap()));
			// Tile view draws from the large image list, so both sizes share one set of images.
			m_list.LargeImageList = m_list.SmallImageList;
			m_list.SelectedIndexChanged += new EventHandler(List_SelectedIndexChanged);
			m_list.ColumnClick += new ColumnClickEventHandler(List_ColumnClick);

			m_listSplit = new SplitContainer();
			m_listSplit.Dock = DockStyle.Fill;
			m_listSplit.Panel1.Controls.Add(m_tree);
			m_listSplit.Panel2.Controls.Add(m_list);

			CreatePropertyPane();

			m_paneSplit = new SplitContainer();
			m_paneSplit.Dock = DockStyle.Fill;
			m_paneSplit.Orientation = Orientation.Horizontal;
			m_paneSplit.BackColor = Color.Transparent;
			m_paneSplit.Panel1.Controls.Add(m_listSplit);
			m_paneSplit.Panel2.Controls.Add(m_propertyPane);

			this.Controls.Add(m_paneSplit);
			this.Controls.Add(m_toolStrip);

			// Window position and size as kept by the slimKEYS provider; a negative width means
			// the window was maximized.
			OpenSlimKeysHotKeyHandlerProvider settings = OpenSlimKeysHotKeyHandlerProvider.GlobalInstance;
			// EmptyPoint means no position was saved, and the window then stays centred on screen.
			if (settings.LastLocation != OpenSlimKeysHotKeyHandlerProvider.EmptyPoint)
			{
				this.StartPosition = FormStartPosition.Manual;
				this.Location = settings.LastLocation;
			}
			if (!settings.LastSize.IsEmpty)
			{
				// Example: a saved size of -900 x 600 restores a 900 x 600 window and then
				// maximizes it.
				this.Size = new Size(Math.Abs(settings.LastSize.Width), settings.LastSize.Height);
				if (settings.LastSize.Width < 0)
					this.WindowState = FormWindowState.Maximized;
			}

			// Clears the pane and disables both the pane and the Delete button before anything is
			// selected.
			ShowHandler(null, null);
			RefreshHotKeyList();
		}

		/// <summary>
		/// Adds a toolbar button with its image above the text; buttons appear in the order of the
		/// calls.
		/// </summary>
		ToolStripButton AddButton(string text, Image image, EventHandler click)
		{
			ToolStripButton button = new ToolStripButton(text, image, click);
			button.TextImageRelation = TextImageRelation.ImageAboveText;
			m_toolStrip.Items.Add(button);
			return button;
		}

		/// <summary>
		/// Lays out the property pane. A header at the top holds the handler label, the Change key
		/// button and the description choice, Apply and Cancel sit at the bottom, and the handler's
		/// editor fills the space between them.
		/// </summary>
		void CreatePropertyPane()
		{
			m_handlerLabel = new Label();
			m_handlerLabel.Location = new Point(0, 6);
			m_handlerLabel.AutoSize = true;
			m_handlerLabel.Font = new Font(this.Font, FontStyle.Bold);

			m_changeKeyButton = new Button();
			m_changeKeyButton.Location = new Point(0, 28);
			m_changeKeyButton.Size = new Size(110, 24);
			m_changeKeyButton.Text = "Change key...";
			m_changeKeyButton.Click += new EventHandler(ChangeKeyButton_Click);

			m_automaticRadio = new RadioButton();
			m_automaticRadio.Location = new Point(124, 30);
			m_automaticRadio.AutoSize = true;
			m_automaticRadio.Text = Messages.AutomaticDescriptionCaption;

			m_customRadio = new RadioButton();
			m_customRadio.Location = new Point(230, 30);
			m_customRadio.AutoSize = true;
			m_customRadio.Text = Messages.CustomDescriptionCaption;
			// The custom text box can be edited only while Custom is chosen.
			m_customRadio.CheckedChanged += delegate { m_customText.Enabled = m_customRadio.Checked; };

			m_customText = new TextBox();
			m_customText.Location = new Point(320, 29);
			m_customText.Width = 300;

			Panel header = new Panel();
			header.Dock = DockStyle.Top;
			header.Height = 58;
			header.BackColor = Color.Transparent;
			header.Controls.AddRange(new Control[] { m_handlerLabel, m_changeKeyButton, m_automaticRadio, m_customRadio, m_customText });

			m_applyButton = new SlimKeysButton();
			m_applyButton.Text = "Apply";
			m_applyButton.Size = new Size(80, 26);
			m_applyButton.Click += new EventHandler(ApplyButton_Click);
			m_cancelButton = new SlimKeysButton();
			m_cancelButton.Text = "Cancel";
			m_cancelButton.Size = new Size(80, 26);
			m_cancelButton.Click += new EventHandler(CancelButton_Click);
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 32;
			// Right to left, so Cancel, added first, sits at the far right with Apply to its left.
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.BackColor = Color.Transparent;
			buttons.Controls.Add(m_cancelButton);
			buttons.Controls.Add(m_applyButton);

			m_editorPanel = new Panel();
			m_editorPanel.Dock = DockStyle.Fill;
			m_editorPanel.AutoScroll = true;
			m_editorPanel.BackColor = Color.Transparent;

			m_propertyPane = new Panel();
			m_propertyPane.Dock = DockStyle.Fill;
			m_propertyPane.BackColor = Color.Transparent;
			// Docking lays out the last added control first, so the buttons and the header take
			// the bottom and top edges before the editor panel fills what remains.
			m_propertyPane.Controls.Add(m_editorPanel);
			m_propertyPane.Controls.Add(header);
			m_propertyPane.Controls.Add(buttons);
		}

		protected override void OnLoad(EventArgs e)
		{
			// Colours are applied before the splitters are placed and before the base load runs.
			m_manager.UpdateColors(this);
			// The tree pane gets 280 pixels or half the width, whichever is smaller; a 700 pixel
			// split gives 280, a 400 pixel split gives 200.
			m_listSplit.SplitterDistance = Math.Min(280, m_listSplit.Width / 2);
			// Leaves about 250 pixels for the property pane but at least 100 for the lists; a
			// height of 500 gives 250, a height of 300 gives 100.
			m_paneSplit.SplitterDistance = Math.Max(100, m_paneSplit.Height - 250);
			base.OnLoad(e);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			OpenSlimKeysHotKeyHandlerProvider settings = OpenSlimKeysHotKeyHandlerProvider.GlobalInstance;
			// Stores the column widths, the view and the bounds on the provider's settings so the
			// next window opens the same way.
			SaveColumnWidths();
			settings.LastView = m_viewCombo.SelectedIndex;
			// A minimized window leaves the previously stored bounds unchanged.
			if (this.WindowState == FormWindowState.Normal)
			{
				settings.LastLocation = this.Location;
				settings.LastSize = this.Size;
			}
			else if (this.WindowState == FormWindowState.Maximized)
			{
				// RestoreBounds gives the bounds of the normal state, and the negative width
				// records the maximized state for the constructor to read back.
				settings.LastLocation = this.RestoreBounds.Location;
				settings.LastSize = new Size(-this.RestoreBounds.Width, this.RestoreBounds.Height);
			}
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Selects the slimKEYS handler and shows its settings.
		/// </summary>
		public void OpenConfiguration()
		{
			OpenSlimKeysHotKeyHandler handler = OpenSlimKeysHotKeyHandlerProvider.GlobalInstance.GlobalHandler;
			GlobalHotKey handlerHotKey = null;
			// If several hot keys carry the handler, the last one in the manager's order wins.
			// With none, the pane shows the handler without a hot key and Delete stays disabled.
			foreach (GlobalHotKey hotKey in m_manager.HotKeys)
			{
				if (hotKey.Handlers.Contains(handler))
					handlerHotKey = hotKey;
			}
			ShowHandler(handler, handlerHotKey);
		}

		/// <summary>
		/// Rebuilds the tree and the list from the manager; the shown handler stays selected
		/// while it still has a hot key.
		/// </summary>
		public void RefreshHotKeyList()
		{
			// Taken before the tree is cleared so the same handler can be found again among the
			// new nodes.
			HotKeyHandler shown = m_handler;
			HandlerTreeNode shownNode = null;
			m_tree.BeginUpdate();
			m_tree.Nodes.Clear();
			// Each provider node collects, across all hot keys, the handlers whose Provider is
			// that provider. A bound handler therefore appears under its own provider once for
			// each hot key that carries it.
			foreach (HotKeyHandlerProvider provider in m_manager.Providers.Values)
			{
				ProviderTreeNode providerNode = new ProviderTreeNode(provider, m_tree);
				m_tree.Nodes.Add(providerNode);
				foreach (GlobalHotKey hotKey in m_manager.HotKeys)
				{
					foreach (HotKeyHandler handler in hotKey.Handlers)
					{
						if (handler.Provider != provider)
							continue;
						HandlerTreeNode node = new HandlerTreeNode(handler, hotKey, m_tree);
						providerNode.Nodes.Add(node);
						if (handler == shown)
							shownNode = node;
					}
				}
			}
			m_tree.ExpandAll();
			// Scrolls the tree back to its first node after the rebuild.
			if (m_tree.Nodes.Count > 0)
				m_tree.Nodes[0].EnsureVisible();
			m_tree.EndUpdate();

			HotKeyView view = (HotKeyView)m_viewCombo.SelectedIndex;
			// Indices 0 and 2 group by provider; 0 and 1 use tiles, while 2 and 3 use details.
			bool byProvider = view == HotKeyView.Provider || view == HotKeyView.ProviderSmall;
			OpenSlimKeysHotKeyHandlerProvider settings = OpenSlimKeysHotKeyHandlerProvider.GlobalInstance;
			m_list.BeginUpdate();
			// The sorter is removed while items are added so the list is not sorted on each
			// insert; setting it again after filling sorts the list once.
			m_list.ListViewItemSorter = null;
			m_list.Items.Clear();
			m_list.Groups.Clear();
			m_list.Columns.Clear();
			m_list.View = view == HotKeyView.Provider || view == HotKeyView.HotKey ? View.Tile : View.Details;
			// Columns by view: tiles by provider show Hot key and Description, tiles by hot key
			// show Provider and Description, details by provider show Hot key and Description, and
			// details by hot key show Hot key, Description and Provider.
			if (view == HotKeyView.HotKey)
				AddColumn("Provider", settings.ProviderColumnWidth);
			else
				AddColumn("Hot key", settings.HotKeyColumnWidth);
			AddColumn("Description", settings.DescriptionColumnWidth);
			if (view == HotKeyView.HotKeySmall)
				AddColumn("Provider", settings.ProviderColumnWidth);

			// Holds one group per provider or per hot key object, created the first time AddGroup
			// sees it.
			Dictionary<object, ListViewGroup> groups = new Dictionary<object, ListViewGroup>();
			if (byProvider)
			{
				// In the provider views every provider gets a group up front, even one with no hot
				// keys.
				foreach (HotKeyHandlerProvider provider in m_manager.Providers.Values)
					AddGroup(groups, provider, provider.Verb, provider.Verb + " - " + provider.Description);
			}
			foreach (GlobalHotKey hotKey in m_manager.HotKeys)
			{
				foreach (HotKeyHandler handler in hotKey.Handlers)
				{
					// One item per handler, so a hot key with two handlers shows up twice.
					AssignedHotKeyListViewItem item = new AssignedHotKeyListViewItem(hotKey, handler, view);
					item.Group = byProvider
						? AddGroup(groups, handler.Provider, handler.Provider.Verb, handler.Provider.Verb + " - " + handler.Provider.Description)
						: AddGroup(groups, hotKey, hotKey.ToString(), hotKey.ToString());
					m_list.Items.Add(item);
				}
			}
			// A group that is still empty gets a placeholder row so the provider stays visible,
			// padded with one blank subitem per column so Details view has a cell in each. Only
			// the provider views can produce empty groups, because hot key groups are created
			// together with their first item.
			foreach (ListViewGroup group in groups.Values)
			{
				if (group.Items.Count == 0)
				{
					ListViewItem empty = new EmptyGroupListViewItem(group);
					while (empty.SubItems.Count < m_list.Columns.Count)
						empty.SubItems.Add(string.Empty);
					m_list.Items.Add(empty);
				}
			}
			m_list.ListViewItemSorter = new HotKeyListSorter();
			m_list.EndUpdate();

			// When the shown handler is still bound, its new node is selected and the label takes
			// the hot key from that node. When the handler is gone, the pane is cleared.
			if (shownNode != null)
			{
				m_tree.SelectedNode = shownNode;
				ShowHandler(shown, shownNode.HotKey);
			}
			else if (shown != null)
			{
				ShowHandler(null, null);
			}
		}

		void AddColumn(string text, int width)
		{
			// The header text is kept in Tag; SaveColumnWidths uses it to find the stored width
			// that a column belongs to.
			ColumnHeader column = m_list.Columns.Add(text, width);
			column.Tag = text;
		}

		ListViewGroup AddGroup(Dictionary<object, ListViewGroup> groups, object tag, string name, string header)
		{
			ListViewGroup group;
			// Creates, registers and adds a group only the first time a tag is seen; later calls
			// return the same group.
			if (!groups.TryGetValue(tag, out group))
			{
				group = new ListViewGroup(name, header);
				group.Tag = tag;
				groups[tag] = group;
				m_list.Groups.Add(group);
			}
			return group;
		}

		void SaveColumnWidths()
		{
			OpenSlimKeysHotKeyHandlerProvider settings = OpenSlimKeysHotKeyHandlerProvider.GlobalInstance;
			// Tile views are skipped and leave the stored widths as they are.
			if (m_list.View != View.Details)
				return;
			foreach (ColumnHeader column in m_list.Columns)
			{
				// Any column other than Hot key and Description is taken to be the Provider
				// column.
				if ((string)column.Tag == "Hot key")
					settings.HotKeyColumnWidth = column.Width;
				else if ((string)column.Tag == "Description")
					settings.DescriptionColumnWidth = column.Width;
				else
					settings.ProviderColumnWidth = column.Width;
			}
		}

		/// <summary>
		/// Shows the handler in the property pane with its editor, or an empty pane for null.
		/// The pane is kept when the handler is already shown.
		/// </summary>
		void ShowHandler(HotKeyHandler handler, GlobalHotKey hotKey)
		{
			// A refresh or a repeated selection of the same handler only updates the hot key and
			// the label, so the editor and any edits not yet applied stay in place.
			if (handler != null && handler == m_handler)
			{
				m_hotKey = hotKey;
				m_handlerLabel.Text = (hotKey == null ? string.Empty : hotKey + " : ") + handler.Provider.Verb;
				return;
			}
			// The old editor is owned here and is disposed once it is taken out of the panel.
			if (m_editor != null)
			{
				m_editorPanel.Controls.Remove(m_editor);
				m_editor.Dispose();
				m_editor = null;
			}
			m_handler = handler;
			m_hotKey = hotKey;
			m_propertyPane.Enabled = handler != null;
			// Delete needs both a handler and a hot key to remove.
			m_deleteButton.Enabled = handler != null && hotKey != null;
			m_handlerLabel.Text = handler == null ? string.Empty : (hotKey == null ? string.Empty : hotKey + " : ") + handler.Provider.Verb;
			m_customText.Text = handler == null ? string.Empty : handler.CustomDescription;
			// A null or empty custom description selects Automatic.
			m_automaticRadio.Checked = handler == null || string.IsNullOrEmpty(handler.CustomDescription);
			m_customRadio.Checked = !m_automaticRadio.Checked;
			m_customText.Enabled = m_customRadio.Checked;
			// A handler that is not an IWindowsFormsEditor shows only the header, with an empty
			// editor area.
			IWindowsFormsEditor editor = handler as IWindowsFormsEditor;
			if (editor != null)
			{
				m_editor = editor.GetPropertyEditor();
				m_editorPanel.Controls.Add(m_editor);
				// UpdateColors runs again now that the new editor is part of the form.
				m_manager.UpdateColors(this);
			}
		}

		void SelectHandler(HotKeyHandler handler, GlobalHotKey hotKey)
		{
			// ShowHandler runs first so m_handler already holds the handler when RefreshHotKeyList
			// looks for its node; in the other order a new handler would not get its tree node
			// selected.
			ShowHandler(handler, hotKey);
			RefreshHotKeyList();
		}

		void Tree_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			// Each node draws itself, and the default drawing is used when the node returns false
			// or is not a SlimKeysTreeNode.
			SlimKeysTreeNode node = e.Node as SlimKeysTreeNode;
			if (node == null || !node.DrawNode(e.Graphics, e.Bounds, e.State))
				e.DrawDefault = true;
		}

		void Tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Provider nodes leave the pane as it is. Selecting a node during RefreshHotKeyList
			// comes back here with the shown handler, which only updates the label.
			HandlerTreeNode node = e.Node as HandlerTreeNode;
			if (node != null)
				ShowHandler(node.Handler, node.HotKey);
		}

		void List_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Empty-group placeholders are not AssignedHotKeyListViewItem and leave the pane
			// unchanged.
			AssignedHotKeyListViewItem item = m_list.SelectedItems.Count == 0 ? null
				: m_list.SelectedItems[0] as AssignedHotKeyListViewItem;
			if (item != null)
				ShowHandler(item.Handler, item.HotKey);
		}

		void List_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// A click on the column already sorted by a ListViewStringComparer reverses its order.
			// Any other click sorts by the clicked column with a new comparer, which replaces
			// whatever sorter was set.
			ListViewStringComparer comparer = m_list.ListViewItemSorter as ListViewStringComparer;
			if (comparer != null && comparer.SortColumn == e.Column)
				comparer.ToggleSortOrder();
			else
				m_list.ListViewItemSorter = comparer = new ListViewStringComparer(m_list, e.Column);
			m_list.Sort();
		}

		void AddButton_Click(object sender, EventArgs e)
		{
			HotKeyHandlerProvider provider;
			using (SelectProviderForm form = new SelectProviderForm())
				provider = form.ShowDialog(this, m_manager.Providers.Values, false);
			// A null provider means nothing was chosen, and nothing is added.
			if (provider == null)
				return;
			try
			{
				HotKeyHandler handler = provider.CreateInstance();
				Keys key = Keys.None, modifiers = Keys.None;
				// EditHandler fills in the key and modifiers by reference. When it returns false,
				// the new handler was never added to a hot key and is disposed here.
				if (!m_manager.EditHandler(ref key, ref modifiers, handler))
				{
					handler.Dispose();
					return;
				}
				// The hot key is created and bound only once a key has been chosen.
				GlobalHotKey hotKey = (GlobalHotKey)m_manager.CreateHotKey(key, modifiers);
				m_manager.AddHotKey(hotKey, handler);
				m_manager.UpdateConfiguration();
				SelectHandler(handler, hotKey);
			}
			catch (Exception ex)
			{
				// A failure at any step, from creating the handler through UpdateConfiguration, is
				// reported as a provider load error.
				MessageBox.Show(this, string.Format(Messages.ProviderLoadNewErrorFormat, ex.Message),
					Messages.ProviderLoadNewErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void DeleteButton_Click(object sender, EventArgs e)
		{
			HotKeyHandler handler = m_handler;
			GlobalHotKey hotKey = m_hotKey;
			// Nothing happens without a shown handler and hot key, or when the answer is not Yes.
			if (handler == null || hotKey == null || MessageBox.Show(this,
				string.Format(Messages.ConfirmDeleteHotKeyFormat, hotKey), Messages.ConfirmDeleteHotKeyTitle,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			try
			{
				// The binding is removed before the handler is disposed, and the configuration is
				// updated last.
				m_manager.RemoveHotKey(hotKey, handler);
				handler.Dispose();
				m_manager.UpdateConfiguration();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, string.Format(Messages.RemoveHandlerErrorFormat, handler.Description, ex.Message),
					Messages.RemoveHandlerErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void ChangeKeyButton_Click(object sender, EventArgs e)
		{
			HotKeyHandler handler = m_handler;
			GlobalHotKey oldHotKey = m_hotKey;
			// With no current hot key, the key editor starts from Keys.None.
			Keys key = oldHotKey == null ? Keys.None : oldHotKey.Key;
			Keys modifiers = oldHotKey == null ? Keys.None : oldHotKey.Modifiers;
			// Nothing changes when the dialog is cancelled or returns the same key and modifiers.
			if (!m_manager.EditHandler(ref key, ref modifiers, handler)
				|| (oldHotKey != null && key == oldHotKey.Key && modifiers == oldHotKey.Modifiers))
				return;
			// The old binding is removed first; a new hot key is then created for the new keys and
			// the handler is added to it.
			if (oldHotKey != null)
				m_manager.RemoveHotKey(oldHotKey, handler);
			GlobalHotKey hotKey = (GlobalHotKey)m_manager.CreateHotKey(key, modifiers);
			m_manager.AddHotKey(hotKey, handler);
			m_manager.UpdateConfiguration();
			SelectHandler(handler, hotKey);
		}

		void ApplyButton_Click(object sender, EventArgs e)
		{
			HotKeyHandler handler = m_handler;
			GlobalHotKey hotKey = m_hotKey;
			// Automatic is stored as a null custom description.
			handler.CustomDescription = m_customRadio.Checked ? m_customText.Text : null;
			IWindowsFormsEditor editor = handler as IWindowsFormsEditor;
			if (editor != null)
				editor.ApplyPropertyEditor(m_editor);
			m_manager.UpdateConfiguration();
			// Rebuilds the views so a changed description appears in them; because the handler is
			// unchanged, this alone does not rebuild the pane.
			RefreshHotKeyList();
			// The pane is built again from the applied settings.
			ShowHandler(null, null);
			ShowHandler(handler, hotKey);
		}

		void CancelButton_Click(object sender, EventArgs e)
		{
			HotKeyHandler handler = m_handler;
			GlobalHotKey hotKey = m_hotKey;
			// Only editor handlers have edits to cancel; the description fields are reset by the
			// rebuild below.
			IWindowsFormsEditor editor = handler as IWindowsFormsEditor;
			if (editor != null)
				editor.CancelPropertyEditor(m_editor);
			// The pane is built again from the handler's kept settings.
			ShowHandler(null, null);
			ShowHandler(handler, hotKey);
		}

		void PlugInsButton_Click(object sender, EventArgs e)
		{
			using (PlugInsForm form = new PlugInsForm())
			{
				// The dialog gets the manager's colours before it is shown, and plug-in changes
				// are passed on only after OK.
				m_manager.UpdateColors(form);
				if (form.ShowDialog(this, m_manager.PlugIns) == DialogResult.OK)
					m_manager.ChangePlugIns(form.ActivatedPlugIns, form.DisabledPlugIns);
			}
		}

		void SettingsButton_Click(object sender, EventArgs e)
		{
			// Settings does the same as selecting the slimKEYS handler.
			OpenConfiguration();
		}

		/// <summary>
		/// A key that is not valid is refused and the previous key (and trial strip) stays.
		/// </summary>
		void RegisterButton_Click(object sender, EventArgs e)
		{
			Dictionary<string, string> values;
			using (HtmlForm form = new HtmlForm(m_manager))
			{
				// The returned values are keyed by field name, and "button" holds the pressed
				// button's DialogResult as text.
				values = form.ShowDialog("Register slimKEYS",
					"<p>Please enter your slimKEYS license key:</p><input name=\"license\" value=\"\">",
					DialogResult.Cancel, DialogResult.OK);
			}
			// Cancel or an empty field leaves the license key as it is.
			if (values["button"] != DialogResult.OK.ToString() || string.IsNullOrEmpty(values["license"]))
				return;
			try
			{
				// Spaces around the key are trimmed before it is set.
				m_manager.LicenseKey = values["license"].Trim();
				m_manager.UpdateConfiguration();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "The license key is not valid: " + ex.Message, "Register slimKEYS",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			// Colours and painting are refreshed whether or not the key was accepted.
			m_manager.UpdateColors(this);
			Invalidate();
		}

		void InfoButton_Click(object sender, EventArgs e)
		{
			using (AboutForm form = new AboutForm())
				form.ShowDialog(this);
		}

		/// <summary>
		/// Help of the shown handler, else of its provider (or the selected one, or slimKEYS).
		/// </summary>
		void HelpButton_Click(object sender, EventArgs e)
		{
			// The handler's own help comes first; if ShowHelp returns false, the code falls
			// through to a provider.
			IHelpProvider help = m_handler as IHelpProvider;
			if (help != null && help.ShowHelp(null))
				return;
			ProviderTreeNode node = m_tree.SelectedNode as ProviderTreeNode;
			// Provider order: the shown handler's provider, else the selected provider node's
			// provider, else the slimKEYS provider.
			HotKeyHandlerProvider provider = m_handler != null ? m_handler.Provider
				: node != null ? node.Provider : OpenSlimKeysHotKeyHandlerProvider.GlobalInstance;
			help = provider as IHelpProvider;
			if (help != null)
				help.ShowHelp(null);
		}

		void ShutdownButton_Click(object sender, EventArgs e)
		{
			// Application.Exit closes the open forms, so OnFormClosing still stores the settings.
			Application.Exit();
		}
	}
}
