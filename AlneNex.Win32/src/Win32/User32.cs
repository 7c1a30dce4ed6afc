/*
 * Declares the user32.dll calls for registering hot keys, finding and enumerating windows,
 * changing layered attributes, styles and placement, and running timers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AlneNex.Win32
{
    /// <summary>
    /// The functions of user32.dll that slimKEYS and its plug-ins call.
    /// </summary>
    public static class User32
    {
        private const string Library = "user32.dll";

        /// <summary>
        /// Strings marshal as UTF-16 so the wide-character entry point is called.
        /// </summary>
        [DllImport(Library, CharSet = CharSet.Unicode)]
        public static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// SetLastError lets callers read the failure code with Marshal.GetLastWin32Error, for
        /// instance when the combination is already registered.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, Modifiers fsModifiers, uint vk);

        [DllImport(Library, SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport(Library)]
        public static extern bool EnumWindows(Delegates.EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport(Library)]
        public static extern bool EnumChildWindows(IntPtr hWndParent, Delegates.EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport(Library)]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport(Library)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// The high bit is set while the key is down, so a negative result means pressed; the low
        /// bit reports toggle state such as Caps Lock.
        /// </summary>
        [DllImport(Library)]
        public static extern short GetKeyState(int nVirtKey);

        [DllImport(Library)]
        public static extern IntPtr GetForegroundWindow();

        [DllImport(Library)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport(Library)]
        public static extern IntPtr GetWindow(IntPtr hWnd, GetWindowCommands uCmd);

        [DllImport(Library, CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport(Library)]
        public static extern bool SetLayeredWindowAttributes(IntPtr hWnd, uint crKey, byte bAlpha, LWA dwFlags);

        /// <summary>
        /// Declaring the colour key as IntPtr lets callers pass IntPtr.Zero and read only the alpha
        /// and flags.
        /// </summary>
        [DllImport(Library, EntryPoint = "GetLayeredWindowAttributes")]
        public static extern bool GetLayeredWindowAttributes_Alpha(IntPtr hWnd, IntPtr pcrKey, out byte pbAlpha, out LWA pdwFlags);

        [DllImport(Library)]
        public static extern int GetWindowLong(IntPtr hWnd, GWL nIndex);

        [DllImport(Library)]
        public static extern int SetWindowLong(IntPtr hWnd, GWL nIndex, int dwNewLong);

        [DllImport(Library)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

        /// <summary>
        /// nCmdShow takes a value from ShowWindowCommands.
        /// </summary>
        [DllImport(Library)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport(Library)]
        public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);

        /// <summary>
        /// With a zero lpTimerFunc, the timer posts WM_TIMER to hWnd every uElapse milliseconds
        /// until KillTimer is called with the same window and ID.
        /// </summary>
        [DllImport(Library)]
        public static extern UIntPtr SetTimer(IntPtr hWnd, UIntPtr nIDEvent, uint uElapse, IntPtr lpTimerFunc);

        [DllImport(Library)]
        public static extern bool KillTimer(IntPtr hWnd, UIntPtr uIDEvent);
    }
}
