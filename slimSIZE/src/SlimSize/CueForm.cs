/*
 * Shows a half-transparent blue window with a fixed border, no control box, no taskbar entry and a
 * manual position, which passes activation straight back to the form given to its constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AlneNex.SlimKeys.SlimSize
{
    class CueForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Form m_masterForm;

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
            this.SuspendLayout();

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = Color.FromArgb(0, 121, 194);
            this.ClientSize = new System.Drawing.Size(288, 262);
            this.ControlBox = false;
            this.ForeColor = Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "CueForm";
            this.Opacity = 0.5;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Activated += new System.EventHandler(this.CueForm_Activated);

            this.ResumeLayout(false);
        }

        public CueForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameterless constructor leaves the master form null, so activating such a cue
        /// keeps focus on the cue.
        /// </summary>
        public CueForm(Form masterForm) : this()
        {
            m_masterForm = masterForm;
        }

        private void CueForm_Activated(object sender, EventArgs e)
        {
            if (m_masterForm != null)
            {
                // Activating the master and raising it hands focus back, so clicking the cue never
                // leaves it active.
                m_masterForm.Activate();
                m_masterForm.BringToFront();
            }
        }
    }
}
