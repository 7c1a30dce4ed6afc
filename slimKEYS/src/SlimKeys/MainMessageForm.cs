/*
 * A borderless splash window that hides itself two seconds after loading, owns the tray icon and
 * menu, and receives the window messages for global hot keys. The constructor builds the controls
 * and creates the GlobalHotKeyManager bound to this form. InitializeSlimKeys then registers the
 * built-in provider, chooses and loads a configuration file (prompting about shared, user and
 * backup files), and may open the hot keys window. WndProc passes WM_HOTKEY to the manager and
 * exits the application on a registered stop message. One HotKeysForm at most is kept, created on
 * demand and cleared when it closes, with every access to it under m_lock. Tray balloon alerts are
 * queued and shown one at a time.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Collections.Generic;
using AlneNex.SlimKeys.Utils;

#endregion

namespace AlneNex.SlimKeys {
    internal class MainMessageForm : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label VersionLabel;
        private System.Windows.Forms.Timer HideTimer;
        private System.Windows.Forms.NotifyIcon TrayIcon;
        private System.Windows.Forms.ContextMenuStrip TrayMenu;
        private System.Windows.Forms.ToolStripMenuItem EditKeysMenuItem;
        private System.Windows.Forms.ToolStripMenuItem QuitSlimKeysMenuItem;
        private System.Windows.Forms.Label TitleLabel;
        private System.Windows.Forms.Label CopyrightLabel;
        /// <summary>
        /// Bound to this form in the constructor; WndProc hands it hot key IDs, and OnFormClosing
        /// saves through it and disposes it.
        /// </summary>
        private GlobalHotKeyManager m_manager;
        /// <summary>
        /// The built-in provider; its Loaded, LastSize, HideTrayIcon and StartMinimized values
        /// drive startup, window restore and tray icon visibility.
        /// </summary>
        private OpenSlimKeysHotKeyHandlerProvider m_openProvider;
        /// <summary>
        /// Null while no hot keys window exists; read and written only inside lock (m_lock).
        /// </summary>
        private HotKeysForm m_hotKeysForm;
        private bool m_alertVisible;
        /// <summary>
        /// Click handler of the balloon on screen; reset to null when the alert queue runs empty.
        /// </summary>
        private System.EventHandler m_activeClickHandler;
        /// <summary>
        /// ID from RegisterWindowMessage; a message with this ID ends the application in WndProc.
        /// </summary>
        private uint m_stopMessage;

        /// <summary>
        /// components owns the timer, tray icon and tray menu, so disposing it releases all three.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(MainMessageForm));
            this.VersionLabel = new System.Windows.Forms.Label();
            this.HideTimer = new System.Windows.Forms.Timer(this.components);
            this.TrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.TrayMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.EditKeysMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.QuitSlimKeysMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TitleLabel = new System.Windows.Forms.Label();
            this.CopyrightLabel = new System.Windows.Forms.Label();
            this.TrayMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // VersionLabel
            // 
            this.VersionLabel.AutoSize = true;
            this.VersionLabel.BackColor = System.Drawing.Color.Transparent;
            this.VersionLabel.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VersionLabel.Location = new System.Drawing.Point(15, 41);
            this.VersionLabel.Margin = new System.Windows.Forms.Padding(0);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(108, 18);
            this.VersionLabel.TabIndex = 2;
            this.VersionLabel.Text = "Version 0.9.0";
            this.VersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // HideTimer
            // 
            this.HideTimer.Interval = 2000;
            this.HideTimer.Tick += new System.EventHandler(this.HideTimer_Tick);
            // 
            // TrayIcon
            // 
            this.TrayIcon.ContextMenuStrip = this.TrayMenu;
            this.TrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("TrayIcon.Icon")));
            this.TrayIcon.Text = "slimKEYS";
            this.TrayIcon.Visible = true;
            this.TrayIcon.BalloonTipClosed += new System.EventHandler(this.TrayIcon_BalloonTipClosed);
            this.TrayIcon.DoubleClick += new System.EventHandler(this.TrayIcon_DoubleClick);
            this.TrayIcon.BalloonTipClicked += new System.EventHandler(this.TrayIcon_BalloonTipClicked);
            // 
            // TrayMenu
            // 
            this.TrayMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.EditKeysMenuItem,
            this.QuitSlimKeysMenuItem});
            this.TrayMenu.Name = "TrayMenu";
            this.TrayMenu.Size = new System.Drawing.Size(209, 48);
            // 
            // EditKeysMenuItem
            // 
            this.EditKeysMenuItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.EditKeysMenuItem.Name = "EditKeysMenuItem";
            this.EditKeysMenuItem.Size = new System.Drawing.Size(208, 22);
            this.EditKeysMenuItem.Text = "&Edit slimKEYS hotkeys";
            this.EditKeysMenuItem.Click += new System.EventHandler(this.EditKeysMenuItem_Click);
            // 
            // QuitSlimKeysMenuItem
            // 
            this.QuitSlimKeysMenuItem.Name = "QuitSlimKeysMenuItem";
            this.QuitSlimKeysMenuItem.Size = new System.Drawing.Size(208, 22);
            this.QuitSlimKeysMenuItem.Text = "&Quit slimKEYS";
            this.QuitSlimKeysMenuItem.Click += new System.EventHandler(this.QuitSlimKeysMenuItem_Click);
            // 
            // TitleLabel
            // 
            this.TitleLabel.AutoSize = true;
            this.TitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.TitleLabel.Font = new System.Drawing.Font("Verdana", 20.25F, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TitleLabel.Location = new System.Drawing.Point(12, 9);
            this.TitleLabel.Name = "TitleLabel";
            this.TitleLabel.Size = new System.Drawing.Size(156, 32);
            this.TitleLabel.TabIndex = 3;
            this.TitleLabel.Text = "slimKEYS";
            // 
            // CopyrightLabel
            // 
            this.CopyrightLabel.AutoSize = true;
            this.CopyrightLabel.BackColor = System.Drawing.Color.Transparent;
            this.CopyrightLabel.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CopyrightLabel.Location = new System.Drawing.Point(127, 78);
            this.CopyrightLabel.Name = "CopyrightLabel";
            this.CopyrightLabel.Size = new System.Drawing.Size(261, 13);
            this.CopyrightLabel.TabIndex = 4;
            this.CopyrightLabel.Text = "Copyright © 2006 - alneNex Software Inc.";
            // 
            // MainMessageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(121)))),
                ((int)(((byte)(194)))));
            this.ClientSize = new System.Drawing.Size(400, 100);
            this.ControlBox = false;
            this.Controls.Add(this.CopyrightLabel);
            this.Controls.Add(this.TitleLabel);
            this.Controls.Add(this.VersionLabel);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainMessageForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.MainMessageForm_Load);
            this.TrayMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        } // InitializeComponent

        /// <summary>
        /// Guards access to the hot keys form.
        /// </summary>
        private object m_lock = new object();

        /// <summary>
        /// Holds alert messages waiting to be shown.
        /// The m_alertVisible flag assures that only one alert is shown at a time.
        /// </summary>
        private Queue<Alert> m_alerts = new Queue<Alert>();

        /// <summary>
        /// Initializes a new instance of the MainMessageForm class.
        /// </summary>
        public MainMessageForm() {
            this.InitializeComponent();
            // The manager must exist before InitializeSlimKeys, because the built-in provider is
            // constructed with it.
            this.m_manager = new GlobalHotKeyManager(this);
            InitializeSlimKeys();

        } // MainMessageForm

        /// <summary>
        /// ShowHotKeys guarantees a window; it is read again under the lock and null-checked
        /// because FormClosed can clear the field in between.
        /// </summary>
        public void ShowConfiguration() {
            ShowHotKeys();
            HotKeysForm form = null;
            lock (m_lock) {
                form = this.m_hotKeysForm;
            }
            if (form != null) {
                form.OpenConfiguration();
            }
        }
        /// <summary>
        /// The window is created and its FormClosed handler attached inside the lock, so at most
        /// one instance exists; Show and Activate run outside the lock.
        /// </summary>
        public void ShowHotKeys() {
            HotKeysForm form = null;
            lock (m_lock) {
                if (this.m_hotKeysForm == null) {
                    this.m_hotKeysForm = new HotKeysForm(this.m_manager);
                    this.m_hotKeysForm.FormClosed += new FormClosedEventHandler(this.HotKeysForm_FormClosed);
                }
                form = this.m_hotKeysForm;
            }
            form.Show();
            if (form.WindowState == FormWindowState.Minimized) {
                // A restore from minimized goes to Maximized when the saved width is negative (for
                // example -1), otherwise to Normal.
                if (m_openProvider.LastSize.Width < 0) {
                    form.WindowState = FormWindowState.Maximized;
                }
                else {
                    form.WindowState = FormWindowState.Normal;
                }
            }
            form.Activate();
        }
        /// <summary>
        /// Refreshes the list only if the window is open; unlike ShowHotKeys it never creates one.
        /// </summary>
        public void UpdateHotKeys() {
            HotKeysForm form = null;
            lock (m_lock) {
                form = this.m_hotKeysForm;
            }
            if (form != null) {
                form.RefreshHotKeyList();
            }
        }
        public void UpdateTrayIcon(bool validHotKey) {
            // Hidden only when the hot key is valid and the provider asks to hide the icon; with
            // validHotKey false the icon is always visible.
            this.TrayIcon.Visible = !validHotKey || !this.m_openProvider.HideTrayIcon;
        }
        /// <summary>
        /// True while the tray icon can carry balloon alerts: it is visible and the Windows shell
        /// holds it (elsewhere no BalloonTipClosed arrives to advance the alert queue).
        /// </summary>
        internal bool TrayIconShown {
            get { return this.TrayIcon.Visible && Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
        /// <summary>
        /// Queues an alert for the tray balloon; called on this form's thread.
        /// </summary>
        internal void ShowAlert(Alert alert) {
            // With a balloon already up, DisplayNextAlert(false) only queues; the balloon closing
            // or being clicked brings the next one.
            m_alerts.Enqueue(alert);
            DisplayNextAlert(false);
        }
        protected override void WndProc(ref Message m) {
            // Base processing runs first; WParam carries the ID the manager registered for the
            // pressed hot key.
            base.WndProc(ref m);
            if (m.Msg == (int)Win32.WindowMessage.WM_HOTKEY) {
                this.m_manager.OnHotKey((int)m.WParam);
            }
            else if (m.Msg == (int)m_stopMessage) {
                System.Windows.Forms.Application.Exit();
            }
        }

        /// <summary>
        /// Startup sequence: register the stop message, create the built-in provider, settle which
        /// configuration file to load, load it with backup recovery, run setup, then start the
        /// updater. Any Cancel or provider failure closes the form and returns early.
        /// </summary>
        private void InitializeSlimKeys() {
            
            m_stopMessage = AlneNex.Win32.User32.RegisterWindowMessage("StopSlimKeys");
            // With no listeners, the Trace.WriteLine calls in this form write nowhere.
            System.Diagnostics.Trace.Listeners.Clear();
            try {
                this.m_openProvider = new OpenSlimKeysHotKeyHandlerProvider(this.m_manager);
                this.m_manager.Providers.Add(this.m_openProvider.Verb, this.m_openProvider);
            }
            catch (Exception error) {
                MessageBox.Show(
                    string.Format("An unexpected error occurred while creating the built-in provider:\n{0}" +
                        "\n\nslimKEYS cannot start normally. Please report this error to support@vendor.example",
                        error.Message),
                    "Error starting slimKEYS", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
                return;
            }
            // Runs only when Program has not already chosen a file; the user file becomes the
            // default.
            if (string.IsNullOrEmpty(Program.ConfigFileName)) {
                Program.ConfigFileName = OpenSlimKeysHotKeyHandlerProvider.UserConfigurationFile;
                // If both files exist, OK keeps the user file and Cancel closes. If only the
                // shared file exists, Yes moves it to the user file (or, when the copy fails, loads
                // it), No starts with no user file (the load below is skipped), and Cancel closes.
                if (System.IO.File.Exists(OpenSlimKeysHotKeyHandlerProvider.CommonConfigurationFile)) {
                    if (System.IO.File.Exists(OpenSlimKeysHotKeyHandlerProvider.UserConfigurationFile)) {
                        if (MessageBox.Show(
                            string.Format(Messages.DuplicateConfigsFormat, 
                                OpenSlimKeysHotKeyHandlerProvider.CommonConfigurationFile),
                            Messages.DuplicateConfigsTitle,
                            MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Asterisk, 
                            MessageBoxDefaultButton.Button1) == DialogResult.Cancel) {
                            this.Close();
                            return;
                        }
                    }
                    else {
                        DialogResult result = MessageBox.Show(
                            string.Format(Messages.NoUserConfigFormat,
                                OpenSlimKeysHotKeyHandlerProvider.CommonConfigurationFile),
                            Messages.NoUserConfigTitle,
                            MessageBoxButtons.YesNoCancel,
                            MessageBoxIcon.Asterisk,
                            MessageBoxDefaultButton.Button1);
                        if (result == DialogResult.Cancel) {
                            this.Close();
                            return;
                        }
                        if (result == DialogResult.Yes) {
                            try {
                                System.IO.File.Copy(
                                    OpenSlimKeysHotKeyHandlerProvider.CommonConfigurationFile,
                                    OpenSlimKeysHotKeyHandlerProvider.UserConfigurationFile,
                                    false);
                                // Copy with overwrite false throws if the user file exists, so the
                                // shared file is deleted only after a successful copy.
                                System.IO.File.Delete(OpenSlimKeysHotKeyHandlerProvider.CommonConfigurationFile);
                            }
                            catch (Exception e) {
                                System.Diagnostics.Trace.WriteLine("[EX] MainMessageForm.InitializeSlimKeys: " + e.Message);
                                // A failed copy is shown, and the hot keys are loaded from the shared
                                // file; the next save writes them to the user file.
                                if (!System.IO.File.Exists(OpenSlimKeysHotKeyHandlerProvider.UserConfigurationFile)) {
                                    MessageBox.Show(
                                        string.Format("The shared configuration {0} could not be copied to {1}:\n{2}",
                                            OpenSlimKeysHotKeyHandlerProvider.CommonConfigurationFile,
                                            OpenSlimKeysHotKeyHandlerProvider.UserConfigurationFile, e.Message),
                                        Messages.NoUserConfigTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    this.m_manager.LoadConfiguration(OpenSlimKeysHotKeyHandlerProvider.CommonConfigurationFile);
                                }
                            }
                        }
                    }
                }
            }

            // Loading is tried only for an existing file; a false result from LoadConfiguration
            // leads to backup recovery, which needs a file named like the configuration plus
            // ".backup".
            if (!string.IsNullOrEmpty(Program.ConfigFileName)
                && System.IO.File.Exists(Program.ConfigFileName)
                && !this.m_manager.LoadConfiguration(Program.ConfigFileName)) {
                string backupFile = Program.ConfigFileName + ".backup";
                if (System.IO.File.Exists(backupFile)) {
                    // No keeps whatever the failed load left; Yes renames the broken file to
                    // ".error" (replacing an older one) and loads the backup.
                    DialogResult recover = MessageBox.Show(
                        Messages.RecoverBackup,
                        Messages.RecoverBackupTitle, MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);
                    if (recover == DialogResult.Cancel) {
                        this.Close();
                        return;
                    }
                    else if (recover == DialogResult.Yes) {
                        try {
                            string errorFile = Program.ConfigFileName + ".error";
                            if (System.IO.File.Exists(errorFile)) {
                                System.IO.File.Delete(errorFile);
                            }
                            // Errors from deleting or moving are swallowed, so the backup is still
                            // tried when the rename fails.
                            System.IO.File.Move(Program.ConfigFileName, errorFile);
                        }
                        catch {
                        }
                        try {
                            if (!this.m_manager.LoadConfiguration(backupFile)) {
                                if (MessageBox.Show(
                                    Messages.CannotLoadBackup,
                                    Messages.CannotLoadBackupTitle, 
                                    MessageBoxButtons.OKCancel,
                                    MessageBoxIcon.Asterisk, 
                                    MessageBoxDefaultButton.Button1) == DialogResult.Cancel) {
                                    this.Close();
                                    return;
                                }
                            }
                        }
                        catch {
                        }
                    }
                }
            }
            // Loaded false means no configuration was read, so Setup runs in first-time mode; its
            // result tells MonitorPlugIns whether to show the keys.
            bool firstTime = !this.m_openProvider.Loaded;
            bool showKeys = this.m_openProvider.Setup(firstTime);
            this.m_manager.MonitorPlugIns(showKeys);
            if (!this.m_openProvider.StartMinimized) {
                this.ShowHotKeys();
            }
            this.CheckForUpdates();
        }

        /// <summary>
        /// Only one balloon is shown at a time. forceNext lets the closed and clicked handlers
        /// advance while the flag is still set. An empty queue clears the flag and the handler, so a
        /// later click calls nothing stale.
        /// </summary>
        private void DisplayNextAlert(bool forceNext) {
            // Example: two ShowAlert calls show the first and queue the second; BalloonTipClosed
            // forces the second out; the next close finds the queue empty and clears the flag.
            if (m_alerts.Count == 0) {
                m_alertVisible = false;
                m_activeClickHandler = null;
                return;
            }
            if (!m_alertVisible || forceNext) {
                m_alertVisible = true;
                Alert alert = m_alerts.Dequeue();
                m_activeClickHandler = alert.ClickHandler;
                // The balloon is given a 3000 ms timeout.
                TrayIcon.ShowBalloonTip(3000, alert.Title, alert.Message, alert.Icon);
            }
        }
        /// <summary>
        /// Starts the updater, if found beside the executable, with "/silent"; any failure is only
        /// traced and never stops startup.
        /// </summary>
        private void CheckForUpdates() {
            try {
                string exePath = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(Application.ExecutablePath), "alneNex.slimKEYS.AutoUpdate.exe");
                if (System.IO.File.Exists(exePath)) {
                    System.Diagnostics.Process.Start(exePath, "/silent");
                }
            }
            catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("[EX] MainMessageForm.CheckForUpdates:");
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
        }
        private void HideTimer_Tick(object sender, EventArgs e) {
            // Disabled first so the splash hides once rather than on every two-second tick.
            HideTimer.Enabled = false;
            this.Hide();
        }
        /// <summary>
        /// The hot keys window closes first, then the configuration is saved only when more than
        /// one provider is registered, and the icon is hidden before the manager is disposed.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e) {
            HotKeysForm form = null;
            lock (m_lock) {
                form = this.m_hotKeysForm;
            }
            if (form != null) {
                form.Close();
            }
            if (this.m_manager.Providers.Count > 1) {
                this.m_manager.UpdateConfiguration();
            }
            this.TrayIcon.Visible = false;
            this.m_manager.Dispose();
            base.OnFormClosing(e);
        }
        private void HotKeysForm_FormClosed(object sender, FormClosedEventArgs e) {
            lock (m_lock) {
                if (this.m_hotKeysForm != null) {
                    // Detaches and clears the field so the next ShowHotKeys builds a fresh window.
                    this.m_hotKeysForm.FormClosed -= this.HotKeysForm_FormClosed;
                    this.m_hotKeysForm = null;
                }
            }
        }
        private void QuitSlimKeysMenuItem_Click(object sender, EventArgs e) {
            // Application.Exit raises FormClosing, so OnFormClosing still saves and cleans up.
            System.Windows.Forms.Application.Exit();
        }
        private void EditKeysMenuItem_Click(object sender, EventArgs e) {
            ShowHotKeys();
        }
        private void TrayIcon_DoubleClick(object sender, EventArgs e) {
            ShowHotKeys();
        }
        private void MainMessageForm_Load(object sender, EventArgs e) {
            // Replaces the designer's fixed version text; enabling the timer starts the two-second
            // countdown to hiding.
            VersionLabel.Text = String.Format("Version {0}", VersionInfo.DynamicVersion);
            HideTimer.Enabled = true;
        }
        private void TrayIcon_BalloonTipClosed(object sender, EventArgs e) {
            DisplayNextAlert(true);
        }
        private void TrayIcon_BalloonTipClicked(object sender, EventArgs e) {
            if (m_activeClickHandler != null) {
                m_activeClickHandler(this.m_manager, e);
            }
            // A click closes the balloon without raising BalloonTipClosed.
            DisplayNextAlert(true);
        }
    }
}
