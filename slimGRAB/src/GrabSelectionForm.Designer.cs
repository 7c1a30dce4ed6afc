namespace AlneNex.SlimKeys.SlimGrab
{
	partial class GrabSelectionForm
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
			this.InfoPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// InfoPanel
			// 
			this.InfoPanel.BackColor = System.Drawing.Color.Transparent;
			this.InfoPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.InfoPanel.Location = new System.Drawing.Point(12, 12);
			this.InfoPanel.Name = "InfoPanel";
			this.InfoPanel.Padding = new System.Windows.Forms.Padding(10);
			this.InfoPanel.Size = new System.Drawing.Size(350, 250);
			this.InfoPanel.TabIndex = 0;
			this.InfoPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.InfoPanel_Paint);
			// 
			// GrabSelectionForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(500, 400);
			this.ControlBox = false;
			this.Controls.Add(this.InfoPanel);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GrabSelectionForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Panel InfoPanel;
	}
}
