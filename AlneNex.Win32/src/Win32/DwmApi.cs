/*
 * Declares the desktop window manager calls that test whether composition is on and blur the area
 * behind a window.
 */
using System;
using System.Runtime.InteropServices;

namespace AlneNex.Win32
{
    /// <summary>
    /// The blur functions of dwmapi.dll (Windows Vista and later).
    /// </summary>
    public static class DwmApi
    {
        private const string Library = "dwmapi.dll";

        public const uint DWM_BB_ENABLE = 0x1;
        public const uint DWM_BB_BLURREGION = 0x2;

        [StructLayout(LayoutKind.Sequential)]
        public struct DWM_BLURBEHIND
        {
            public uint dwFlags;
            /// <summary>
            /// These bool fields marshal as four-byte Win32 BOOL values, matching the native
            /// layout.
            /// </summary>
            public bool fEnable;
            public IntPtr hRgnBlur;
            public bool fTransitionOnMaximized;
        }

        /// <summary>
        /// Both functions return an HRESULT, where a negative value means failure.
        /// </summary>
        [DllImport(Library)]
        public static extern int DwmIsCompositionEnabled(out bool pfEnabled);

        [DllImport(Library)]
        public static extern int DwmEnableBlurBehindWindow(IntPtr hWnd, ref DWM_BLURBEHIND pBlurBehind);
    }
}
