/*
 * Shows an HtmlForm built from an HTML snippet and drives it from its Shown event, checking that
 * the link raises Navigating and that OK returns the typed input values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static AlneNex.SlimKeys.Tests.Ui;

namespace AlneNex.SlimKeys.Tests
{
    public class HtmlFormTests
    {
        [Fact]
        public void LinkRaisesNavigatingAndOkReturnsInputValues()
        {
            Uri navigated = null;
            Dictionary<string, string> result;
            using (HtmlForm form = new HtmlForm(new TestManager()))
            {
                form.Navigating += delegate(object sender, NavigatingEventArgs args) { navigated = args.Uri; };
                form.Shown += delegate
                {
                    // The only link comes from the anchor, and its link range covers just the
                    // anchor text.
                    LinkLabel link = All(form).OfType<LinkLabel>().First(l => l.Links.Count > 0);
                    Assert.Equal("add a store", link.Text.Substring(link.Links[0].Start, link.Links[0].Length));
                    // Navigating reports the href as a Uri whose AbsolutePath is /add, without the
                    // query.
                    Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                    All(form).OfType<TextBox>().Single(t => t.Name == "license").Text = "typed";
                    All(form).OfType<SlimKeysButton>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
                };
                // The result maps each input name to its value and adds the clicked button under
                // the key button.
                result = form.ShowDialog("Title", "<h2>Welcome</h2><p>Please <a href=\"/add?x=1\">add a store</a> now.</p><p>Key: <input name=\"license\" value=\"\"></p>",
                    DialogResult.Cancel, DialogResult.OK);
            }
            Assert.Equal("/add", navigated.AbsolutePath);
            Assert.Equal("typed", result["license"]);
            Assert.Equal("OK", result["button"]);
        }
    }
}
