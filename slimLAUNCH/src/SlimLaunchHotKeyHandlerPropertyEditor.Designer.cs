namespace AlneNex.SlimKeys.SlimLaunch
{
	partial class SlimLaunchHotKeyHandlerPropertyEditor
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlimLaunchHotKeyHandlerPropertyEditor));
			this.label1 = new System.Windows.Forms.Label();
			this.LaunchSourcesListView = new System.Windows.Forms.ListView();
			this.descriptionColumn = new System.Windows.Forms.ColumnHeader();
			this.launchSourcesContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addSourceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editSourceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteSourceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.FirstLaunchCommandCheck = new System.Windows.Forms.CheckBox();
			this.addSourceButton = new AlneNex.SlimKeys.SlimKeysButton();
			this.editSourceButton = new AlneNex.SlimKeys.SlimKeysButton();
			this.deleteSourceButton = new AlneNex.SlimKeys.SlimKeysButton();
			this.launchSourcesContextMenu.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// LaunchSourcesListView
			// 
			resources.ApplyResources(this.LaunchSourcesListView, "LaunchSourcesListView");
			this.LaunchSourcesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.descriptionColumn});
			this.LaunchSourcesListView.ContextMenuStrip = this.launchSourcesContextMenu;
			this.LaunchSourcesListView.FullRowSelect = true;
			this.LaunchSourcesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.LaunchSourcesListView.Name = "LaunchSourcesListView";
			this.LaunchSourcesListView.UseCompatibleStateImageBehavior = false;
			this.LaunchSourcesListView.View = System.Windows.Forms.View.Details;
			this.LaunchSourcesListView.ItemActivate += new System.EventHandler(this.LaunchSourcesListView_ItemActivate);
			this.LaunchSourcesListView.Resize += new System.EventHandler(this.LaunchSourcesListView_Resize);
			this.LaunchSourcesListView.SelectedIndexChanged += new System.EventHandler(this.LaunchSourcesListView_SelectedIndexChanged);
			this.LaunchSourcesListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LaunchSourcesListView_KeyDown);
			// 
			// descriptionColumn
			// 
			resources.ApplyResources(this.descriptionColumn, "descriptionColumn");
			// 
			// launchSourcesContextMenu
			// 
			this.launchSourcesContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addSourceMenuItem,
            this.editSourceMenuItem,
            this.deleteSourceMenuItem});
			this.launchSourcesContextMenu.Name = "launchSourcesContextMenu";
			resources.ApplyResources(this.launchSourcesContextMenu, "launchSourcesContextMenu");
			// 
			// addSourceMenuItem
			// 
			this.addSourceMenuItem.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Add16;
			this.addSourceMenuItem.Name = "addSourceMenuItem";
			resources.ApplyResources(this.addSourceMenuItem, "addSourceMenuItem");
			this.addSourceMenuItem.Click += new System.EventHandler(this.AddSourceControl_Click);
			// 
			// editSourceMenuItem
			// 
			this.editSourceMenuItem.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Edit16;
			this.editSourceMenuItem.Name = "editSourceMenuItem";
			resources.ApplyResources(this.editSourceMenuItem, "editSourceMenuItem");
			this.editSourceMenuItem.Click += new System.EventHandler(this.EditSourceControl_Click);
			// 
			// deleteSourceMenuItem
			// 
			this.deleteSourceMenuItem.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Delete16;
			this.deleteSourceMenuItem.Name = "deleteSourceMenuItem";
			resources.ApplyResources(this.deleteSourceMenuItem, "deleteSourceMenuItem");
			this.deleteSourceMenuItem.Click += new System.EventHandler(this.DeleteSourceControl_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.FirstLaunchCommandCheck);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// FirstLaunchCommandCheck
			// 
			resources.ApplyResources(this.FirstLaunchCommandCheck, "FirstLaunchCommandCheck");
			this.FirstLaunchCommandCheck.Name = "FirstLaunchCommandCheck";
			this.FirstLaunchCommandCheck.UseVisualStyleBackColor = true;
			// 
			// addSourceButton
			// 
			resources.ApplyResources(this.addSourceButton, "addSourceButton");
			this.addSourceButton.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Add16;
			this.addSourceButton.Name = "addSourceButton";
			this.addSourceButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			this.addSourceButton.StretchImage = false;
			this.addSourceButton.Click += new System.EventHandler(this.AddSourceControl_Click);
			// 
			// editSourceButton
			// 
			resources.ApplyResources(this.editSourceButton, "editSourceButton");
			this.editSourceButton.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Edit16;
			this.editSourceButton.Name = "editSourceButton";
			this.editSourceButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			this.editSourceButton.StretchImage = false;
			this.editSourceButton.Click += new System.EventHandler(this.EditSourceControl_Click);
			// 
			// deleteSourceButton
			// 
			resources.ApplyResources(this.deleteSourceButton, "deleteSourceButton");
			this.deleteSourceButton.Image = global::AlneNex.SlimKeys.SlimLaunch.Properties.Resources.Delete16;
			this.deleteSourceButton.Name = "deleteSourceButton";
			this.deleteSourceButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			this.deleteSourceButton.StretchImage = false;
			this.deleteSourceButton.Click += new System.EventHandler(this.DeleteSourceControl_Click);
			// 
			// SlimLaunchHotKeyHandlerPropertyEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.deleteSourceButton);
			this.Controls.Add(this.editSourceButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.addSourceButton);
			this.Controls.Add(this.LaunchSourcesListView);
			this.Name = "SlimLaunchHotKeyHandlerPropertyEditor";
			this.launchSourcesContextMenu.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView LaunchSourcesListView;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox FirstLaunchCommandCheck;
		private System.Windows.Forms.ContextMenuStrip launchSourcesContextMenu;
		private System.Windows.Forms.ToolStripMenuItem addSourceMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editSourceMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteSourceMenuItem;
		private AlneNex.SlimKeys.SlimKeysButton addSourceButton;
		private AlneNex.SlimKeys.SlimKeysButton editSourceButton;
		private AlneNex.SlimKeys.SlimKeysButton deleteSourceButton;
		private System.Windows.Forms.ColumnHeader descriptionColumn;
	}
}
