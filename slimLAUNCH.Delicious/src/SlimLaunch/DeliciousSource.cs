/*
 * Keeps a user's bookmarks from a remote bookmarking API as launchable items, and saves and loads
 * that list with its settings as XML. An update runs in two asynchronous steps: the first request
 * reads the server's last-change time, and only if that time is newer than the stored one is the
 * full post list fetched and swapped in. One auto-reset event acts as a lock that a caller takes
 * before changing the item list and releases afterwards, whichever thread finishes the work. It is
 * shared by updates, configuration loading, renaming after an edit, and the pause/resume pair.
 * Passwords are held only in encrypted, base64 form and are decrypted again for each request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;

using AlneNex.SlimKeys;
using AlneNex.SlimKeys.SlimLaunch.Utils;

namespace AlneNex.SlimKeys.SlimLaunch
{
    internal class DeliciousSource : ILaunchableItemSource, IDisposable
    {
        public DeliciousSource(DeliciousProvider provider)
        {
            if (provider == null) {
                throw new ArgumentNullException("provider");
            }
            m_provider = provider;
        }

        public bool CheckForUpdates
        {
            get { return m_checkForUpdates; }
            set { m_checkForUpdates = value; }
        }

        public bool HasPassword
        {
            // Tests the encrypted form, which SetPassword leaves empty exactly when it was given a
            // null or empty password.
            get { return (m_protectedPassword.Length > 0); }
        }

        public string NamingPattern
        {
            get { return m_namingPattern; }
            set {
                // A null pattern is stored as empty, so BuildName always has a string to
                // substitute into.
                if (value == null) { value = string.Empty; }
                m_namingPattern = value;
            }
        }

        public bool RememberLaunchCommands
        {
            get { return m_rememberLaunchCommands; }
            set { m_rememberLaunchCommands = value; }
        }

        public string UserName
        {
            get { return m_username; }
            set {
                if (value == null) { throw new ArgumentNullException("UserName"); }
                m_username = value;
            }
        }

        /// <summary>
        /// Encrypts with DPAPI under the current Windows user's scope and stores the result as
        /// base64 so it can be written as XML text; only that user can decrypt it later in
        /// CreateDeliciousWebRequest.
        /// </summary>
        public void SetPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                m_protectedPassword = string.Empty;
            }
            else
            {
                m_protectedPassword = Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(password), Entropy, DataProtectionScope.CurrentUser));
            }
        }

        public void ShowTagPage(string tag)
        {
            try
            {
                // The tag goes into a path segment, so it gets path encoding; ShowPostPage puts
                // its address in a query value and uses full URL encoding instead.
                string address = string.Format(TagPageAddressFormat, UserName, HttpUtility.UrlPathEncode(tag));
                System.Diagnostics.Process.Start(address);
            }
            catch (Exception ex)
            {
                // Any failure to build the address or start the browser is shown as an alert
                // instead of being thrown to the caller.
                m_provider.Manager.DisplayAlert(Messages.OpenTagsErrorTitle, string.Format(Messages.OpenTagsErrorFormat, ex.Message));
            }
        }

        public void ShowPostPage(string address)
        {
            try
            {
                string uri = string.Format(PostPageAddressFormat, UserName, HttpUtility.UrlEncode(address));
                System.Diagnostics.Process.Start(uri);
            }
            catch (Exception ex)
            {
                m_provider.Manager.DisplayAlert(Messages.OpenPostErrorTitle, string.Format(Messages.OpenPostErrorFormat, ex.Message));
            }
        }

        /// <summary>
        /// Starts the request for the server's last-change time; the request object rides inside
        /// the async result so the callback can end it.
        /// </summary>
        private IAsyncResult BeginGetLastUpdate(AsyncCallback callback, object state)
        {
            HttpWebRequest request = CreateDeliciousWebRequest(LastUpdateAddress);
            SimpleAsyncResult<DateTime, HttpWebRequest> result = new SimpleAsyncResult<DateTime, HttpWebRequest>(callback, state, request);
            try
            {
                request.BeginGetResponse(GetLastUpdateCompleted, result);
            }
            catch
            {
                // If the request cannot even be started, the result is disposed here because no
                // callback will ever complete it.
                result.Dispose();
                throw;
            }
            return result;
        }

        /// <summary>
        /// Blocks until the callback has completed the result, then disposes it, so each result can
        /// be ended only once.
        /// </summary>
        private DateTime EndGetLastUpdate(IAsyncResult result)
        {
            System.Diagnostics.Trace.Assert(result.IsCompleted, "[A] DeliciousSource.EndGetLastUpdate: Called while result not completed, not recommended.");
            using (SimpleAsyncResult<DateTime, HttpWebRequest> resolved = (SimpleAsyncResult<DateTime, HttpWebRequest>)result)
            {
                if (!resolved.AsyncWaitHandle.WaitOne()) {
                    throw new ObjectDisposedException("SimpleAsyncResult");
                }
                // An exception captured on the callback thread is thrown again here, on the thread
                // that ends the operation.
                if (resolved.Exception != null) {
                    throw resolved.Exception;
                }
                return resolved.ReturnValue;
            }
        }

        private void GetLastUpdateCompleted(IAsyncResult result)
        {
            SimpleAsyncResult<DateTime, HttpWebRequest> state = (SimpleAsyncResult<DateTime, HttpWebRequest>)result.AsyncState;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)state.InnerState.EndGetResponse(result))
                using (Stream s = response.GetResponseStream())
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, loading does not fetch external DTDs or entities named in
                    // the response.
                    doc.XmlResolver = null;
                    doc.Load(s);
                    // Reads the root element's time attribute as UTC; a missing attribute or bad
                    // value throws and is stored as the failure below.
                    state.Complete(XmlConvert.ToDateTime(doc.DocumentElement.Attributes["time"].Value, XmlDateTimeSerializationMode.Utc));
                }
            }
            catch (Exception ex)
            {
                state.CompleteFailed(ex);
            }
        }

        /// <summary>
        /// Same pattern as BeginGetLastUpdate, but fetches every post.
        /// </summary>
        private IAsyncResult BeginGetItems(AsyncCallback callback, object state)
        {
            HttpWebRequest request = CreateDeliciousWebRequest(AllPostsAddress);
            SimpleAsyncResult<Dictionary<string, DeliciousItem>, HttpWebRequest> result = new SimpleAsyncResult<Dictionary<string, DeliciousItem>, HttpWebRequest>(callback, state, request);
            try
            {
                request.BeginGetResponse(GetItemsCompleted, result);
            }
            catch
            {
                result.Dispose();
                throw;
            }
            return result;
        }

        private Dictionary<string, DeliciousItem> EndGetItems(IAsyncResult result)
        {
            System.Diagnostics.Trace.Assert(result.IsCompleted, "[A] DeliciousSource.EndGetItems: Called while result not completed, not recommended.");
            using (SimpleAsyncResult<Dictionary<string, DeliciousItem>, HttpWebRequest> resolved = (SimpleAsyncResult<Dictionary<string, DeliciousItem>, HttpWebRequest>)result)
            {
                if (!resolved.AsyncWaitHandle.WaitOne()) {
                    throw new ObjectDisposedException("SimpleAsyncResult");
                }
                if (resolved.Exception != null) {
                    throw resolved.Exception;
                }
                return resolved.ReturnValue;
            }
        }

        private void GetItemsCompleted(IAsyncResult result)
        {
            SimpleAsyncResult<Dictionary<string, DeliciousItem>, HttpWebRequest> state = (SimpleAsyncResult<Dictionary<string, DeliciousItem>, HttpWebRequest>)result.AsyncState;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)state.InnerState.EndGetResponse(result))
                using (Stream s = response.GetResponseStream())
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(s);
                    // Each post must carry all five attributes; posts missing any of them are
                    // skipped without error.
                    XmlNodeList postsNode = doc.DocumentElement.SelectNodes("//posts/post");
                    Dictionary<string, DeliciousItem> items = new Dictionary<string, DeliciousItem>();
                    foreach (XmlNode postNode in postsNode) {
                        XmlAttribute addressAttribute = postNode.Attributes[AddressAttributeName];
                        XmlAttribute titleAttribute = postNode.Attributes[TitleAttributeName];
                        XmlAttribute hashAttribute = postNode.Attributes[HashAttributeName];
                        XmlAttribute tagAttribute = postNode.Attributes[TagAttributeName];
                        XmlAttribute timeAttribute = postNode.Attributes[TimeAttributeName];
                        if ((addressAttribute != null) && (titleAttribute != null) && (hashAttribute != null) && (tagAttribute != null) && (timeAttribute != null)) {
                            // Items are keyed by the post hash, so a repeated hash makes Add throw
                            // and the whole fetch fails through CompleteFailed.
                            items.Add(hashAttribute.Value, new DeliciousItem(this, BuildName(tagAttribute.Value, titleAttribute.Value, addressAttribute.Value), addressAttribute.Value, titleAttribute.Value, hashAttribute.Value, tagAttribute.Value, XmlConvert.ToDateTime(timeAttribute.Value, XmlDateTimeSerializationMode.Utc)));
                        }
                    }
                    state.Complete(items);
                }
            }
            catch (Exception ex)
            {
                state.CompleteFailed(ex);
            }
        }

        /// <summary>
        /// Fills the naming pattern's placeholders without regard to case, tag first, then title,
        /// then address; with pattern "&lt;tag&gt; : &lt;title&gt;", tag "news" and title "Daily"
        /// the name is "news : Daily".
        /// </summary>
        private string BuildName(string tag, string title, string address)
        {
            if (tag == null) { throw new ArgumentNullException("tag"); }
            if (title == null) { throw new ArgumentNullException("title"); }
            if (address == null) { throw new ArgumentNullException("address"); }
            try
            {
                return Strings.Replace(Strings.Replace(Strings.Replace(m_namingPattern, TagReplacer, tag, StringComparison.InvariantCultureIgnoreCase), TitleReplacer, title, StringComparison.InvariantCultureIgnoreCase), AddressReplacer, address, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("[EX] DeliciousSource.BuildName:");
                System.Diagnostics.Trace.WriteLine(ex.Message);
                // If substitution fails, the name falls back to the shape of the first suggested
                // pattern.
                return string.Format("{0} : {1}", tag, title);
            }
        }

        private void ClearItems()
        {
            foreach (DeliciousItem item in m_items.Values) {
                item.Dispose();
            }
            m_items.Clear();
        }

        private HttpWebRequest CreateDeliciousWebRequest(string address)
        {
            // Decrypts the stored password for each request, so the plain text is never kept in a
            // field.
            string password = Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(m_protectedPassword), Entropy, DataProtectionScope.CurrentUser));
            NetworkCredential credentials = new NetworkCredential(UserName, password);
            // An application setting can replace the default API base; the relative path such as
            // the update or all-posts path is appended to whichever base is used.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create((System.Configuration.ConfigurationManager.AppSettings[ApiAddressSetting] ?? ApiAddress) + address);
            request.Credentials = credentials;
            // The user agent carries both version strings from VersionInfo.
            request.UserAgent = string.Format(UAFormat, VersionInfo.StaticVersion, VersionInfo.DynamicVersion);
            return request;
        }

        #region ILaunchableItemSource Members

        string ILaunchableItemSource.Description
        {
            get { return string.Format(Messages.SourceDescriptionFormat, UserName); }
        }

        /// <summary>
        /// Wraps the current dictionary's values; since updates replace m_items as a whole, a
        /// wrapper made earlier keeps showing the items it was made from.
        /// </summary>
        IEnumerable<LaunchableItem> ILaunchableItemSource.Items
        {
            get { return new EnumerableAs<DeliciousItem, LaunchableItem>(m_items.Values); }
        }

        string ILaunchableItemSource.Name
        {
            get { return string.Format(Messages.SourceNameFormat, UserName); }
        }

        ILaunchableItemProvider ILaunchableItemSource.Provider
        {
            get { return m_provider; }
        }

        bool ILaunchableItemSource.Edit(SlimKeys.HotKeyManager manager)
        {
            using (EditDeliciousSourceForm form = new EditDeliciousSourceForm())
            {
                // Item names are rebuilt only when the dialog is confirmed, since the naming
                // pattern may have changed.
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // Waits up to five seconds for the update lock; if it is not free, names stay
                    // as they were, but the edit is still reported as accepted.
                    if (m_canUpdate.WaitOne(5000, false))
                    {
                        try
                        {
                            foreach (DeliciousItem item in m_items.Values) {
                                item.Name = BuildName(item.Tag, item.Title, item.Address);
                            }
                        }
                        finally
                        {
                            m_canUpdate.Set();
                        }
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Each setting is optional, and a missing node leaves the current value in place. The
        /// naming pattern is read before the items so their names use it.
        /// </summary>
        bool ILaunchableItemSource.LoadConfiguration(XmlNode parentNode)
        {
            XmlNode userNameNode = parentNode.SelectSingleNode(UserNameNodeSelector);
            if (userNameNode != null) {
                m_username = userNameNode.InnerText;
            }
            XmlNode passwordNode = parentNode.SelectSingleNode(PasswordNodeSelector);
            if (passwordNode != null) {
                m_protectedPassword = passwordNode.InnerText;
            }
            XmlNode lastUpdateNode = parentNode.SelectSingleNode(LastUpdateNodeSelector);
            if (lastUpdateNode != null) {
                try {
                    // A last-update value that cannot be parsed is ignored, leaving the previous
                    // stamp.
                    m_lastUpdate = XmlConvert.ToDateTime(lastUpdateNode.InnerText, XmlDateTimeSerializationMode.Utc);
                }
                catch {
                }
            }
            XmlNode rememberLaunchCommandsNode = parentNode.SelectSingleNode(RememberLaunchCommandsNodeSelector);
            if (rememberLaunchCommandsNode != null) {
                // bool.TryParse sets the field to false when the text is not a boolean, so a
                // corrupt value turns the option off rather than keeping it.
                bool.TryParse(rememberLaunchCommandsNode.InnerText, out m_rememberLaunchCommands);
            }
            XmlNode checkForUpdatesNode = parentNode.SelectSingleNode(CheckForUpdatesNodeSelector);
            if (checkForUpdatesNode != null) {
                bool.TryParse(checkForUpdatesNode.InnerText, out m_checkForUpdates);
            }
            XmlNode namingPatternNode = parentNode.SelectSingleNode(NamingPatternNodeSelector);
            if (namingPatternNode != null) {
                m_namingPattern = namingPatternNode.InnerText;
            }
            // Items are replaced only if the lock is free right now; otherwise the current items
            // stay, while the settings above are already applied.
            if (m_canUpdate.WaitOne(0, false))
            {
                try
                {
                    XmlNodeList itemNodes = parentNode.SelectNodes(ItemsNodeSelector);
                    Dictionary<string, DeliciousItem> items = new Dictionary<string, DeliciousItem>();
                    DeliciousItem item;
                    DateTime mostRecentUpdate = DateTime.MinValue;
                    foreach (XmlNode itemNode in itemNodes) {
                        item = new DeliciousItem(this);
                        if (item.LoadConfiguration(itemNode)) {
                            item.Name = BuildName(item.Tag, item.Title, item.Address);
                            // A repeated hash makes Add throw, which leaves the method with
                            // m_items unchanged; the finally block still releases the lock.
                            items.Add(item.Hash, item);
                            if (item.LastUpdate > mostRecentUpdate) {
                                mostRecentUpdate = item.LastUpdate;
                            }
                        }
                    }
                    m_items = items;
                    // The global stamp must not be older than any item, or the next update check
                    // could skip changes; it is raised to the newest item's time.
                    if (mostRecentUpdate > m_lastUpdate)
                    {
                        System.Diagnostics.Trace.Fail("[E] DeliciousSource.LoadConfiguration: An item has a last update stamp newer than the global last update.");
                        m_lastUpdate = mostRecentUpdate;
                    }
                }
                finally
                {
                    m_canUpdate.Set();
                }
            }
            else
            {
                System.Diagnostics.Trace.Fail("[E] Delicious.LoadConfiguration: Cannot lock update event.");
                ///Always return OK to prevent losing other items.
            }
            return true;
        }

        /// <summary>
        /// Pausing means holding the update lock until ResumeUpdate sets it again. When updates are
        /// enabled, a fresh update is started first, so the wait below also lets it finish.
        /// </summary>
        void ILaunchableItemSource.PauseUpdate()
        {
            bool displayedNotice = false;
            try {
                if (CheckForUpdates) {
                    m_provider.DisplayWaitNotice();
                    displayedNotice = true;
                    ((ILaunchableItemSource)this).StartUpdate();
                }
                // If the lock is busy, such as with the update just started, the wait notice is
                // shown and the wait lasts up to ten seconds; on timeout only a trace line is
                // written and the lock is not held.
                if (!m_canUpdate.WaitOne(0, false)) {
                    if (!displayedNotice) {
                        m_provider.DisplayWaitNotice();
                        displayedNotice = true;
                    }
                    if (!m_canUpdate.WaitOne(10000, false)) {
                        System.Diagnostics.Trace.WriteLine("[E] DeliciousSource.PauseUpdate: Update won't pause.");
                    }
                }
            }
            catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine("[EX] DeliciousSource.PauseUpdate:");
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            finally {
                // The notice is hidden only if this call showed it, even when an exception was
                // caught.
                if (displayedNotice) {
                    m_provider.HideWaitNotice();
                }
            }
        }

        /// <summary>
        /// Releases the lock taken by PauseUpdate; it also sets the event if the pause timed out
        /// without holding it.
        /// </summary>
        void ILaunchableItemSource.ResumeUpdate()
        {
            try {
                m_canUpdate.Set();
            }
            catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine("Hidden exception:\n" + ex.Message);
            }
        }

        void ILaunchableItemSource.SaveConfiguration(XmlWriter writer)
        {
            writer.WriteElementString(UserNameNodeName, UserName);
            // Only the encrypted base64 form is written, which SetPassword's scope ties to the
            // current Windows user.
            writer.WriteElementString(PasswordNodeName, m_protectedPassword);
            // No stamp is written while none is known, so after reloading, the next update fetches
            // the full list.
            if (m_lastUpdate != DateTime.MinValue) {
                writer.WriteElementString(LastUpdateNodeName, XmlConvert.ToString(m_lastUpdate, XmlDateTimeSerializationMode.Utc));
            }
            // bool.ToString writes True or False, which LoadConfiguration reads back with
            // bool.TryParse.
            writer.WriteElementString(RememberLaunchCommandsNodeName, m_rememberLaunchCommands.ToString());
            writer.WriteElementString(CheckForUpdatesNodeName, m_checkForUpdates.ToString());
            writer.WriteElementString(NamingPatternNodeName, m_namingPattern);
            writer.WriteStartElement(ItemsNodeName);
            foreach (DeliciousItem item in m_items.Values) {
                writer.WriteStartElement(ItemNodeName);
                item.SaveConfiguration(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Takes the lock without waiting and returns if it is held. From here the lock passes
        /// through the callbacks: NeedUpdateCompleted or UpdateCompleted releases it when the chain
        /// ends.
        /// </summary>
        void ILaunchableItemSource.StartUpdate()
        {
            if (!m_canUpdate.WaitOne(0, false))
            {
                System.Diagnostics.Trace.WriteLine("[I] DeliciousSource.StartUpdate: Another update or lock is already in place.");
                return;
            }
            try {
                BeginGetLastUpdate(NeedUpdateCompleted, null);
            }
            catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine("[EX] DeliciousSource.StartUpdate:");
                System.Diagnostics.Trace.WriteLine(ex.Message);
                // The request could not start and no callback will run, so the lock is released
                // here.
                m_canUpdate.Set();
            }
        }

        /// <summary>
        /// Runs on the callback thread with the lock still held; it ends the time request and
        /// decides whether to fetch the posts.
        /// </summary>
        private void NeedUpdateCompleted(IAsyncResult result) {
            try {
                DateTime lastUpdate = EndGetLastUpdate(result);
                if (lastUpdate > m_lastUpdate) {
                    // The reported server time is passed as the async state so UpdateCompleted can
                    // record it; the lock stays held for that second request.
                    result = BeginGetItems(UpdateCompleted, lastUpdate);
                }
                else {
                    // The server has nothing newer than the stored stamp, so the update ends here.
                    m_canUpdate.Set();
                }
            }
            catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine("[EX] DeliciousSource.NeedUpdateCompleted:");
                System.Diagnostics.Trace.WriteLine(ex.Message);
                m_canUpdate.Set();
            }
        }

        private void UpdateCompleted(IAsyncResult result) {
            try {
                // The new stamp becomes the later of the newest item time and the server's
                // reported time; if items are at 10:00 and the server reported 10:05, 10:05 is
                // kept and traced.
                Dictionary<string, DeliciousItem> items = EndGetItems(result);
                foreach (DeliciousItem item in items.Values) {
                    if (item.LastUpdate > m_lastUpdate) { m_lastUpdate = item.LastUpdate; }
                }
                DateTime lastUpdate = (DateTime)result.AsyncState;
                if (lastUpdate > m_lastUpdate) {
                    System.Diagnostics.Trace.WriteLine(string.Format("[I] DeliciousSource.UpdateCompleted: Reported last update: {0}   Actual last update: {1}", lastUpdate.ToString(), m_lastUpdate.ToString()));
                    m_lastUpdate = lastUpdate;
                }
                // The last launch command is carried over by hash from old items with a non-empty
                // command to their matching new items; posts removed on the server lose theirs.
                foreach (DeliciousItem oldItem in m_items.Values) {
                    if ((oldItem.LastLaunchCommand.Length > 0) && items.ContainsKey(oldItem.Hash)) {
                        items[oldItem.Hash].LastLaunchCommand = oldItem.LastLaunchCommand;
                    }
                }
                // The whole dictionary is replaced at once, only after every step above has
                // succeeded; on failure the old items remain.
                m_items = items;
            }
            catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine("[EX] DeliciousSource.UpdateCompleted:");
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            finally {
                // The lock is released on both success and failure, ending the chain begun in
                // StartUpdate.
                m_canUpdate.Set();
            }
        }

        void IDisposable.Dispose()
        {
        }

        #endregion

        private const string TagPageAddressFormat = "http://del.icio.us/{0}/{1}";
        private const string PostPageAddressFormat = "http://del.icio.us/{0}?url={1}&jump=no";
        private const string ApiAddressSetting = "slimLAUNCH.Delicious.ApiBaseUrl";
        private const string ApiAddress = "https://api.del.icio.us/v1/";
        private const string LastUpdateAddress = "posts/update";
        private const string AllPostsAddress = "posts/all";
        private const string UAFormat = "slimKEYS/{0} (slimLAUNCH.Delicious/{1}; +http://launcher.example/keys)";

        private const string AddressAttributeName = "href";
        private const string TitleAttributeName = "description";
        private const string HashAttributeName = "hash";
        private const string TagAttributeName = "tag";
        private const string TimeAttributeName = "time";

        private const string TagReplacer = "<tag>";
        private const string TitleReplacer = "<title>";
        private const string AddressReplacer = "<url>";

        private const string UserNameNodeName = "UserName";
        private const string PasswordNodeName = "Password";
        private const string LastUpdateNodeName = "LastUpdate";
        private const string RememberLaunchCommandsNodeName = "RememberLaunchCommands";
        private const string CheckForUpdatesNodeName = "CheckForUpdates";
        private const string NamingPatternNodeName = "NamingPattern";
        private const string ItemsNodeName = "Items";
        private const string ItemNodeName = "Item";

        private const string UserNameNodeSelector = ".//UserName";
        private const string PasswordNodeSelector = ".//Password";
        private const string LastUpdateNodeSelector = ".//LastUpdate";
        private const string RememberLaunchCommandsNodeSelector = ".//RememberLaunchCommands";
        private const string CheckForUpdatesNodeSelector = ".//CheckForUpdates";
        private const string NamingPatternNodeSelector = ".//NamingPattern";
        private const string ItemsNodeSelector = ".//Items/Item";

        /// <summary>
        /// The same entropy bytes must be passed to both Protect and Unprotect, or saved passwords
        /// can no longer be decrypted.
        /// </summary>
        private static readonly byte[] Entropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        private DeliciousProvider m_provider;
        private bool m_checkForUpdates;
        private Dictionary<string, DeliciousItem> m_items = new Dictionary<string, DeliciousItem>();
        private string m_username = string.Empty;
        private string m_protectedPassword = string.Empty;
        private bool m_rememberLaunchCommands = true;
        /// <summary>
        /// The first suggested pattern is the default for new sources.
        /// </summary>
        private string m_namingPattern = SuggestedNamingPatterns[0];
        private DateTime m_lastUpdate = DateTime.MinValue;
        /// <summary>
        /// Starts signaled, so the first WaitOne(0) takes the lock and Set frees it; an auto-reset
        /// event, unlike a monitor, can be released by the thread that finishes the callback.
        /// </summary>
        private AutoResetEvent m_canUpdate = new AutoResetEvent(true);

        /// <summary>
        /// Offered naming patterns built from the same placeholders BuildName substitutes.
        /// </summary>
        public static readonly string[] SuggestedNamingPatterns = new string[] {
            TagReplacer + " : " + TitleReplacer,
            TitleReplacer,
            TitleReplacer + " IN " + TagReplacer
            ,TitleReplacer + " (" + TagReplacer + ")",
            TagReplacer + " : " + TitleReplacer + " {" + AddressReplacer + "}",
            TitleReplacer + " {" + AddressReplacer + "}",
            TitleReplacer + " IN " + TagReplacer + " {" + AddressReplacer + "}",
            TitleReplacer + " (" + TagReplacer + ") {" + AddressReplacer + "}"
        };
    }
}
