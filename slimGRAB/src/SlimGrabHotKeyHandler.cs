/*
 * When the hotkey fires, the handler captures the whole virtual desktop, the union of all screen
 * bounds, into one bitmap and wraps it in a MainGrabArea. It adds one child for each screen and
 * one for each visible top-level window, then shows a modal selection form over that tree; the
 * tree is disposed in a finally block. The class also holds the upload options and credentials:
 * LoadConfiguration and SaveConfiguration round-trip them as XML elements, and AskForCredentials
 * prompts for them and keeps the password DPAPI-encrypted for the current user.
 * UploadImageToTwitPic builds a multipart POST by hand, then either copies or opens the returned
 * media URL or shows the returned error.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using AlneNex.Win32;
using AlneNex.Win32.Delegates;

namespace AlneNex.SlimKeys.SlimGrab
{
	public class SlimGrabHotKeyHandler : HotKeyHandler, IHelpProvider, IWindowsFormsEditor
	{
		/// <summary>
		/// Non-null only while OnHotKeyPressed runs; EnumerateWindowArea and the selection form
		/// rely on it then.
		/// </summary>
		private MainGrabArea m_mainArea;

		/// <summary>
		/// Copies the current options into a new editor; ApplyPropertyEditor copies them back, and
		/// cancelling needs no work because nothing changes before apply.
		/// </summary>
		Control IWindowsFormsEditor.GetPropertyEditor()
		{
			SlimGrabHotKeyHandlerPropertyEditor control = new SlimGrabHotKeyHandlerPropertyEditor();

			control.CopyUrlToClipboard = CopyUrlToClipboard;
			control.OpenWebPage = OpenWebPage;
			control.RememberPassword = RememberPassword;

			return control;
		}
		void IWindowsFormsEditor.ApplyPropertyEditor(Control propertyEditor)
		{
			// Expects the control that GetPropertyEditor returned; any other type casts to null.
			SlimGrabHotKeyHandlerPropertyEditor editor = propertyEditor as SlimGrabHotKeyHandlerPropertyEditor;

			this.CopyUrlToClipboard = editor.CopyUrlToClipboard;
			this.OpenWebPage = editor.OpenWebPage;
			this.RememberPassword = editor.RememberPassword;
		}
		void IWindowsFormsEditor.CancelPropertyEditor(Control propertyEditor)
		{
		}

		public SlimGrabHotKeyHandler(SlimGrabHotKeyHandlerProvider provider)
			: base(provider)
		{}

		public bool CopyUrlToClipboard
		{
			get { return m_copyUrlToClipboard; }
			private set { m_copyUrlToClipboard = value; }
		}
		private bool m_copyUrlToClipboard = true;
		public override string Description
		{
			get { return Messages.HandlerDescription; }
		}

		public SlimGrabHotKeyHandlerProvider MyProvider
		{
			get { return this.Provider as SlimGrabHotKeyHandlerProvider; }
		}

		public bool OpenWebPage
		{
			get { return m_openWebPage; }
			private set { m_openWebPage = value; }
		}
		private bool m_openWebPage = true;

		/// <summary>
		/// Defaults to false, so the password isn't written out until the user opts in.
		/// </summary>
		public bool RememberPassword { get; private set; }

		/// <summary>
		/// Each element is optional, and a missing one keeps the current value. A malformed boolean
		/// throws inside the try, which traces the error, skips the remaining elements and still
		/// returns the base result. Password holds the stored base64 DPAPI blob as it is.
		/// </summary>
		public override bool LoadConfiguration(XmlNode parentNode)
		{
			bool returnValue = base.LoadConfiguration(parentNode);

			try
			{
				XmlNode node = parentNode.SelectSingleNode("CopyUrlToClipboard");
				if (node != null)
				{
					this.CopyUrlToClipboard = XmlConvert.ToBoolean(node.InnerText);
				}

				node = parentNode.SelectSingleNode("OpenWebPage");
				if (node != null)
				{
					this.OpenWebPage = XmlConvert.ToBoolean(node.InnerText);
				}

				node = parentNode.SelectSingleNode("RememberPassword");
				if (node != null)
				{
					this.RememberPassword = XmlConvert.ToBoolean(node.InnerText);
				}

				node = parentNode.SelectSingleNode("UserName");
				if (node != null)
				{
					m_userName = node.InnerText;
				}

				node = parentNode.SelectSingleNode("Password");
				if (node != null)
				{
					m_protectedPassword = node.InnerText;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("[EX] SlimGrabHotKeyHandler.LoadConfiguration: " + ex.Message);
			}
			return returnValue;
		}

		private string m_userName = string.Empty;
		private string m_protectedPassword = string.Empty;

		private static readonly byte[] Salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

		public override void SaveConfiguration(XmlWriter writer)
		{
			base.SaveConfiguration(writer);

			writer.WriteElementString("CopyUrlToClipboard", XmlConvert.ToString(this.CopyUrlToClipboard));
			writer.WriteElementString("OpenWebPage", XmlConvert.ToString(this.OpenWebPage));
			writer.WriteElementString("RememberPassword", XmlConvert.ToString(this.RememberPassword));
			writer.WriteElementString("UserName", m_userName ?? string.Empty);
			// Without RememberPassword the Password element is omitted, so the next load keeps the
			// empty default and the user is asked to type the password again.
			if (this.RememberPassword)
			{
				writer.WriteElementString("Password", m_protectedPassword ?? string.Empty);
			}
		}

		/// <summary>
		/// For example, a 1920x1080 screen at (0,0) and a 1280x1024 screen at (-1280,0) give a
		/// union of (-1280,0,3200,1080). Each screen child is then offset by (1280,0), which puts
		/// the primary screen at x 1280 in the image.
		/// </summary>
		public override void OnHotKeyPressed(object sender, HotKeyEventArgs args)
		{
			try
			{
				Rectangle mainScreenArea = Rectangle.Empty;
				foreach (Screen screen in Screen.AllScreens)
				{
					if (mainScreenArea.IsEmpty)
					{
						mainScreenArea = screen.Bounds;
					}
					else
					{
						mainScreenArea = Rectangle.Union(mainScreenArea, screen.Bounds);
					}
				}

				Rectangle clientArea;
				// The bitmap is disposed when this block ends, after the modal form has closed, so
				// nothing may keep the tree past this point.
				using (Bitmap mainImage = new Bitmap(mainScreenArea.Width, mainScreenArea.Height))
				{
					using (Graphics graph = Graphics.FromImage(mainImage))
					{
						graph.CopyFromScreen(mainScreenArea.Location, new Point(0), mainScreenArea.Size);
					}

					m_mainArea = new MainGrabArea(mainImage, mainScreenArea);
					foreach (Screen screen in Screen.AllScreens)
					{
						clientArea = screen.Bounds;
						clientArea.Offset(-mainScreenArea.Left, -mainScreenArea.Top);
						m_mainArea.ChildGrabAreas.Add(new GrabArea(m_mainArea, IntPtr.Zero, clientArea));
					}
					// Runs synchronously; each visible top-level window becomes a child of
					// m_mainArea that can later parse its own child windows.
					User32.EnumWindows(EnumerateWindowArea, IntPtr.Zero);

					using (GrabSelectionForm selectionForm = new GrabSelectionForm())
					{
						selectionForm.ShowDialog(this, m_mainArea);
					}
				}
			}
			finally
			{
				if (m_mainArea != null)
				{
					m_mainArea.Dispose();
					m_mainArea = null;
				}
			}
		}

		/// <summary>
		/// Does nothing if the user cancels the credentials dialog. The body is built as a string,
		/// and ISO-8859-1 maps each byte 0 to 255 to one character and back, so the binary PNG
		/// comes through the round trip unchanged.
		/// </summary>
		public void UploadImageToTwitPic(byte[] imageData)
		{
			if (!AskForCredentials())
			{
				return;
			}

			string boundary = Guid.NewGuid().ToString();
			// Uses the upload URL from the app settings, or the built-in one when the setting is
			// absent.
			HttpWebRequest request = WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["slimGRAB.TwitPicUploadUrl"] ?? "https://twitpic.com/api/upload") as HttpWebRequest;
			request.AllowWriteStreamBuffering = true;
			request.ContentType = string.Format("multipart/form-data; boundary={0}", boundary);
			request.Method = "POST";
			request.PreAuthenticate = true;
			request.UserAgent = string.Format("slimGRAB/{0} (http://www.vendor.example/product)", VersionInfo.StaticVersion);

			string boundaryMessage = string.Format("--{0}", boundary);
			string endBoundaryMessage = string.Format("--{0}--", boundary);

			StringBuilder sb = new StringBuilder();
			Encoding iso = Encoding.GetEncoding("iso-8859-1");

			// Required: Media content.
			sb.AppendLine(boundaryMessage);
			sb.AppendLine(string.Format("Content-Disposition: form-data; name=\"media\"; filename=\"slimGRAB{0:yyMMddHHmmss}.png\"", DateTime.Now));
			sb.AppendLine("Content-Type: image/png");
			sb.AppendLine();
			sb.AppendLine(iso.GetString(imageData));

			// Required: Twitpic API username.
			sb.AppendLine(boundaryMessage);
			sb.AppendLine("Content-Disposition: form-data; name=\"username\"");
			sb.AppendLine();
			sb.AppendLine(m_userName);

			// Required: Twitpic API password.
			string clearPassword = Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(m_protectedPassword), Salt, DataProtectionScope.CurrentUser));
			sb.AppendLine(boundaryMessage);
			sb.AppendLine("Content-Disposition: form-data; name=\"password\"");
			sb.AppendLine();
			sb.AppendLine(clearPassword);
			sb.AppendLine(endBoundaryMessage);

			// Encoding back with the same encoding restores the original bytes, and ContentLength
			// must equal the number of bytes written.
			byte[] data = iso.GetBytes(sb.ToString());
			request.ContentLength = data.Length;
			using (Stream stream = request.GetRequestStream())
			{
				stream.Write(data, 0, data.Length);

				using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
				{
					using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					{
						string responseBody = reader.ReadToEnd();
						XmlDocument responseDocument = new XmlDocument();
						responseDocument.LoadXml(responseBody);

						// A success response carries a mediaurl element; otherwise an err element
						// gives msg and code attributes. A missing attribute leaves an empty
						// message or code 0, and a response with neither element shows nothing.
						XmlNode mediaUrlNode = responseDocument.DocumentElement.SelectSingleNode("mediaurl");
						if (mediaUrlNode == null)
						{
							XmlNode errNode = responseDocument.DocumentElement.SelectSingleNode("err");
							if (errNode != null)
							{
								string message = string.Empty;
								int code = 0;
								if (errNode.Attributes["msg"] != null)
								{
									message = errNode.Attributes["msg"].Value;
								}
								if (errNode.Attributes["code"] != null)
								{
									int.TryParse(errNode.Attributes["code"].Value, out code);
								}

								SlimGrabHotKeyHandlerProvider.GlobalInstance.Manager.DisplayAlert(Messages.PostErrorTitle, string.Format(Messages.PostErrorMessageFormat, code, message));
							}
						}
						else
						{
							if (this.CopyUrlToClipboard)
							{
								Clipboard.SetText(mediaUrlNode.InnerText);
							}
							if (this.OpenWebPage)
							{
								try
								{
									Uri mediaUri;
									// Only absolute http or https URLs are opened, and any failure
									// to launch them is ignored.
									if (Uri.TryCreate(mediaUrlNode.InnerText, UriKind.Absolute, out mediaUri) &&
										(mediaUri.Scheme == Uri.UriSchemeHttp || mediaUri.Scheme == Uri.UriSchemeHttps))
									{
										Process.Start(mediaUri.AbsoluteUri);
									}
								}
								catch { }
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Prefills the user name and tells the form whether a password is stored. The password is
		/// encrypted again only when the user changed it, so an untouched stored blob is kept.
		/// </summary>
		private bool AskForCredentials()
		{
			using (CredentialsForm frm = new CredentialsForm())
			{
				if (frm.ShowDialog(m_userName, !string.IsNullOrEmpty(m_protectedPassword), RememberPassword) == DialogResult.OK)
				{
					m_userName = frm.UserName;
					if (frm.PasswordChanged)
					{
						m_protectedPassword = Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(frm.Password), Salt, DataProtectionScope.CurrentUser));
					}
					this.RememberPassword = frm.RememberPassword;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Works like GrabArea.EnumerateChildArea but adds to m_mainArea through the public
		/// constructor, so these window nodes can later parse their own child windows.
		/// </summary>
		private int EnumerateWindowArea(IntPtr hWnd, IntPtr lParam)
		{
			RECT windowArea;
			if (User32.IsWindowVisible(hWnd))
			{
				if (User32.GetWindowRect(hWnd, out windowArea))
				{
					if (windowArea.right != windowArea.left ||
						windowArea.bottom != windowArea.top)
					{
						m_mainArea.ChildGrabAreas.Add(new GrabArea(m_mainArea, hWnd, new Rectangle(windowArea.left - m_mainArea.MainRectangle.Left, windowArea.top - m_mainArea.MainRectangle.Top, windowArea.right - windowArea.left, windowArea.bottom - windowArea.top)));
					}
				}
			}
			return 1; // Continue enumeration.
		}

		public bool ShowHelp(string context)
		{
			// MyProvider is null if the provider isn't a SlimGrabHotKeyHandlerProvider.
			return this.MyProvider.ShowHelp(context);
		}
	}
}
