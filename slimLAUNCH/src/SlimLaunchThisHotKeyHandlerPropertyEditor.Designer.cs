namespace AlneNex.SlimKeys.SlimLaunch
{
	partial class SlimLaunchThisHotKeyHandlerPropertyEditor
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlimLaunchThisHotKeyHandlerPropertyEditor));
			this.label1 = new System.Windows.Forms.Label();
			this.ItemTypeLabel = new System.Windows.Forms.Label();
			this.NoEditorLabel = new System.Windows.Forms.Label();
			this.InnerEditorPanel = new System.Windows.Forms.Panel();
			this.ChangeItemButton = new AlneNex.SlimKeys.SlimKeysButton();
			this.InnerEditorPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Font = null;
			this.label1.Name = "label1";
			// 
			// ItemTypeLabel
			// 
			this.ItemTypeLabel.AccessibleDescription = null;
			this.ItemTypeLabel.AccessibleName = null;
			resources.ApplyResources(this.ItemTypeLabel, "ItemTypeLabel");
			this.ItemTypeLabel.AutoEllipsis = true;
			this.ItemTypeLabel.Font = null;
			this.ItemTypeLabel.Name = "ItemTypeLabel";
			// 
			// NoEditorLabel
			// 
			this.NoEditorLabel.AccessibleDescription = null;
			this.NoEditorLabel.AccessibleName = null;
			resources.ApplyResources(this.NoEditorLabel, "NoEditorLabel");
			this.NoEditorLabel.Font = null;
			this.NoEditorLabel.Name = "NoEditorLabel";
			// 
			// InnerEditorPanel
			// 
			this.InnerEditorPanel.AccessibleDescription = null;
			this.InnerEditorPanel.AccessibleName = null;
			resources.ApplyResources(this.InnerEditorPanel, "InnerEditorPanel");
			this.InnerEditorPanel.BackgroundImage = null;
			this.InnerEditorPanel.Controls.Add(this.NoEditorLabel);
			this.InnerEditorPanel.Font = null;
			this.InnerEditorPanel.Name = "InnerEditorPanel";
			// 
			// ChangeItemButton
			// 
			this.ChangeItemButton.AccessibleDescription = null;
			this.ChangeItemButton.AccessibleName = null;
			resources.ApplyResources(this.ChangeItemButton, "ChangeItemButton");
			this.ChangeItemButton.BackgroundImage = null;
			this.ChangeItemButton.Font = null;
			this.ChangeItemButton.Name = "ChangeItemButton";
			this.ChangeItemButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			this.ChangeItemButton.Click += new System.EventHandler(this.ChangeItemButton_Click);
			// 
			// SlimLaunchThisHotKeyHandlerPropertyEditor
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackgroundImage = null;
			this.Controls.Add(this.ChangeItemButton);
			this.Controls.Add(this.InnerEditorPanel);
			this.Controls.Add(this.ItemTypeLabel);
			this.Controls.Add(this.label1);
			this.Name = "SlimLaunchThisHotKeyHandlerPropertyEditor";
			this.Load += new System.EventHandler(this.SlimLaunchThisHotKeyHandlerPropertyEditor_Load);
			this.InnerEditorPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label ItemTypeLabel;
		private System.Windows.Forms.Label NoEditorLabel;
		private System.Windows.Forms.Panel InnerEditorPanel;
		private AlneNex.SlimKeys.SlimKeysButton ChangeItemButton;
	}
}
