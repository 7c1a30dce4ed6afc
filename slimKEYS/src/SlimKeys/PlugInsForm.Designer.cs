namespace AlneNex.SlimKeys
{
	partial class PlugInsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( PlugInsForm ) );
			this.PlugInsCheckList = new System.Windows.Forms.CheckedListBox();
			this.okButton = new AlneNex.SlimKeys.SlimKeysButton();
			this.cancelButton = new AlneNex.SlimKeys.SlimKeysButton();
			this.SuspendLayout();
			// 
			// PlugInsCheckList
			// 
			resources.ApplyResources( this.PlugInsCheckList, "PlugInsCheckList" );
			this.PlugInsCheckList.FormattingEnabled = true;
			this.PlugInsCheckList.Name = "PlugInsCheckList";
			// 
			// okButton
			// 
			resources.ApplyResources( this.okButton, "okButton" );
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			// 
			// cancelButton
			// 
			resources.ApplyResources( this.cancelButton, "cancelButton" );
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.PressedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			// 
			// PlugInsForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.CaptionFont = new System.Drawing.Font( "Verdana", 9.75F, ( (System.Drawing.FontStyle)( ( System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic ) ) ), System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.Controls.Add( this.cancelButton );
			this.Controls.Add( this.okButton );
			this.Controls.Add( this.PlugInsCheckList );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PlugInsForm";
			this.ResumeLayout( false );

		}

		#endregion

		private System.Windows.Forms.CheckedListBox PlugInsCheckList;
		private AlneNex.SlimKeys.SlimKeysButton okButton;
		private AlneNex.SlimKeys.SlimKeysButton cancelButton;
	}
}
