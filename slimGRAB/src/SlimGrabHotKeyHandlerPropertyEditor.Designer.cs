namespace AlneNex.SlimKeys.SlimGrab
{
	partial class SlimGrabHotKeyHandlerPropertyEditor
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlimGrabHotKeyHandlerPropertyEditor));
			this.label1 = new System.Windows.Forms.Label();
			this.rememberPasswordCheckBox = new System.Windows.Forms.CheckBox();
			this.publishingServiceComboBox = new System.Windows.Forms.ComboBox();
			this.openWebPageCheckBox = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.copyToClipboardCheckBox = new System.Windows.Forms.CheckBox();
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
			// rememberPasswordCheckBox
			// 
			this.rememberPasswordCheckBox.AccessibleDescription = null;
			this.rememberPasswordCheckBox.AccessibleName = null;
			resources.ApplyResources(this.rememberPasswordCheckBox, "rememberPasswordCheckBox");
			this.rememberPasswordCheckBox.BackgroundImage = null;
			this.rememberPasswordCheckBox.Font = null;
			this.rememberPasswordCheckBox.Name = "rememberPasswordCheckBox";
			this.rememberPasswordCheckBox.UseVisualStyleBackColor = true;
			// 
			// publishingServiceComboBox
			// 
			this.publishingServiceComboBox.AccessibleDescription = null;
			this.publishingServiceComboBox.AccessibleName = null;
			resources.ApplyResources(this.publishingServiceComboBox, "publishingServiceComboBox");
			this.publishingServiceComboBox.BackgroundImage = null;
			this.publishingServiceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.publishingServiceComboBox.Font = null;
			this.publishingServiceComboBox.FormattingEnabled = true;
			this.publishingServiceComboBox.Name = "publishingServiceComboBox";
			// 
			// openWebPageCheckBox
			// 
			this.openWebPageCheckBox.AccessibleDescription = null;
			this.openWebPageCheckBox.AccessibleName = null;
			resources.ApplyResources(this.openWebPageCheckBox, "openWebPageCheckBox");
			this.openWebPageCheckBox.BackgroundImage = null;
			this.openWebPageCheckBox.Font = null;
			this.openWebPageCheckBox.Name = "openWebPageCheckBox";
			this.openWebPageCheckBox.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.AccessibleDescription = null;
			this.label2.AccessibleName = null;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Font = null;
			this.label2.Name = "label2";
			// 
			// copyToClipboardCheckBox
			// 
			this.copyToClipboardCheckBox.AccessibleDescription = null;
			this.copyToClipboardCheckBox.AccessibleName = null;
			resources.ApplyResources(this.copyToClipboardCheckBox, "copyToClipboardCheckBox");
			this.copyToClipboardCheckBox.BackgroundImage = null;
			this.copyToClipboardCheckBox.Font = null;
			this.copyToClipboardCheckBox.Name = "copyToClipboardCheckBox";
			this.copyToClipboardCheckBox.UseVisualStyleBackColor = true;
			// 
			// SlimGrabHotKeyHandlerPropertyEditor
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackgroundImage = null;
			this.Controls.Add(this.copyToClipboardCheckBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.openWebPageCheckBox);
			this.Controls.Add(this.publishingServiceComboBox);
			this.Controls.Add(this.rememberPasswordCheckBox);
			this.Controls.Add(this.label1);
			this.Name = "SlimGrabHotKeyHandlerPropertyEditor";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox rememberPasswordCheckBox;
		private System.Windows.Forms.ComboBox publishingServiceComboBox;
		private System.Windows.Forms.CheckBox openWebPageCheckBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox copyToClipboardCheckBox;
	}
}
