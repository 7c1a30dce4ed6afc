/*
 * Shows a borderless modal picker that lists SearchEntry objects and returns the one the user
 * picks. ShowDialog fills the owner-drawn list, runs the form and hands back the selected entry,
 * either as is or through Clone. DrawItem passes each row to the static DrawListBoxItem, which
 * draws a bold title above an italic description. When the form is built with a provider, the
 * update link downloads an XML list of predefined searches, merges it into the provider's
 * SearchHistory by title and refills the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimSearch
{
  internal class SlimSearchListForm : BaseGradientForm
  {
    /// <summary>
    /// Null when the parameterless constructor is used, and the update link then does nothing.
    /// </summary>
    private SlimSearchHotKeyHandlerProvider m_provider;
    private IContainer components;
    private Label label1;
    private LinkLabel updateOnlineLink;
    private SlimKeysButton okButton;
    private SlimKeysButton cancelButton;
    private ListBox searchEntryList;

    public SlimSearchListForm()
    {
      InitializeComponent();
    }

    public SlimSearchListForm(SlimSearchHotKeyHandlerProvider provider)
      : this()
    {
      if (provider == null)
        throw new ArgumentNullException("provider");

      this.m_provider = provider;
      // UpdateColors runs after this() has already built the controls.
      provider.Manager.UpdateColors(this);
    }

    /// <summary>
    /// Returns null if the dialog ends with anything but OK, or with OK and no selected item. With
    /// cloneEntry set, the caller gets entry.Clone() instead of the object held in the list.
    /// </summary>
    public SearchEntry ShowDialog(IWin32Window owner, IEnumerable<SearchEntry> entries, Boolean cloneEntry, Boolean showUpdateLink)
    {
      if (entries == null)
        throw new ArgumentNullException("entries");

      this.FillList(entries);
      this.updateOnlineLink.Visible = showUpdateLink;
      if (this.ShowDialog(owner) == DialogResult.OK)
      {
        SearchEntry entry = searchEntryList.SelectedItem as SearchEntry;
        if (entry != null)
        {
          if (cloneEntry)
            entry = entry.Clone();

          return entry;
        }
      }

      return null;
    }

    /// <summary>
    /// Title and description share the same bounds. The title starts at the top edge and the
    /// description is aligned to the bottom, each cut to one line. Selected rows use system
    /// highlight colors and ignore foreColor and backColor.
    /// </summary>
    internal static void DrawListBoxItem(SearchEntry entry, Graphics graphics, Rectangle bounds, DrawItemState state, Color foreColor, Color backColor, Font font)
    {
      using (Font titleFont = new Font(font, FontStyle.Bold))
      using (Font descriptionFont = new Font(font, FontStyle.Italic))
      {
        if ((state & DrawItemState.Selected) == DrawItemState.Selected)
        {
          // Paint in currently selected colors.
          graphics.FillRectangle(SystemBrushes.Highlight, bounds);

          TextRenderer.DrawText(graphics, entry.Title, titleFont, bounds, SystemColors.HighlightText, TextFormatFlags.SingleLine);
          TextRenderer.DrawText(graphics, entry.Description, descriptionFont, bounds, SystemColors.HighlightText, TextFormatFlags.Bottom | TextFormatFlags.SingleLine);
        }
        else
        {
          // Paint in regular colors.
          using (SolidBrush backgroundBrush = new SolidBrush(backColor))
            graphics.FillRectangle(backgroundBrush, bounds);

          TextRenderer.DrawText(graphics, entry.Title, titleFont, bounds, foreColor, TextFormatFlags.SingleLine);
          TextRenderer.DrawText(graphics, entry.Description, descriptionFont, bounds, foreColor, TextFormatFlags.Bottom | TextFormatFlags.SingleLine);
        }
      }
    }

    private void updateOnlineLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (m_provider != null)
      {
        // Yes overwrites entries whose title already exists. No keeps those and adds only new
        // titles. Cancel skips the download.
        var result = MessageBox.Show(Messages.ReplaceEntriesQuestion, Messages.ReplaceEntriesTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        if (result != DialogResult.Cancel)
        {
          try
          {
            // The app setting, when present, replaces the built-in address.
            var request = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["slimSEARCH.PredefinedSearchesUrl"] ?? "http://www.vendor.example/slimkeys/update/slimSEARCH.PredefinedSearches.xml");
            using (System.Net.WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
              XmlDocument document = new XmlDocument();
              document.XmlResolver = null;
              document.Load(stream);

              // Only direct Search children of the root element are read.
              foreach (XmlNode node in document.DocumentElement.SelectNodes("Search"))
              {
                XmlAttribute typeAttribute = node.Attributes["Type"];
                // A node with no Type attribute becomes a WebQuerySearchEntry.
                String entryTypeName = typeof(WebQuerySearchEntry).FullName;
                if (typeAttribute != null)
                  entryTypeName = typeAttribute.Value;

                var entry = m_provider.CreateSearchEntry(entryTypeName);
                // Nodes the provider cannot create, or whose configuration fails to load, are
                // skipped without notice.
                if (entry != null && entry.LoadConfiguration(node))
                {
                  if (m_provider.SearchHistory.ContainsKey(entry.Title))
                  {
                    if (result == System.Windows.Forms.DialogResult.Yes)
                      m_provider.SearchHistory[entry.Title] = entry;
                  }
                  else
                    m_provider.SearchHistory.Add(entry.Title, entry);
                }
              }
            }

            // The list is rebuilt from the whole history, so it can now show entries that were not
            // passed to ShowDialog.
            this.FillList(m_provider.SearchHistory.Values);
          }
          catch (Exception ex)
          {
            // Entries merged before the failure stay in SearchHistory, but the list is not
            // refilled.
            m_provider.Manager.DisplayAlert(Messages.UpdateEntriesErrorTitle, String.Format(Messages.UpdateEntriesErrorFormat, ex.Message));
          }
        }
      }
    }

    /// <summary>
    /// Clears the list before adding, so a repeated call replaces the rows instead of appending.
    /// entries is enumerated once.
    /// </summary>
    private void FillList(IEnumerable<SearchEntry> entries)
    {
      this.searchEntryList.SuspendLayout();
      try
      {
        this.searchEntryList.Items.Clear();
        foreach (var entry in entries)
          this.searchEntryList.Items.Add(entry);
      }
      finally
      {
        this.searchEntryList.ResumeLayout();
      }
    }

    private void searchEntryList_DrawItem(object sender, DrawItemEventArgs e)
    {
      // The ListBox can raise DrawItem with index -1, for example when it is empty. Such calls are
      // traced and skipped.
      if (e.Index < 0 || e.Index >= this.searchEntryList.Items.Count)
      {
        Trace.WriteLine("Invalid item index: " + e.Index);
        return;
      }

      SearchEntry entry = (SearchEntry)this.searchEntryList.Items[e.Index];
      DrawListBoxItem(entry, e.Graphics, e.Bounds, e.State, this.searchEntryList.ForeColor, this.searchEntryList.BackColor, this.searchEntryList.Font);
    }


    private void searchEntryList_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.okButton.Enabled = this.searchEntryList.SelectedItem != null;
    }

    private void searchEntryList_DoubleClick(object sender, EventArgs e)
    {
      // Setting DialogResult ends the modal loop, but only when an item is selected.
      if (this.searchEntryList.SelectedItem != null)
        this.DialogResult = DialogResult.OK;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// OwnerDrawFixed makes the list raise DrawItem for each row. The buttons' DialogResult values
    /// close the dialog without extra handlers.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(SlimSearchListForm));
      this.label1 = new Label();
      this.updateOnlineLink = new LinkLabel();
      this.okButton = new SlimKeysButton();
      this.cancelButton = new SlimKeysButton();
      this.searchEntryList = new ListBox();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.BackColor = Color.Transparent;
      this.label1.Name = "label1";
      // 
      // updateOnlineLink
      // 
      resources.ApplyResources(this.updateOnlineLink, "updateOnlineLink");
      this.updateOnlineLink.BackColor = Color.Transparent;
      this.updateOnlineLink.Name = "updateOnlineLink";
      this.updateOnlineLink.TabStop = true;
      this.updateOnlineLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.updateOnlineLink_LinkClicked);
      // 
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.DialogResult = DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.PressedBackColor = SystemColors.ButtonHighlight;
      // 
      // cancelButton
      // 
      resources.ApplyResources(this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.PressedBackColor = SystemColors.ButtonHighlight;
      // 
      // searchEntryList
      // 
      this.searchEntryList.DrawMode = DrawMode.OwnerDrawFixed;
      this.searchEntryList.FormattingEnabled = true;
      resources.ApplyResources(this.searchEntryList, "searchEntryList");
      this.searchEntryList.Name = "searchEntryList";
      this.searchEntryList.DrawItem += new DrawItemEventHandler(this.searchEntryList_DrawItem);
      this.searchEntryList.SelectedIndexChanged += new EventHandler(this.searchEntryList_SelectedIndexChanged);
      this.searchEntryList.DoubleClick += new EventHandler(this.searchEntryList_DoubleClick);
      // 
      // SlimSearchListForm
      // 
      this.AcceptButton = this.okButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.searchEntryList);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.updateOnlineLink);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SlimSearchListForm";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
