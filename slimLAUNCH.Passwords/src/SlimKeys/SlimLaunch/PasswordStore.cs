/*
 * Keeps one named password store file, holding its encrypted image, a process-protected copy of
 * the master password, and the decrypted items. LoadConfiguration reads the naming pattern and
 * then the raw file bytes through LoadFile. Reading Passwords runs UpdateDecryptedData: a newer
 * file on disk is reloaded, and a locked store is opened by DecryptData, which gets a password
 * from UpdatePassword and reads AES, then deflate, then XML. Saving goes the other way: UpdateFile
 * calls EncryptData, which works only while the store is decrypted, then SaveFile. The static
 * Create runs the add dialog and builds a new store, and ProtectPassword and UnprotectPassword
 * wrap the password in memory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using AlneNex.SlimKeys;
using AlneNex.Utils;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// One named store file: holds the encrypted bytes as loaded, a protected copy of the master
    /// password, and the decrypted items only while Decrypted is true.
    /// </summary>
    internal class PasswordStore : IDisposable
    {
        /// <summary>
        /// Only checks and stores the name and path. No file is read until LoadConfiguration or
        /// UpdateDecryptedData runs, so the store starts locked and holds no encrypted bytes.
        /// </summary>
        public PasswordStore (string name, string filename)
        {
            if (name == null)
            {
                throw new ArgumentNullException ("name");
            }
            else if (name.Length == 0)
            {
                throw new ArgumentException ("The name canot be empty.", "name");
            }
            else if (filename == null)
            {
                throw new ArgumentNullException ("filename");
            }
            else if (filename.Length == 0)
            {
                throw new ArgumentException ("The filename cannot be empty.", "filename");
            }

            m_name = name;
            m_filename = filename;
        }

        /// <summary>
        /// Creates an empty store that counts as decrypted, so EncryptData can build its first
        /// encrypted image right away.
        /// </summary>
        public PasswordStore (string name, string filename, byte[] protectedPassword)
            : this (name, filename)
        {
            if (protectedPassword == null)
            {
                throw new ArgumentNullException ("protectedPassword");
            }

            m_protectedPassword = protectedPassword;
            // The store is marked decrypted before EncryptData runs, because EncryptData throws
            // otherwise. The empty item list then becomes a complete encrypted image that stays in
            // memory until UpdateFile writes it.
            m_decrypted = true;
            if (!EncryptData ())
            {
                throw new ApplicationException ("An unexpected error occurred while creating a new password store.");
            }
        }

        /// <summary>
        /// Shares the encrypted bytes and protected password arrays with the source, which stays
        /// safe only because those arrays are replaced, never changed in place.
        /// </summary>
        private PasswordStore (string name, string filename, byte[] encryptedData, byte[] protectedPassword, string namingPattern)
            : this (name, filename)
        {
            // The clone starts locked with an empty item list and a load time of MinValue, so its
            // first UpdateDecryptedData reloads the file. It then decrypts with the password it
            // shares, without a prompt unless that password fails.
            m_encryptedData = encryptedData;
            m_protectedPassword = protectedPassword;
            m_namingPattern = namingPattern;
        }

        public bool Backup
        {
            get { return false; }
            set { }
        }

        public bool Decrypted
        {
            get { return m_decrypted; }
        }

        public string Filename
        {
            get { return m_filename; }
        }

        /// <summary>
        /// Takes the newest item change, but never moves back below a time set earlier by
        /// LastLaunchCommandChanged.
        /// </summary>
        public DateTime LatestModification
        {
            get
            {
                // Reads the items as they are held, without triggering a reload or decrypt.
                foreach(PasswordLaunchableItem item in m_passwords)
                {
                    if(item.LastModifiedDate > m_latestModification)
                    {
                        m_latestModification = item.LastModifiedDate;
                    }
                }
                return m_latestModification;
            }
        }

        public string Name
        {
            get{ return m_name;}
        }

        public string NamingPattern
        {
            get { return m_namingPattern; }

            // A null pattern becomes empty, and the item names are rebuilt only while the items
            // are decrypted.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                m_namingPattern = value;

                if (m_decrypted)
                {
                    foreach (PasswordLaunchableItem item in m_passwords)
                    {
                        item.Name = BuildName (item);
                    }
                }
            }
        }

        public List<PasswordLaunchableItem> Passwords
        {
            // Reading this property can reload the file and show the password prompt.
            get
            {
                UpdateDecryptedData ();
                return m_passwords;
            }
        }

        /// <summary>
        /// Tags are matched without regard to case, so "&lt;Title&gt;" behaves like
        /// "&lt;title&gt;"; for example "&lt;category&gt; : &lt;title&gt;" gives "Mail : Work" for
        /// title Work in category Mail.
        /// </summary>
        public string BuildName(PasswordLaunchableItem item)
        {
            // Each tag is replaced in the result of the step before it, so an item value that
            // contains a later tag, such as a title holding "<email>", is replaced again by that
            // step. Tags not listed here stay as written.
            string name = Utils.Strings.Replace (NamingPattern, "<title>", item.Title, StringComparison.InvariantCultureIgnoreCase);
            name = Utils.Strings.Replace (name, "<category>", item.Category, StringComparison.InvariantCultureIgnoreCase);
            name = Utils.Strings.Replace (name, "<username>", item.UserName, StringComparison.InvariantCultureIgnoreCase);
            name = Utils.Strings.Replace (name, "<email>", item.Email, StringComparison.InvariantCultureIgnoreCase);
            return Utils.Strings.Replace (name, "<address>", item.UrlAddress, StringComparison.InvariantCultureIgnoreCase);
        }

        public void ChangePassword (string oldPassword, string newPassword)
        {
            if (oldPassword == null)
            {
                throw new ArgumentNullException ("oldPassword");
            }
            else if (newPassword == null)
            {
                throw new ArgumentNullException ("newPassword");
            }
            else if (!m_decrypted)
            {
                throw new ApplicationException ("Cannot change the password of a password store that is not already decrypted.");
            }

            // The old password is compared with the one held in memory, not by decrypting the
            // file; the file keeps the old password until the next UpdateFile.
            string unverifiedOldPassword = UnprotectPassword (m_protectedPassword);
            // This is an ordinal comparison, so case and spacing must match exactly.
            if (unverifiedOldPassword != oldPassword)
            {
                throw new ApplicationException (Messages.InvalidOldPassword);
            }

            m_protectedPassword = ProtectPassword (newPassword);
        }

        public PasswordStore Clone ()
        {
            // Passes the current arrays themselves, not copies. The items, backup data and load
            // times are not carried over.
            return new PasswordStore (m_name, m_filename, m_encryptedData, m_protectedPassword, m_namingPattern);
        }

        public void FillPossibleValues (List<string> categories, List<string> userNames, List<string> emails)
        {
            // Uses the items as currently held and does not call UpdateDecryptedData, so a newer
            // file on disk is not picked up here. Any list passed as null is skipped.
            foreach (PasswordLaunchableItem item in m_passwords)
            {
                // Empty values are skipped, and duplicates are checked by exact, case-sensitive
                // match.
                if (categories != null && item.Category.Length > 0 && !categories.Contains (item.Category))
                {
                    categories.Add (item.Category);
                }

                if (userNames != null && item.UserName.Length > 0 && !userNames.Contains (item.UserName))
                {
                    userNames.Add (item.UserName);
                }

                if (emails != null && item.Email.Length > 0 && !emails.Contains (item.Email))
                {
                    emails.Add (item.Email);
                }
            }
        }

        public bool LoadConfiguration(XmlNode parentNode)
        {
            if (parentNode == null)
            {
                throw new ArgumentNullException ("parentNode");
            }

            // The ".//" path finds the first NamingPattern element at any depth below parentNode.
            XmlNode node = parentNode.SelectSingleNode(".//NamingPattern");
            if (node != null)
            {
                m_namingPattern = node.InnerText;
            }

            // The pattern is read before the file is loaded so names built later use the
            // configured pattern.
            LoadFile();

            node = parentNode.SelectSingleNode(".//BackupData");
            if (node != null)
            {
                // The backup bytes are used only by DecryptData, as a one-time fallback when the
                // loaded data fails for a reason other than a cryptographic error. Invalid Base64
                // throws FormatException out of this method after the file has already been
                // loaded.
                m_backupData = Convert.FromBase64String(node.InnerText);
            }

            // Every path that does not throw returns true. A missing or unreadable file is
            // reported by LoadFile through an alert, not through this result.
            return true;
        }

        public void SaveConfiguration (XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException ("writer");
            }

            // Only the naming pattern goes into the configuration; the items are kept in the
            // encrypted file.
            writer.WriteElementString ("NamingPattern", m_namingPattern);
        }

        /// <summary>
        /// Index 1 is the default for new stores, so the order of this array matters.
        /// </summary>
        public static readonly string[] SuggestedNamingPatterns = new string[]
            {
                "<title>",
                "<category> : <title>",
                "<title> (<category>)",
                "<category> : <title> (<username>)",
                "<title> (<category>) {<username>}",
                "<category> : <title> (<username>, <email>)",
                "<title> (<category>) {<username>, <email>}"
            };

        public override string ToString ()
        {
            return Name;
        }

        /// <summary>
        /// A newer file on disk replaces the loaded bytes and clears the decrypted state, so this
        /// can prompt again even after an earlier unlock.
        /// </summary>
        public void UpdateDecryptedData ()
        {
            UpdateLoadedData ();

            if (!m_decrypted)
            {
                // Prompting is allowed here, so a wrong password opens the dialog again. A store
                // that is already decrypted and unchanged on disk returns without any prompt.
                DecryptData (true);
            }
        }

        public void UpdateFile()
        {
            // A locked store is left alone, so changes can be saved only after the items were
            // decrypted. If encryption fails, the file is not written and an alert has already
            // been shown.
            if (m_decrypted)
            {
                if (EncryptData())
                {
                    SaveFile();
                }
            }
        }

        internal void LastLaunchCommandChanged (PasswordLaunchableItem passwordLaunchableItem)
        {
            // Any item's launch command change marks the store as modified now; the item passed in
            // is not examined.
            m_latestModification = DateTime.Now;
        }

        private void DecryptData (bool canPromptForPassword)
        {
            if (m_encryptedData == null)
            {
                Trace.WriteLine("[E] PasswordStore.DecryptData: Trying to decrypt unknown password store. Disabled.");
                return;
            }

            // The first pass prompts only when no password is held; a wrong password forces a
            // prompt when prompting is allowed.
            bool tryAgain = false;
            // Cleared first so that any failure below, including a cancelled prompt, leaves the
            // store locked.
            m_decrypted = false;

            do
            {
                bool forcePrompt = tryAgain;
                tryAgain = false;

                // Null means the dialog was cancelled. tryAgain is still false, so the loop ends
                // with the store locked.
                byte[] protectedPassword = UpdatePassword(forcePrompt);
                if (protectedPassword != null)
                {
                    try
                    {
                        using (MemoryStream memoryStream = new MemoryStream (m_encryptedData))
                        {
                            // The read path runs raw bytes, then decryption, then inflation, then
                            // XML, which reverses the write order in EncryptData.
                            using (AesStream aesCryptoStream = new AesStream(memoryStream, UnprotectPassword(protectedPassword), 256, false))
                            {
                                using (System.IO.Compression.DeflateStream deflateStream = new System.IO.Compression.DeflateStream(aesCryptoStream, System.IO.Compression.CompressionMode.Decompress))
                                {
                                    XmlDocument xml = new XmlDocument();
                                    xml.Load(deflateStream);

                                    XmlNodeList nodes = xml.SelectNodes("//PasswordStore/Items/Item");

                                    List<PasswordLaunchableItem> newPasswords = new List<PasswordLaunchableItem>();
                                    foreach (XmlNode node in nodes)
                                    {
                                        XmlAttribute attributeName = node.Attributes["Name"];
                                        // An item without a Name attribute still loads with an
                                        // empty name, and its shown name is rebuilt from the
                                        // pattern just after.
                                        string name = attributeName == null ? string.Empty : attributeName.Value;

                                        try
                                        {
                                            PasswordLaunchableItem passwordLaunchableItem = new PasswordLaunchableItem(this, name);
                                            // An item whose LoadConfiguration returns false or
                                            // throws is dropped with a trace line, and the other
                                            // items still load.
                                            if (passwordLaunchableItem.LoadConfiguration(node))
                                            {
                                                passwordLaunchableItem.Name = BuildName(passwordLaunchableItem);
                                                newPasswords.Add(passwordLaunchableItem);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Trace.WriteLine("[EX] PasswordStore.DecryptData: Loading an item threw an error.");
                                            Trace.WriteLine(ex.Message);
                                        }
                                    }

                                    // Old items are disposed only after every new item has loaded,
                                    // so a failed decrypt leaves the current list in place.
                                    foreach (PasswordLaunchableItem item in m_passwords)
                                    {
                                        item.Dispose();
                                    }
                                    m_passwords.Clear();
                                    m_passwords = newPasswords;

                                    m_decrypted = true;
                                }
                            }
                        }
                    }
                    catch (System.Security.Cryptography.CryptographicException)
                    {
                        // A cryptographic error is treated as a wrong password. When prompting is
                        // allowed, the next pass forces the dialog even though a password is held;
                        // otherwise the loop stops with the store locked.
                        tryAgain = canPromptForPassword;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, such as unreadable XML, shows an alert. Without
                        // backup data the loop ends here and the store stays locked.
                        if (m_backupData == null)
                        {
                            SlimLaunchPasswordsProvider.GlobalInstance.Manager.DisplayAlert(
                                Messages.DecryptPasswordStoreErrorTitle,
                                string.Format(Messages.DecryptPasswordStoreErrorFormat, Name, ex.Message));
                        }
                        else
                        {
                            SlimLaunchPasswordsProvider.GlobalInstance.Manager.DisplayAlert(
                                Messages.DecryptPasswordStoreErrorTitle,
                                string.Format(Messages.DecryptPasswordStoreErrorRevertBackupFormat, Name, ex.Message));
                            // The backup replaces the data only once, and is then cleared, so a
                            // second failure ends the loop instead of repeating.
                            m_encryptedData = m_backupData;
                            m_backupData = null;
                            tryAgain = true;
                        }
                    }
                }
            }
            while (tryAgain);
        }

        /// <summary>
        /// Rebuilds the encrypted image from the items with a new random salt each time; the file
        /// is not touched here.
        /// </summary>
        private bool EncryptData()
        {
            if (!m_decrypted)
            {
                throw new ApplicationException("Encrypting data that was never decrypted in the first place.");
            }
            Trace.Assert(m_protectedPassword != null, "[A] PssswordStore.EncryptData: Trying to encrypt without a password.");

            try
            {
                using (MemoryStream memoryStream = new MemoryStream ())
                {
                    // The last argument is true here and false in DecryptData. Writes pass from
                    // XML through deflate and the AES stream into memory.
                    using (AesStream aesCryptoStream = new AesStream (memoryStream, UnprotectPassword (m_protectedPassword), 256, true))
                    {
                        using (System.IO.Compression.DeflateStream deflateStream = new System.IO.Compression.DeflateStream(aesCryptoStream, System.IO.Compression.CompressionMode.Compress))
                        {
                            using (XmlWriter writer = XmlWriter.Create(deflateStream))
                            {
                                writer.WriteStartDocument();

                                writer.WriteStartElement("PasswordStore");

                                writer.WriteStartElement("Items");
                                // Each item writes its own fields inside an Item element, which
                                // gives the //PasswordStore/Items/Item path that DecryptData reads
                                // back.
                                foreach (PasswordLaunchableItem item in m_passwords)
                                {
                                    writer.WriteStartElement("Item");
                                    item.SaveConfiguration(writer);
                                    writer.WriteEndElement();
                                }
                                writer.WriteEndElement();

                                writer.WriteEndElement();
                            }
                        }
                    }

                    // Taken after the cipher and authentication streams are disposed, so all their
                    // output is already in the memory stream.
                    m_encryptedData = memoryStream.ToArray();

                    return true;
                }
            }
            catch (Exception ex)
            {
                // On failure the previous encrypted bytes are kept, because the field is assigned
                // only after the whole image was written.
                SlimLaunchPasswordsProvider.GlobalInstance.Manager.DisplayAlert(
                    Messages.EncryptErrorTitle,
                    string.Format(Messages.EncryptErrorFormat, Name, ex.Message));
                return false;
            }
        }

        private void LoadFile()
        {
            try
            {
                // Reading the file resets the store to locked but keeps the current items in
                // memory until DecryptData replaces them.
                FileInfo fileInfo = new FileInfo(m_filename);
                if (!fileInfo.Exists)
                {
                    SlimLaunchPasswordsProvider.GlobalInstance.Manager.DisplayAlert(
                        Messages.PasswordStoreNotFoundErrorTitle,
                        string.Format(Messages.PasswordStoreNotFoundErrorFormat, m_filename, m_name));
                    // A missing file leaves the store locked and unloadable; DecryptData only logs
                    // this case.
                    m_encryptedData = null;
                    m_latestModification = DateTime.MinValue;

                    m_decrypted = false;

                    return;
                }

                using (FileStream fileStream = fileInfo.OpenRead ())
                {
                    // The whole file goes into one buffer sized from the stream length. Read may
                    // return fewer bytes than asked, so the loop continues until the buffer is
                    // full.
                    byte[] buffer = new byte [fileStream.Length];
                    int bytesRead = 0;
                    while (bytesRead < buffer.Length)
                    {
                        int ret = fileStream.Read (buffer, bytesRead, buffer.Length - bytesRead);
                        if (ret == 0)
                        {
                            throw new IOException ("Premature end of file reached.");
                        }
                        bytesRead += ret;
                    }

                    m_encryptedData = buffer;
                    // Remembered so UpdateLoadedData reloads only when the file is newer than this
                    // version.
                    m_lastLoadedWriteTime = fileInfo.LastWriteTime;
                    // Reset so that LatestModification is worked out again from the items.
                    m_latestModification = DateTime.MinValue;

                    m_decrypted = false;
                }
            }
            catch (Exception ex)
            {
                // A read error leaves the previous encrypted bytes and the decrypted state as they
                // were, because the fields are assigned only after the full read.
                SlimLaunchPasswordsProvider.GlobalInstance.Manager.DisplayAlert(
                    Messages.LoadPasswordStoreErrorTitle,
                    string.Format(Messages.LoadPasswordStoreErrorFormat, ex.Message));
            }
        }

        private void SaveFile()
        {
            // UpdateFile calls this only after EncryptData succeeded; any other caller with no
            // image is refused here.
            if (m_encryptedData == null)
            {
                throw new ApplicationException("The data was not encrypted yet.");
            }

            try
            {
                FileInfo fileInfo = new FileInfo(m_filename);
                // Create truncates the file first, so a failed write can leave the file partly
                // written.
                using (FileStream fileStream = fileInfo.Open (FileMode.Create, FileAccess.Write))
                {
                    fileStream.Write (m_encryptedData, 0, m_encryptedData.Length);
                }

                try
                {
                    fileInfo.Refresh();
                    // Recording the new write time stops UpdateLoadedData from reloading this
                    // store's own save as if another program had changed the file.
                    m_lastLoadedWriteTime = fileInfo.LastWriteTime;
                }
                catch
                {
                    // If the time cannot be read again, the current time is used so this save does
                    // not count as an outside change.
                    m_lastLoadedWriteTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                // The alert is the only report of a failed save; UpdateFile does not learn whether
                // the write worked.
                SlimLaunchPasswordsProvider.GlobalInstance.Manager.DisplayAlert(
                    Messages.SavePasswordStoreErrorTitle,
                    string.Format(Messages.SavePasswordStoreErrorFormat, Name, m_filename, ex.Message));
            }
        }

        private void UpdateLoadedData()
        {
            try
            {
                FileInfo fileInfo = new FileInfo(m_filename);
                // The file's time is compared with the time of the last load or save. Because that
                // time starts at MinValue, the first call loads any existing file. A missing file
                // keeps the data already in memory.
                if (fileInfo.Exists && fileInfo.LastWriteTime > m_lastLoadedWriteTime)
                {
                    LoadFile();
                }
            }
            catch (Exception ex)
            {
                // Errors here are only traced, so the caller goes on with the data it already
                // holds.
                Trace.WriteLine("[EX] PasswordStore.UpdateLoadedData:");
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns null when the dialog is cancelled; the password entered is kept even before it
        /// has been checked.
        /// </summary>
        private byte[] UpdatePassword(bool forcePrompt)
        {
            // A held password is reused without asking. The dialog appears only when no password
            // is held or the previous attempt failed to decrypt.
            if (forcePrompt || m_protectedPassword == null)
            {
                byte[] protectedPassword;
                using (MainPasswordForm mainPasswordForm = new MainPasswordForm())
                {
                    if (mainPasswordForm.ShowDialog(m_name, out protectedPassword) != DialogResult.OK)
                    {
                        return null;
                    }
                }
                m_protectedPassword = protectedPassword;
            }

            return m_protectedPassword;
        }

        public static PasswordStore Create (HotKeyManager manager, ICollection<string> existingNames, string suggestedName)
        {
            if (manager == null)
            {
                throw new ArgumentNullException ("manager");
            }

            // Any dialog result other than OK returns null without creating a store.
            using (AddStoreForm form = new AddStoreForm ())
            {
                byte[] protectedPassword;

                if (form.ShowDialog (null, manager, existingNames, suggestedName, out protectedPassword) == DialogResult.OK)
                {
                    Trace.Assert (existingNames == null || !existingNames.Contains (form.StoreName), "[A] PasswordStore.Create: ");
                    Trace.Assert (protectedPassword != null, "[A] PasswordStore.Create: ");

                    // The constructor encrypts an empty item list, so the store has an image ready
                    // before any file work. This line is outside the try, so a constructor
                    // exception leaves this method.
                    PasswordStore passwordStore = new PasswordStore(form.StoreName, form.Filename, protectedPassword);
                    try
                    {
                        if (File.Exists (passwordStore.Filename))
                        {
                            DialogResult result = MessageBox.Show(
                                Messages.ExistingPasswordStoreQuestion,
                                Messages.ExistingPasswordStoreTitle,
                                MessageBoxButtons.YesNoCancel,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button1);

                            // Yes opens the existing file with the new password; No overwrites it
                            // with an empty store; Cancel returns null.
                            switch (result)
                            {
                                case DialogResult.Yes:
                                    // Yes loads and decrypts the existing file, trying the
                                    // password just entered first. The store is returned even if
                                    // the user then cancels the prompt and it stays locked.
                                    passwordStore.UpdateDecryptedData();
                                    return passwordStore;

                                case DialogResult.No:
                                    // No writes the new empty image over the existing file.
                                    passwordStore.UpdateFile();
                                    return passwordStore;

                                // Cancel, or closing the message box, falls through to the final
                                // return of null.
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            passwordStore.UpdateFile();

                            return passwordStore;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from the file steps show an alert, and the method then returns
                        // null.
                        manager.DisplayAlert(
                            Messages.CreatePasswordStoreErrorTitle,
                            string.Format(Messages.CreatePasswordStoreErrorFormat, ex.Message));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Buffer layout: non-zero random bytes, two zero bytes, then the UTF-16 password, padded
        /// to a multiple of 16 as memory protection requires.
        /// </summary>
        public static byte[] ProtectPassword(string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            RandomNumberGenerator random = RandomNumberGenerator.Create();

            // UTF-16 gives two bytes for each code unit, so this value is always even.
            int passwordLength = System.Text.Encoding.Unicode.GetByteCount(password);
            // Example: a 5-character password is 10 bytes, so the length is ((10 + 2 + 8) / 16 +
            // 1) * 16 = 32, giving 20 random bytes before the password.
            int totalBufferLength = (((passwordLength + 2 + 8) / 16) + 1) * 16;

            byte[] protectedBuffer = new byte[totalBufferLength];

            // The formula always leaves more than eight random bytes in front of the two marker
            // bytes. These non-zero bytes fill every position before the marker.
            byte[] randomBytes = new byte[totalBufferLength - passwordLength - 2];
            random.GetNonZeroBytes(randomBytes);
            Array.Copy(randomBytes, protectedBuffer, randomBytes.Length);

            // The password is written at the end of the buffer. The two bytes before it keep the
            // zero they got when the array was allocated, and they form the marker.
            System.Text.Encoding.Unicode.GetBytes(password, 0, password.Length, protectedBuffer, totalBufferLength - passwordLength);
            Trace.Assert(protectedBuffer[totalBufferLength - passwordLength - 2] == 0 && protectedBuffer[totalBufferLength - passwordLength - 1] == 0);
            Trace.Assert(protectedBuffer.Length % 16 == 0);

            // SameProcess lets only this process unprotect the buffer. Protect encrypts the array
            // in place, and its length must be a multiple of 16.
            System.Security.Cryptography.ProtectedMemory.Protect(protectedBuffer, System.Security.Cryptography.MemoryProtectionScope.SameProcess);

            return protectedBuffer;
        }

        public static string UnprotectPassword(byte[] protectedPassword)
        {
            if (protectedPassword == null)
            {
                throw new ArgumentNullException("protectedPassword");
            }

            // Such a length cannot come from ProtectPassword, and ProtectedMemory needs multiples
            // of 16.
            if (protectedPassword.Length % 16 != 0)
            {
                throw new ArgumentException("The protected password length must be a multiple of 16.", "protectedPassword");
            }

            // Unprotect works in place, so the copy keeps the stored array protected for any clone
            // that shares it.
            byte[] buffer = (byte[])protectedPassword.Clone();

            System.Security.Cryptography.ProtectedMemory.Unprotect(buffer, System.Security.Cryptography.MemoryProtectionScope.SameProcess);

            // The first pair of zero bytes marks where the password starts; the random bytes are
            // never zero, so the marker cannot appear earlier.
            for (int i = 0; i < buffer.Length - 1; ++i)
            {
                // i advances a second time only when the first byte is zero. Example: for a
                // 5-character password in 32 bytes, the pair is at 20 and 21, and 10 bytes are
                // read from index 22. An empty password gives 16 bytes, with the pair at 14 and
                // 15, and reads 0 bytes.
                if (buffer[i] == 0 && buffer[++i] == 0)
                {
                    return System.Text.Encoding.Unicode.GetString(buffer, i + 1, buffer.Length - i - 1);
                }
            }

            // Reached only when no zero pair is found, which a buffer from ProtectPassword never
            // lacks.
            return string.Empty;
        }

        /// <summary>
        /// Disposes the items and empties the list on the first call; later calls do nothing. The
        /// protected password and encrypted bytes stay referenced.
        /// </summary>
        public void Dispose ()
        {
            if (!m_disposed)
            {
                foreach (PasswordLaunchableItem passwordLaunchableItem in m_passwords)
                {
                    passwordLaunchableItem.Dispose ();
                }
                m_passwords.Clear ();

                m_disposed = true;
            }
        }

        private bool m_disposed;
        private string m_name = string.Empty;
        private string m_filename = string.Empty;

        /// <summary>
        /// The raw file image. It is null before any load or after a load that found the file
        /// missing, and DecryptData then only logs.
        /// </summary>
        private byte[] m_encryptedData;
        private byte[] m_backupData;

        /// <summary>
        /// New stores default to "&lt;category&gt; : &lt;title&gt;".
        /// </summary>
        private string m_namingPattern = PasswordStore.SuggestedNamingPatterns[1];

        /// <summary>
        /// Starting at MinValue makes the first UpdateLoadedData load any file that exists.
        /// </summary>
        private DateTime m_lastLoadedWriteTime = DateTime.MinValue;
        private DateTime m_latestModification = DateTime.MinValue;

        /// <summary>
        /// True only after a successful decrypt or when a store is newly created. EncryptData
        /// refuses to run while this is false.
        /// </summary>
        private bool m_decrypted;
        /// <summary>
        /// The password in process-protected form. It is null until a store is created or a
        /// password is entered in the prompt.
        /// </summary>
        private byte[] m_protectedPassword;
        private List<PasswordLaunchableItem> m_passwords = new List<PasswordLaunchableItem>();
    }
}
