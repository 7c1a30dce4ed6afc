using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimZoom
{
    /// <summary>
    /// Represents a UI component for editing SlimZoom handlers.
    /// </summary>
    partial class SlimZoomHandlerEditor : UserControl
    {
        /// <summary>
        /// Creates a new instance of SlimZoomHandlerEditor class.
        /// </summary>
        public SlimZoomHandlerEditor()
        {
            InitializeComponent();

            // Hydrate the combo box fo the currently available screens.
            int screenIndex = 0;
            // Items are added in Screen.AllScreens order, so combo position i is screen i, and the
            // last item is always the all-screens entry.
            foreach (Screen screen in Screen.AllScreens)
            {
                targetScreenComboBox.Items.Add(string.Format(Messages.TargetScreenFormat,
                    screenIndex++, screen.DeviceName, screen.Bounds.Width.ToString(), screen.Bounds.Height.ToString()));
            }

            // Add All Screens entry.
            targetScreenComboBox.Items.Add(Messages.TargetAllScreens);
        }

        /// <summary>
        /// Creates a new instance of SlimZoomHandlerEditor class.
        /// </summary>
        /// <param name="handler">
        /// An object that represents the handler to pull initial values from.
        /// </param>
        public SlimZoomHandlerEditor(SlimZoomHandler handler) : this()
        {
            // Validate the parameters
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            // Hydrate the widgets with the existing settings from the handler in question.
            this.fullScreenCheckBox.Checked = handler.TargetScreen != UInt16.MaxValue;
            // The value 65535 also lands on index 0, so the list has a selection if the box is
            // checked later.
            if (handler.TargetScreen == SlimZoomHandler.TargetScreenAll)
            {
                this.targetScreenComboBox.SelectedIndex = this.targetScreenComboBox.Items.Count - 1;
            }
            else if (handler.TargetScreen >= 0 && handler.TargetScreen < this.targetScreenComboBox.Items.Count - 1)
            {
                // A stored index beyond the screens now attached falls through to index 0.
                this.targetScreenComboBox.SelectedIndex = handler.TargetScreen;
            }
            else
            {
                // Failsafe.
                this.targetScreenComboBox.SelectedIndex = 0;
            } // if..else
        } 

        /// <summary>
        /// Gets an indication as to whether or not the SlimZoom handler is in fullscreen
        /// mode, i.e. if the screen is taken over and zoomed.
        /// </summary>
        public bool FullScreen
        {
            get { return this.fullScreenCheckBox.Checked; }
        }

        /// <summary>
        /// Gets the index of the target screen for fullscreen zoom handler.
        /// </summary>
        /// <remarks>
        /// A value of <see cref="UInt16.MaxValue"/> represents zero-screen, i.e.
        /// this isn't a fullscreen zoom handler.
        /// A value of '-1' represents all available screens.
        /// </remarks>
        public int TargetScreen
        {
            get
            {
                if (this.FullScreen)
                {
                    // Every item before the last is a single screen. With nothing selected,
                    // SelectedIndex is -1, which also reads as all screens.
                    if (this.targetScreenComboBox.SelectedIndex < this.targetScreenComboBox.Items.Count - 1)
                    {
                        return this.targetScreenComboBox.SelectedIndex;
                    }
                    else
                    {
                        return SlimZoomHandler.TargetScreenAll;
                    }
                }
                else
                {
                    // 65535 marks a handler that is not full screen. The property is an int so
                    // that -1 (all screens) fits alongside it.
                    return UInt16.MaxValue;
                }
            }
        }

        /// <summary>
        /// Handles the CheckChanged event of the fullScreenCheckbox component.
        /// </summary>
        /// <param name="sender">A reference to an object representing the event sender.</param>
        /// <param name="e">An instance of the <see cref="System.EventArgs"/> class holding event details.</param>
        private void fullScreenCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The screen choice only applies in full-screen mode.
            this.targetScreenComboBox.Enabled = this.fullScreenCheckBox.Checked;
        }
    }
}
