/*
 * Dims, blurs or dissolves the screen around the foreground window and draws a highlight frame
 * around that window. A WinForms timer runs while any effect is on and polls the foreground
 * window. UpdateActiveWindow feeds the window's handle and rectangle into the ActiveWindow and
 * ActiveWindowRect setters. Their change handlers restack the smoke and blur windows, redraw the
 * highlight and dissolve other windows. Each setting property calls its handler when set, so
 * loading configuration or turning an effect on updates the overlay windows at once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using AlneNex.Win32;

namespace AlneNex.SlimKeys.SlimSmoke
{
	/// <summary>
	/// Owns the three overlay windows and the effect settings, and serves both as the factory for
	/// SlimSmokeHandler and as the help provider.
	/// </summary>
	public class SlimSmokeProvider : HotKeyHandlerProvider, IHelpProvider
	{
		public SlimSmokeProvider(HotKeyManager manager)
			: base(manager)
		{
			// Only one instance may exist; GlobalInstance is assigned here and nowhere else.
			System.Diagnostics.Trace.Assert(GlobalInstance == null);
			GlobalInstance = this;

			m_smokeWindow = new SlimSmokeWindow();
            // The blur window is created only where BlurWindow.Supported holds, so every later use
            // checks m_blurWindow for null.
            if (BlurWindow.Supported)
            {
                m_blurWindow = new BlurWindow();
            }
			m_highlightWindow = new HighlightWindow();
			// Opacity settings are percentages turned into 0..1 fractions, so the default 70 gives
			// 0.7.
			m_smokeWindow.BackColor = SmokeColor;
			m_smokeWindow.Opacity = (double)SmokeOpacity / 100d;
			m_highlightWindow.BackColor = HighlightColor;
			m_highlightWindow.Opacity = (double)HighlightOpacity / 100d;
			m_timer.Interval = UpdateInterval;
            m_timer.Tick += new EventHandler(UpdateTimer_Tick);
		}

		public static SlimSmokeProvider GlobalInstance { get; private set; }
		/// <summary>
		/// Assigning the same handle again does nothing; UpdateActiveWindow clears the field first
		/// when it must force OnActiveWindowChanged to run.
		/// </summary>
		public IntPtr ActiveWindow { get { return m_activeWindow; } set { if (value != m_activeWindow) { m_activeWindow = value; OnActiveWindowChanged(); } } }
		/// <summary>
		/// Restacks the blur and smoke windows against the new active window, then re-runs the
		/// dissolve pass, which gives the new active window its cached alpha back and dims the
		/// previous one again.
		/// </summary>
		protected virtual void OnActiveWindowChanged()
		{
			if (m_blurWindow != null)
			{
				m_blurWindow.UpdateZOrder(ActiveWindow);
			}

			m_smokeWindow.UpdateZOrder(ActiveWindow);

			if (Dissolve) { DissolveWindows(); }
		}

		/// <summary>
		/// The highlight frame is redrawn only when the rectangle really differs, that is when the
		/// foreground window moves, resizes or changes.
		/// </summary>
		public Rectangle ActiveWindowRect { get { return m_activeWindowRect; } set { if (value != m_activeWindowRect) { m_activeWindowRect = value; OnActiveWindowRectChanged(); } } }
		protected virtual void OnActiveWindowRectChanged()
		{
			m_highlightWindow.UpdateWindow(Highlight, ActiveWindowRect, HighlightOuterWidth, HighlightInnerWidth);
		}

		public bool Blur { get { return m_blur; } set { if (value != m_blur) { m_blur = value; OnBlurChanged(); } } }
		protected virtual void OnBlurChanged()
		{
			// Dissolve counts too, so turning blur off does not stop the timer while dissolve is
			// still on.
			m_timer.Enabled = Smoke || Blur || Highlight || Dissolve;
			// The forced refresh restacks against the current foreground window before the blur
			// window is shown or hidden.
			UpdateActiveWindow(true);

			if (m_blurWindow != null)
			{
				if (Blur)
					m_blurWindow.Show();
				else
					m_blurWindow.Hide();
			}
		}

		/// <summary>
		/// There is no change check, so every assignment forces a refresh.
		/// </summary>
		public bool ClearAllProcessWindows { get { return m_clearAllProcessWindows; } set { m_clearAllProcessWindows = value; OnClearAllProcessWindowsChanged(); } }
		void OnClearAllProcessWindowsChanged()
		{
			// With the flag set, UpdateActiveWindow swaps the foreground handle for the lowest
			// visible window of the same process.
			UpdateActiveWindow(true);
		}

		public override string Description { get { return Messages.ProviderDescription; } }

		public bool Dissolve { get { return m_dissolve; } set { m_dissolve = value; OnDissolveChanged(); } }
		protected virtual void OnDissolveChanged()
		{
			// The timer runs while any effect is on.
			m_timer.Enabled = Smoke || Blur || Highlight || Dissolve;
			// The forced refresh runs OnActiveWindowChanged, which dissolves other windows while
			// Dissolve is on; turning it off restores the cached windows instead.
			UpdateActiveWindow(true);
			if (!Dissolve) { UndissolveWindows(); }
		}

		public bool Highlight { get { return m_highlight; } set { if (value != m_highlight) { m_highlight = value; OnHighlightChanged(); } } }
		protected virtual void OnHighlightChanged()
		{
			m_timer.Enabled = Smoke || Blur || Highlight || Dissolve;
			// The opacity is pushed here because OnHighlightOpacityChanged skips it while the
			// highlight is off.
			m_highlightWindow.Opacity = (double)HighlightOpacity / 100d;
			m_highlightWindow.UpdateWindow(Highlight, ActiveWindowRect, HighlightOuterWidth, HighlightInnerWidth);
		}

		public Color HighlightColor { get { return m_highlightColor; } set { m_highlightColor = value; OnHightlightColorChanged(); } }
		protected virtual void OnHightlightColorChanged()
		{
			m_highlightWindow.BackColor = HighlightColor;
		}

		public int HighlightInnerWidth { get { return m_highlightInnerWidth; } set { m_highlightInnerWidth = value; OnHighlightInnerWidthChanged(); } }
		protected virtual void OnHighlightInnerWidthChanged()
		{
			m_highlightWindow.UpdateWindow(Highlight, ActiveWindowRect, HighlightOuterWidth, HighlightInnerWidth);
		}

		public int HighlightOpacity { get { return m_highlightOpacity; } set { m_highlightOpacity = value; OnHighlightOpacityChanged(); } }
		protected virtual void OnHighlightOpacityChanged()
		{
			// The highlight window's opacity is only pushed while the highlight is on; turning it
			// on pushes it too.
			if (Highlight)
			{
				m_highlightWindow.Opacity = (double)HighlightOpacity / 100d;
			}
		}

		public int HighlightOuterWidth { get { return m_highlightOuterWidth; } set { m_highlightOuterWidth = value; OnHighlightOuterWidthChanged(); } }
		protected virtual void OnHighlightOuterWidthChanged()
		{
			m_highlightWindow.UpdateWindow(Highlight, ActiveWindowRect, HighlightOuterWidth, HighlightInnerWidth);
		}

		static System.Drawing.Icon mg_icon = null;
		/// <summary>
		/// The icon is loaded lazily from the embedded resource. A load failure is swallowed, the
		/// getter returns null, and the load is tried again on the next get.
		/// </summary>
		public override Icon Icon { get { if (mg_icon == null) { try { mg_icon = new Icon(typeof(SlimSmokeProvider), "slimSMOKE.ico"); } catch { } } return mg_icon; } }

		public override int LoadPriority { get { return 70; } }

		public bool Smoke { get { return m_smoke; } set { if (value != m_smoke) { m_smoke = value; OnSmokeChanged(); } } }
		protected virtual void OnSmokeChanged()
		{
			m_timer.Enabled = Smoke || Blur || Highlight || Dissolve;

			if (Smoke)
				m_smokeWindow.Show();
			else
				m_smokeWindow.Hide();
			UpdateActiveWindow(true);
		}

		public Color SmokeColor { get { return m_smokeColor; } set { m_smokeColor = value; OnSmokeColorChanged(); } }
		protected virtual void OnSmokeColorChanged()
		{
			m_smokeWindow.BackColor = SmokeColor;
		}

		/// <summary>
		/// Clamped to 0..100; for example, 150 becomes 100, which gives an opacity of 1.0.
		/// </summary>
		public int SmokeOpacity { get { return m_smokeOpacity; } set { if (value < 0) { value = 0; } else if (value > 100) { value = 100; } m_smokeOpacity = value; OnSmokeOpacityChanged(); } }
		protected virtual void OnSmokeOpacityChanged()
		{
			m_smokeWindow.Opacity = (double)SmokeOpacity / 100d;
		}

		/// <summary>
		/// Clamped to 10..60000 milliseconds before it reaches the timer; the default is 200.
		/// </summary>
		public int UpdateInterval { get { return m_updateInterval; } set { if (value < 10) { value = 10; } else if (value > 60000) { value = 60000; } m_updateInterval = value; OnUpdateIntervalChanged(); } }
		protected virtual void OnUpdateIntervalChanged()
		{
			m_timer.Interval = UpdateInterval;
		}

		public override string Verb { get { return "slimSMOKE"; } }

		public override void Initialize()
		{
		}

		/// <summary>
		/// Registers Ctrl+LWin+M with a new handler and turns smoke, blur and highlight on. It
		/// shows first-use help only when asked, and the result echoes showHelp.
		/// </summary>
		public override bool Setup(bool showHelp)
		{
			SlimSmokeHandler handler = new SlimSmokeHandler(this);
			Manager.AddHotKey(Manager.CreateHotKey(Keys.M, (Keys.Control | Keys.LWin)), handler, true);

			Smoke = true;
			Blur = true;
			Highlight = true;

			if (showHelp)
			{
				ShowFirstTimeUse();
			}

			return showHelp;
		}

		public override HotKeyHandler CreateInstance()
		{
			return new SlimSmokeHandler(this);
		}

		/// <summary>
		/// Each element is optional, and a value that fails to parse is ignored, so the current
		/// setting stays.
		/// </summary>
		public override bool LoadConfiguration(System.Xml.XmlNode parentNode)
		{
			XmlNode xnode;
			xnode = parentNode.SelectSingleNode("SmokeColor"); if (xnode != null) { try { SmokeColor = SlimSmokeHandler.ColorValue(xnode.InnerText); } catch { } }
			xnode = parentNode.SelectSingleNode("SmokeOpacity"); if (xnode != null) { try { SmokeOpacity = XmlConvert.ToInt32(xnode.InnerText); } catch { } }
			xnode = parentNode.SelectSingleNode("HighlightOuterWidth"); if (xnode != null) { try { HighlightOuterWidth = XmlConvert.ToInt32(xnode.InnerText); } catch { } }
			xnode = parentNode.SelectSingleNode("HighlightInnerWidth"); if (xnode != null) { try { HighlightInnerWidth = XmlConvert.ToInt32(xnode.InnerText); } catch { } }
			xnode = parentNode.SelectSingleNode("HighlightColor"); if (xnode != null) { try { HighlightColor = SlimSmokeHandler.ColorValue(xnode.InnerText); } catch { } }
			xnode = parentNode.SelectSingleNode("HighlightOpacity"); if (xnode != null) { try { HighlightOpacity = XmlConvert.ToInt32(xnode.InnerText); } catch { } }
			xnode = parentNode.SelectSingleNode("UpdateInterval"); if (xnode != null) { try { UpdateInterval = XmlConvert.ToInt32(xnode.InnerText); } catch { } }
			xnode = parentNode.SelectSingleNode("ClearAllProcessWindows"); if (xnode != null) { try { ClearAllProcessWindows = XmlConvert.ToBoolean(xnode.InnerText); } catch { } }

			// The switches are applied after the colours, widths, opacities and interval, so their
			// change handlers use the loaded values.
			xnode = parentNode.SelectSingleNode("Smoke"); if (xnode != null) { try { Smoke = XmlConvert.ToBoolean(xnode.InnerText); } catch { } }
			xnode = parentNode.SelectSingleNode("Blur"); if (xnode != null) { try { Blur = XmlConvert.ToBoolean(xnode.InnerText); } catch { } }
			xnode = parentNode.SelectSingleNode("Highlight"); if (xnode != null) { try { Highlight = XmlConvert.ToBoolean(xnode.InnerText); } catch { } }

			return true;
		}

		/// <summary>
		/// Colours are written with SlimSmokeHandler.ColorName, and LoadConfiguration reads them
		/// back with ColorValue.
		/// </summary>
		public override void SaveConfiguration(XmlWriter writer)
		{
			writer.WriteElementString("Smoke", XmlConvert.ToString(Smoke));
			writer.WriteElementString("SmokeColor", SlimSmokeHandler.ColorName(SmokeColor));
			writer.WriteElementString("SmokeOpacity", XmlConvert.ToString(SmokeOpacity));

			writer.WriteElementString("Blur", XmlConvert.ToString(Blur));

			writer.WriteElementString("Highlight", XmlConvert.ToString(Highlight));
			writer.WriteElementString("HighlightOuterWidth", XmlConvert.ToString(HighlightOuterWidth));
			writer.WriteElementString("HighlightInnerWidth", XmlConvert.ToString(HighlightInnerWidth));
			writer.WriteElementString("HighlightOpacity", XmlConvert.ToString(HighlightOpacity));
			writer.WriteElementString("HighlightColor", SlimSmokeHandler.ColorName(HighlightColor));

			writer.WriteElementString("UpdateInterval", XmlConvert.ToString(UpdateInterval));
			writer.WriteElementString("ClearAllProcessWindows", XmlConvert.ToString(ClearAllProcessWindows));
		}

		SlimSmokeWindow m_smokeWindow = null;

		BlurWindow m_blurWindow = null;

		HighlightWindow m_highlightWindow = null;

		/// <summary>
		/// Ticks do not force, so the change handlers run only when the foreground window or its
		/// rectangle actually changed.
		/// </summary>
		void UpdateTimer_Tick(object sender, EventArgs e)
		{
			UpdateActiveWindow(false);
		}


		/// <summary>
		/// Guards against reentry: only the call that raises the count from 0 to 1 does the work,
		/// and any overlapping call returns at once. The finally block always lowers the count
		/// again.
		/// </summary>
		int m_timerUseCount = 0;
		void UpdateActiveWindow(bool forceUpdate)
		{
			try
			{
				if (Interlocked.Increment(ref this.m_timerUseCount) == 1)
				{
					IntPtr _activeWindow = User32.GetForegroundWindow();

					// When the highlight window itself is in the foreground, the rectangle is left
					// as it was.
					if (_activeWindow != m_highlightWindow.Handle)
					{
						RECT window;
						User32.GetWindowRect(_activeWindow, out window);

						ActiveWindowRect = Rectangle.FromLTRB(window.left, window.top, window.right, window.bottom);
					}

					if (ClearAllProcessWindows)
					{
						_activeWindow = FindDeepestWindow(_activeWindow);
					}

					// Zeroing the field makes the setter below see a change, so
					// OnActiveWindowChanged runs even for the same handle.
					if (forceUpdate) { m_activeWindow = IntPtr.Zero; }

					ActiveWindow = _activeWindow;
				}
			}
			finally
			{
				Interlocked.Decrement(ref this.m_timerUseCount);
			}
		}

		/// <summary>
		/// Walks the Z-order downward from the active window with GW_HWNDNEXT until no window is
		/// left. It returns the last visible window owned by the same process, or the active window
		/// itself if none is found.
		/// </summary>
		IntPtr FindDeepestWindow(IntPtr activeWindow)
		{
			uint activeProcessId = 0;
			User32.GetWindowThreadProcessId(activeWindow, out activeProcessId);

			IntPtr hWnd = activeWindow;
			do
			{
				hWnd = User32.GetWindow(hWnd, GetWindowCommands.GW_HWNDNEXT);

				if (hWnd == IntPtr.Zero) { break; }

				if (User32.IsWindowVisible(hWnd))
				{
					// make sure that this window is owned by the same process as the active window
					uint hWndProcessId = 0;
					User32.GetWindowThreadProcessId(hWnd, out hWndProcessId);

					if (hWndProcessId == activeProcessId)
					{
						activeWindow = hWnd;
					}
				}
			}
			while (true);

			return activeWindow;
		}




		Dictionary<IntPtr, byte> m_dissolvedWindows = new Dictionary<IntPtr, byte>();
		IntPtr m_activeWindow = IntPtr.Zero;
		Rectangle m_activeWindowRect = Rectangle.Empty;
		Color m_highlightColor = Color.OrangeRed;
		int m_highlightInnerWidth = 3;
		int m_highlightOpacity = 70;
		int m_highlightOuterWidth = 3;
		Color m_smokeColor = Color.Black;
		int m_smokeOpacity = 70;

		System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();

		int m_updateInterval = 200;
		bool m_blur;
		bool m_clearAllProcessWindows;
		bool m_dissolve;
		bool m_highlight;
		bool m_smoke;

		/// <summary>
		/// The active window's handle goes in as lParam so that the callback can tell it apart.
		/// </summary>
		void DissolveWindows()
		{
			// this will do most of the work - the first call will cache existing window alphas
			User32.EnumWindows(new AlneNex.Win32.Delegates.EnumWindowsProc(EnumerateWindowsToDissolve), this.ActiveWindow);
		}

		/// <summary>
		/// EnumWindows callback that returns 1 every time, so enumeration continues over all
		/// top-level windows. Only visible, non-tool windows at full alpha are set to 128 (about
		/// half) and cached; windows that are already partly transparent are left alone.
		/// </summary>
		public int EnumerateWindowsToDissolve(IntPtr hWnd, IntPtr lParam)
		{
			lock (m_dissolvedWindows)
			{
				if (hWnd == lParam)
				{
					// don't dissolve the active window
					byte alpha = 0xFF;
					// Only a window that was cached while dissolved gets its alpha back.
					if (m_dissolvedWindows.TryGetValue(hWnd, out alpha))
					{
						User32.SetLayeredWindowAttributes(hWnd, 0, alpha, LWA.LWA_ALPHA);
					}
				}
				else
				{
					if (User32.IsWindowVisible(hWnd))
					{
						byte alpha = 0xFF;
						// An uncached window has its current alpha read, while a cached one reuses
						// the stored 0xFF and so is dimmed again.
						if (!m_dissolvedWindows.TryGetValue(hWnd, out alpha))
						{
							alpha = 0xFF;
							int exstyle = User32.GetWindowLong(hWnd, GWL.GWL_EXSTYLE);

							if ((exstyle & (int)WS_EX.WS_EX_TOOLWINDOW) != 0)
							{
								return 1; // leave tool windows alone
							}
							else if ((exstyle & (int)WS_EX.WS_EX_LAYERED) == 0)
							{
								// apply the layer style to support transparency
								exstyle |= (int)WS_EX.WS_EX_LAYERED;
								// A zero result from SetWindowLong is also the old style of a window
								// without extended styles, so it is failure, and that window is
								// skipped, only when the new style did not take.
								if (User32.SetWindowLong(hWnd, GWL.GWL_EXSTYLE, exstyle) == 0 && User32.GetWindowLong(hWnd, GWL.GWL_EXSTYLE) != exstyle) { return 1; }
								// A window layered just now has no attributes to read below until
								// they are set: it is opaque.
								User32.SetLayeredWindowAttributes(hWnd, 0, 0xFF, LWA.LWA_ALPHA);
							}

							LWA flags;
							// A window whose layered alpha cannot be read is skipped.
							if (!User32.GetLayeredWindowAttributes_Alpha(hWnd, IntPtr.Zero, out alpha, out flags))
							{
								return 1;
							}
						}

						if (alpha == 0xFF)
						{
							// dissolve to 50% transparency
							User32.SetLayeredWindowAttributes(hWnd, 0, 128, LWA.LWA_ALPHA);

							// cache the original alpha so we can restore it
							if (!m_dissolvedWindows.ContainsKey(hWnd))
							{
								m_dissolvedWindows.Add(hWnd, alpha);
							}
						}
					}
				}
			}

			return 1;
		}

		/// <summary>
		/// Every cached entry holds 0xFF, so each cached window returns to full opacity. The cache
		/// is then emptied, and the next dissolve reads current alphas again.
		/// </summary>
		void UndissolveWindows()
		{
			lock (m_dissolvedWindows)
			{
				foreach (IntPtr hWnd in m_dissolvedWindows.Keys)
				{
					byte alpha = m_dissolvedWindows[hWnd];
					if (alpha == 0xFF)
					{
						User32.SetLayeredWindowAttributes(hWnd, 0, 0xFF, LWA.LWA_ALPHA);
					}
				}
				m_dissolvedWindows.Clear();
			}
		}



		#region IHelpProvider Members

		/// <summary>
		/// Only a null or empty context is handled, by showing the getting-started page; any other
		/// context returns false.
		/// </summary>
		public bool ShowHelp(string context)
		{
			if (String.IsNullOrEmpty(context))
			{
				return this.ShowGettingStarted();
			}

			return false;
		}

		#endregion

		/// <summary>
		/// Shows the getting-started page modally with one OK button and always reports it as
		/// shown.
		/// </summary>
		bool ShowGettingStarted()
		{
			using (var frm = new HtmlForm(this.Manager))
			{
				frm.ShowDialog(Messages.HelpGettingStartedTitle, Messages.HelpGettingStartedBody, new DialogResult[] { System.Windows.Forms.DialogResult.OK });
			}
			return true;
		}

		private bool ShowFirstTimeUse()
		{
			using (var frm = new HtmlForm(this.Manager))
			{
				frm.ShowDialog(Messages.HelpFirstTimeUseTitle, Messages.HelpFirstTimeUseBody, new DialogResult[] { System.Windows.Forms.DialogResult.OK });
			}
			return true;
		}

    }
}
