/*
 * Shows a small topmost notice reading "..." in large bold text under the wait cursor, coloured by
 * the manager when it loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// A small borderless notice shown while a lengthy operation runs.
    /// </summary>
    public class WaitNoticeForm : BaseGradientForm
    {
        private HotKeyManager m_manager;

        public WaitNoticeForm(HotKeyManager manager)
        {
            m_manager = manager;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.AllowResize = false;
            this.ShowCaption = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Size = new Size(200, 60);
            this.UseWaitCursor = true;
            Label label = new Label();
            label.Text = "...";
            label.Font = new Font(this.Font.FontFamily, 16f, FontStyle.Bold);
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Dock = DockStyle.Fill;
            label.BackColor = Color.Transparent;
            this.Controls.Add(label);
        }

        /// <summary>
        /// Showing the notice does not activate it, so the window that had focus keeps it while the
        /// notice stays on top.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Colours are applied before base.OnLoad raises Load, so Load handlers see them.
            m_manager.UpdateColors(this);
            base.OnLoad(e);
        }
    }
}
