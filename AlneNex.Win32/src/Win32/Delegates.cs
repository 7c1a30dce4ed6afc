using System;

namespace AlneNex.Win32.Delegates
{
    /// <summary>
    /// Call back of EnumWindows and EnumChildWindows; return zero to stop the enumeration.
    /// </summary>
    public delegate int EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
}
