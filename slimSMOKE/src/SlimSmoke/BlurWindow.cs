using System;
using AlneNex.Win32;

namespace AlneNex.SlimKeys.SlimSmoke
{
	/// <summary>
	/// The smoke layer with the desktop window manager's blur behind it (Windows Vista and later).
	/// </summary>
	public class BlurWindow : SlimSmokeWindow
	{
		/// <summary>
		/// True where dwmapi exists and composition is on; false where dwmapi is absent.
		/// </summary>
		public static bool Supported
		{
			get
			{
				try
				{
					bool enabled;
					return Environment.OSVersion.Version.Major >= 6 && DwmApi.DwmIsCompositionEnabled(out enabled) == 0 && enabled;
				}
				catch (DllNotFoundException)
				{
					return false;
				}
				catch (EntryPointNotFoundException)
				{
					return false;
				}
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			DwmApi.DWM_BLURBEHIND blurBehind = new DwmApi.DWM_BLURBEHIND();
			blurBehind.dwFlags = DwmApi.DWM_BB_ENABLE;
			blurBehind.fEnable = true;
			DwmApi.DwmEnableBlurBehindWindow(this.Handle, ref blurBehind);
		}
	}
}
