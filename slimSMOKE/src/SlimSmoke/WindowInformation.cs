/*
 * Declares a set of actions on visual states and a plain pairing of a window handle with its
 * screen rectangle.
 */
using System;
using System.Drawing;

namespace AlneNex.SlimKeys.SlimSmoke
{
    public enum VisualStateAction
    {
        Set,
        Unset,
        Toggle,
        Enumerate,
    }

    public struct WindowInformation
    {
        public IntPtr HWnd;
        public Rectangle ScreenRectangle;
    }
}
