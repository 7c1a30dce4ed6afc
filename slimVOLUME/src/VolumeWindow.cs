using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlneNex.Win32;

namespace AlneNex.SlimKeys.SlimVolume
{
    /// <summary>
    /// A topmost, half-opaque, borderless overlay that reports volume and mute state and hides
    /// itself 3000 ms after the last Show.
    /// </summary>
    internal class VolumeWindow : Form
    {
        private IContainer components;

        private Timer autoHideTimer;
        private int m_volume = 0;
        private bool m_muted = false;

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
            this.components = new System.ComponentModel.Container();
            this.autoHideTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // autoHideTimer
            // 
            this.autoHideTimer.Interval = 3000;
            this.autoHideTimer.Tick += new System.EventHandler(this.autoHideTimer_Tick);
            // 
            // VolumeWindow
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VolumeWindow";
            this.Opacity = 0.5;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Initializes an instance of the <see cref="VolumeWindow"/> class
        /// </summary>
        public VolumeWindow()
        {
            // Set before InitializeComponent. These styles skip background erasing, and all
            // drawing happens in paint.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            InitializeComponent();
        }

        /// <summary>
        /// Displays this window with a given volume
        /// </summary>
        /// <param name="volume">The volume to report.</param>
        /// <param name="muted">Whether the volume is muted.</param>
        public void Show(int volume, bool muted)
        {
            // The value is clamped to 0..100, so 130 shows as 100 and -5 as 0.
            if (volume < 0) volume = 0;
            else if (volume > 100) volume = 100;
            this.Volume = volume;
            this.Muted = muted;
            // Toggling Enabled restarts the full interval. Presses at 0 s and 2 s hide the window
            // at 5 s.
            autoHideTimer.Enabled = false; // refresh counter
            autoHideTimer.Enabled = true;
            // Shown only when hidden. Invalidate repaints with the new values either way.
            if (this.Visible == false) base.Show();
            this.Invalidate();
        }

        /// <summary>
        /// Gets/sets the volume being reported.
        /// </summary>
        protected int Volume
        {
            get { return m_volume; }
            set
            {
                // The field is updated before the hook runs, so overrides read the new value. The
                // hook fires on every Show, even when the value is unchanged.
                m_volume = value;
                OnVolumeChanged();
            }
        }

        /// <summary>
        /// Are we muted?
        /// </summary>
        protected bool Muted
        {
            get { return m_muted; }
            set
            {
                m_muted = value;
                OnMutedChanged();
            }
        }

        protected override bool ShowWithoutActivation
        {
            // Showing the overlay must not take focus from the foreground app.
            get { return true; }
        }

        /// <summary>
        /// Keeps the window from activating, from taking mouse input and from
        /// showing in Alt-Tab, so that switching back to the original app still
        /// works when the hot key is used while in a fullscreen app.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // The flags are OR'd so the base form styles are kept.
                cp.ExStyle |= (int)(WindowExtendedStyles.WS_EX_NOACTIVATE | WindowExtendedStyles.WS_EX_TOOLWINDOW | WindowExtendedStyles.WS_EX_TRANSPARENT | WindowExtendedStyles.WS_EX_LAYERED);
                return cp;
            }
        }

        /// <summary>
        /// Called whenever the volume changes.
        /// </summary>
        protected virtual void OnVolumeChanged()
        {
        }

        /// <summary>
        /// Called whenever the mute state changes.
        /// </summary>
        protected virtual void OnMutedChanged()
        {
        }

        private void autoHideTimer_Tick(object sender, EventArgs e)
        {
            // Hide rather than Close keeps the form and its timer alive for the next Show.
            this.Hide();
        }
    }
}
