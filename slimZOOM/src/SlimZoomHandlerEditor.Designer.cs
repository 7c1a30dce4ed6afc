namespace AlneNex.SlimKeys.SlimZoom
{
    partial class SlimZoomHandlerEditor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlimZoomHandlerEditor));
            this.fullScreenCheckBox = new System.Windows.Forms.CheckBox();
            this.targetScreenComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // fullScreenCheckBox
            // 
            resources.ApplyResources(this.fullScreenCheckBox, "fullScreenCheckBox");
            this.fullScreenCheckBox.Name = "fullScreenCheckBox";
            this.fullScreenCheckBox.UseVisualStyleBackColor = true;
            this.fullScreenCheckBox.CheckedChanged += new System.EventHandler(this.fullScreenCheckBox_CheckedChanged);
            // 
            // targetScreenComboBox
            // 
            this.targetScreenComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.targetScreenComboBox, "targetScreenComboBox");
            this.targetScreenComboBox.FormattingEnabled = true;
            this.targetScreenComboBox.Name = "targetScreenComboBox";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.targetScreenComboBox);
            this.Controls.Add(this.fullScreenCheckBox);
            this.Name = "SlimZoomHandlerEditor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox fullScreenCheckBox;
        private System.Windows.Forms.ComboBox targetScreenComboBox;
    }
}
