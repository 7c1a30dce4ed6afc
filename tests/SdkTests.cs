using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace AlneNex.SlimKeys.Tests
{
    public class SdkTests
    {
        private class PlainHandler : HotKeyHandler
        {
            public PlainHandler() : base(null) { }
            public override string Description { get { return "plain"; } }
            public override void OnHotKeyPressed(object sender, HotKeyEventArgs args) { }
        }

        private static XmlNode SaveHandler(HotKeyHandler handler)
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("Handler");
                writer.WriteAttributeString("Provider", "test");
                handler.SaveConfiguration(writer);
                writer.WriteEndElement();
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml.ToString());
            return document.DocumentElement;
        }

        [Fact]
        public void CustomDescriptionIsKeptAsChildElementAndAbsentWhenEmpty()
        {
            PlainHandler named = new PlainHandler();
            named.CustomDescription = "My key";
            PlainHandler loaded = new PlainHandler();
            Assert.True(loaded.LoadConfiguration(SaveHandler(named)));
            Assert.Equal("My key", loaded.CustomDescription);

            XmlNode empty = SaveHandler(new PlainHandler());
            Assert.Equal(0, empty.ChildNodes.Count);
            Assert.True(loaded.LoadConfiguration(empty));
            Assert.Null(loaded.CustomDescription);
        }

        [Fact]
        public void TrialStripShowsWhileNotRegistered()
        {
            TestManager manager = new TestManager();
            using (WaitNoticeForm form = new WaitNoticeForm(manager))
            {
                form.Show();
                Assert.True(form.DisplayTrial);
                manager.Registered = true;
                manager.UpdateColors(form);
                Assert.False(form.DisplayTrial);
                form.Close();
            }
        }
    }
}
