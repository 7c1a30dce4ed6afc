namespace AlneNex.SlimKeys.SlimSmoke
{
	internal partial class SlimSmokeProperties
	{
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlneNex.SlimKeys.SlimSmoke.SlimSmokeProperties));
			this.smokeColorCombo = new System.Windows.Forms.ComboBox();
			this.smokeColorLabel = new System.Windows.Forms.Label();
			this.opacityLabel = new System.Windows.Forms.Label();
			this.smokeOpacityTrackBar = new System.Windows.Forms.TrackBar();
			this.opacityPercentLabel = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.updateIntervalUpDown = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.allWindowsCheck = new System.Windows.Forms.CheckBox();
			this.highlightOpacityLabel = new System.Windows.Forms.Label();
			this.highlightOpacityTrackBar = new System.Windows.Forms.TrackBar();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.highlightColorCombo = new System.Windows.Forms.ComboBox();
			this.outerWidthUpDown = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.innerWidthUpDown = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.actionCombo = new System.Windows.Forms.ComboBox();
			this.label10 = new System.Windows.Forms.Label();
			this.affectsSmokeCheckBox = new System.Windows.Forms.CheckBox();
			this.affectsBlurCheckBox = new System.Windows.Forms.CheckBox();
			this.affectsHighlightCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.smokeOpacityTrackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.updateIntervalUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.highlightOpacityTrackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.outerWidthUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.innerWidthUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// smokeColorCombo
			// 
			this.smokeColorCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.smokeColorCombo.FormattingEnabled = true;
			resources.ApplyResources(this.smokeColorCombo, "smokeColorCombo");
			this.smokeColorCombo.Name = "smokeColorCombo";
			this.smokeColorCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.anyColorCombo_DrawItem);
			this.smokeColorCombo.TextChanged += new System.EventHandler(this.smokeColorCombo_TextChanged);
			// 
			// smokeColorLabel
			// 
			resources.ApplyResources(this.smokeColorLabel, "smokeColorLabel");
			this.smokeColorLabel.Name = "smokeColorLabel";
			// 
			// opacityLabel
			// 
			resources.ApplyResources(this.opacityLabel, "opacityLabel");
			this.opacityLabel.Name = "opacityLabel";
			// 
			// smokeOpacityTrackBar
			// 
			this.smokeOpacityTrackBar.LargeChange = 10;
			resources.ApplyResources(this.smokeOpacityTrackBar, "smokeOpacityTrackBar");
			this.smokeOpacityTrackBar.Maximum = 100;
			this.smokeOpacityTrackBar.Name = "smokeOpacityTrackBar";
			this.smokeOpacityTrackBar.TickFrequency = 10;
			this.smokeOpacityTrackBar.Value = 50;
			this.smokeOpacityTrackBar.ValueChanged += new System.EventHandler(this.smokeOpacityTrackBar_ValueChanged);
			// 
			// opacityPercentLabel
			// 
			resources.ApplyResources(this.opacityPercentLabel, "opacityPercentLabel");
			this.opacityPercentLabel.Name = "opacityPercentLabel";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// updateIntervalUpDown
			// 
			this.updateIntervalUpDown.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
			resources.ApplyResources(this.updateIntervalUpDown, "updateIntervalUpDown");
			this.updateIntervalUpDown.Maximum = new decimal(new int[] {
            60000,
            0,
            0,
            0});
			this.updateIntervalUpDown.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.updateIntervalUpDown.Name = "updateIntervalUpDown";
			this.updateIntervalUpDown.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
			this.updateIntervalUpDown.ValueChanged += new System.EventHandler(this.updateIntervalUpDown_ValueChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// allWindowsCheck
			// 
			resources.ApplyResources(this.allWindowsCheck, "allWindowsCheck");
			this.allWindowsCheck.Name = "allWindowsCheck";
			this.allWindowsCheck.UseVisualStyleBackColor = true;
			this.allWindowsCheck.CheckedChanged += new System.EventHandler(this.allWindowsCheck_CheckedChanged);
			// 
			// highlightOpacityLabel
			// 
			resources.ApplyResources(this.highlightOpacityLabel, "highlightOpacityLabel");
			this.highlightOpacityLabel.Name = "highlightOpacityLabel";
			// 
			// highlightOpacityTrackBar
			// 
			resources.ApplyResources(this.highlightOpacityTrackBar, "highlightOpacityTrackBar");
			this.highlightOpacityTrackBar.LargeChange = 10;
			this.highlightOpacityTrackBar.Maximum = 100;
			this.highlightOpacityTrackBar.Name = "highlightOpacityTrackBar";
			this.highlightOpacityTrackBar.TickFrequency = 10;
			this.highlightOpacityTrackBar.Value = 50;
			this.highlightOpacityTrackBar.ValueChanged += new System.EventHandler(this.highlightOpacityTrackBar_ValueChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// highlightColorCombo
			// 
			this.highlightColorCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.highlightColorCombo.FormattingEnabled = true;
			resources.ApplyResources(this.highlightColorCombo, "highlightColorCombo");
			this.highlightColorCombo.Name = "highlightColorCombo";
			this.highlightColorCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.anyColorCombo_DrawItem);
			this.highlightColorCombo.TextChanged += new System.EventHandler(this.highlightColorCombo_TextChanged);
			// 
			// outerWidthUpDown
			// 
			resources.ApplyResources(this.outerWidthUpDown, "outerWidthUpDown");
			this.outerWidthUpDown.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
			this.outerWidthUpDown.Name = "outerWidthUpDown";
			this.outerWidthUpDown.ValueChanged += new System.EventHandler(this.outerWidthUpDown_ValueChanged);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// innerWidthUpDown
			// 
			resources.ApplyResources(this.innerWidthUpDown, "innerWidthUpDown");
			this.innerWidthUpDown.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
			this.innerWidthUpDown.Name = "innerWidthUpDown";
			this.innerWidthUpDown.ValueChanged += new System.EventHandler(this.innerWidthUpDown_ValueChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// actionCombo
			// 
			this.actionCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.actionCombo.FormattingEnabled = true;
			resources.ApplyResources(this.actionCombo, "actionCombo");
			this.actionCombo.Name = "actionCombo";
			this.actionCombo.SelectedIndexChanged += new System.EventHandler(this.actionCombo_SelectedIndexChanged);
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// affectsSmokeCheckBox
			// 
			resources.ApplyResources(this.affectsSmokeCheckBox, "affectsSmokeCheckBox");
			this.affectsSmokeCheckBox.Name = "affectsSmokeCheckBox";
			this.affectsSmokeCheckBox.UseVisualStyleBackColor = true;
			this.affectsSmokeCheckBox.CheckedChanged += new System.EventHandler(this.affectsSmokeCheckBox_CheckedChanged);
			// 
			// affectsBlurCheckBox
			// 
			resources.ApplyResources(this.affectsBlurCheckBox, "affectsBlurCheckBox");
			this.affectsBlurCheckBox.Name = "affectsBlurCheckBox";
			this.affectsBlurCheckBox.UseVisualStyleBackColor = true;
			this.affectsBlurCheckBox.CheckedChanged += new System.EventHandler(this.affectsBlurCheckBox_CheckedChanged);
			// 
			// affectsHighlightCheckBox
			// 
			resources.ApplyResources(this.affectsHighlightCheckBox, "affectsHighlightCheckBox");
			this.affectsHighlightCheckBox.Name = "affectsHighlightCheckBox";
			this.affectsHighlightCheckBox.UseVisualStyleBackColor = true;
			this.affectsHighlightCheckBox.CheckedChanged += new System.EventHandler(this.affectsHighlightCheckBox_CheckedChanged);
			// 
			// SlimSmokeProperties
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.affectsHighlightCheckBox);
			this.Controls.Add(this.affectsBlurCheckBox);
			this.Controls.Add(this.affectsSmokeCheckBox);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.actionCombo);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.innerWidthUpDown);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.outerWidthUpDown);
			this.Controls.Add(this.highlightOpacityLabel);
			this.Controls.Add(this.highlightOpacityTrackBar);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.highlightColorCombo);
			this.Controls.Add(this.allWindowsCheck);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.updateIntervalUpDown);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.opacityPercentLabel);
			this.Controls.Add(this.smokeOpacityTrackBar);
			this.Controls.Add(this.opacityLabel);
			this.Controls.Add(this.smokeColorLabel);
			this.Controls.Add(this.smokeColorCombo);
			this.Name = "SlimSmokeProperties";
			((System.ComponentModel.ISupportInitialize)(this.smokeOpacityTrackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.updateIntervalUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.highlightOpacityTrackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.outerWidthUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.innerWidthUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ComboBox smokeColorCombo;
		private System.Windows.Forms.Label smokeColorLabel;
		private System.Windows.Forms.Label opacityLabel;
		private System.Windows.Forms.TrackBar smokeOpacityTrackBar;
		private System.Windows.Forms.Label opacityPercentLabel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown updateIntervalUpDown;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox allWindowsCheck;
		private System.Windows.Forms.Label highlightOpacityLabel;
		private System.Windows.Forms.TrackBar highlightOpacityTrackBar;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox highlightColorCombo;
		private System.Windows.Forms.NumericUpDown outerWidthUpDown;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.NumericUpDown innerWidthUpDown;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ComboBox actionCombo;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.CheckBox affectsSmokeCheckBox;
		private System.Windows.Forms.CheckBox affectsBlurCheckBox;
		private System.Windows.Forms.CheckBox affectsHighlightCheckBox;
	}
}
