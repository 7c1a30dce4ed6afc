namespace AlneNex.SlimKeys.SlimLaunch
{
    partial class SlimLaunchForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlimLaunchForm));
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.CommandTextBox = new System.Windows.Forms.TextBox();
            this.MatchingItemListBox = new System.Windows.Forms.ListBox();
            this.StandardOptionsLabel = new System.Windows.Forms.Label();
            this.ExtraOptionsLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Name = "label3";
            // 
            // CommandTextBox
            // 
            resources.ApplyResources(this.CommandTextBox, "CommandTextBox");
            this.CommandTextBox.Name = "CommandTextBox";
            this.CommandTextBox.TextChanged += new System.EventHandler(this.CommandTextBox_TextChanged);
            // 
            // MatchingItemListBox
            // 
            resources.ApplyResources(this.MatchingItemListBox, "MatchingItemListBox");
            this.MatchingItemListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.MatchingItemListBox.FormattingEnabled = true;
            this.MatchingItemListBox.Name = "MatchingItemListBox";
            this.MatchingItemListBox.TabStop = false;
            this.MatchingItemListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.MatchingItemListBox_DrawItem);
            this.MatchingItemListBox.SelectedIndexChanged += new System.EventHandler(this.MatchingItemListBox_SelectedIndexChanged);
            this.MatchingItemListBox.DoubleClick += new System.EventHandler(this.MatchingItemListBox_DoubleClick);
            // 
            // StandardOptionsLabel
            // 
            resources.ApplyResources(this.StandardOptionsLabel, "StandardOptionsLabel");
            this.StandardOptionsLabel.BackColor = System.Drawing.Color.Transparent;
            this.StandardOptionsLabel.Name = "StandardOptionsLabel";
            // 
            // ExtraOptionsLabel
            // 
            resources.ApplyResources(this.ExtraOptionsLabel, "ExtraOptionsLabel");
            this.ExtraOptionsLabel.BackColor = System.Drawing.Color.Transparent;
            this.ExtraOptionsLabel.Name = "ExtraOptionsLabel";
            // 
            // SlimLaunchForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.ExtraOptionsLabel);
            this.Controls.Add(this.StandardOptionsLabel);
            this.Controls.Add(this.MatchingItemListBox);
            this.Controls.Add(this.CommandTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SlimLaunchForm";
            this.ShowCaption = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox CommandTextBox;
        private System.Windows.Forms.ListBox MatchingItemListBox;
        private System.Windows.Forms.Label StandardOptionsLabel;
        private System.Windows.Forms.Label ExtraOptionsLabel;
    }
}
