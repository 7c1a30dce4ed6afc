/*
 * Shows a borderless, topmost notification window that does not take focus, stacked in the lower
 * right of the primary screen's working area. A static list of position slots is shared by all
 * instances under a lock. Show takes the first free slot or adds a new one above the last, and
 * closing the form frees its slot. The auto-hide timer fires after five seconds and either starts
 * the fade-out or closes the form at once. The opacity timer steps the opacity by 0.1 every 50
 * milliseconds and closes the form when it reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using AlneNex.Win32;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// Provides a tool window for notifications
    /// </summary>
    public class NotificationForm : BaseGradientForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer autoHideTimer;
        private System.Windows.Forms.LinkLabel notificationLabel;
        private System.Windows.Forms.Timer opacityTimer;

        #region UI members
        /// <summary>
        /// Slots are never removed, only marked free, so the list grows to the largest number of
        /// notifications shown at once.
        /// </summary>
        private static List<NotificationLocation> mg_locations = new List<NotificationLocation>();

        private class NotificationLocation
        {
            private Point m_location = Point.Empty;
            /// <summary>
            /// Starts in use because each slot is created by the form that claims it.
            /// </summary>
            private bool m_inUse = true;

            public NotificationLocation(Point location)
            {
                m_location = location;
            }

            public Point Location
            {
                get { return m_location; }
            }

            public bool InUse
            {
                get { return m_inUse; }
                set { m_inUse = value; }
            }
        }
        #endregion

        #region Private members

        private NotificationLocation m_location;
        private bool m_animate;
        private EventHandler m_clickHandler;
        /// <summary>
        /// True while fading in. autoHideTimer_Tick sets it to false, which reverses the direction
        /// of the opacity timer.
        /// </summary>
        private bool m_showing = true;

        #endregion

        #region Constructor

        public NotificationForm()
        {
            InitializeComponent();
        }
        #endregion

        #region Public members
        public void Show(string title, string message, bool autoHide, bool animate, ToolTipIcon icon, EventHandler clickHandler)
        {
            m_animate = animate;
            Text = title;
            notificationLabel.Text = message;
            notificationLabel.Links.Clear();
            m_clickHandler = clickHandler;

            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            lock(mg_locations)
            {
                NotificationLocation best = null;
                // The loop stops at the first free slot. If no slot is free, best ends as the last
                // slot in the list, and the new slot is stacked against it.
                foreach (NotificationLocation loc in mg_locations)
                {
                    if (!loc.InUse)
                    {
                        loc.InUse = true;
                        m_location = loc;
                        break;
                    }
                    best = loc;
                }

                // Example: a 300 by 150 form on a working area from (0, 0) to (1920, 1040) gets
                // its first slot at (1620, 890) and the next at (1620, 740). A slot that would
                // rise above the top moves one form width left and restarts at the bottom.
                if (m_location == null)
                {
                    if (best == null)
                        m_location = new NotificationLocation(new Point(screen.Right - Width, screen.Bottom - Height));
                    else
                    {
                        Point position = best.Location;
                        position.Y -= Height;
                        if (position.Y < screen.Top)
                        {
                            position.X -= Width;
                            position.Y = screen.Bottom - Height;
                        }
                        m_location = new NotificationLocation(position);
                    }
                    mg_locations.Add(m_location);
                }
            }
            Location = m_location.Location;

            // With autoHide false, only an explicit Close hides the form.
            autoHideTimer.Enabled = autoHide;
            opacityTimer.Enabled = animate;
            GlobalHotKeyManager.Instance.UpdateColors(this);
            // An animated form starts fully transparent and fades in; otherwise it appears at full
            // opacity at once.
            Opacity = animate ? 0 : 1;
            Show();
        }

        public void Show(string title, string message, bool autoHide, bool animate)
        {
            Show(title, message, autoHide, animate, ToolTipIcon.None, null);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Overriden. See <see cref="Form.CreateParams"/>.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // WS_EX_NOACTIVATE, together with ShowWithoutActivation, keeps focus in the user's
                // current window. WS_EX_TOOLWINDOW keeps the form out of the taskbar and Alt+Tab.
                cp.ExStyle |= (int)(WindowExtendedStyles.WS_EX_NOACTIVATE | WindowExtendedStyles.WS_EX_TOOLWINDOW);
                return cp;
            }
        }

        /// <summary>
        /// Overriden. Always returns <code>true</code>.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// Overriden. See <see cref="Form.OnFormClosed"/>
        /// </summary>
        /// <param name="e">Provides data for the OnFormClosed event</param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            lock (mg_locations)
            {
                // Frees the slot under the same lock that Show uses, so the next notification can
                // reuse this position.
                m_location.InUse = false;
            }
            base.OnFormClosed(e);
        }
        #endregion


        private void opacityTimer_Tick(object sender, EventArgs e)
        {
            // Fade in/fade out.
            double opacity = this.Opacity;
            // Opacity is clamped to 1.0 or 0.0, and the timer stops at whichever end is reached.
            if (m_showing)
            {
                // Opacity
                opacity += 0.1;
                // Target opacity reached?
                if (opacity >= 1.0)
                {
                    opacityTimer.Enabled = false;
                    opacity = 1.0;
                }
            }
            else
            {
                // Opacity
                opacity -= 0.1;
                // Form invisible?
                if (opacity <= 0.0)
                {
                    opacityTimer.Enabled = false;
                    opacity = 0.0;
                }
            }

            this.Opacity = opacity;
            // Zero is reached only while fading out, because the fade-in starts at zero and only
            // rises. Closing here frees the slot.
            if (opacity == 0.0)
                this.Close();
        }

        private void autoHideTimer_Tick(object sender, EventArgs e)
        {
            // Start to close the window
            autoHideTimer.Enabled = false;  // disable timer!
            // Switching direction makes the next opacity ticks fade out from the current opacity.
            m_showing = false;
            if (m_animate)
                opacityTimer.Enabled = true;
            else
                Close();
        }

        private void notificationLabel_Click(object sender, EventArgs e)
        {
            // Clicking the label calls the handler given to Show, if there is one, with this form
            // as the sender.
            if(m_clickHandler != null)
            {
                m_clickHandler(this, EventArgs.Empty);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            this.components = new System.ComponentModel.Container();
            this.autoHideTimer = new System.Windows.Forms.Timer(this.components);
            this.notificationLabel = new System.Windows.Forms.LinkLabel();
            this.opacityTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // autoHideTimer
            // 
            this.autoHideTimer.Interval = 5000;
            this.autoHideTimer.Tick += new System.EventHandler(this.autoHideTimer_Tick);
            // 
            // notificationLabel
            // 
            this.notificationLabel.BackColor = System.Drawing.Color.Transparent;
            this.notificationLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notificationLabel.Location = new System.Drawing.Point(10, 35);
            this.notificationLabel.Name = "notificationLabel";
            this.notificationLabel.Size = new System.Drawing.Size(280, 105);
            this.notificationLabel.TabIndex = 0;
            this.notificationLabel.Click += new System.EventHandler(this.notificationLabel_Click);
            // 
            // opacityTimer
            // 
            this.opacityTimer.Interval = 50;
            this.opacityTimer.Tick += new System.EventHandler(this.opacityTimer_Tick);
            // 
            // NotificationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CaptionFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClientSize = new System.Drawing.Size(300, 150);
            this.Controls.Add(this.notificationLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NotificationForm";
            this.Padding = new System.Windows.Forms.Padding(10, 35, 10, 10);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
