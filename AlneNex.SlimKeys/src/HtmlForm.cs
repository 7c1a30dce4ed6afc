/*
 * Builds a dialog from a title and a small subset of HTML. RenderBody splits the markup into text
 * runs and tags and collects text into a buffer, which AddBlock turns into one wrapping LinkLabel
 * per block; input tags become TextBox controls kept in m_inputs. ShowDialog renders the body,
 * adds one button per requested DialogResult, runs the form modally and reads every text box back
 * into a dictionary. A clicked link raises Navigating with its resolved URI and parsed query, so
 * the caller decides what the link does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// Shows a title and an HTML fragment: block tags break lines, links raise Navigating
    /// instead of navigating, and input fields become text boxes whose values are returned.
    /// </summary>
    public class HtmlForm : BaseGradientForm
    {
        /// <summary>
        /// Each match is either a tag or a run of text with no '&lt;'. For a tag, group 1 holds an
        /// optional slash, group 2 the name and group 3 the raw attribute text. For "&lt;a
        /// href='x'&gt;Hi&lt;/a&gt;" the matches are the opening tag, "Hi" and the closing tag. A
        /// '&lt;' not followed by a name matches neither branch and is skipped, so "a &lt; b"
        /// yields "a " and " b".
        /// </summary>
        private static readonly Regex TokenExpression = new Regex(@"<(/?)([a-zA-Z0-9]+)([^>]*)>|[^<]+", RegexOptions.Compiled);
        /// <summary>
        /// The value sits in group 2, 3 or 4 for double-quoted, single-quoted or unquoted values;
        /// an attribute written without a value is not matched.
        /// </summary>
        private static readonly Regex AttributeExpression = new Regex(@"([a-zA-Z\-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.Compiled);
        private static readonly Uri BaseUri = new Uri("http://localhost/");

        private HotKeyManager m_manager;
        private FlowLayoutPanel m_bodyPanel;
        private FlowLayoutPanel m_buttonPanel;
        private List<TextBox> m_inputs = new List<TextBox>();

        public event NavigatingEventHandler Navigating;

        public HtmlForm(HotKeyManager manager)
        {
            m_manager = manager;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = true;
            this.Size = new Size(520, 420);
            this.Padding = new Padding(10, 34, 10, 16);
            this.KeyPreview = true;

            m_bodyPanel = new FlowLayoutPanel();
            m_bodyPanel.FlowDirection = FlowDirection.TopDown;
            m_bodyPanel.WrapContents = false;
            m_bodyPanel.AutoScroll = true;
            m_bodyPanel.Dock = DockStyle.Fill;
            m_bodyPanel.BackColor = Color.Transparent;

            m_buttonPanel = new FlowLayoutPanel();
            m_buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            m_buttonPanel.Dock = DockStyle.Bottom;
            m_buttonPanel.Height = 34;
            m_buttonPanel.BackColor = Color.Transparent;

            // Docking lays out controls from the end of the collection back to the start. Adding
            // the Fill panel first therefore lets the bottom button strip take its 34 pixels
            // before the body fills what remains.
            this.Controls.Add(m_bodyPanel);
            this.Controls.Add(m_buttonPanel);
        }

        /// <summary>
        /// Shows the page modally.
        /// </summary>
        /// <returns>The values of the page's input fields by name, and "button", the name of
        /// the DialogResult of the button that closed the page</returns>
        public Dictionary<string, string> ShowDialog(string title, string htmlBody, params DialogResult[] buttons)
        {
            this.Text = title;
            RenderBody(htmlBody);
            // The array is walked backwards because the right-to-left panel puts the first added
            // button at the right. For OK, Cancel, Cancel is added first and ends up rightmost, so
            // the buttons appear in array order.
            for (int i = buttons.Length - 1; i >= 0; i--)
            {
                SlimKeysButton button = new SlimKeysButton();
                button.Text = buttons[i].ToString();
                button.DialogResult = buttons[i];
                button.Size = new Size(80, 26);
                m_buttonPanel.Controls.Add(button);
                // Enter and Escape map to the affirmative and negative buttons, and a lone button
                // is also the cancel button. Because the loop runs backwards, the earliest
                // matching entry in the array is assigned last and wins.
                if (buttons[i] == DialogResult.OK || buttons[i] == DialogResult.Yes)
                    this.AcceptButton = button;
                if (buttons[i] == DialogResult.Cancel || buttons[i] == DialogResult.No || buttons.Length == 1)
                    this.CancelButton = button;
            }

            DialogResult result = ShowDialog();

            // Fields are keyed by Name, so two fields with the same name keep the later one's
            // text. A field named "button" is overwritten by the result name, such as "OK".
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (TextBox input in m_inputs)
                values[input.Name] = input.Text;
            values["button"] = result.ToString();
            return values;
        }

        protected override void OnLoad(EventArgs e)
        {
            m_manager.UpdateColors(this);
            base.OnLoad(e);
        }

        private void RenderBody(string html)
        {
            // With the constructor's 520-pixel width and no border, 520 - 20 - 24 leaves 476
            // pixels for wrapping labels; inputs are capped at 300.
            int width = this.ClientSize.Width - this.Padding.Horizontal - 24;
            StringBuilder text = new StringBuilder();
            string href = null;
            int linkStart = 0;
            bool heading = false;
            List<LinkLabel.Link> links = new List<LinkLabel.Link>();

            foreach (Match token in TokenExpression.Matches(html ?? string.Empty))
            {
                if (!token.Groups[2].Success)
                {
                    // Entities are decoded before whitespace runs collapse to one space. Leading
                    // space is dropped at a block start or after a space, so "<p>  Hello" yields
                    // "Hello".
                    string words = Regex.Replace(HttpUtility.HtmlDecode(token.Value), @"\s+", " ");
                    if (text.Length == 0 || text[text.Length - 1] == ' ' || text[text.Length - 1] == '\n')
                        words = words.TrimStart();
                    text.Append(words);
                    continue;
                }
                bool closing = token.Groups[1].Length > 0;
                string tag = token.Groups[2].Value.ToLowerInvariant();
                Dictionary<string, string> attributes = ParseAttributes(token.Groups[3].Value);
                switch (tag)
                {
                    case "a":
                        // An <a> without href and a closing </a> with no open link are both
                        // ignored. A link is recorded only when it closes, as an offset and length
                        // within the current block's text.
                        if (!closing && attributes.ContainsKey("href"))
                        {
                            href = attributes["href"];
                            linkStart = text.Length;
                        }
                        else if (closing && href != null)
                        {
                            links.Add(new LinkLabel.Link(linkStart, text.Length - linkStart, href));
                            href = null;
                        }
                        break;
                    case "input":
                        AddBlock(text, links, heading, width);
                        TextBox input = new TextBox();
                        input.Name = attributes.ContainsKey("name") ? attributes["name"] : "input" + m_inputs.Count;
                        input.Text = attributes.ContainsKey("value") ? attributes["value"] : string.Empty;
                        input.Width = Math.Min(width, 300);
                        if (attributes.ContainsKey("type") && attributes["type"].ToLowerInvariant() == "password")
                            input.UseSystemPasswordChar = true;
                        m_inputs.Add(input);
                        m_bodyPanel.Controls.Add(input);
                        break;
                    case "li":
                    case "p":
                    case "div":
                    case "br":
                    case "ul":
                    case "ol":
                    case "tr":
                    case "table":
                    case "hr":
                    case "h1":
                    case "h2":
                    case "h3":
                    case "h4":
                    case "h5":
                    case "h6":
                        // The pending block is flushed with the heading state from before this
                        // tag, and only then is the state updated. In "<h2>Title</h2>Body",
                        // "Title" is flushed bold at </h2> and "Body" stays plain.
                        AddBlock(text, links, heading, width);
                        heading = !closing && tag[0] == 'h' && tag != "hr";
                        if (!closing && tag == "li")
                            text.Append("\u2022 ");
                        break;
                }
            }
            AddBlock(text, links, heading, width);
        }

        private void AddBlock(StringBuilder text, List<LinkLabel.Link> links, bool heading, int width)
        {
            // An empty block adds no label, but the buffer and links are still cleared, so the
            // next block's offsets start at zero.
            string content = text.ToString().TrimEnd();
            if (content.Length > 0)
            {
                LinkLabel block = new LinkLabel();
                block.AutoSize = true;
                // A zero height leaves the height unlimited, so the auto-sized label wraps at
                // width and grows downwards.
                block.MaximumSize = new Size(width, 0);
                block.BackColor = Color.Transparent;
                block.Text = content;
                block.Links.Clear();
                if (heading)
                    block.Font = new Font(this.Font.FontFamily, this.Font.Size * 1.3f, FontStyle.Bold);
                foreach (LinkLabel.Link link in links)
                {
                    // Links are clipped to the trimmed content. A link at offset 5 with length 6
                    // in content of length 9 keeps length 4, and one starting at or past the end
                    // is dropped.
                    if (link.Start < content.Length)
                        block.Links.Add(link.Start, Math.Min(link.Length, content.Length - link.Start), link.LinkData);
                }
                block.LinkClicked += new LinkLabelLinkClickedEventHandler(Block_LinkClicked);
                block.Margin = new Padding(3, 3, 3, 6);
                m_bodyPanel.Controls.Add(block);
            }
            text.Length = 0;
            links.Clear();
        }

        private static Dictionary<string, string> ParseAttributes(string attributes)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (Match attribute in AttributeExpression.Matches(attributes))
            {
                string value = attribute.Groups[2].Success ? attribute.Groups[2].Value
                    : attribute.Groups[3].Success ? attribute.Groups[3].Value : attribute.Groups[4].Value;
                result[attribute.Groups[1].Value.ToLowerInvariant()] = HttpUtility.HtmlDecode(value);
            }
            return result;
        }

        private void Block_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Uri uri = new Uri(BaseUri, (string)e.Link.LinkData);
            Dictionary<string, string> queries = new Dictionary<string, string>();
            // ParseQueryString files a part without '=' under a null key, which is skipped below.
            // It also joins repeated keys with commas, so "a=1&a=2" gives "1,2".
            System.Collections.Specialized.NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
            foreach (string key in query.AllKeys)
            {
                if (key != null)
                    queries[key] = query[key];
            }
            NavigatingEventHandler handler = Navigating;
            if (handler != null)
                handler(this, new NavigatingEventArgs(uri, queries));
        }
    }
}
