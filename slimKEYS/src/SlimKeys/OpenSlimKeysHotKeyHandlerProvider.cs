/*
 * The built-in provider whose single handler stands for the application itself, and which also
 * stores the program's own settings. A static field limits it to one instance, and CreateInstance
 * creates one handler lazily and then reuses it. LoadConfiguration reads a Program section
 * (tracing, startup flags, language, theme colors, opacity, license) and a MainForm section
 * (window bounds, view, column widths) into properties and the manager. SaveConfiguration writes
 * the same elements back. Setup binds Windows+K on first run. Several setters have side effects:
 * StartOnLogin edits a Startup-folder shortcut, Tracing adds or removes a trace listener, and
 * HideTrayIcon refreshes the tray icon.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml;
using AlneNex.Win32.Utils;
using AlneNex.SlimKeys.Tracing;

namespace AlneNex.SlimKeys
{
	internal class OpenSlimKeysHotKeyHandlerProvider : HotKeyHandlerProvider, IHelpProvider
	{
		/// <summary>
		/// A second construction throws; the first instance becomes GlobalInstance, which
		/// HideTrayIcon and other callers rely on.
		/// </summary>
		public OpenSlimKeysHotKeyHandlerProvider(GlobalHotKeyManager manager)
			: base(manager)
		{
			if (s_globalInstance != null)
				throw new
					NotSupportedException("Only one instance of each provider should be created.");
			else
				s_globalInstance = this;
		}

		public override bool CanAddNewHotKeys { get { return false; } }

		public override void Initialize()
		{
		}

		public override string Description
		{
			get { return string.Format(Messages.ProviderDescription, Verb); }
		}

		public override int LoadPriority
		{
			get { return 1; }
		}

		public override string Verb
		{
			get { return "slimKEYS"; }
		}

		/// <summary>
		/// Creates the handler once and returns that same object on every later call; a non-null
		/// m_handler is what Loaded and Setup test.
		/// </summary>
		public override HotKeyHandler CreateInstance()
		{
			if (m_handler == null)
				m_handler = new OpenSlimKeysHotKeyHandler(this);

			return m_handler;
		}

		/// <summary>
		/// Every setting is optional. A missing element or unparsable text leaves the current value
		/// alone, except for the gradient and caption colors, which fall back to colors read
		/// earlier, so the block order matters. Always returns true.
		/// </summary>
		public override bool LoadConfiguration(XmlNode node)
		{
			Int32 nTmpInt = 0;
			Boolean bTmpBool = false;
			XmlNode nodeTmp;

			// The ".//" path searches all descendants, so the element is found even when nested
			// deeper than a direct child.
			XmlNode nodeConfig = node.SelectSingleNode(".//Program");
			if (nodeConfig != null)
			{
				//Tracing
				nodeTmp = nodeConfig.SelectSingleNode(".//Tracing");
				if (nodeTmp != null)
				{
					// Boolean.TryParse ignores case, so XmlConvert's "true" written for Tracing
					// and bool.ToString's "True" written for the other flags both read back.
					if (Boolean.TryParse(nodeTmp.InnerText, out bTmpBool))
						this.Tracing = bTmpBool;
				}

				//StartOnLogin
				nodeTmp = nodeConfig.SelectSingleNode(".//StartOnLogin");
				// Assigning StartOnLogin runs ApplyStartOnLogin, so loading this value immediately
				// creates or deletes the startup shortcut.
				if (nodeTmp != null)
				{
					if (Boolean.TryParse(nodeTmp.InnerText, out bTmpBool))
						this.StartOnLogin = bTmpBool;
				}

				//StartMinimized
				nodeTmp = nodeConfig.SelectSingleNode(".//StartMinimized");
				if (nodeTmp != null)
				{
					if (Boolean.TryParse(nodeTmp.InnerText, out bTmpBool))
						this.StartMinimized = bTmpBool;
				}

				//HideTrayIcon
				nodeTmp = nodeConfig.SelectSingleNode(".//HideTrayIcon");
				if (nodeTmp != null)
				{
					if (Boolean.TryParse(nodeTmp.InnerText, out bTmpBool))
						this.HideTrayIcon = bTmpBool;
				}

				//Language
				nodeTmp = nodeConfig.SelectSingleNode(".//Language");
				if (nodeTmp != null)
				{
					// Only a culture from the manager's supported list is applied, matched by name
					// ignoring case, so "de-de" matches "de-DE". An unknown name leaves the
					// thread's UI culture as it was.
					foreach (System.Globalization.CultureInfo ci in GlobalHotKeyManager.SupportedCultures)
					{
						if (String.Compare(nodeTmp.InnerText, ci.Name, true) == 0)
						{
							Thread.CurrentThread.CurrentUICulture = ci;
							break;
						}
					}
				}

				//PrimaryBackColor
				nodeTmp = nodeConfig.SelectSingleNode(".//PrimaryBackColor");
				if (nodeTmp != null)
				{
					// Saved values come from ToArgb. OR-ing with 0xff000000 forces full alpha, so
					// 16711680 (0x00FF0000) loads as opaque red 0xFFFF0000.
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetPrimaryBackColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//PrimaryGradientBackColor
				nodeTmp = nodeConfig.SelectSingleNode(".//PrimaryGradientBackColor");
				// With no element, the gradient becomes a darker shade of the primary back color
				// just loaded. With an element whose text fails to parse, nothing changes.
				if (nodeTmp == null)
				{
					GlobalManager.SetPrimaryGradientBackColor(System.Windows.Forms.ControlPaint.Dark(GlobalManager.PrimaryBackColor));
				}
				else
				{
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetPrimaryGradientBackColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//PrimaryForeColor
				nodeTmp = nodeConfig.SelectSingleNode(".//PrimaryForeColor");
				if (nodeTmp != null)
				{
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetPrimaryForeColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//AlternateBackColor
				nodeTmp = nodeConfig.SelectSingleNode(".//AlternateBackColor");
				if (nodeTmp != null)
				{
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetAlternateBackColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//AlternateGradientBackColor
				nodeTmp = nodeConfig.SelectSingleNode(".//AlternateGradientBackColor");
				// Same fallback as the primary gradient, derived from the alternate back color
				// read just above.
				if (nodeTmp == null)
				{
					GlobalManager.SetAlternateGradientBackColor(System.Windows.Forms.ControlPaint.Dark(GlobalManager.AlternateBackColor));
				}
				else
				{
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetAlternateGradientBackColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//AlternateForeColor
				nodeTmp = nodeConfig.SelectSingleNode(".//AlternateForeColor");
				if (nodeTmp != null)
				{
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetAlternateForeColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//ControlBackColor
				nodeTmp = nodeConfig.SelectSingleNode(".//ControlBackColor");
				if (nodeTmp != null)
				{
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetControlBackColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//ControlForeColor
				nodeTmp = nodeConfig.SelectSingleNode(".//ControlForeColor");
				if (nodeTmp != null)
				{
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetControlForeColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//CaptionBackColor
				nodeTmp = nodeConfig.SelectSingleNode(".//CaptionBackColor");
				// The caption colors fall back to the alternate colors, so this block must stay
				// after the alternate blocks.
				if (nodeTmp == null)
				{
					GlobalManager.SetCaptionBackColor(GlobalManager.AlternateBackColor);
				}
				else
				{
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetCaptionBackColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//CaptionGradientBackColor
				nodeTmp = nodeConfig.SelectSingleNode(".//CaptionGradientBackColor");
				if (nodeTmp == null)
				{
					GlobalManager.SetCaptionGradientBackColor(GlobalManager.AlternateGradientBackColor);
				}
				else
				{
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetCaptionGradientBackColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//CaptionForeColor
				nodeTmp = nodeConfig.SelectSingleNode(".//CaptionForeColor");
				if (nodeTmp == null)
				{
					GlobalManager.SetCaptionForeColor(GlobalManager.AlternateForeColor);
				}
				else
				{
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetCaptionForeColor(System.Drawing.Color.FromArgb(unchecked((Int32)0xff000000) | nTmpInt));
				}

				//WindowOpacity
				nodeTmp = nodeConfig.SelectSingleNode(".//WindowOpacity");
				if (nodeTmp != null)
				{
					// Stored as a whole percentage: 85 becomes 0.85f.
					if (Int32.TryParse(nodeTmp.InnerText, out nTmpInt))
						GlobalManager.SetWindowOpacity(nTmpInt / 100.0f);
				}

				//LicenseKey
				nodeTmp = nodeConfig.SelectSingleNode(".//LicenseKey");
				if (nodeTmp != null)
				{
					GlobalManager.LicenseKey = nodeTmp.InnerText;
				}
			}

			{
				XmlNode nodeMainForm = node.SelectSingleNode(".//MainForm");
				if (nodeMainForm != null)
				{
					// 1048575 marks a coordinate that was not read. A point or size is applied
					// only when both of its parts parsed.
					Point point = new Point(1048575, 1048575);
					Size size = new Size(1048575, 1048575);

					//Left
					XmlNode nodeItem = nodeMainForm.SelectSingleNode(".//Left");
					if (nodeItem != null)
					{
						if (Int32.TryParse(nodeItem.InnerText, out nTmpInt))
							point.X = nTmpInt;
					}

					//Top
					nodeItem = nodeMainForm.SelectSingleNode(".//Top");
					if (nodeItem != null)
					{
						if (Int32.TryParse(nodeItem.InnerText, out nTmpInt))
							point.Y = nTmpInt;
					}

					//Width
					nodeItem = nodeMainForm.SelectSingleNode(".//Width");
					if (nodeItem != null)
					{
						if (Int32.TryParse(nodeItem.InnerText, out nTmpInt))
							size.Width = nTmpInt;
					}

					//Height
					nodeItem = nodeMainForm.SelectSingleNode(".//Height");
					if (nodeItem != null)
					{
						if (Int32.TryParse(nodeItem.InnerText, out nTmpInt))
							size.Height = nTmpInt;
					}

					//LastView
					nodeItem = nodeMainForm.SelectSingleNode(".//LastView");
					if (nodeItem != null)
					{
						// The LastView setter resets any value outside 0..3 to 0.
						if (Int32.TryParse(nodeItem.InnerText, out nTmpInt))
							this.LastView = nTmpInt;
					}

					//HotKeyColumnWidth 
					nodeItem = nodeMainForm.SelectSingleNode(".//HotKeyColumnWidth");
					if (nodeItem != null)
					{
						// Width setters ignore values outside 0..Int16.MaxValue, keeping the
						// previous width.
						if (Int32.TryParse(nodeItem.InnerText, out nTmpInt))
							HotKeyColumnWidth = nTmpInt;
					}

					//DescriptionColumnWidth
					nodeItem = nodeMainForm.SelectSingleNode(".//DescriptionColumnWidth");
					if (nodeItem != null)
					{
						if (Int32.TryParse(nodeItem.InnerText, out nTmpInt))
							DescriptionColumnWidth = nTmpInt;
					}


					// If only Left or only Top was present, the location stays at its previous
					// value; the same holds for Width and Height.
					if (point.X != 1048575 && point.Y != 1048575)
						LastLocation = point;
					if (size.Width != 1048575 && size.Height != 1048575)
						LastSize = size;
				}
			}
			return true;
		}

		/// <summary>
		/// Writes the Program and MainForm elements as siblings at the writer's current position,
		/// using the element names LoadConfiguration searches for.
		/// </summary>
		public override void SaveConfiguration(XmlWriter writer)
		{
			writer.WriteStartElement("Program");

			writer.WriteElementString("Tracing", XmlConvert.ToString(this.Tracing));
			// When tracing is on, a timestamp line and the listener's ReadContent output are
			// appended to slimKEYS.log. The log sits in the same folder as UserConfigurationFile.
			if (m_tracing != null)
			{
				using (StreamWriter sw =
					new StreamWriter(Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.UserAppDataPath.TrimEnd(
						Path.DirectorySeparatorChar,
						Path.AltDirectorySeparatorChar)),
						"slimKEYS.log"), /*append=*/true))
				{
					sw.WriteLine(string.Format("Tracing saved at {0}", DateTime.Now));
					sw.Write(m_tracing.ReadContent());
				}
			}
			writer.WriteElementString("StartOnLogin", this.StartOnLogin.ToString());
			writer.WriteElementString("StartMinimized", this.StartMinimized.ToString());
			writer.WriteElementString("HideTrayIcon", this.HideTrayIcon.ToString());
			// The culture name written here is what the Language lookup matches on the next load.
			writer.WriteElementString("Language", System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
			writer.WriteElementString("PrimaryBackColor",
				GlobalManager.PrimaryBackColor.ToArgb().ToString());
			writer.WriteElementString("PrimaryGradientBackColor",
				GlobalManager.PrimaryGradientBackColor.ToArgb().ToString());
			writer.WriteElementString("PrimaryForeColor",
				GlobalManager.PrimaryForeColor.ToArgb().ToString());
			writer.WriteElementString("AlternateBackColor",
				GlobalManager.AlternateBackColor.ToArgb().ToString());
			writer.WriteElementString("AlternateGradientBackColor",
				GlobalManager.AlternateGradientBackColor.ToArgb().ToString());
			writer.WriteElementString("AlternateForeColor",
				GlobalManager.AlternateForeColor.ToArgb().ToString());
			writer.WriteElementString("ControlBackColor",
				GlobalManager.ControlBackColor.ToArgb().ToString());
			writer.WriteElementString("ControlForeColor",
				GlobalManager.ControlForeColor.ToArgb().ToString());
			writer.WriteElementString("CaptionBackColor",
				GlobalManager.CaptionBackColor.ToArgb().ToString());
			writer.WriteElementString("CaptionGradientBackColor",
				GlobalManager.CaptionGradientBackColor.ToArgb().ToString());
			writer.WriteElementString("CaptionForeColor",
				GlobalManager.CaptionForeColor.ToArgb().ToString());
			// The cast truncates, so an opacity of 0.855 is saved as 85.
			Int32 nOpacityInt = (Int32)(GlobalManager.WindowOpacity * 100);
			writer.WriteElementString("WindowOpacity",
				nOpacityInt.ToString());
			writer.WriteElementString("LicenseKey",
				GlobalManager.LicenseKey);

			writer.WriteEndElement();

			{
				writer.WriteStartElement("MainForm");
				// If nothing has set them, EmptyPoint (-10000, -10000) and Size.Empty (0, 0) are
				// written. On load they pass the 1048575 check and are applied as real values.
				writer.WriteElementString("Left", this.LastLocation.X.ToString());
				writer.WriteElementString("Top", this.LastLocation.Y.ToString());
				writer.WriteElementString("Width", this.LastSize.Width.ToString());
				writer.WriteElementString("Height", this.LastSize.Height.ToString());
				writer.WriteElementString("LastView", this.LastView.ToString());
				writer.WriteElementString("HotKeyColumnWidth", this.HotKeyColumnWidth.ToString());
				writer.WriteElementString("DescriptionColumnWidth", this.DescriptionColumnWidth.ToString());
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Returns whether help should still be shown. On first run with showHelp set, this becomes
		/// the Yes/No answer from the first-time dialog; otherwise the argument is returned
		/// unchanged.
		/// </summary>
		public override bool Setup(bool showHelp)
		{
			// Treated as first run when no handler has been created yet.
			if (m_handler == null)  //First run
			{
				//By default, windows key + k should activate this provider (for now, at least).
				StartOnLogin = true;
				StartMinimized = true;

				HotKeyHandler handler = CreateInstance();
				System.Windows.Forms.Keys k = System.Windows.Forms.Keys.K,
					windowsKey = System.Windows.Forms.Keys.LWin;
				// Builds Windows key + K through the manager and assigns it to this provider's
				// handler.
				GlobalHotKey hotKey = (GlobalHotKey)base.Manager.CreateHotKey(k, windowsKey);

				base.Manager.AddHotKey(hotKey, handler);

				if (showHelp)
					showHelp = ShowFirstTimeUse();
			}
			return showHelp;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// The listener is removed only on an explicit dispose. base.Dispose sits in
				// finally, so it runs even if that removal throws.
				if (disposing)
				{
					// Removes the trace listener from Trace.Listeners and disposes it.
					Tracing = false;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Keeps slimKEYS.lnk in the user's Startup folder in step with StartOnLogin: it is created
		/// if missing when enabled and deleted when disabled. Exceptions are traced and swallowed,
		/// so the setter does not throw from here.
		/// </summary>
		private void ApplyStartOnLogin()
		{
			string shortcutPath = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.Startup),
				"slimKEYS.lnk");

			if (this.StartOnLogin)
			{
				try
				{
					if (!File.Exists(shortcutPath))
					{
						ShellShortcut shortcut = new ShellShortcut(shortcutPath);
						shortcut.Description = "slimKEYS: The Universal HotKey Manager";
						shortcut.Path = "\"" + System.Windows.Forms.Application.ExecutablePath + "\"";
						shortcut.Save();
					}
				}

				catch (Exception ex)
				{
					Trace.WriteLine("[EX] OpenSlimKeysHotKeyHandlerProvider.ApplyStartOnLogin: (Apply)");
					Trace.WriteLine(ex.Message);
				}
			}
			else
			{
				try
				{
					if (File.Exists(shortcutPath))
						File.Delete(shortcutPath);
				}
				catch (Exception ex)
				{
					Trace.WriteLine("[EX] OpenSlimKeysHotKeyHandlerProvider.ApplyStartOnLogin: (Undo)");
					Trace.WriteLine(ex.Message);
				}
			}
		}


		/// <summary>
		/// Only a null or empty context shows the getting-started page and returns true; any other
		/// context returns false.
		/// </summary>
		public bool ShowHelp(string context)
		{
			if (string.IsNullOrEmpty(context))
				return ShowGettingStarted();

			return false;
		}

		private bool ShowGettingStarted()
		{
			using (HtmlForm form = new HtmlForm(Manager))
				form.ShowDialog(Messages.HelpGettingStartedTitle,
					Messages.HelpGettingStartedBody,
					System.Windows.Forms.DialogResult.OK);
			return true;
		}

		/// <summary>
		/// Shows the first-time dialog with No and Yes buttons and reads back the dictionary it
		/// returns. A non-empty "license" entry is stored as the license key, and failures are
		/// traced. Returns true only if "button" parses to DialogResult.Yes; a missing key or bad
		/// value falls into the catch and yields false.
		/// </summary>
		private bool ShowFirstTimeUse()
		{
			using (HtmlForm form = new HtmlForm(Manager))
			{
				Dictionary<string, string> dictProperties =
					form.ShowDialog(Messages.HelpFirstTimeTitle, Messages.HelpFirstTimeBody,
						 System.Windows.Forms.DialogResult.No, System.Windows.Forms.DialogResult.Yes);
				if (dictProperties.ContainsKey("license"))
				{
					if (!string.IsNullOrEmpty(dictProperties["license"]))
					{
						try
						{
							GlobalManager.LicenseKey = dictProperties["license"];
						}
						catch (Exception ex)
						{
							Trace.WriteLine("[EX] OpenSlimKeysHotKeyHandlerProvider.ShowFirstTimeUse: " +
								"An error occurred setting the license key.");
							Trace.WriteLine(ex.Message);
						}
					}
				}

				try
				{
					System.Windows.Forms.DialogResult choice = (System.Windows.Forms.DialogResult)Enum.Parse(
						typeof(System.Windows.Forms.DialogResult), dictProperties["button"]);
					return choice == System.Windows.Forms.DialogResult.Yes;
				}
				catch
				{
					//Nothing
				}
			}
			return false;
		}


		/// <summary>
		/// Goes through CreateInstance, so reading this property creates the handler if it does not
		/// exist yet.
		/// </summary>
		internal OpenSlimKeysHotKeyHandler GlobalHandler
		{
			get { return this.CreateInstance() as OpenSlimKeysHotKeyHandler; }
		}

		internal static OpenSlimKeysHotKeyHandlerProvider GlobalInstance
		{
			get { return s_globalInstance; }
		}

		internal GlobalHotKeyManager GlobalManager
		{
			get { return this.Manager as GlobalHotKeyManager; }
		}

		/// <summary>
		/// Sits beside the executable. UserConfigurationFile instead sits in the parent of
		/// Application.UserAppDataPath.
		/// </summary>
		internal static string CommonConfigurationFile
		{
			get
			{
				return Path.GetDirectoryName(
					System.Windows.Forms.Application.ExecutablePath) +
					Path.DirectorySeparatorChar + "slimKEYS.config";
			}
		}

		internal static string UserConfigurationFile
		{
			get
			{
				// Trailing separators are trimmed first because GetDirectoryName("C:\a\b\")
				// returns "C:\a\b", whereas "C:\a\b" gives the parent "C:\a".
				string strPath =
					Path.GetDirectoryName(
						System.Windows.Forms.Application.UserAppDataPath.TrimEnd(
						Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
				return strPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
					+ Path.DirectorySeparatorChar
					+ "slimKEYS.config";
			}
		}

		internal static string PlugInFolder
		{
			get
			{
				return Path.Combine(
					Path.GetDirectoryName(
					System.Windows.Forms.Application.ExecutablePath),
					"plugins");
			}
		}

		internal int DescriptionColumnWidth
		{
			get { return m_descriptionColumnWidth; }
			set
			{
				// Out-of-range widths are ignored rather than clamped.
				if (value >= 0 && value <= Int16.MaxValue)
					m_descriptionColumnWidth = value;
			}
		}

		internal bool HideTrayIcon
		{
			get { return m_hideTrayIcon; }
			set
			{
				m_hideTrayIcon = value;

				// CreateInstance ensures m_handler exists before the comparison. The search stops
				// at the first hot key holding the handler, and the icon is displayed only if that
				// key is both active and registered.
				Boolean bDisplay = false;
				GlobalInstance.CreateInstance();

				foreach (GlobalHotKey hotKey in this.GlobalManager.HotKeys)
				{
					if (hotKey.Handlers.Contains(this.m_handler))
					{
						if (hotKey.Active && hotKey.Registered)
							bDisplay = true;
						break;
					}
				}
				this.GlobalManager.MessageForm.UpdateTrayIcon(bDisplay);
			}
		}

		internal int HotKeyColumnWidth
		{
			get { return m_hotKeyColumnWidth; }
			set
			{
				if (value >= 0 && value <= Int16.MaxValue)
					m_hotKeyColumnWidth = value;
			}
		}

		internal Point LastLocation
		{
			get { return this.m_lastLocation; }
			set { this.m_lastLocation = value; }
		}

		internal Size LastSize
		{
			get { return m_lastSize; }
			set { m_lastSize = value; }
		}

		internal int LastView
		{
			get { return m_lastView; }
			set
			{
				// For example, 5 or -1 is stored as 0.
				if (value < 0 || value > 3) value = 0;
				m_lastView = value;
			}
		}

		internal bool Loaded
		{
			get { return m_handler != null; }
		}

		internal int ProviderColumnWidth
		{
			get { return m_providerColumnWidth; }
			set
			{
				if (value >= 0 && value <= Int16.MaxValue)
					m_providerColumnWidth = value;
			}
		}

		internal bool StartMinimized
		{
			get { return m_startMinimized; }
			set { m_startMinimized = value; }
		}

		internal bool StartOnLogin
		{
			get { return m_startOnLogin; }
			set
			{
				// Runs on every assignment, including during configuration load and first-run
				// setup.
				m_startOnLogin = value;
				this.ApplyStartOnLogin();
			}
		}

		internal bool Tracing
		{
			// Tracing is on exactly when a listener exists. Enabling twice adds no second
			// listener, and disabling both removes the listener from Trace.Listeners and disposes
			// it.
			get { return m_tracing != null; }
			set
			{
				if (value)
				{
					if (m_tracing == null)
					{
						m_tracing = new SlimKeysTraceListener();
						Trace.Listeners.Add(m_tracing);
					}
				}
				else
				{
					if (m_tracing != null)
					{
						Trace.Listeners.Remove(m_tracing);
						m_tracing.Dispose();
						m_tracing = null;
					}
				}
			}
		}


		/// <summary>
		/// Initial LastLocation before a location is loaded or set.
		/// </summary>
		public static readonly Point EmptyPoint = new Point(-10000, -10000);

		/// <summary>
		/// Assigned by the constructor and checked there to reject a second instance.
		/// </summary>
		private static OpenSlimKeysHotKeyHandlerProvider s_globalInstance = null;

		private OpenSlimKeysHotKeyHandler m_handler = null;
		private bool m_startMinimized = false;
		private bool m_startOnLogin = false;
		private bool m_hideTrayIcon = false;

		private Point m_lastLocation = EmptyPoint;
		private Size m_lastSize = Size.Empty;
		/// <summary>
		/// Defaults used until configuration or the UI changes them; 2 lies inside LastView's
		/// accepted 0..3 range.
		/// </summary>
		private int m_lastView = 2;
		private int m_hotKeyColumnWidth = 150;
		private int m_providerColumnWidth = 120;
		private int m_descriptionColumnWidth = 300;

		private SlimKeysTraceListener m_tracing = null;
	}
}
