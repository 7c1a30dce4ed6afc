/*
 * Shows a volume hot key handler's settings in a settings panel and reads the user's choices back.
 * The handler constructor copies the handler's action, set value and its provider's display type,
 * size and screen into the controls. The read-only properties then turn the current control state
 * back into those values. The change handlers route every edit through CreateVolumeWindow and
 * RefreshVolumeWindow.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimVolume
{
    /// <summary>
    /// Property editor for the volume hotkey handler plugin.
    /// </summary>
    internal class VolumeHotKeyHandlerPropertyEditor : UserControl
    {
        /// <summary>
        /// Stays false while the handler constructor fills the controls and becomes true only at
        /// its end. The parameterless constructor never sets it.
        /// </summary>
        bool m_created = false;
        private IContainer components;

        private RadioButton VolumeUpRadio;
        private RadioButton VolumeDownRadio;
        private RadioButton VolumeMuteRadio;
        private RadioButton DisplayTextRadio;
        private RadioButton DisplayBarsRadio;
        private TrackBar DisplaySizeTrack;
        private GroupBox ActionGroup;
        private GroupBox DisplayTypeGroup;
        private Label label3;
        private Label label1;
        private ComboBox ScreenIDCombo;
        private RadioButton changeDeviceRadio;
        private Label percentLabel;
        private NumericUpDown valueNumericUpDown;
        private RadioButton volumeSetRadio;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <remarks>You shouldn't use this constructor it is primarily for the designer window</remarks>
        public VolumeHotKeyHandlerPropertyEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes an instance of <see cref="VolumeHotKeyHandlerPropertyEditor"/>
        /// </summary>
        /// <param name="handler">The handler to use to initialize this editor with.</param>
        /// <exception cref="ArgumentNullException">When handler is null</exception>
        public VolumeHotKeyHandlerPropertyEditor(VolumeHotKeyHandler handler)
            : this()
        {
            // A null handler is rejected before any control is touched, so the editor is never
            // half filled.
            if (handler == null) throw new ArgumentNullException("handler");
            // Don't create or refresh window because not handler events are connected
            switch (handler.VolumeAction)
            {
                // Setting Checked here raises CheckedChanged, and AnyVolumeAction_CheckedChanged
                // enables or disables the percentage box to match. The designer pre-checks
                // VolumeUpRadio with the box disabled, and checking another radio in ActionGroup
                // clears it.
                case VolumeHotKeyAction.LowerVolume:
                    this.VolumeDownRadio.Checked = true;
                    break;
                case VolumeHotKeyAction.MuteVolume:
                    this.VolumeMuteRadio.Checked = true;
                    break;
                case VolumeHotKeyAction.RaiseVolume:
                    this.VolumeUpRadio.Checked = true;
                    break;
                case VolumeHotKeyAction.ChangeDevice:
                    changeDeviceRadio.Checked = true;
                    break;
                case VolumeHotKeyAction.SetVolume:
                    volumeSetRadio.Checked = true;
                    // NumericUpDown throws ArgumentOutOfRangeException if handler.Value lies
                    // outside the box's Minimum and Maximum, which come from the resources.
                    valueNumericUpDown.Value = handler.Value;
                    break;
                default:
                    // An action with no radio button aborts construction, because the getter could
                    // not report it back.
                    throw new ArgumentException("Unknown volume action.", "volumeAction");
            }
            switch (handler.MyProvider.DisplayType)
            {
                case DisplayType.TextLabel:
                    this.DisplayTextRadio.Checked = true;
                    break;
                case DisplayType.Bars:
                    this.DisplayBarsRadio.Checked = true;
                    break;
                default:
                    throw new ArgumentException("Unknown display type.", "displayType");
            }
            // The designer limits the track to 1 through 9, so a DisplaySize of 0 or 10 makes the
            // TrackBar throw ArgumentOutOfRangeException.
            this.DisplaySizeTrack.Value = handler.MyProvider.DisplaySize;

            // Item i is labelled with its index and bounds, for example "0: 1920x1080", so an
            // item's index equals its screen number.
            for (int i = 0; i < Screen.AllScreens.Length; i++)
            {
                this.ScreenIDCombo.Items.Add(
                    String.Format("{0}: {1}x{2}", i.ToString(),
                    Screen.AllScreens[i].Bounds.Width.ToString(), Screen.AllScreens[i].Bounds.Height.ToString()));
            }
            // A saved screen that no longer exists, for example ScreenID 2 with two screens
            // attached, falls back to the first screen.
            if (handler.MyProvider.ScreenID < 0 ||
                handler.MyProvider.ScreenID >= Screen.AllScreens.Length)
            {
                this.ScreenIDCombo.SelectedIndex = 0;
            }
            else
            {
                this.ScreenIDCombo.SelectedIndex = handler.MyProvider.ScreenID;
            }
            // Set last so that CreateVolumeWindow returns early for every change event raised
            // while the constructor fills the controls.
            m_created = true;
        }

        /// <summary>
        /// Gets the display size selected in this control
        /// </summary>
        public int DisplaySize
        {
            get { return this.DisplaySizeTrack.Value; }
        }

        /// <summary>
        /// Gets the display type selected in this control
        /// </summary>
        public DisplayType DisplayType
        {
            get
            {
                // DisplayBarsRadio has no handler of its own. Switching between it and
                // DisplayTextRadio flips DisplayTextRadio, whose handler then runs. If neither is
                // checked, as after the parameterless constructor, the getter reports TextLabel.
                if (this.DisplayBarsRadio.Checked) return DisplayType.Bars;
                return DisplayType.TextLabel;
            }
        }

        /// <summary>
        /// Gets the screen ID selected in this control
        /// </summary>
        public int ScreenID
        {
            get
            {
                // Returns -1 when nothing is selected, which happens when the combo is empty after
                // the parameterless constructor.
                return this.ScreenIDCombo.SelectedIndex;
            }
        }

        public int Value
        {
            // The decimal is truncated toward zero, so 42.9 reads back as 42.
            get { return (int)valueNumericUpDown.Value; }
        }

        /// <summary>
        /// Gets the volume action selected in this control
        /// </summary>
        public VolumeHotKeyAction VolumeAction
        {
            get
            {
                // The checks run in this order, and any state left over, including no checked
                // radio, is reported as ChangeDevice.
                if (VolumeUpRadio.Checked) return VolumeHotKeyAction.RaiseVolume;
                if (VolumeDownRadio.Checked) return VolumeHotKeyAction.LowerVolume;
                if (VolumeMuteRadio.Checked) return VolumeHotKeyAction.MuteVolume;
                if (volumeSetRadio.Checked) return VolumeHotKeyAction.SetVolume;
                return VolumeHotKeyAction.ChangeDevice;
            }
        }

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

        void CreateVolumeWindow()
        {
            // Returns before doing anything while the constructor is still filling the controls.
            if (m_created == false)
            {
                return;
            }
        }
        void RefreshVolumeWindow()
        {

        }

        private void AnyVolumeAction_CheckedChanged(object sender, EventArgs e)
        {
            RefreshVolumeWindow();
            // Switching radios fires this handler for both the button being cleared and the button
            // being checked. volumeSetRadio has no handler of its own, so selecting it is seen
            // only through the button it clears, and the box follows its Checked state either way.
            this.valueNumericUpDown.Enabled = volumeSetRadio.Checked;
        }

        private void AnyDisplay_CheckedChanged(object sender, EventArgs e)
        {
            // Changing the display type, size or screen all take this same create-then-refresh
            // path.
            CreateVolumeWindow();
            RefreshVolumeWindow();
        }

        private void DisplaySizeTrack_Scroll(object sender, EventArgs e)
        {
            CreateVolumeWindow();
            RefreshVolumeWindow();
        }

        private void ScreenIDCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            CreateVolumeWindow();
            RefreshVolumeWindow();
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VolumeHotKeyHandlerPropertyEditor));
            this.VolumeUpRadio = new System.Windows.Forms.RadioButton();
            this.VolumeDownRadio = new System.Windows.Forms.RadioButton();
            this.VolumeMuteRadio = new System.Windows.Forms.RadioButton();
            this.DisplayTextRadio = new System.Windows.Forms.RadioButton();
            this.DisplayBarsRadio = new System.Windows.Forms.RadioButton();
            this.DisplaySizeTrack = new System.Windows.Forms.TrackBar();
            this.ActionGroup = new System.Windows.Forms.GroupBox();
            this.changeDeviceRadio = new System.Windows.Forms.RadioButton();
            this.DisplayTypeGroup = new System.Windows.Forms.GroupBox();
            this.ScreenIDCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.volumeSetRadio = new System.Windows.Forms.RadioButton();
            this.valueNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.percentLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.DisplaySizeTrack)).BeginInit();
            this.ActionGroup.SuspendLayout();
            this.DisplayTypeGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.valueNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // VolumeUpRadio
            // 
            resources.ApplyResources(this.VolumeUpRadio, "VolumeUpRadio");
            this.VolumeUpRadio.Checked = true;
            this.VolumeUpRadio.Name = "VolumeUpRadio";
            this.VolumeUpRadio.TabStop = true;
            this.VolumeUpRadio.UseVisualStyleBackColor = true;
            this.VolumeUpRadio.CheckedChanged += new System.EventHandler(this.AnyVolumeAction_CheckedChanged);
            // 
            // VolumeDownRadio
            // 
            resources.ApplyResources(this.VolumeDownRadio, "VolumeDownRadio");
            this.VolumeDownRadio.Name = "VolumeDownRadio";
            this.VolumeDownRadio.UseVisualStyleBackColor = true;
            this.VolumeDownRadio.CheckedChanged += new System.EventHandler(this.AnyVolumeAction_CheckedChanged);
            // 
            // VolumeMuteRadio
            // 
            resources.ApplyResources(this.VolumeMuteRadio, "VolumeMuteRadio");
            this.VolumeMuteRadio.Name = "VolumeMuteRadio";
            this.VolumeMuteRadio.UseVisualStyleBackColor = true;
            this.VolumeMuteRadio.CheckedChanged += new System.EventHandler(this.AnyVolumeAction_CheckedChanged);
            // 
            // DisplayTextRadio
            // 
            resources.ApplyResources(this.DisplayTextRadio, "DisplayTextRadio");
            this.DisplayTextRadio.Name = "DisplayTextRadio";
            this.DisplayTextRadio.TabStop = true;
            this.DisplayTextRadio.UseVisualStyleBackColor = true;
            this.DisplayTextRadio.CheckedChanged += new System.EventHandler(this.AnyDisplay_CheckedChanged);
            // 
            // DisplayBarsRadio
            // 
            resources.ApplyResources(this.DisplayBarsRadio, "DisplayBarsRadio");
            this.DisplayBarsRadio.Name = "DisplayBarsRadio";
            this.DisplayBarsRadio.UseVisualStyleBackColor = true;
            // 
            // DisplaySizeTrack
            // 
            this.DisplaySizeTrack.LargeChange = 2;
            resources.ApplyResources(this.DisplaySizeTrack, "DisplaySizeTrack");
            this.DisplaySizeTrack.Maximum = 9;
            this.DisplaySizeTrack.Minimum = 1;
            this.DisplaySizeTrack.Name = "DisplaySizeTrack";
            this.DisplaySizeTrack.Value = 1;
            this.DisplaySizeTrack.Scroll += new System.EventHandler(this.DisplaySizeTrack_Scroll);
            // 
            // ActionGroup
            // 
            this.ActionGroup.Controls.Add(this.percentLabel);
            this.ActionGroup.Controls.Add(this.valueNumericUpDown);
            this.ActionGroup.Controls.Add(this.volumeSetRadio);
            this.ActionGroup.Controls.Add(this.changeDeviceRadio);
            this.ActionGroup.Controls.Add(this.VolumeUpRadio);
            this.ActionGroup.Controls.Add(this.VolumeDownRadio);
            this.ActionGroup.Controls.Add(this.VolumeMuteRadio);
            resources.ApplyResources(this.ActionGroup, "ActionGroup");
            this.ActionGroup.Name = "ActionGroup";
            this.ActionGroup.TabStop = false;
            // 
            // changeDeviceRadio
            // 
            resources.ApplyResources(this.changeDeviceRadio, "changeDeviceRadio");
            this.changeDeviceRadio.Name = "changeDeviceRadio";
            this.changeDeviceRadio.UseVisualStyleBackColor = true;
            this.changeDeviceRadio.CheckedChanged += new System.EventHandler(this.AnyVolumeAction_CheckedChanged);
            // 
            // DisplayTypeGroup
            // 
            this.DisplayTypeGroup.Controls.Add(this.ScreenIDCombo);
            this.DisplayTypeGroup.Controls.Add(this.DisplayTextRadio);
            this.DisplayTypeGroup.Controls.Add(this.label1);
            this.DisplayTypeGroup.Controls.Add(this.DisplayBarsRadio);
            this.DisplayTypeGroup.Controls.Add(this.label3);
            this.DisplayTypeGroup.Controls.Add(this.DisplaySizeTrack);
            resources.ApplyResources(this.DisplayTypeGroup, "DisplayTypeGroup");
            this.DisplayTypeGroup.Name = "DisplayTypeGroup";
            this.DisplayTypeGroup.TabStop = false;
            // 
            // ScreenIDCombo
            // 
            this.ScreenIDCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ScreenIDCombo.FormattingEnabled = true;
            resources.ApplyResources(this.ScreenIDCombo, "ScreenIDCombo");
            this.ScreenIDCombo.Name = "ScreenIDCombo";
            this.ScreenIDCombo.SelectedIndexChanged += new System.EventHandler(this.ScreenIDCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // volumeSetRadio
            // 
            resources.ApplyResources(this.volumeSetRadio, "volumeSetRadio");
            this.volumeSetRadio.Name = "volumeSetRadio";
            this.volumeSetRadio.UseVisualStyleBackColor = true;
            // 
            // valueNumericUpDown
            // 
            resources.ApplyResources(this.valueNumericUpDown, "valueNumericUpDown");
            this.valueNumericUpDown.Enabled = false;
            this.valueNumericUpDown.Name = "valueNumericUpDown";
            // 
            // percentLabel
            // 
            resources.ApplyResources(this.percentLabel, "percentLabel");
            this.percentLabel.Name = "percentLabel";
            // 
            // VolumeHotKeyHandlerPropertyEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.DisplayTypeGroup);
            this.Controls.Add(this.ActionGroup);
            this.Name = "VolumeHotKeyHandlerPropertyEditor";
            ((System.ComponentModel.ISupportInitialize)(this.DisplaySizeTrack)).EndInit();
            this.ActionGroup.ResumeLayout(false);
            this.ActionGroup.PerformLayout();
            this.DisplayTypeGroup.ResumeLayout(false);
            this.DisplayTypeGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.valueNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
