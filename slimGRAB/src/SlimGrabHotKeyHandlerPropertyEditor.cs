/*
 * Editor control for the handler's settings: a publishing-service list seeded with one entry and
 * preselected, and three checkboxes whose states are exposed directly as boolean properties.
 */
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimGrab
{
	public partial class SlimGrabHotKeyHandlerPropertyEditor : UserControl
	{
		public SlimGrabHotKeyHandlerPropertyEditor()
		{
			InitializeComponent();

			publishingServiceComboBox.Items.Add(Messages.TwitPicPublishingService);
			publishingServiceComboBox.SelectedIndex = 0;
		}

		public bool CopyUrlToClipboard
		{
			get { return copyToClipboardCheckBox.Checked; }
			set { copyToClipboardCheckBox.Checked = value; }
		}

		public bool OpenWebPage
		{
			get { return openWebPageCheckBox.Checked; }
			set { openWebPageCheckBox.Checked = value; }
		}

		public bool RememberPassword
		{
			get { return rememberPasswordCheckBox.Checked; }
			set { rememberPasswordCheckBox.Checked = value; }
		}
	}
}
