/*
 * Mirrors Win32 constants, flags and a rectangle struct for the User32 calls, so every value must
 * match the native definitions.
 */
using System;
using System.Runtime.InteropServices;

namespace AlneNex.Win32
{
    /// <summary>
    /// Flags combine with '|', so Control | Shift passes 0x6 to RegisterHotKey.
    /// </summary>
    [Flags]
    public enum Modifiers : uint
    {
        Alt = 0x1,
        Control = 0x2,
        Shift = 0x4,
        Win = 0x8
    }

    public enum WindowMessage
    {
        /// <summary>
        /// Sent to the registering window when a hot key registered with RegisterHotKey is pressed.
        /// </summary>
        WM_HOTKEY = 0x0312
    }

    public enum Messages
    {
        WM_NCHITTEST = 0x0084,
        WM_NCLBUTTONDOWN = 0x00A1,
        WM_NCLBUTTONUP = 0x00A2
    }

    /// <summary>
    /// Results of WM_NCHITTEST.
    /// </summary>
    public static class NCHITTEST
    {
        public const int HTCLIENT = 1;
        /// <summary>
        /// Returning HTCAPTION from WM_NCHITTEST makes the system treat the point as the title bar,
        /// so pressing there drags the window.
        /// </summary>
        public const int HTCAPTION = 2;
        public const int HTSYSMENU = 3;
        public const int HTLEFT = 10;
        public const int HTRIGHT = 11;
        public const int HTTOP = 12;
        public const int HTTOPLEFT = 13;
        public const int HTTOPRIGHT = 14;
        public const int HTBOTTOM = 15;
        public const int HTBOTTOMLEFT = 16;
        public const int HTBOTTOMRIGHT = 17;
        public const int HTCLOSE = 20;
        public const int HTHELP = 21;
    }

    /// <summary>
    /// Commands of ShowWindow.
    /// </summary>
    public static class ShowWindowCommands
    {
        public const int SW_HIDE = 0;
        public const int SW_SHOWNORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_MAXIMIZE = 3;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SW_SHOW = 5;
        public const int SW_MINIMIZE = 6;
        public const int SW_RESTORE = 9;
    }

    /// <summary>
    /// Sequential layout keeps the fields in the native order that GetWindowRect fills. Right and
    /// bottom lie just outside the rectangle, so the width is right minus left.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public enum GetWindowCommands : uint
    {
        GW_HWNDFIRST = 0,
        GW_HWNDLAST = 1,
        GW_HWNDNEXT = 2,
        GW_HWNDPREV = 3,
        GW_OWNER = 4,
        GW_CHILD = 5
    }

    [Flags]
    public enum LWA : uint
    {
        LWA_COLORKEY = 0x1,
        LWA_ALPHA = 0x2
    }

    public enum GWL : int
    {
        /// <summary>
        /// The negative values are indexes understood by GetWindowLong and SetWindowLong.
        /// </summary>
        GWL_STYLE = -16,
        GWL_EXSTYLE = -20
    }

    [Flags]
    public enum WS_EX : uint
    {
        WS_EX_TOPMOST = 0x8,
        WS_EX_TRANSPARENT = 0x20,
        WS_EX_TOOLWINDOW = 0x80,
        WS_EX_LAYERED = 0x80000,
        WS_EX_NOACTIVATE = 0x08000000
    }

    /// <summary>
    /// Holds the same values as WS_EX, so a value of one enum can be cast to the other.
    /// </summary>
    [Flags]
    public enum WindowExtendedStyles : uint
    {
        WS_EX_TOPMOST = 0x8,
        WS_EX_TRANSPARENT = 0x20,
        WS_EX_TOOLWINDOW = 0x80,
        WS_EX_LAYERED = 0x80000,
        WS_EX_NOACTIVATE = 0x08000000
    }

    [Flags]
    public enum SetWindowPosFlags : uint
    {
        SWP_NOSIZE = 0x1,
        SWP_NOMOVE = 0x2,
        SWP_NOZORDER = 0x4,
        SWP_NOACTIVATE = 0x10,
        SWP_SHOWWINDOW = 0x40,
        SWP_HIDEWINDOW = 0x80,
        SWP_NOOWNERZORDER = 0x200
    }

    public static class Constants
    {
        /// <summary>
        /// These are special hWndInsertAfter values for SetWindowPos; HWND_TOPMOST and
        /// HWND_NOTOPMOST move a window into or out of the topmost band.
        /// </summary>
        public static readonly IntPtr HWND_TOP = IntPtr.Zero;
        public static readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
    }
}
