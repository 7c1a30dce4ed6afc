/*
 * A WinForms user control that edits one SlimSizeHotKeyHandler and previews the result on screen.
 * Load fills the controls from the edited handler, or from defaults when there is none, and only
 * then creates the cue form. After that, most control changes call UpdateCueWindow.
 * UpdateCueWindow copies every control into a separate preview handler through ApplyChanges and
 * moves the cue form to that handler's destination. The edited handler changes only when a caller
 * passes it to ApplyChanges. Switching units rescales the size and offset values against the
 * primary screen, and the preview is switched off during that rescale.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using AlneNex.SlimKeys.Utils;

namespace AlneNex.SlimKeys.SlimSize
{
    /// <summary>
    /// Editor for one SlimSizeHotKeyHandler. It loads the handler's settings into the controls,
    /// writes them back in ApplyChanges, and keeps a cue form sized to the destination the current
    /// settings would produce.
    /// </summary>
    internal class SlimSizeHotKeyHandlerPropertyEditor : UserControl
    {
        /// <summary>
        /// The handler being edited, or null after the parameterless constructor, in which case
        /// Load uses fixed defaults. This class reads it but never writes it.
        /// </summary>
        private SlimSizeHotKeyHandler m_handler;
        /// <summary>
        /// A scratch handler that is overwritten on each preview update. Its Units value also tells
        /// unitsCombo_SelectedIndexChanged which unit the up-down values are currently in.
        /// </summary>
        private SlimSizeHotKeyHandler m_cueHandler;
        /// <summary>
        /// Null before Load, during a units conversion and after Dispose. UpdateCueWindow and the
        /// units handler test it, so null means no preview work.
        /// </summary>
        private CueForm m_cueForm;

        private System.ComponentModel.IContainer components;
        private Label label1;
        private ComboBox WindowSelectionCombo;
        private CheckBox MoveWindowCheck;
        private ComboBox RelativePositionCombo;
        private NumericUpDown XOffsetUpDown;
        private Label label2;
        private Label label3;
        private NumericUpDown YOffsetUpDown;
        private ComboBox ScreenIDCombo;
        private NumericUpDown WidthUpDown;
        private NumericUpDown HeightUpDown;
        private Label WindowValueLabel;
        private TextBox WindowValueText;
        private CheckBox InvertDestinationCheck;
        private CheckBox ChangeMonitorCheck;
        private CheckBox ChangeOpacityCheck;
        private TrackBar OpacityTrack;
        private Label OpacityLabel;
        private CheckBox ChangeOrderCheck;
        private ComboBox OrderCombo;
        private CheckBox ChangeWindowStateCheck;
        private ComboBox WindowStateCombo;
        private ComboBox unitsCombo;
        private Label label4;
        private ComboBox widthModeCombo;
        private ComboBox heightModeCombo;

        public SlimSizeHotKeyHandlerPropertyEditor()
        {
            this.InitializeComponent();

            // With these two members set, SelectedValue returns the enum value itself.
            // ApplyChanges unboxes that value and Load assigns it back. Every combo filled from a
            // DataSource here follows the same pattern.
            WindowSelectionCombo.DisplayMember = "Text";
            WindowSelectionCombo.ValueMember = "Value";
            WindowSelectionCombo.DataSource = new ComboBoxItem<WindowSelection>[] {
                new ComboBoxItem<WindowSelection>(Messages.ActiveWindowSelection, WindowSelection.ActiveWindow),
                new ComboBoxItem<WindowSelection>(Messages.ByCaptionWindowSelection, WindowSelection.WindowByCaption),
                new ComboBoxItem<WindowSelection>(Messages.ByClassWindowSelection, WindowSelection.WindowByClassName),
            };
            unitsCombo.DisplayMember = "Text";
            unitsCombo.ValueMember = "Value";
            unitsCombo.DataSource = new ComboBoxItem<Units>[] {
                new ComboBoxItem<Units>(Messages.PixelUnits, Units.Pixels),
                new ComboBoxItem<Units>(Messages.PercentUnits, Units.Percent),
            };
            RelativePositionCombo.DisplayMember = "Text";
            RelativePositionCombo.ValueMember = "Value";
            RelativePositionCombo.DataSource = new ComboBoxItem<ContentAlignment>[] {
                new ComboBoxItem<ContentAlignment>(Messages.TopLeftPosition, ContentAlignment.TopLeft),
                new ComboBoxItem<ContentAlignment>(Messages.TopCenterPosition, ContentAlignment.TopCenter),
                new ComboBoxItem<ContentAlignment>(Messages.TopRightPosition, ContentAlignment.TopRight),
                new ComboBoxItem<ContentAlignment>(Messages.MiddleLeftPosition, ContentAlignment.MiddleLeft),
                new ComboBoxItem<ContentAlignment>(Messages.MiddleCenterPosition, ContentAlignment.MiddleCenter),
                new ComboBoxItem<ContentAlignment>(Messages.MiddleRightPosition, ContentAlignment.MiddleRight),
                new ComboBoxItem<ContentAlignment>(Messages.BottomLeftPosition, ContentAlignment.BottomLeft),
                new ComboBoxItem<ContentAlignment>(Messages.BottomCenterPosition, ContentAlignment.BottomCenter),
                new ComboBoxItem<ContentAlignment>(Messages.BottomRightPosition, ContentAlignment.BottomRight)
            };
            WindowStateCombo.DisplayMember = "Text";
            WindowStateCombo.ValueMember = "Value";
            WindowStateCombo.DataSource = new ComboBoxItem<FormWindowState>[] {
                new ComboBoxItem<FormWindowState>(Messages.NormalWindowState, FormWindowState.Normal),
                new ComboBoxItem<FormWindowState>(Messages.MaximizedWindowState, FormWindowState.Maximized),
                new ComboBoxItem<FormWindowState>(Messages.MinimizedWindowState, FormWindowState.Minimized)
            };
            // The width and height mode texts are literals, unlike the other combos, which take
            // their texts from Messages.
            widthModeCombo.DisplayMember = "Text";
            widthModeCombo.ValueMember = "Value";
            widthModeCombo.DataSource = new ComboBoxItem<ChangeMode>[] {
                new ComboBoxItem<ChangeMode>("Do not change width", ChangeMode.DoNotChange),
                new ComboBoxItem<ChangeMode>("Set width to:", ChangeMode.SetToSpecific),
                new ComboBoxItem<ChangeMode>("Grow width by:", ChangeMode.Increment)
            };
            heightModeCombo.DisplayMember = "Text";
            heightModeCombo.ValueMember = "Value";
            heightModeCombo.DataSource = new ComboBoxItem<ChangeMode>[] {
                new ComboBoxItem<ChangeMode>("Do not change height", ChangeMode.DoNotChange),
                new ComboBoxItem<ChangeMode>("Set height to:", ChangeMode.SetToSpecific),
                new ComboBoxItem<ChangeMode>("Grow height by:", ChangeMode.Increment)
            };

            // One entry per screen, numbered in Screen.AllScreens order. ApplyChanges and the load
            // code treat the entry index as the monitor index.
            var id = 0;
            foreach (Screen s in Screen.AllScreens)
            {
                ScreenIDCombo.Items.Add(id++);
            }

            // Added after the loop, so it is always the last item. With two screens the items are
            // 0, 1 and this entry at index 2, which ApplyChanges stores as ScreenID -1.
            ScreenIDCombo.Items.Add(Messages.MoveNextMonitorAction);

            // WindowOrder.Normal is not among these four entries, which is why Load leaves the
            // order controls alone for that value.
            OrderCombo.DisplayMember = "Text";
            OrderCombo.ValueMember = "Value";
            OrderCombo.DataSource = new ComboBoxItem<WindowOrder>[] {
                new ComboBoxItem<WindowOrder>(Messages.ReorderInFront, WindowOrder.Front),
                new ComboBoxItem<WindowOrder>(Messages.ReorderAtBack, WindowOrder.Back),
                new ComboBoxItem<WindowOrder>(Messages.ReorderAlwaysOnTop, WindowOrder.AlwaysOnTop),
                new ComboBoxItem<WindowOrder>(Messages.ReorderNotAlwaysOnTop, WindowOrder.NotAlwaysOnTop),
            };

            // The preview needs its own handler even when no handler is edited; GetDestination
            // reads only its properties, so it needs no provider.
            m_cueHandler = new SlimSizeHotKeyHandler(null);
        }

        /// <summary>
        /// Runs the parameterless constructor first to fill the combos, then replaces its
        /// provider-less preview handler. The handler must not be null, because its Provider is
        /// read here.
        /// </summary>
        public SlimSizeHotKeyHandlerPropertyEditor(SlimSizeHotKeyHandler handler)
            : this()
        {
            m_handler = handler;
            // The preview writes into its own handler, so m_handler is changed only when a caller
            // passes it to ApplyChanges.
            m_cueHandler = new SlimSizeHotKeyHandler(handler.Provider as SlimSizeHotKeyHandlerProvider);
        }

        /// <summary>
        /// Copies every control value into the handler, even where the matching checkbox is off.
        /// Throws ArgumentNullException for a null handler. The combos must have a selection,
        /// because a null SelectedValue fails the enum casts.
        /// </summary>
        public void ApplyChanges(SlimSizeHotKeyHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");

            // Each cast unboxes the enum from SelectedValue. It throws if the combo's bound item
            // does not hold that exact enum type.
            handler.WindowSelection = (WindowSelection)WindowSelectionCombo.SelectedValue;
            handler.WindowText = WindowValueText.Text;
            handler.Units = (Units)unitsCombo.SelectedValue;
            handler.MoveWindow = MoveWindowCheck.Checked;
            handler.RelativePosition = (ContentAlignment)RelativePositionCombo.SelectedValue;
            // The up-down values are decimals, so a percent conversion can leave a fraction here,
            // and the int cast truncates it.
            handler.XOffset = (int)XOffsetUpDown.Value;
            handler.YOffset = (int)YOffsetUpDown.Value;
            if (ChangeMonitorCheck.Checked)
            {
                // The last combo entry is the "next monitor" action, stored as -1. Any other index
                // is stored as a monitor index.
                if (ScreenIDCombo.SelectedIndex == ScreenIDCombo.Items.Count-1)
                    handler.ScreenID = -1;
                else
                    handler.ScreenID = ScreenIDCombo.SelectedIndex;
            }
            else
            {
                // -2 means the monitor is left unchanged, and -1 means move to the next monitor.
                // The load code depends on these two values.
                handler.ScreenID = -2;
            }
            handler.WidthMode = (ChangeMode)widthModeCombo.SelectedValue;
            // Width and Height are stored in whatever unit unitsCombo shows. No conversion happens
            // here, so Units and these values must be saved together.
            handler.Width = (int)WidthUpDown.Value;
            handler.HeightMode = (ChangeMode)heightModeCombo.SelectedValue;
            handler.Height = (int)HeightUpDown.Value;
            handler.ChangeWindowState = ChangeWindowStateCheck.Checked;
            // WindowState and Order are written even when their checkboxes are off. The checkboxes
            // are saved separately as ChangeWindowState and ChangeOrder.
            handler.WindowState = (FormWindowState)WindowStateCombo.SelectedValue;
            handler.InvertDestination = InvertDestinationCheck.Checked;
            handler.ChangeOpacity = ChangeOpacityCheck.Checked;
            // The track runs from 0 to 100 and is stored on a 0 to 255 scale with integer
            // division. 50 gives 50 * 255 / 100 = 127.
            handler.Opacity = OpacityTrack.Value * 0xFF / 100;
            handler.ChangeOrder = ChangeOrderCheck.Checked;
            handler.Order = (WindowOrder)OrderCombo.SelectedValue;
        }



        /// <summary>
        /// Does nothing until the cue form exists or while a units conversion is running.
        /// </summary>
        private void UpdateCueWindow()
        {
            if (m_cueForm != null)
            {
                // Copying the whole form on each update keeps the preview consistent with every
                // setting, not just the control that changed.
                ApplyChanges(m_cueHandler);
                // The preview is computed as if the target were the parent dialog shifted 5 pixels
                // right and down, keeping the dialog's size.
                Rectangle r = m_cueHandler.GetDestination(new Rectangle(ParentForm.Location.X + 5, ParentForm.Location.Y + 5, ParentForm.Width, ParentForm.Height));
                m_cueForm.Location = r.Location;
                m_cueForm.Size = r.Size;
            }
        }
      
        private void SlimSizeHotKeyHandlerPropertyEditor_Load(object sender, System.EventArgs e)
        {
            // With no handler given, the editor starts from fixed defaults: active window, pixels,
            // centered, first monitor and both sizes set to grow.
            if (m_handler == null)
            {
                // MoveWindowCheck and ChangeMonitorCheck start checked in the designer. A new
                // handler therefore defaults to moving the window and to monitor index 0.
                WindowSelectionCombo.SelectedValue = WindowSelection.ActiveWindow;
                unitsCombo.SelectedValue = Units.Pixels;
                RelativePositionCombo.SelectedValue = ContentAlignment.MiddleCenter;
                // Index 0 is the first monitor, since the next-monitor entry is always added last.
                ScreenIDCombo.SelectedIndex = 0;
                OrderCombo.SelectedIndex = 0;
                WindowStateCombo.SelectedIndex = 0;
                widthModeCombo.SelectedValue = ChangeMode.Increment;
                heightModeCombo.SelectedValue = ChangeMode.Increment;
            }
            else
            {
                // Setting these values raises the change events, for example the label update for
                // the window selection. The preview calls skip because m_cueForm is still null.
                WindowSelectionCombo.SelectedValue = m_handler.WindowSelection;
                WindowValueText.Text = m_handler.WindowText;
                unitsCombo.SelectedValue = m_handler.Units;
                MoveWindowCheck.Checked = m_handler.MoveWindow;
                RelativePositionCombo.SelectedValue = m_handler.RelativePosition;
                // NumericUpDown throws ArgumentOutOfRangeException if a saved value falls outside
                // the Minimum and Maximum set in InitializeComponent.
                XOffsetUpDown.Value = m_handler.XOffset;
                YOffsetUpDown.Value = m_handler.YOffset;
                // Only -2 unchecks the box. -1 and every monitor index count as changing the
                // monitor.
                ChangeMonitorCheck.Checked = m_handler.ScreenID > -2;
                if (m_handler.ScreenID == -2)
                {
                    // When the box is unchecked the combo still shows the first monitor, so
                    // checking the box later selects monitor 0.
                    ScreenIDCombo.SelectedIndex = 0;
                }
                else if (m_handler.ScreenID == -1)
                    ScreenIDCombo.SelectedIndex = ScreenIDCombo.Items.Count - 1;
                else if ((m_handler.ScreenID < 0) || (m_handler.ScreenID > Screen.AllScreens.Length - 1))
                    ScreenIDCombo.SelectedIndex = 0;
                else
                    ScreenIDCombo.SelectedIndex = m_handler.ScreenID;
                widthModeCombo.SelectedValue = m_handler.WidthMode;
                WidthUpDown.Value = m_handler.Width;
                heightModeCombo.SelectedValue = m_handler.HeightMode;
                HeightUpDown.Value = m_handler.Height;
                ChangeWindowStateCheck.Checked = m_handler.ChangeWindowState;
                WindowStateCombo.SelectedValue = m_handler.WindowState;
                InvertDestinationCheck.Checked = m_handler.InvertDestination;
                ChangeOpacityCheck.Checked = m_handler.ChangeOpacity;
                // This is the reverse of ApplyChanges and it truncates. 127 gives 127 * 100 / 255
                // = 49, so a saved 50 reloads as 49.
                OpacityTrack.Value = m_handler.Opacity * 100 / 0xFF;
                // With WindowOrder.Normal, the checkbox and combo keep their designer and load
                // defaults.
                if (m_handler.Order != WindowOrder.Normal)
                {
                    // ChangeOrder is read only inside this branch, so a Normal order always loads
                    // with the checkbox in its designer state.
                    ChangeOrderCheck.Checked = m_handler.ChangeOrder;
                    OrderCombo.SelectedValue = m_handler.Order;
                }
            }

            // The cue form is created only after every control is filled. Until then m_cueForm is
            // null, so the change events raised above skip the preview, and a single update
            // follows.
            m_cueForm = new CueForm(ParentForm);
            UpdateCueWindow();
            m_cueForm.Show(ParentForm.Owner);
        }

        /// <summary>
        /// Disabling these controls does not stop ApplyChanges from reading and saving their
        /// values.
        /// </summary>
        private void MoveWindowCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            RelativePositionCombo.Enabled = MoveWindowCheck.Checked;
            XOffsetUpDown.Enabled = MoveWindowCheck.Checked;
            YOffsetUpDown.Enabled = MoveWindowCheck.Checked;

            UpdateCueWindow();
        }

        private void ChangeMonitorCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            ScreenIDCombo.Enabled = ChangeMonitorCheck.Checked;

            UpdateCueWindow();
        }

        /// <summary>
        /// No preview update here, because neither the window selection nor WindowValueText affects
        /// the cue form's rectangle.
        /// </summary>
        private void WindowSelectionCombo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The indices follow the DataSource order set in the constructor, where 0 is the
            // active window, 1 is by caption and 2 is by class name.
            switch (WindowSelectionCombo.SelectedIndex)
            {
                case 1:
                    WindowValueLabel.Text = Messages.WindowCaptionLabel;
                    break;
                case 2:
                    WindowValueLabel.Text = Messages.WindowClassNameLabel;
                    break;
                default:
                    WindowValueLabel.Text = string.Empty;
                    break;
            }
            // Index 0, the active window, needs no caption or class text, so the text box is
            // hidden.
            WindowValueLabel.Visible = WindowSelectionCombo.SelectedIndex > 0;
            WindowValueText.Enabled = WindowSelectionCombo.SelectedIndex > 0;
            WindowValueText.Visible = WindowSelectionCombo.SelectedIndex > 0;
        }

        /// <summary>
        /// Wired to the position combo, the screen combo, the four up-downs and the invert
        /// checkbox.
        /// </summary>
        private void AnyControl_Changed(object sender, System.EventArgs e)
        {
            UpdateCueWindow();
        }

        private void OpacityTrack_ValueChanged(object sender, System.EventArgs e)
        {
            // Shows the 0 to 100 track value, not the 0 to 255 value that ApplyChanges stores.
            OpacityLabel.Text = OpacityTrack.Value.ToString();
        }

        /// <summary>
        /// The opacity, order and window state handlers do not refresh the preview, because those
        /// settings do not change the destination rectangle.
        /// </summary>
        private void ChangeOpacityCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            OpacityLabel.Enabled = ChangeOpacityCheck.Checked;
            OpacityTrack.Enabled = ChangeOpacityCheck.Checked;
        }

        private void ChangeOrderCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            OrderCombo.Enabled = ChangeOrderCheck.Checked;
        }

        private void ChangeWindowStateCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            WindowStateCombo.Enabled = ChangeWindowStateCheck.Checked;
        }

        private void unitsCombo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // While the DataSource is bound and while Load sets the saved units, m_cueForm is
            // null, so no conversion runs. This matters because loaded values are already in their
            // saved unit.
            if (m_cueForm != null)
            {
                if (m_cueHandler != null)
                {
                    // m_cueHandler.Units holds the units from the last ApplyChanges into the
                    // preview handler, so values are converted only on a real switch and not when
                    // the same unit is selected again.
                    if ((Units)unitsCombo.SelectedValue != m_cueHandler.Units)
                    {
                        // Each assignment below fires ValueChanged and so UpdateCueWindow.
                        // Clearing m_cueForm turns those calls into no-ops while the four values
                        // are half converted, and the finally block restores it even if a
                        // conversion throws.
                        CueForm cueForm = m_cueForm;
                        m_cueForm = null;
                        try
                        {
                            // Offsets may be negative and use the same ratio, so -192 px on a
                            // 1920-wide area becomes -10 %.
                            if ((Units)unitsCombo.SelectedValue == Units.Percent)
                            {

                                // Conversions always use the primary screen's working area,
                                // whichever monitor is chosen. On a 1920x1040 area, a width of 960
                                // px becomes 960 * 100 / 1920 = 50 %, and 50 % converts back to
                                // 960 px.
                                WidthUpDown.Value = WidthUpDown.Value * 100 / Screen.PrimaryScreen.WorkingArea.Width;
                                HeightUpDown.Value = HeightUpDown.Value * 100 / Screen.PrimaryScreen.WorkingArea.Height;
                                XOffsetUpDown.Value = XOffsetUpDown.Value * 100 / Screen.PrimaryScreen.WorkingArea.Width;
                                YOffsetUpDown.Value = YOffsetUpDown.Value * 100 / Screen.PrimaryScreen.WorkingArea.Height;
                            }
                            else
                            {
                                // Going back multiplies by the area before dividing. For example,
                                // 25 % of a 1040-high area gives 25 * 1040 / 100 = 260 px.
                                WidthUpDown.Value = WidthUpDown.Value * Screen.PrimaryScreen.WorkingArea.Width / 100;
                                HeightUpDown.Value = HeightUpDown.Value * Screen.PrimaryScreen.WorkingArea.Height / 100;
                                XOffsetUpDown.Value = XOffsetUpDown.Value * Screen.PrimaryScreen.WorkingArea.Width / 100;
                                YOffsetUpDown.Value = YOffsetUpDown.Value * Screen.PrimaryScreen.WorkingArea.Height / 100;
                            }
                        }
                        finally
                        {
                            m_cueForm = cueForm;
                        }
                    }
                }
            }
            // Runs once the values are consistent and m_cueForm is restored, and also when no
            // conversion was needed.
            UpdateCueWindow();
        }

        private void widthModeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The up-down is disabled only for DoNotChange. Its value is still saved by
            // ApplyChanges.
            WidthUpDown.Enabled = ((ChangeMode)widthModeCombo.SelectedValue) != ChangeMode.DoNotChange;
            UpdateCueWindow();
        }

        private void heightModeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            HeightUpDown.Enabled = ((ChangeMode)heightModeCombo.SelectedValue) != ChangeMode.DoNotChange;
            UpdateCueWindow();
        }

        /// <summary>
        /// The cue form is a separate top-level form, not a child control, so it has to be closed
        /// here explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_cueForm != null)
                {
                    m_cueForm.Close();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Cleared even when not disposing, so any later UpdateCueWindow call does nothing.
            m_cueForm = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// MoveWindowCheck, ChangeMonitorCheck and OpacityTrack get their values before their event
        /// handlers are attached, so the enable states and the opacity label start from the
        /// designer state. OrderCombo, WindowStateCombo and WindowValueText have no change handler,
        /// so they never trigger a preview update.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlimSizeHotKeyHandlerPropertyEditor));
            this.label1 = new Label();
            this.WindowSelectionCombo = new ComboBox();
            this.MoveWindowCheck = new CheckBox();
            this.RelativePositionCombo = new ComboBox();
            this.XOffsetUpDown = new NumericUpDown();
            this.label2 = new Label();
            this.label3 = new Label();
            this.YOffsetUpDown = new NumericUpDown();
            this.ScreenIDCombo = new ComboBox();
            this.WidthUpDown = new NumericUpDown();
            this.HeightUpDown = new NumericUpDown();
            this.WindowValueLabel = new Label();
            this.WindowValueText = new TextBox();
            this.InvertDestinationCheck = new CheckBox();
            this.ChangeMonitorCheck = new CheckBox();
            this.ChangeOpacityCheck = new CheckBox();
            this.OpacityTrack = new TrackBar();
            this.OpacityLabel = new Label();
            this.ChangeOrderCheck = new CheckBox();
            this.OrderCombo = new ComboBox();
            this.ChangeWindowStateCheck = new CheckBox();
            this.WindowStateCombo = new ComboBox();
            this.unitsCombo = new ComboBox();
            this.label4 = new Label();
            this.widthModeCombo = new ComboBox();
            this.heightModeCombo = new ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.XOffsetUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.YOffsetUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.WidthUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.HeightUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.OpacityTrack)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // WindowSelectionCombo
            // 
            this.WindowSelectionCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.WindowSelectionCombo.FormattingEnabled = true;
            resources.ApplyResources(this.WindowSelectionCombo, "WindowSelectionCombo");
            this.WindowSelectionCombo.Name = "WindowSelectionCombo";
            this.WindowSelectionCombo.SelectedIndexChanged += new System.EventHandler(this.WindowSelectionCombo_SelectedIndexChanged);
            // 
            // MoveWindowCheck
            // 
            resources.ApplyResources(this.MoveWindowCheck, "MoveWindowCheck");
            this.MoveWindowCheck.Checked = true;
            this.MoveWindowCheck.CheckState = CheckState.Checked;
            this.MoveWindowCheck.Name = "MoveWindowCheck";
            this.MoveWindowCheck.UseVisualStyleBackColor = true;
            this.MoveWindowCheck.CheckedChanged += new System.EventHandler(this.MoveWindowCheck_CheckedChanged);
            // 
            // RelativePositionCombo
            // 
            this.RelativePositionCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.RelativePositionCombo.FormattingEnabled = true;
            resources.ApplyResources(this.RelativePositionCombo, "RelativePositionCombo");
            this.RelativePositionCombo.Name = "RelativePositionCombo";
            this.RelativePositionCombo.SelectedIndexChanged += new System.EventHandler(this.AnyControl_Changed);
            // 
            // XOffsetUpDown
            // 
            resources.ApplyResources(this.XOffsetUpDown, "XOffsetUpDown");
            this.XOffsetUpDown.Maximum = new decimal(new int[] { 32768, 0, 0, 0 });
            this.XOffsetUpDown.Minimum = new decimal(new int[] { 32768, 0, 0, -2147483648 });
            this.XOffsetUpDown.Name = "XOffsetUpDown";
            this.XOffsetUpDown.ValueChanged += new System.EventHandler(this.AnyControl_Changed);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // YOffsetUpDown
            // 
            resources.ApplyResources(this.YOffsetUpDown, "YOffsetUpDown");
            this.YOffsetUpDown.Maximum = new decimal(new int[] { 32768, 0, 0, 0 });
            this.YOffsetUpDown.Minimum = new decimal(new int[] { 32768, 0, 0, -2147483648 });
            this.YOffsetUpDown.Name = "YOffsetUpDown";
            this.YOffsetUpDown.ValueChanged += new System.EventHandler(this.AnyControl_Changed);
            // 
            // ScreenIDCombo
            // 
            this.ScreenIDCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ScreenIDCombo.FormattingEnabled = true;
            resources.ApplyResources(this.ScreenIDCombo, "ScreenIDCombo");
            this.ScreenIDCombo.Name = "ScreenIDCombo";
            this.ScreenIDCombo.SelectedIndexChanged += new System.EventHandler(this.AnyControl_Changed);
            // 
            // WidthUpDown
            // 
            resources.ApplyResources(this.WidthUpDown, "WidthUpDown");
            this.WidthUpDown.Maximum = new decimal(new int[] { 32768, 0, 0, 0 });
            this.WidthUpDown.Minimum = new decimal(new int[] { 32768, 0, 0, -2147483648 });
            this.WidthUpDown.Name = "WidthUpDown";
            this.WidthUpDown.ValueChanged += new System.EventHandler(this.AnyControl_Changed);
            // 
            // HeightUpDown
            // 
            resources.ApplyResources(this.HeightUpDown, "HeightUpDown");
            this.HeightUpDown.Maximum = new decimal(new int[] { 32768, 0, 0, 0 });
            this.HeightUpDown.Minimum = new decimal(new int[] { 32768, 0, 0, -2147483648 });
            this.HeightUpDown.Name = "HeightUpDown";
            this.HeightUpDown.ValueChanged += new System.EventHandler(this.AnyControl_Changed);
            // 
            // WindowValueLabel
            // 
            resources.ApplyResources(this.WindowValueLabel, "WindowValueLabel");
            this.WindowValueLabel.Name = "WindowValueLabel";
            // 
            // WindowValueText
            // 
            resources.ApplyResources(this.WindowValueText, "WindowValueText");
            this.WindowValueText.Name = "WindowValueText";
            // 
            // InvertDestinationCheck
            // 
            resources.ApplyResources(this.InvertDestinationCheck, "InvertDestinationCheck");
            this.InvertDestinationCheck.Name = "InvertDestinationCheck";
            this.InvertDestinationCheck.UseVisualStyleBackColor = true;
            this.InvertDestinationCheck.CheckedChanged += new System.EventHandler(this.AnyControl_Changed);
            // 
            // ChangeMonitorCheck
            // 
            resources.ApplyResources(this.ChangeMonitorCheck, "ChangeMonitorCheck");
            this.ChangeMonitorCheck.Checked = true;
            this.ChangeMonitorCheck.CheckState = CheckState.Checked;
            this.ChangeMonitorCheck.Name = "ChangeMonitorCheck";
            this.ChangeMonitorCheck.UseVisualStyleBackColor = true;
            this.ChangeMonitorCheck.CheckedChanged += new System.EventHandler(this.ChangeMonitorCheck_CheckedChanged);
            // 
            // ChangeOpacityCheck
            // 
            resources.ApplyResources(this.ChangeOpacityCheck, "ChangeOpacityCheck");
            this.ChangeOpacityCheck.Name = "ChangeOpacityCheck";
            this.ChangeOpacityCheck.UseVisualStyleBackColor = true;
            this.ChangeOpacityCheck.CheckedChanged += new System.EventHandler(this.ChangeOpacityCheck_CheckedChanged);
            // 
            // OpacityTrack
            // 
            resources.ApplyResources(this.OpacityTrack, "OpacityTrack");
            this.OpacityTrack.LargeChange = 10;
            this.OpacityTrack.Maximum = 100;
            this.OpacityTrack.Name = "OpacityTrack";
            this.OpacityTrack.TickFrequency = 10;
            this.OpacityTrack.Value = 100;
            this.OpacityTrack.ValueChanged += new System.EventHandler(this.OpacityTrack_ValueChanged);
            // 
            // OpacityLabel
            // 
            resources.ApplyResources(this.OpacityLabel, "OpacityLabel");
            this.OpacityLabel.Name = "OpacityLabel";
            // 
            // ChangeOrderCheck
            // 
            resources.ApplyResources(this.ChangeOrderCheck, "ChangeOrderCheck");
            this.ChangeOrderCheck.Name = "ChangeOrderCheck";
            this.ChangeOrderCheck.UseVisualStyleBackColor = true;
            this.ChangeOrderCheck.CheckedChanged += new System.EventHandler(this.ChangeOrderCheck_CheckedChanged);
            // 
            // OrderCombo
            // 
            this.OrderCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.OrderCombo, "OrderCombo");
            this.OrderCombo.FormattingEnabled = true;
            this.OrderCombo.Name = "OrderCombo";
            // 
            // ChangeWindowStateCheck
            // 
            resources.ApplyResources(this.ChangeWindowStateCheck, "ChangeWindowStateCheck");
            this.ChangeWindowStateCheck.Name = "ChangeWindowStateCheck";
            this.ChangeWindowStateCheck.UseVisualStyleBackColor = true;
            this.ChangeWindowStateCheck.CheckedChanged += new System.EventHandler(this.ChangeWindowStateCheck_CheckedChanged);
            // 
            // WindowStateCombo
            // 
            this.WindowStateCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.WindowStateCombo, "WindowStateCombo");
            this.WindowStateCombo.FormattingEnabled = true;
            this.WindowStateCombo.Name = "WindowStateCombo";
            // 
            // unitsCombo
            // 
            this.unitsCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.unitsCombo.FormattingEnabled = true;
            resources.ApplyResources(this.unitsCombo, "unitsCombo");
            this.unitsCombo.Name = "unitsCombo";
            this.unitsCombo.SelectedIndexChanged += new System.EventHandler(this.unitsCombo_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // widthModeCombo
            // 
            this.widthModeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.widthModeCombo.FormattingEnabled = true;
            resources.ApplyResources(this.widthModeCombo, "widthModeCombo");
            this.widthModeCombo.Name = "widthModeCombo";
            this.widthModeCombo.SelectedIndexChanged += new System.EventHandler(this.widthModeCombo_SelectedIndexChanged);
            // 
            // heightModeCombo
            // 
            this.heightModeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.heightModeCombo.FormattingEnabled = true;
            resources.ApplyResources(this.heightModeCombo, "heightModeCombo");
            this.heightModeCombo.Name = "heightModeCombo";
            this.heightModeCombo.SelectedIndexChanged += new System.EventHandler(this.heightModeCombo_SelectedIndexChanged);
            // 
            // SlimSizeHotKeyHandlerPropertyEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.heightModeCombo);
            this.Controls.Add(this.widthModeCombo);
            this.Controls.Add(this.unitsCombo);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.WindowStateCombo);
            this.Controls.Add(this.ChangeWindowStateCheck);
            this.Controls.Add(this.OrderCombo);
            this.Controls.Add(this.ChangeOrderCheck);
            this.Controls.Add(this.OpacityLabel);
            this.Controls.Add(this.OpacityTrack);
            this.Controls.Add(this.ChangeOpacityCheck);
            this.Controls.Add(this.ChangeMonitorCheck);
            this.Controls.Add(this.InvertDestinationCheck);
            this.Controls.Add(this.WindowValueText);
            this.Controls.Add(this.WindowValueLabel);
            this.Controls.Add(this.HeightUpDown);
            this.Controls.Add(this.WidthUpDown);
            this.Controls.Add(this.ScreenIDCombo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.YOffsetUpDown);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.XOffsetUpDown);
            this.Controls.Add(this.RelativePositionCombo);
            this.Controls.Add(this.MoveWindowCheck);
            this.Controls.Add(this.WindowSelectionCombo);
            this.Controls.Add(this.label1);
            this.Name = "SlimSizeHotKeyHandlerPropertyEditor";
            this.Load += new System.EventHandler(this.SlimSizeHotKeyHandlerPropertyEditor_Load);
            ((System.ComponentModel.ISupportInitialize)(this.XOffsetUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.YOffsetUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.WidthUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.HeightUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.OpacityTrack)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
