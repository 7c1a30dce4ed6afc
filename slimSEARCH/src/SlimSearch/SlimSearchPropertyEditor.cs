/*
 * Provides the settings panel for a SlimSearchHotKeyHandler, where the user reorders, adds,
 * deletes and edits search entries and picks how many days of search history to keep. The handler
 * constructor loads each entry's Clone() into an owner-drawn list box, and ApplyChanges later
 * writes the list contents back into the handler. Selecting a list item runs UpdateState, which
 * swaps in the entry's own editor control and fills the title and prefix fields. While it fills
 * them, the m_changingSelection flag stops the field change handlers from writing back into the
 * entry. Buttons, context menu items and list shortcut keys all route to the same add, delete and
 * move methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using AlneNex.SlimKeys;
using AlneNex.SlimKeys.Utils;
using AlneNex.SlimKeys.SlimSearch.Properties;

namespace AlneNex.SlimKeys.SlimSearch
{
  /// <summary>
  /// Designer and editor for SlimSearchHotKeyHandler properties.
  /// </summary>
  internal class SlimSearchPropertyEditor : UserControl
  {
    /// <summary>
    /// Builds the controls, then binds the history combo to fixed day counts. InitializeComponent
    /// must run first because it creates historyDaysCombo. Each item shows its text and yields its
    /// int value through SelectedValue, so "1 month" gives 30 and the Always item gives 36500, i.e.
    /// 100 × 365 days. Never maps to 0.
    /// </summary>
    public SlimSearchPropertyEditor()
    {
      InitializeComponent();

      // Initialize history combo with localized period names.
      string day = Messages.Day;
      string days = Messages.Days;
      string month = Messages.Month;
      string months = Messages.Months;
      string year = Messages.Year;
      historyDaysCombo.DisplayMember = "Text";
      historyDaysCombo.ValueMember = "Value";
      historyDaysCombo.DataSource =
        new ComboBoxItem<int>[]
        {
          new ComboBoxItem<int>(Messages.Never, 0),
          new ComboBoxItem<int>("1 " + day, 1),
          new ComboBoxItem<int>("2 " + days, 2),
          new ComboBoxItem<int>("3 " + days, 3),
          new ComboBoxItem<int>("5 " + days, 5),
          new ComboBoxItem<int>("7 " + days, 7),
          new ComboBoxItem<int>("1 " + month, 30),
          new ComboBoxItem<int>("2 " + months, 60),
          new ComboBoxItem<int>("3 " + months, 90),
          new ComboBoxItem<int>("6 " + months, 180),
          new ComboBoxItem<int>("1 " + year, 365),
          new ComboBoxItem<int>(Messages.Always, 36500)
        }
      ;
    }

    /// <summary>
    /// Loads the editor from a handler and keeps it in m_handler, which the clear-history,
    /// add-predefined and add-new actions rely on. A null handler throws instead of leaving the
    /// panel half loaded.
    /// </summary>
    public SlimSearchPropertyEditor(SlimSearchHotKeyHandler handler) : this()
    {
      if (handler == null) throw new ArgumentNullException("handler");

      m_handler = handler;

      // The list holds what each entry's Clone returns, not the objects in handler.Searches. Field
      // edits therefore change only these list objects until ApplyChanges puts them into Searches.
      foreach (SearchEntry entry in handler.Searches)
      {
        searchEntryList.Items.Add(entry.Clone());
      }

      // Selects the combo item whose Value matches the stored day count, for example 90 selects
      // the "3 months" item.
      historyDaysCombo.SelectedValue = handler.HistoryDays;

      // Sets the button and group enabled states for the initial selection, which is none, so
      // editing, moving and deleting start out disabled.
      UpdateState();
    }
    
    /// <summary>
    /// Replaces the handler's search list with the list box contents in their displayed order, so
    /// moving an entry up or down here sets its order in Searches. The list objects themselves are
    /// added, not copies.
    /// </summary>
    public void ApplyChanges(SlimSearchHotKeyHandler handler)
    {
      if (handler == null) throw new ArgumentNullException("handler");

      handler.Searches.Clear();
      foreach (SearchEntry entry in searchEntryList.Items)
      {
        handler.Searches.Add(entry);

        // If an entry is added to Searches, it must also exist in the history.
        if (!handler.MyProvider.SearchHistory.ContainsKey(entry.Title))
        {
          // History is keyed by title, so when two entries share a title only the first one is
          // added. An entry whose title is already in the history is not written over.
          handler.MyProvider.SearchHistory.Add(entry.Title, entry);
        }
      }
      // Writes the history setting only when an item is selected, so a panel with no combo
      // selection leaves HistoryDays as it was.
      if (historyDaysCombo.SelectedItem != null)
      {
        handler.HistoryDays = (int) historyDaysCombo.SelectedValue;
      }
    }

    /// <summary>
    /// Update enabled state of form and update contents of drawing surface.
    /// </summary>
    private void UpdateState()
    {
      // Dispose of existing editor control.
      if (m_editor != null)
      {
        // The previous entry's editor is removed from the group and disposed before a new one may
        // be created, so only one editor control is ever hosted.
        optionsGroup.Controls.Remove(m_editor);
        m_editor.Dispose();
        m_editor = null;
      }

      // The enabled states follow the selected index. With 4 items and index 3 selected, Up is
      // enabled and Down is disabled, since 3 is not below 4 - 1. With index -1, editing, deleting
      // and both moves are disabled.
      int index = searchEntryList.SelectedIndex;
      editSearchGroup.Enabled = (index != -1);
      moveUpButton.Enabled = (index > 0);
      moveDownButton.Enabled = ((index != -1) && (index < searchEntryList.Items.Count - 1));
      deleteEntryButton.Enabled = (index != -1);

      // Used by edit events to avoid updating items while selection changes.
      m_changingSelection = true;
      try
      {
        SearchEntry entry = searchEntryList.SelectedItem as SearchEntry;
        if (entry != null)
        {
          // If search entry is editable, 
          // create editor and add to panel.
          IWindowsFormsEditable editable = entry as IWindowsFormsEditable;
          if (editable != null)
          {
            // The editable entry builds its own options control. A null result means there is
            // nothing to host, and the options group stays empty.
            m_editor = editable.CreateEditor(true);
            if (m_editor != null)
            {
              // The form grows when the editor doesn't fit the group's inner width, allowing 20
              // pixels for the group's borders. With a 300-wide group and a 320-wide editor, 320 >
              // 280, so the form widens by 320 + 20 - 300 = 40. MinimumSize is raised too, so the
              // user cannot shrink the form back below the editor.
              if (m_editor.Width > optionsGroup.Width - 20)
              {
                ParentForm.Width += m_editor.Width + 20 - optionsGroup.Width;
                ParentForm.MinimumSize = new Size(ParentForm.Width, ParentForm.MinimumSize.Height);
              }
              // The same growth rule applies to height, with 27 pixels reserved for the group
              // caption and border.
              if (m_editor.Height > optionsGroup.Height - 27)
              {
                ParentForm.Height += m_editor.Height + 27 - optionsGroup.Height;
                ParentForm.MinimumSize = new Size(ParentForm.MinimumSize.Width, ParentForm.Height);
              }
              // Fill docking makes the editor track the group's size after any form resize above.
              m_editor.Dock = DockStyle.Fill;
              optionsGroup.Controls.Add(m_editor);
            }
          }
          // Loads the common fields while m_changingSelection is true, so the change events raised
          // by these assignments do not write the values back into the entry.
          titleTextBox.Text = entry.Title;
          acceptPrefixCheck.Checked = entry.AcceptPrefix;
          prefixTextBox.Text = entry.Prefix;
          requireSpaceCheck.Checked = entry.RequireSpaceAfterPrefix;
        }
        else
        {
          titleTextBox.Text = string.Empty;
          acceptPrefixCheck.Checked = false;
          prefixTextBox.Text = string.Empty;
          // With nothing selected the fields are reset. RequireSpace defaults to checked, and the
          // prefix box and space check become disabled through acceptPrefixCheck_CheckedChanged.
          requireSpaceCheck.Checked = true;
        }
      }
      finally
      {
        // Cleared in finally so that if the editor or a setter throws, later user edits still
        // reach the entry.
        m_changingSelection = false;
      }
    }

    /// <summary>
    /// Clear search history.
    /// </summary>
    private void clearHistoryButton_Click(object sender, EventArgs e)
    {
      // The history is cleared on the handler at once, not deferred to ApplyChanges. The button is
      // disabled even when no handler was given.
      if (m_handler != null)
      {
        m_handler.History.Clear();
      }
      clearHistoryButton.Enabled = false;
    }

    private void moveUpButton_Click(object sender, EventArgs e)
    {
      MoveEntryUp();
    }

    /// <summary>
    /// Moves the selected entry one place up by removing it and inserting it again. Setting
    /// SelectedIndex afterwards keeps the moved entry selected and runs UpdateState, which
    /// refreshes the Up and Down buttons. Index 0 is left alone.
    /// </summary>
    private void MoveEntryUp()
    {
      SearchEntry entry = searchEntryList.SelectedItem as SearchEntry;
      if (entry != null)
      {
        int index = searchEntryList.SelectedIndex;
        if (index > 0)
        {
          // Suspend layout to avoid flicker.
          searchEntryList.SuspendLayout();
          try
          {
            // The entry is read before RemoveAt, because removing it clears or shifts the list's
            // selection.
            searchEntryList.Items.RemoveAt(index);
            searchEntryList.Items.Insert(index - 1, entry);
            searchEntryList.SelectedIndex = index - 1;
          }
          finally
          {
            searchEntryList.ResumeLayout();
          }
        }
      }
    }

    private void moveDownButton_Click(object sender, EventArgs e)
    {
      MoveEntryDown();
    }

    /// <summary>
    /// Mirrors MoveEntryUp. For example, with 5 items and index 2 selected, the entry is removed at
    /// 2, inserted at 3, and 3 becomes selected. The last item, index 4, fails the index &lt; 4
    /// check and is not moved.
    /// </summary>
    private void MoveEntryDown()
    {
      SearchEntry entry = searchEntryList.SelectedItem as SearchEntry;
      if (entry != null)
      {
        int index = searchEntryList.SelectedIndex;
        if (index < searchEntryList.Items.Count - 1)
        {
          // Suspend layout to avoid flicker.
          searchEntryList.SuspendLayout();
          try
          {
            searchEntryList.Items.RemoveAt(index);
            searchEntryList.Items.Insert(index + 1, entry);
            searchEntryList.SelectedIndex = index + 1;
          }
          finally
          {
            searchEntryList.ResumeLayout();
          }
        }
      }
    }

    private void addEntryButton_Click(object sender, EventArgs e)
    {
      AddPredefinedEntry();
    }

    /// <summary>
    /// Offers the entries kept in the provider's search history in a picker dialog. The returned
    /// entry is appended, and selecting its index loads its editor through UpdateState. Does
    /// nothing without a handler or when the dialog returns null.
    /// </summary>
    private void AddPredefinedEntry()
    {
      if (m_handler != null)
      {
        using (SlimSearchListForm form = new SlimSearchListForm(m_handler.MyProvider))
        {
          SearchEntry entry = form.ShowDialog(
            ParentForm, m_handler.MyProvider.SearchHistory.Values, true, true);
          if (entry != null)
          {
            searchEntryList.SelectedIndex = searchEntryList.Items.Add(entry);
          }
        }
      }
    }

    private void addNewEntryButton_Click(object sender, EventArgs e)
    {
      AddNewEntry();
    }
    /// <summary>
    /// Builds one fresh instance of every search entry type from every provider registered with the
    /// handler's ISearchEntryManager, then lets the user pick one to append. Relies on m_handler
    /// being set by the handler constructor.
    /// </summary>
    private void AddNewEntry()
    {
      // Create list of all seach entry types available.
      List<SearchEntry> newEntries
        = new List<SearchEntry>();

      foreach (ISearchEntryProvider provider in ((ISearchEntryManager) m_handler.Provider).Providers)
      {
        foreach (Type type in provider.SearchEntryTypes)
        {
          newEntries.Add(provider.CreateInstance(type));
        }
      }

      using (SlimSearchListForm form = new SlimSearchListForm(m_handler.MyProvider))
      {
        SearchEntry entry = form.ShowDialog(ParentForm, newEntries, false, false);
        if (entry != null)
        {
          searchEntryList.SelectedIndex = searchEntryList.Items.Add(entry);
        }
      }
    }

    private void deleteEntryButton_Click(object sender, EventArgs e)
    {
      DeleteEntry();
    }
    /// <summary>
    /// Asks for confirmation, showing the entry's title, before removing the selected entry. The
    /// selection then moves to the entry that took its place, or to the new last entry.
    /// </summary>
    private void DeleteEntry()
    {
      if (searchEntryList.SelectedIndex != -1)
      {
        SearchEntry entry = searchEntryList.SelectedItem as SearchEntry;
        DialogResult result = MessageBox.Show(
          ParentForm, 
          string.Format(Messages.DeleteSearchQuestionFormat, entry.Title),
          Messages.DeleteSearchTitle,
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question);
        if (result == DialogResult.Yes)
        {
          int index = searchEntryList.SelectedIndex;
          searchEntryList.Items.RemoveAt(index);
          // Deleting the last of 3 items (index 2) leaves Count 2, so the index is clamped to 1.
          // Deleting the only item leaves Count 0 and index -1, so no selection is set.
          if (index >= searchEntryList.Items.Count)
          {
            index = searchEntryList.Items.Count - 1;
          }
          if (index >= 0)
          {
            searchEntryList.SelectedIndex = index;
          }
        }
      }
    }

    /// <summary>
    /// Copies the typed title into the selected entry and invalidates the owner-drawn list so the
    /// new title is painted at once.
    /// </summary>
    private void titleTextBox_TextChanged(object sender, EventArgs e)
    {
      if (!m_changingSelection)
      {
        SearchEntry entry = searchEntryList.SelectedItem as SearchEntry;
        if (entry != null)
        {
          entry.Title = titleTextBox.Text;
          searchEntryList.Invalidate();
        }
      }
    }


    private void acceptPrefixCheck_CheckedChanged(object sender, EventArgs e)
    {
      // Enabling follows the check even while a selection loads, so the prefix box and space check
      // always match the loaded entry's AcceptPrefix.
      prefixTextBox.Enabled = acceptPrefixCheck.Checked;
      requireSpaceCheck.Enabled = acceptPrefixCheck.Checked;

      // Writing back is skipped during a selection change, so loading an entry does not overwrite
      // it with the previous one's state.
      if (!m_changingSelection)
      {
        SearchEntry entry = searchEntryList.SelectedItem as SearchEntry;
        if (entry != null)
        {
          entry.AcceptPrefix = acceptPrefixCheck.Checked;
        }
      }
    }

    private void prefixTextBox_TextChanged(object sender, EventArgs e)
    {
      if (!m_changingSelection)
      {
        SearchEntry entry = searchEntryList.SelectedItem as SearchEntry;
        if (entry != null)
        {
          entry.Prefix = prefixTextBox.Text;
        }
      }
    }

    private void requireSpaceCheck_CheckedChanged(object sender, EventArgs e)
    {
      if (!m_changingSelection)
      {
        SearchEntry entry = searchEntryList.SelectedItem as SearchEntry;
        if (entry != null)
        {
          entry.RequireSpaceAfterPrefix = requireSpaceCheck.Checked;
        }
      }
    }

    /// <summary>
    /// Keyboard shortcuts on the list: Insert adds from history, Delete deletes, Alt+Insert adds a
    /// new entry, and Alt+Up or Alt+Down moves the selection. Key combinations with other
    /// modifiers, such as Ctrl, are ignored.
    /// </summary>
    private void searchEntryList_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Modifiers == Keys.None)
      {
        switch (e.KeyCode)
        {
          case Keys.Insert:
            AddPredefinedEntry();
            break;
          case Keys.Delete:
            DeleteEntry();
            break;
        }
      }
      else if (e.Modifiers == Keys.Alt)
      {
        switch (e.KeyCode)
        {
          case Keys.Insert:
            AddNewEntry();
            break;
          case Keys.Up:
            MoveEntryUp();
            break;
          case Keys.Down:
            MoveEntryDown();
            break;
        }
      }
    }


    /// <summary>
    /// Every selection change, including ones made by the move, add and delete methods, rebuilds
    /// the editor and field states.
    /// </summary>
    private void searchEntryList_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateState();
    }

    private void searchEntryList_DrawItem(object sender, DrawItemEventArgs e)
    {
      // Draw requests can carry an index outside the item range, such as -1, so these are traced
      // and skipped.
      if ((e.Index < 0) || (e.Index >= searchEntryList.Items.Count))
      {
        Trace.WriteLine(
          "Invalid item index: " + e.Index.ToString());
        return;
      }
      SearchEntry entry = (SearchEntry) searchEntryList.Items[e.Index];

      // Painting is delegated to the same routine the picker dialog uses, so entries look alike in
      // both lists.
      SlimSearchListForm.DrawListBoxItem(
        entry, 
        e.Graphics, 
        e.Bounds,
        e.State,
        searchEntryList.ForeColor,
        searchEntryList.BackColor,
        searchEntryList.Font);
    }



    #region Dispose

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components owns the context menu and tooltip created with it. The hosted entry editor is a
      // child control of optionsGroup, so base.Dispose disposes it along with the other child
      // controls.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion



    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new Container();

      this.titleTextBox = new TextBox();
      this.label8 = new Label();
      this.label1 = new Label();
      this.moveUpButton = new Button();
      this.moveDownButton = new Button();
      this.addEntryButton = new Button();
      this.deleteEntryButton = new Button();
      this.searchEntryListContextMenu = new ContextMenuStrip(this.components);
      this.addPredefinedMenuItem = new ToolStripMenuItem();
      this.addNewMenuItem = new ToolStripMenuItem();
      this.deleteMenuItem = new ToolStripMenuItem();
      this.toolStripMenuItem1 = new ToolStripSeparator();
      this.moveUpMenuItem = new ToolStripMenuItem();
      this.moveDownMenuItem = new ToolStripMenuItem();
      this.editSearchGroup = new GroupBox();
      this.label3 = new Label();
      this.requireSpaceCheck = new CheckBox();
      this.prefixTextBox = new TextBox();
      this.acceptPrefixCheck = new CheckBox();
      this.groupBox2 = new GroupBox();
      this.clearHistoryButton = new SlimKeysButton();
      this.historyDaysCombo = new ComboBox();
      this.label2 = new Label();
      this.addNewEntryButton = new Button();
      this.optionsGroup = new GroupBox();
      this.searchEntryList = new ListBox();
      this.editorTooltips = new ToolTip(this.components);
      this.searchEntryListContextMenu.SuspendLayout();
      this.editSearchGroup.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();

      SlimSearchPropertyEditor_InitializeResources();
    }

    /// <summary>
    /// Applies the localized resources and wires each control's events. It must run after
    /// InitializeComponent has created every control and suspended layout, because it ends by
    /// resuming layout on the groups and on the control itself.
    /// </summary>
    private void SlimSearchPropertyEditor_InitializeResources()
    {
      ComponentResourceManager resources =
        new ComponentResourceManager(typeof(SlimSearchPropertyEditor));

      //
      // titleTextBox
      //
      resources.ApplyResources(titleTextBox, "titleTextBox");
      titleTextBox.Name = "titleTextBox";
      titleTextBox.TextChanged += new EventHandler(titleTextBox_TextChanged);

      //
      // label8
      //
      resources.ApplyResources(label8, "label8");
      label8.Name = "label8";

      //
      // label1
      //
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";

      //
      // moveUpButton
      //
      resources.ApplyResources(moveUpButton, "moveUpButton");
      moveUpButton.Image = global::AlneNex.SlimKeys.SlimSearch.Properties.Resources.Up;
      moveUpButton.Name = "moveUpButton";
      // The tooltip component must already exist here, which is why InitializeComponent creates
      // editorTooltips before this method is called.
      editorTooltips.SetToolTip(moveUpButton, resources.GetString("moveUpButton.ToolTip"));
      moveUpButton.UseVisualStyleBackColor = true;
      moveUpButton.Click += new EventHandler(moveUpButton_Click);

      //
      // moveDownButton
      //
      resources.ApplyResources(moveDownButton, "moveDownButton");
      moveDownButton.Image = global::AlneNex.SlimKeys.SlimSearch.Properties.Resources.Down;
      moveDownButton.Name = "moveDownButton";
      editorTooltips.SetToolTip(moveDownButton, resources.GetString("moveDownButton.ToolTip"));
      moveDownButton.UseVisualStyleBackColor = true;
      moveDownButton.Click += new EventHandler(moveDownButton_Click);

      //
      // addEntryButton
      //
      resources.ApplyResources(addEntryButton, "addEntryButton");
      addEntryButton.Image = global::AlneNex.SlimKeys.SlimSearch.Properties.Resources.Add16;
      addEntryButton.Name = "addEntryButton";
      editorTooltips.SetToolTip(addEntryButton, resources.GetString("addEntryButton.ToolTip"));
      addEntryButton.UseVisualStyleBackColor = true;
      addEntryButton.Click += new EventHandler(addEntryButton_Click);

      //
      // deleteEntryButton
      //
      resources.ApplyResources(deleteEntryButton, "deleteEntryButton");
      deleteEntryButton.Image = global::AlneNex.SlimKeys.SlimSearch.Properties.Resources.Delete16;
      deleteEntryButton.Name = "deleteEntryButton";
      editorTooltips.SetToolTip(deleteEntryButton, resources.GetString("deleteEntryButton.ToolTip"));
      deleteEntryButton.UseVisualStyleBackColor = true;
      deleteEntryButton.Click += new EventHandler(deleteEntryButton_Click);

      //
      // searchEntryListContextMenu
      //
      searchEntryListContextMenu.Items.AddRange(new ToolStripItem[] {
	            this.addPredefinedMenuItem,
	            this.addNewMenuItem,
	            this.deleteMenuItem,
	            this.toolStripMenuItem1,
	            this.moveUpMenuItem,
	            this.moveDownMenuItem});
      // The six menu items are attached to the list through its ContextMenuStrip further below.
      searchEntryListContextMenu.Name = "searchEntryListContextMenu";
      resources.ApplyResources(searchEntryListContextMenu, "searchEntryListContextMenu");

      //
      // addPredefinedMenuItem
      //
      addPredefinedMenuItem.Image = global::AlneNex.SlimKeys.SlimSearch.Properties.Resources.Add16;
      addPredefinedMenuItem.Name = "addPredefinedMenuItem";
      resources.ApplyResources(addPredefinedMenuItem, "addPredefinedMenuItem");
      // Each menu item reuses the matching button's click handler, so menu and button always do
      // the same thing.
      addPredefinedMenuItem.Click += new EventHandler(addEntryButton_Click);

      //
      // addNewMenuItem
      //
      addNewMenuItem.Image = global::AlneNex.SlimKeys.SlimSearch.Properties.Resources.AddNew16;
      addNewMenuItem.Name = "addNewMenuItem";
      resources.ApplyResources(addNewMenuItem, "addNewMenuItem");
      addNewMenuItem.Click += new EventHandler(addNewEntryButton_Click);

      //
      // deleteMenuItem
      //
      deleteMenuItem.Image = global::AlneNex.SlimKeys.SlimSearch.Properties.Resources.Delete16;
      deleteMenuItem.Name = "deleteMenuItem";
      resources.ApplyResources(deleteMenuItem, "deleteMenuItem");
      deleteMenuItem.Click += new EventHandler(deleteEntryButton_Click);

      //
      // toolStripMenuItem1
      //
      toolStripMenuItem1.Name = "toolStripMenuItem1";
      resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");

      //
      // moveUpMenuItem
      //
      moveUpMenuItem.Image = global::AlneNex.SlimKeys.SlimSearch.Properties.Resources.Up;
      moveUpMenuItem.Name = "moveUpMenuItem";
      resources.ApplyResources(moveUpMenuItem, "moveUpMenuItem");
      moveUpMenuItem.Click += new EventHandler(moveUpButton_Click);

      //
      // moveDownMenuItem
      //
      moveDownMenuItem.Image = global::AlneNex.SlimKeys.SlimSearch.Properties.Resources.Down;
      moveDownMenuItem.Name = "moveDownMenuItem";
      resources.ApplyResources(moveDownMenuItem, "moveDownMenuItem");
      moveDownMenuItem.Click += new EventHandler(moveDownButton_Click);

      //
      // editSearchGroup
      //
      resources.ApplyResources(editSearchGroup, "editSearchGroup");
      editSearchGroup.Controls.Add(this.label3);
      editSearchGroup.Controls.Add(this.requireSpaceCheck);
      editSearchGroup.Controls.Add(this.prefixTextBox);
      editSearchGroup.Controls.Add(this.acceptPrefixCheck);
      editSearchGroup.Controls.Add(this.label8);
      editSearchGroup.Controls.Add(this.titleTextBox);
      editSearchGroup.Name = "editSearchGroup";
      editSearchGroup.TabStop = false;

      //
      // label3
      //
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      label3.UseMnemonic = false;

      //
      // requireSpaceCheck
      //
      resources.ApplyResources(requireSpaceCheck, "requireSpaceCheck");
      requireSpaceCheck.Name = "requireSpaceCheck";
      requireSpaceCheck.UseVisualStyleBackColor = true;
      // Each field's change handler is wired here, so the m_changingSelection guard in those
      // handlers also covers the assignments made in UpdateState.
      requireSpaceCheck.CheckedChanged += new EventHandler(requireSpaceCheck_CheckedChanged);

      //
      // prefixTextBox
      //
      resources.ApplyResources(prefixTextBox, "prefixTextBox");
      prefixTextBox.Name = "prefixTextBox";
      prefixTextBox.TextChanged += new EventHandler(prefixTextBox_TextChanged);

      //
      // acceptPrefixCheck
      //
      resources.ApplyResources(acceptPrefixCheck, "acceptPrefixCheck");
      acceptPrefixCheck.Name = "acceptPrefixCheck";
      acceptPrefixCheck.UseVisualStyleBackColor = true;
      acceptPrefixCheck.CheckedChanged += new EventHandler(acceptPrefixCheck_CheckedChanged);

      //
      // groupBox2
      //
      resources.ApplyResources(groupBox2, "groupBox2");
      groupBox2.Controls.Add(this.clearHistoryButton);
      groupBox2.Controls.Add(this.historyDaysCombo);
      groupBox2.Controls.Add(this.label2);
      groupBox2.Name = "groupBox2";
      groupBox2.TabStop = false;

      //
      // clearHistoryButton
      //
      resources.ApplyResources(clearHistoryButton, "clearHistoryButton");
      clearHistoryButton.Name = "clearHistoryButton";
      clearHistoryButton.PressedBackColor = SystemColors.ButtonHighlight;
      clearHistoryButton.Click += new EventHandler(clearHistoryButton_Click);

      //
      // historyDaysCombo
      //
      historyDaysCombo.DropDownStyle = ComboBoxStyle.DropDownList;
      historyDaysCombo.FormattingEnabled = true;
      resources.ApplyResources(historyDaysCombo, "historyDaysCombo");
      historyDaysCombo.Name = "historyDaysCombo";

      //
      // label2
      //
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";

      //
      // addNewEntryButton
      //
      resources.ApplyResources(addNewEntryButton, "addNewEntryButton");
      addNewEntryButton.Image = global::AlneNex.SlimKeys.SlimSearch.Properties.Resources.AddNew16;
      addNewEntryButton.Name = "addNewEntryButton";
      editorTooltips.SetToolTip(addNewEntryButton, resources.GetString("addNewEntryButton.ToolTip"));
      addNewEntryButton.UseVisualStyleBackColor = true;
      addNewEntryButton.Click += new EventHandler(addNewEntryButton_Click);

      //
      // optionsGroup
      //
      resources.ApplyResources(optionsGroup, "optionsGroup");
      optionsGroup.Name = "optionsGroup";
      optionsGroup.TabStop = false;

      //
      // searchEntryList
      //
      resources.ApplyResources(searchEntryList, "searchEntryList");
      // With fixed owner drawing, items are painted only by searchEntryList_DrawItem, not from
      // their ToString text.
      searchEntryList.DrawMode = DrawMode.OwnerDrawFixed;
      searchEntryList.FormattingEnabled = true;
      searchEntryList.Name = "searchEntryList";
      searchEntryList.DrawItem += new DrawItemEventHandler(searchEntryList_DrawItem);
      searchEntryList.SelectedIndexChanged += new EventHandler(searchEntryList_SelectedIndexChanged);
      searchEntryList.KeyDown += new KeyEventHandler(searchEntryList_KeyDown);
      searchEntryList.ContextMenuStrip = searchEntryListContextMenu;

      //
      // SlimSearchPropertyEditor
      //
      resources.ApplyResources(this, "$this");
      // The control list also sets the docking and z-order of the controls.
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.searchEntryList);
      this.Controls.Add(this.optionsGroup);
      this.Controls.Add(this.editSearchGroup);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.moveUpButton);
      this.Controls.Add(this.deleteEntryButton);
      this.Controls.Add(this.moveDownButton);
      this.Controls.Add(this.addNewEntryButton);
      this.Controls.Add(this.addEntryButton);
      this.Name = "SlimSearchPropertyEditor";
      // These resume calls balance the SuspendLayout calls made in InitializeComponent. If one is
      // dropped, that container stays with layout suspended.
      this.searchEntryListContextMenu.ResumeLayout(false);
      this.editSearchGroup.ResumeLayout(false);
      this.editSearchGroup.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.TextBox titleTextBox;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button moveUpButton;
    private System.Windows.Forms.Button moveDownButton;
    private System.Windows.Forms.Button addEntryButton;
    private System.Windows.Forms.Button deleteEntryButton;
    private System.Windows.Forms.ContextMenuStrip searchEntryListContextMenu;
    private System.Windows.Forms.ToolStripMenuItem addPredefinedMenuItem;
    private System.Windows.Forms.ToolStripMenuItem addNewMenuItem;
    private System.Windows.Forms.ToolStripMenuItem deleteMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem moveUpMenuItem;
    private System.Windows.Forms.ToolStripMenuItem moveDownMenuItem;
    private System.Windows.Forms.GroupBox editSearchGroup;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.ComboBox historyDaysCombo;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button addNewEntryButton;
    private System.Windows.Forms.CheckBox requireSpaceCheck;
    private System.Windows.Forms.TextBox prefixTextBox;
    private System.Windows.Forms.CheckBox acceptPrefixCheck;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.GroupBox optionsGroup;

    /// <summary>
    /// Stays null when the parameterless constructor is used, and the handler-dependent actions
    /// check it before use.
    /// </summary>
    private SlimSearchHotKeyHandler m_handler = null;
    private SlimKeysButton clearHistoryButton;
    /// <summary>
    /// True only while UpdateState loads fields from the selected entry. The field change handlers
    /// then skip writing back.
    /// </summary>
    private bool m_changingSelection = false;
    /// <summary>
    /// The options control made by the selected entry, owned by this panel until UpdateState
    /// removes and disposes it.
    /// </summary>
    private Control m_editor = null;
    private ListBox searchEntryList;
    private ToolTip editorTooltips;
    /// <summary>
    /// Container for components that have no parent control, here the context menu and the tooltip,
    /// disposed in Dispose.
    /// </summary>
    private IContainer components;
  }

}
