/*
 * Holds one stored password entry as a launchable item: title, category, user name, email, URL,
 * notes, the current and previous passwords as protected bytes, and created and last-modified
 * times. Each text property setter rejects null and moves the last-modified time to now, except
 * while LoadConfiguration has date updates suspended. Launching copies the password to the
 * clipboard and, with Control held, also opens the URL. ProcessKey maps Control+U/E/A/P to copying
 * the user name, copying the email, opening the URL and editing the entry. LoadConfiguration and
 * SaveConfiguration read and write the entry as XML child elements, passing passwords through
 * PasswordStore.ProtectPassword on load and UnprotectPassword on save. The owning store is told
 * when the last launch command changes, supplies suggestion lists for editing, and rebuilds the
 * entry's name after an edit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimLaunch
{
    internal class PasswordLaunchableItem : LaunchableItem
    {
        /// <summary>
        /// The store is required, and every other constructor chains through here. Text fields
        /// start empty and the password starts null.
        /// </summary>
        public PasswordLaunchableItem(PasswordStore store,
            string name) : base(name)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }
            m_store = store;
            // The chained assignment gives both timestamps the same instant, so a new entry counts
            // as unmodified.
            m_createdDate = m_lastModifiedDate = DateTime.Now;
        }

        /// <summary>
        /// Every string must be non-null, but protectedPassword may be null, which means no
        /// password. Fields are assigned directly rather than through the setters, so the
        /// last-modified time stays equal to the created time.
        /// </summary>
        public PasswordLaunchableItem(PasswordStore store,
            string name,
            string title,
            string category,
            string userName,
            string email,
            byte[] protectedPassword,
            string address,
            string notes) : this(store, name)
        {
            if (title == null)
            {
                throw new ArgumentNullException("title");
            }
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            if (email == null)
            {
                throw new ArgumentNullException("email");
            }
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            if (notes == null)
            {
                throw new ArgumentNullException("notes");
            }
            m_title = title;
            m_category = category;
            m_userName = userName;
            m_email = email;
            m_protectedPassword = protectedPassword;
            m_address = address;
            m_notes = notes;
        }

        /// <summary>
        /// This constructor is used only by Clone(PasswordStore). It keeps the source's dates by
        /// overwriting the ones that this(store, name) set to now. It does no null checks, but it
        /// still throws if the store is null.
        /// </summary>
        private PasswordLaunchableItem(PasswordStore store,
            string name,
            string title,
            string category,
            string userName,
            string email,
            byte[] protectedPassword,
            byte[] protectedPreviousPassword,
            DateTime createdDate,
            DateTime lastModifiedDate,
            string address,
            string notes) : this(store, name)
        {
            m_title = title;
            m_category = category;
            m_userName = userName;
            m_email = email;
            m_protectedPassword = protectedPassword;
            m_protectedPreviousPassword = protectedPreviousPassword;
            m_createdDate = createdDate;
            m_lastModifiedDate = lastModifiedDate;
            m_address = address;
            m_notes = notes;
        }

        public string Category
        {
            get
            {
                return m_category;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Category");
                }
                m_category = value;
                UpdateDates();
            }
        }

        public DateTime CreatedDate
        {
            get
            {
                return m_createdDate;
            }
        }

        /// <summary>
        /// Both formats receive the same four arguments, in the order title, category, user name,
        /// email. The short format is chosen only when the user name and email are both empty.
        /// </summary>
        public override string Description
        {
            get
            {
                string format;
                if (this.UserName.Length > 0 ||
                    this.Email.Length > 0)
                {
                    format = Messages.PasswordDescriptionFormat;
                }
                else
                {
                    format = Messages.ShortPasswordDescriptionFormat;
                }
                return string.Format(format, this.Title, this.Category, this.UserName, this.Email);
            }
        }

        public string Email
        {
            get
            {
                return m_email;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Email");
                }
                m_email = value;
                UpdateDates();
            }
        }

        public DateTime LastModifiedDate
        {
            get
            {
                return m_lastModifiedDate;
            }
        }

        public string Notes
        {
            get
            {
                return m_notes;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Notes");
                }
                m_notes = value;
                UpdateDates();
            }
        }

        public override string ProviderName
        {
            get
            {
                return "slimLAUNCH.Passwords";
            }
        }

        public override string SupportedKeys
        {
            get
            {
                return Messages.SupportedKeys;
            }
        }

        public string Title
        {
            get
            {
                return m_title;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Title");
                }
                m_title = value;
                UpdateDates();
            }
        }

        public string UrlAddress
        {
            get
            {
                return m_address;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("UrlAddress");
                }
                m_address = value;
                UpdateDates();
            }
        }

        public string UserName
        {
            get
            {
                return m_userName;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("UserName");
                }
                m_userName = value;
                UpdateDates();
            }
        }

        /// <summary>
        /// Keeps exactly one level of history. After calling this with A and then B, the current
        /// password is B, the previous one is A, and the password held before A is gone. Unlike the
        /// setters, this does not change the last-modified time.
        /// </summary>
        public void ChangePassword(byte[] protectedPassword)
        {
            if (protectedPassword == null)
            {
                throw new ArgumentNullException("protectedPassword");
            }
            m_protectedPreviousPassword = m_protectedPassword;
            m_protectedPassword = protectedPassword;
        }

        public override LaunchableItem Clone()
        {
            // Copies of this item are made through Clone(PasswordStore).
            return null;
        }

        /// <summary>
        /// Copies every field, including both timestamps, so the clone does not look newly created.
        /// The protected byte arrays are handed over as references, so both items share them.
        /// newStore must be non-null.
        /// </summary>
        public PasswordLaunchableItem Clone(PasswordStore newStore)
        {
            return new PasswordLaunchableItem(
                newStore,
                this.Name,
                this.Title,
                this.Category,
                this.UserName,
                this.Email,
                m_protectedPassword,
                m_protectedPreviousPassword,
                this.CreatedDate,
                this.LastModifiedDate,
                this.UrlAddress,
                this.Notes);
        }

        public void CopyEmailToClipboard()
        {
            // Clearing first means an entry with no email leaves the clipboard empty rather than
            // holding whatever was copied before.
            Clipboard.Clear();
            if (this.Email.Length > 0)
            {
                Clipboard.SetText(this.Email, TextDataFormat.Text);
                Clipboard.SetText(this.Email, TextDataFormat.UnicodeText);
            }
        }


        public void CopyPasswordToClipboard()
        {
            Clipboard.Clear();
            // An entry whose password was never set (new or imported without one) copies nothing.
            string password = m_protectedPassword == null ? string.Empty : PasswordStore.UnprotectPassword(m_protectedPassword);
            // A stored password that decodes to empty text also leaves the clipboard cleared.
            if (password.Length > 0)
            {
                Clipboard.SetText(password, TextDataFormat.Text);
                Clipboard.SetText(password, TextDataFormat.UnicodeText);
            }
        }

        public void CopyUserNameToClipboard()
        {
            Clipboard.Clear();
            if (this.UserName.Length > 0)
            {
                Clipboard.SetText(this.UserName, TextDataFormat.Text);
                Clipboard.SetText(this.UserName, TextDataFormat.UnicodeText);
            }
        }

        /// <summary>
        /// Draws the provider's shared icon, and draws nothing when no icon is available.
        /// </summary>
        public override void DrawIcon(Graphics graphics,
            int x,
            int y)
        {
            Icon icon = SlimLaunchPasswordsProvider.GlobalIcon;
            if (icon != null)
            {
                graphics.DrawIcon(icon, x, y);
            }
        }

        public void FillPassword(TextBox passwordTextBox)
        {
            // A null or zero-length array yields an empty box without calling UnprotectPassword.
            if (m_protectedPassword == null ||
                m_protectedPassword.Length == 0)
            {
                passwordTextBox.Text = string.Empty;
                return;
            }
            passwordTextBox.Text = PasswordStore.UnprotectPassword(m_protectedPassword);
        }

        public override void Launch(HotKeyManager manager,
            string command,
            Keys modifiers)
        {
            // The command is captured before the base launch so a change can be detected. The
            // store is notified only when the base call actually changed it.
            string previousCommand = this.LastLaunchCommand;
            base.Launch(manager, command, modifiers);
            if (this.LastLaunchCommand != previousCommand &&
                m_store != null)
            {
                m_store.LastLaunchCommandChanged(this);
            }
            // This is a bit test, so Control combined with other modifiers also opens the URL. The
            // password is copied in every case.
            if ((modifiers & Keys.Control) == Keys.Control)
            {
                this.LaunchUrl();
            }
            this.CopyPasswordToClipboard();
        }

        /// <summary>
        /// Does nothing when the address is empty. Process.Start is tried once on the address as
        /// typed, and a retry is made only after a failure.
        /// </summary>
        public void LaunchUrl()
        {
            if (this.UrlAddress.Length > 0)
            {
                string urlAddress = this.UrlAddress;
                try
                {
                    Process.Start(urlAddress);
                }
                catch (Exception x)
                {
                    bool reportError = true;
                    try
                    {
                        if (urlAddress.IndexOf(':') == -1 &&
                            !urlAddress.StartsWith("\\\\"))
                        {
                            // Perhaps they forgot to type "http://"
                            urlAddress = "http://" + urlAddress;
                            Process.Start(urlAddress);
                            reportError = false;
                        }
                    }
                    catch
                    {
                    }
                    if (reportError)
                    {
                        // The alert shows the address as the user entered it and the message of
                        // the first failure.
                        SlimLaunchPasswordsProvider.GlobalInstance.Manager.DisplayAlert(
                            Messages.LaunchUrlErrorTitle,
                            string.Format(Messages.LaunchUrlErrorFormat,
                            this.UrlAddress,
                            x.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Date updates are suspended so that the property setters used below do not stamp the
        /// last-modified time with now. The finally block restores them even if a setter throws.
        /// The ".//" queries match the first element of that name at any depth below parentNode.
        /// The method returns true in every case that does not throw.
        /// </summary>
        public override bool LoadConfiguration(XmlNode parentNode)
        {
            m_suspendDateUpdates = true;
            try
            {
                XmlNode childNode = parentNode.SelectSingleNode(".//Name");
                if (childNode != null)
                {
                    this.Name = childNode.InnerText;
                }

                childNode = parentNode.SelectSingleNode(".//LastLaunchCommand");
                if (childNode != null)
                {
                    this.LastLaunchCommand = childNode.InnerText;
                }

                childNode = parentNode.SelectSingleNode(".//Active");
                if (childNode != null)
                {
                    bool active = true;
                    // If the text does not parse, Active keeps its current value. The initial true
                    // is overwritten by TryParse in any case.
                    if (bool.TryParse(childNode.InnerText, out active))
                    {
                        this.Active = active;
                    }
                }

                childNode = parentNode.SelectSingleNode(".//Title");
                // When there is no Title element, the title falls back to the name, which may
                // itself have come from this load.
                if (childNode == null)
                {
                    this.Title = this.Name;
                }
                else
                {
                    this.Title = childNode.InnerText;
                }

                childNode = parentNode.SelectSingleNode(".//Category");
                if (childNode != null)
                {
                    this.Category = childNode.InnerText;
                }

                childNode = parentNode.SelectSingleNode(".//UserName");
                if (childNode != null)
                {
                    this.UserName = childNode.InnerText;
                }

                childNode = parentNode.SelectSingleNode(".//Email");
                if (childNode != null)
                {
                    this.Email = childNode.InnerText;
                }

                childNode = parentNode.SelectSingleNode(".//Password");
                if (childNode != null)
                {
                    // The element holds the password as plain text, and it is stored in memory
                    // only in protected form.
                    m_protectedPassword = PasswordStore.ProtectPassword(childNode.InnerText);
                }

                childNode = parentNode.SelectSingleNode(".//PreviousPassword");
                if (childNode != null)
                {
                    m_protectedPreviousPassword = PasswordStore.ProtectPassword(childNode.InnerText);
                }

                childNode = parentNode.SelectSingleNode(".//UrlAddress");
                if (childNode != null)
                {
                    this.UrlAddress = childNode.InnerText;
                }

                childNode = parentNode.SelectSingleNode(".//Notes");
                if (childNode != null)
                {
                    this.Notes = childNode.InnerText;
                }

                childNode = parentNode.SelectSingleNode(".//Created");
                if (childNode != null)
                {
                    // DateTime.TryParse writes DateTime.MinValue on failure, so an unparseable
                    // Created value replaces the constructor's time with MinValue rather than
                    // leaving it unchanged.
                    DateTime.TryParse(childNode.InnerText, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out m_createdDate);
                }

                childNode = parentNode.SelectSingleNode(".//LastModified");
                if (childNode != null)
                {
                    DateTime.TryParse(childNode.InnerText, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out m_lastModifiedDate);
                }
            }
            finally
            {
                m_suspendDateUpdates = false;
            }
            return true;
        }

        public override bool ProcessKey(HotKeyManager manager,
            Keys key,
            Keys modifiers)
        {
            // Only Control on its own is matched, so Control+Shift+U falls through to the base
            // handling. Of the four shortcuts, only P returns true.
            if (modifiers == Keys.Control)
            {
                if (key == Keys.U)
                {
                    this.CopyUserNameToClipboard();
                    return false;
                }
                else if (key == Keys.E)
                {
                    this.CopyEmailToClipboard();
                    return false;
                }
                else if (key == Keys.A)
                {
                    this.LaunchUrl();
                    return false;
                }
                else if (key == Keys.P)
                {
                    this.EditPassword();
                    return true;
                }
            }
            return base.ProcessKey(manager, key, modifiers);
        }

        /// <summary>
        /// Element names match LoadConfiguration. Empty optional fields are left out, and on load
        /// they stay at their empty defaults, so they survive a round trip. Title is always written
        /// so that loading never falls back to the name.
        /// </summary>
        public override void SaveConfiguration(XmlWriter writer)
        {
            if (this.Name.Length > 0)
            {
                writer.WriteElementString("Name", this.Name);
            }
            if (this.LastLaunchCommand.Length > 0)
            {
                writer.WriteElementString("LastLaunchCommand", this.LastLaunchCommand);
            }
            // bool.ToString writes "True" or "False", which bool.TryParse in LoadConfiguration
            // reads back.
            writer.WriteElementString("Active", this.Active.ToString());
            writer.WriteElementString("Title", this.Title);
            if (this.Category.Length > 0)
            {
                writer.WriteElementString("Category", this.Category);
            }
            if (this.UserName.Length > 0)
            {
                writer.WriteElementString("UserName", this.UserName);
            }
            if (this.Email.Length > 0)
            {
                writer.WriteElementString("Email", this.Email);
            }
            if (m_protectedPassword != null)
            {
                // UnprotectPassword turns the stored bytes back into text, so the written element
                // holds the readable password. A null password writes no element.
                writer.WriteElementString("Password", PasswordStore.UnprotectPassword(m_protectedPassword));
            }
            if (m_protectedPreviousPassword != null)
            {
                writer.WriteElementString("PreviousPassword", PasswordStore.UnprotectPassword(m_protectedPreviousPassword));
            }
            if (this.UrlAddress.Length > 0)
            {
                writer.WriteElementString("UrlAddress", this.UrlAddress);
            }
            if (this.Notes.Length > 0)
            {
                writer.WriteElementString("Notes", this.Notes);
            }
            // Both dates use the invariant culture so that LoadConfiguration's invariant parse
            // reads them back on any machine.
            writer.WriteElementString("Created", this.CreatedDate.ToString(DateTimeFormatInfo.InvariantInfo));
            writer.WriteElementString("LastModified", this.LastModifiedDate.ToString(DateTimeFormatInfo.InvariantInfo));
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The suggestion lists come from the store before the dialog opens. The form is disposed
        /// by using, and after OK the name is rebuilt by the store because the edit may have
        /// changed the fields that name is built from.
        /// </summary>
        private void EditPassword()
        {
            List<string> categories = new List<string>();
            List<string> userNames = new List<string>();
            List<string> emails = new List<string>();
            m_store.FillPossibleValues(categories, userNames, emails);
            using (EditPasswordForm form = new EditPasswordForm())
            {
                if (form.ShowDialog(null, SlimLaunchPasswordsProvider.GlobalInstance, this, categories, userNames, emails) == DialogResult.OK)
                {
                    this.Name = m_store.BuildName(this);
                }
            }
        }

        /// <summary>
        /// LoadConfiguration is the only code that sets the suspension flag, so every other setter
        /// call records the current time.
        /// </summary>
        private void UpdateDates()
        {
            if (!m_suspendDateUpdates)
            {
                m_lastModifiedDate = DateTime.Now;
            }
        }

        /// <summary>
        /// This is never null once the entry is built, because the base constructor rejects null.
        /// </summary>
        private PasswordStore m_store;
        /// <summary>
        /// The string fields start empty rather than null, so the Length checks in Description, the
        /// copy methods and SaveConfiguration are safe before anything is set.
        /// </summary>
        private string m_title = string.Empty;
        private string m_category = string.Empty;
        private string m_email = string.Empty;
        private string m_userName = string.Empty;
        /// <summary>
        /// Null means no password has been set. FillPassword also treats a zero-length array as
        /// empty.
        /// </summary>
        private byte[] m_protectedPassword;
        private byte[] m_protectedPreviousPassword;
        private DateTime m_createdDate = DateTime.MinValue;
        private DateTime m_lastModifiedDate = DateTime.MinValue;
        private string m_address = string.Empty;
        private string m_notes = string.Empty;
        private bool m_suspendDateUpdates = false;
    }
}
