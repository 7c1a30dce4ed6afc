/*
 * Applies one window change per hot key press. The handler finds the target window (the active
 * one, or one found by caption or class name), restores it, moves and resizes it to the rectangle
 * from GetDestination, then maximizes or minimizes it, sets a layered opacity and changes its
 * stacking order. GetDestination picks the target screen from ScreenID, computes the size through
 * NewSize and the position through Align, with anchors taken from RelativePosition and
 * InvertDestination mirroring the horizontal anchor and offset. Description summarizes the same
 * properties. Load and Save round-trip every property as a same-named element, and a missing or
 * unreadable element keeps the current value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using AlneNex.Win32;

namespace AlneNex.SlimKeys.SlimSize
{
    /// <summary>
    /// Moves, resizes, maximizes or minimizes a window, and changes its opacity and stacking
    /// order. The target is the active window, or the window found by its caption or class name.
    /// </summary>
    internal class SlimSizeHotKeyHandler : HotKeyHandler, IWindowsFormsEditor, IHelpProvider
    {
        /// <summary>
        /// A neutral handler: it changes nothing until its properties are set.
        /// </summary>
        public SlimSizeHotKeyHandler(SlimSizeHotKeyHandlerProvider provider)
            : this(provider, WindowSelection.ActiveWindow, String.Empty, Units.Pixels, false, ContentAlignment.MiddleCenter, 0, 0, -2, ChangeMode.DoNotChange, 0, ChangeMode.DoNotChange, 0, false, false, FormWindowState.Normal)
        {
        }

        /// <summary>
        /// Uses full opacity (255) and the Normal order, with both opacity and order changes turned
        /// off.
        /// </summary>
        public SlimSizeHotKeyHandler(SlimSizeHotKeyHandlerProvider provider, WindowSelection windowSelection, string windowText,
            Units units, bool moveWindow, ContentAlignment relativePosition, int xOffset, int yOffset, int screenID,
            ChangeMode widthMode, int width, ChangeMode heightMode, int height,
            bool invertDestination, bool changeWindowState, FormWindowState windowState)
            : this(provider, windowSelection, windowText, units, moveWindow, relativePosition, xOffset, yOffset, screenID,
                widthMode, width, heightMode, height, invertDestination, changeWindowState, windowState, false, 255, false, WindowOrder.Normal)
        {
        }

        public SlimSizeHotKeyHandler(SlimSizeHotKeyHandlerProvider provider, WindowSelection windowSelection, string windowText,
            Units units, bool moveWindow, ContentAlignment relativePosition, int xOffset, int yOffset, int screenID,
            ChangeMode widthMode, int width, ChangeMode heightMode, int height,
            bool invertDestination, bool changeWindowState, FormWindowState windowState,
            bool changeOpacity, int opacity, bool changeOrder, WindowOrder order)
            : base(provider)
        {
            // Every setting is stored through its property; no check limits the ranges here.
            WindowSelection = windowSelection;
            WindowText = windowText;
            Units = units;
            MoveWindow = moveWindow;
            RelativePosition = relativePosition;
            XOffset = xOffset;
            YOffset = yOffset;
            ScreenID = screenID;
            WidthMode = widthMode;
            Width = width;
            HeightMode = heightMode;
            Height = height;
            InvertDestination = invertDestination;
            ChangeWindowState = changeWindowState;
            WindowState = windowState;
            ChangeOpacity = changeOpacity;
            Opacity = opacity;
            ChangeOrder = changeOrder;
            Order = order;
        }

        /// <summary>
        /// Chooses how OnHotKeyPressed finds the target window; any value other than caption or
        /// class name uses the foreground window.
        /// </summary>
        public WindowSelection WindowSelection { get; set; }
        /// <summary>
        /// The caption or the class name of the target window.
        /// </summary>
        public string WindowText { get; set; }
        /// <summary>
        /// Whether sizes and offsets are pixels or percents of the working area.
        /// </summary>
        public Units Units { get; set; }
        /// <summary>
        /// When true, the window is placed by RelativePosition within the target working area, and
        /// the offsets are added.
        /// </summary>
        public bool MoveWindow { get; set; }
        public ContentAlignment RelativePosition { get; set; }
        /// <summary>
        /// Offsets are in Units; as a percent of the working area, 10 on a 1920-pixel-wide area
        /// gives 192.
        /// </summary>
        public int XOffset { get; set; }
        public int YOffset { get; set; }
        /// <summary>
        /// -2 keeps the window's screen, -1 takes the next screen, n takes Screen.AllScreens[n].
        /// </summary>
        public int ScreenID { get; set; }
        public ChangeMode WidthMode { get; set; }
        /// <summary>
        /// Width to set (0 = the full working area) or to add.
        /// </summary>
        public int Width { get; set; }
        public ChangeMode HeightMode { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Mirrors the horizontal axis, as for right-to-left windows.
        /// </summary>
        public bool InvertDestination { get; set; }
        public bool ChangeWindowState { get; set; }
        public FormWindowState WindowState { get; set; }
        public bool ChangeOpacity { get; set; }
        /// <summary>
        /// 0 (transparent) to 255 (opaque).
        /// </summary>
        public int Opacity { get; set; }
        public bool ChangeOrder { get; set; }
        public WindowOrder Order { get; set; }

        /// <summary>
        /// True when the window is moved, sent to another screen, or given a new width or height.
        /// It decides both the restore and the call to SetWindowPos.
        /// </summary>
        private bool ChangesGeometry
        {
            get { return MoveWindow || ScreenID != -2 || WidthMode != ChangeMode.DoNotChange || HeightMode != ChangeMode.DoNotChange; }
        }

        /// <summary>
        /// Where the window with the given bounds goes; reads only the screens and the properties.
        /// </summary>
        public Rectangle GetDestination(Rectangle window)
        {
            // Screen.FromRectangle picks the screen that contains the largest part of the window.
            Screen[] screens = Screen.AllScreens;
            Screen source = Screen.FromRectangle(window), target = source;
            // Minus one finds the source screen by its bounds and takes the next one, wrapping
            // around: with 3 screens, index 2 gives (2+1)%3 = 0. A ScreenID of minus two, or one
            // outside the array, keeps the source screen.
            if (ScreenID == -1)
                target = screens[(Array.FindIndex(screens, s => s.Bounds == source.Bounds) + 1) % screens.Length];
            else if (ScreenID >= 0 && ScreenID < screens.Length)
                target = screens[ScreenID];
            // Position and size are computed against the working area, which leaves out taskbars.
            Rectangle area = target.WorkingArea;

            int width = NewSize(WidthMode, Width, window.Width, area.Width);
            int height = NewSize(HeightMode, Height, window.Height, area.Height);

            // The horizontal anchor comes from the Left and Right flag bits; anything else is
            // centred.
            AnchorPoint horizontal = (RelativePosition & (ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft)) != 0 ? AnchorPoint.Left
                : (RelativePosition & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0 ? AnchorPoint.Right : AnchorPoint.CenterWidth;
            // The vertical anchor uses the numeric order of ContentAlignment: all Top values lie
            // below MiddleLeft (16), and all Bottom values are at or above BottomLeft (256).
            // MiddleRight (64), for example, gives CenterHeight.
            AnchorPoint vertical = RelativePosition < ContentAlignment.MiddleLeft ? AnchorPoint.Top
                : RelativePosition >= ContentAlignment.BottomLeft ? AnchorPoint.Bottom : AnchorPoint.CenterHeight;
            // Percent offsets scale the working area with integer division, e.g. minus 10 percent
            // of 1920 gives minus 192.
            int xOffset = Units == Units.Percent ? area.Width * XOffset / 100 : XOffset;
            int yOffset = Units == Units.Percent ? area.Height * YOffset / 100 : YOffset;
            // Mirroring swaps Left and Right, leaves a centred anchor as it is, and negates the
            // offset, so 20 pixels in from the left edge becomes 20 pixels in from the right edge.
            if (InvertDestination)
            {
                horizontal = horizontal == AnchorPoint.Left ? AnchorPoint.Right : horizontal == AnchorPoint.Right ? AnchorPoint.Left : horizontal;
                xOffset = -xOffset;
            }

            // Example: area (0,0,1920,1040), size 960 by 1040 and BottomRight give x = 1920-960 =
            // 960 and y = 1040-1040 = 0, before the offsets are added.
            if (MoveWindow)
                return new Rectangle(Align(area.Left, area.Width, width, horizontal) + xOffset, Align(area.Top, area.Height, height, vertical) + yOffset, width, height);
            // A screen change without MoveWindow centres the window on the target area and ignores
            // RelativePosition and the offsets.
            if (ScreenID != -2)
                return new Rectangle(Align(area.Left, area.Width, width, AnchorPoint.CenterWidth), Align(area.Top, area.Height, height, AnchorPoint.CenterHeight), width, height);
            // Not moved: resized around the anchor the alignment names, e.g. the centre for MiddleCenter.
            return new Rectangle(Align(window.Left, window.Width, width, horizontal), Align(window.Top, window.Height, height, vertical), width, height);
        }

        /// <summary>
        /// A percent sets a part of the working area, or grows by a part of the window itself;
        /// 0 sets the full working area. At least 1 pixel remains.
        /// </summary>
        private int NewSize(ChangeMode mode, int value, int current, int full)
        {
            // Examples: SetToSpecific 50 percent of 1920 gives 960; Increment 10 percent of a
            // width of 800 gives 880; Increment minus 2000 pixels on 800 gives minus 1200, which
            // is clamped to 1. SetToSpecific with a value of 0 gives the full area in either unit.
            int size = current;
            if (mode == ChangeMode.SetToSpecific)
                size = value == 0 ? full : Units == Units.Percent ? full * value / 100 : value;
            else if (mode == ChangeMode.Increment)
                size = current + (Units == Units.Percent ? current * value / 100 : value);
            return Math.Max(size, 1);
        }

        /// <summary>
        /// Start-aligned, end-aligned or centred within the span. Example: start 0, length 1920 and
        /// size 800 centred give 560; a size larger than the span gives a negative centred offset,
        /// e.g. (1000-1200)/2 = -100.
        /// </summary>
        private static int Align(int start, int length, int size, AnchorPoint anchor)
        {
            if (anchor == AnchorPoint.Left || anchor == AnchorPoint.Top)
                return start;
            if (anchor == AnchorPoint.Right || anchor == AnchorPoint.Bottom)
                return start + length - size;
            return start + (length - size) / 2;
        }

        public override void OnHotKeyPressed(object sender, HotKeyEventArgs args)
        {
            // FindWindow with a null class matches on the caption alone, and with a null caption
            // on the class alone; the zero handle means nothing was found.
            IntPtr hWnd = WindowSelection == WindowSelection.WindowByCaption ? User32.FindWindow(null, WindowText)
                : WindowSelection == WindowSelection.WindowByClassName ? User32.FindWindow(WindowText, null)
                : User32.GetForegroundWindow();
            // When no window is found, or there is no foreground window, nothing changes.
            if (hWnd == IntPtr.Zero)
                return;

            // Restoring first lets the new geometry apply to the normal window and makes
            // GetWindowRect measure the restored bounds. It also carries out a requested Normal
            // state.
            if (ChangesGeometry || (ChangeWindowState && WindowState == FormWindowState.Normal))
                User32.ShowWindow(hWnd, ShowWindowCommands.SW_RESTORE);
            if (ChangesGeometry)
            {
                RECT r;
                // GetWindowRect gives screen coordinates as left, top, right and bottom, which are
                // converted to a Rectangle for GetDestination.
                User32.GetWindowRect(hWnd, out r);
                Rectangle window = Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom);
                Rectangle d = GetDestination(window);
                // SetWindowPos is skipped when nothing changed. NOZORDER keeps the stacking, which
                // is handled below, and NOACTIVATE leaves the focus where it is.
                if (d != window)
                    User32.SetWindowPos(hWnd, IntPtr.Zero, d.X, d.Y, d.Width, d.Height, SetWindowPosFlags.SWP_NOZORDER | SetWindowPosFlags.SWP_NOACTIVATE);
            }
            // After the move, so a window is maximized on its new screen.
            if (ChangeWindowState && WindowState != FormWindowState.Normal)
                User32.ShowWindow(hWnd, WindowState == FormWindowState.Maximized ? ShowWindowCommands.SW_MAXIMIZE : ShowWindowCommands.SW_MINIMIZE);

            if (ChangeOpacity)
            {
                // SetLayeredWindowAttributes with LWA_ALPHA needs WS_EX_LAYERED, so the style is
                // added when it is missing. The byte cast keeps only the low 8 bits, so Opacity is
                // meant to stay within 0 to 255.
                int exstyle = User32.GetWindowLong(hWnd, GWL.GWL_EXSTYLE);
                if ((exstyle & (int)WS_EX.WS_EX_LAYERED) == 0)
                    User32.SetWindowLong(hWnd, GWL.GWL_EXSTYLE, exstyle | (int)WS_EX.WS_EX_LAYERED);
                User32.SetLayeredWindowAttributes(hWnd, 0, (byte)Opacity, LWA.LWA_ALPHA);
            }

            // Normal means the order is left alone even when ChangeOrder is set.
            if (ChangeOrder && Order != WindowOrder.Normal)
            {
                // Any order other than AlwaysOnTop, NotAlwaysOnTop or Front maps to HWND_BOTTOM.
                IntPtr after = Order == WindowOrder.AlwaysOnTop ? Constants.HWND_TOPMOST
                    : Order == WindowOrder.NotAlwaysOnTop ? Constants.HWND_NOTOPMOST
                    : Order == WindowOrder.Front ? Constants.HWND_TOP : Constants.HWND_BOTTOM;
                // NOMOVE and NOSIZE make the zero position and size ignored, so only the Z-order
                // changes.
                User32.SetWindowPos(hWnd, after, 0, 0, 0, 0, SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOACTIVATE);
            }
        }

        public override string Description
        {
            get
            {
                // The parts follow the order in which OnHotKeyPressed applies them, and are joined
                // with commas after the target.
                List<string> parts = new List<string>();
                // A move to another screen gets the screen appended to the position; a screen
                // change without a move uses its own format.
                if (MoveWindow)
                    parts.Add(String.Format(Messages.MoveWhereFormat, PositionText + (ScreenID != -2 ? ", " + ScreenText : String.Empty)));
                else if (ScreenID != -2)
                    parts.Add(String.Format(Messages.MoveScreenOnlyActionFormat, ScreenText));
                if (WidthMode != ChangeMode.DoNotChange || HeightMode != ChangeMode.DoNotChange)
                    parts.Add(String.Format(Messages.LeaveActionFormat, SizeText(WidthMode, Width), SizeText(HeightMode, Height)));
                if (InvertDestination)
                    parts.Add(Messages.InvertedAction);
                if (ChangeWindowState)
                    parts.Add(WindowState == FormWindowState.Maximized ? Messages.MaximizedWindowState
                        : WindowState == FormWindowState.Minimized ? Messages.MinimizedWindowState : Messages.NormalWindowState);
                if (ChangeOpacity)
                    parts.Add(String.Format(Messages.OpacityActionFormat, Opacity * 100 / 0xFF));
                if (ChangeOrder && Order != WindowOrder.Normal)
                    parts.Add(Messages.ReorderAction + " " + (Order == WindowOrder.AlwaysOnTop ? Messages.ReorderAlwaysOnTop
                        : Order == WindowOrder.NotAlwaysOnTop ? Messages.ReorderNotAlwaysOnTop
                        : Order == WindowOrder.Front ? Messages.ReorderInFront : Messages.ReorderAtBack));

                string target = WindowSelection == WindowSelection.WindowByCaption ? String.Format(Messages.WindowTitleTargetFormat, WindowText)
                    : WindowSelection == WindowSelection.WindowByClassName ? String.Format(Messages.WindowClassTargetFormat, WindowText)
                    : Messages.ActiveWindowTarget;
                // With no parts, only the target is described.
                return parts.Count == 0 ? target : target + ": " + String.Join(", ", parts.ToArray());
            }
        }

        private string PositionText
        {
            // The resource key is the alignment name plus "Position", e.g. "MiddleCenterPosition".
            get { return Messages.ResourceManager.GetString(RelativePosition.ToString() + "Position", Messages.Culture); }
        }

        /// <summary>
        /// The target screen, counted from the screen under the mouse.
        /// </summary>
        private string ScreenText
        {
            // Counted from the screen under the cursor, since there is no window to measure.
            // Example: on 2 screens with the cursor on index 0, minus one gives 2 of 2. If no
            // screen matches, the index is minus one, and the next screen is reported as 1.
            get
            {
                Screen[] screens = Screen.AllScreens;
                Screen current = Screen.FromPoint(Cursor.Position);
                int index = Array.FindIndex(screens, s => s.Bounds == current.Bounds);
                if (ScreenID == -1)
                    return String.Format(Messages.NextScreen, (index + 1) % screens.Length + 1, screens.Length);
                // Shown 1-based, e.g. ScreenID 0 is described as screen 1.
                if (ScreenID >= 0)
                    return String.Format(Messages.ScreenNumberFormat, ScreenID + 1);
                return String.Format(Messages.SameScreen, index + 1, screens.Length);
            }
        }

        /// <summary>
        /// Examples: Increment 10 in percent gives "+10" with the percent unit, and SetToSpecific
        /// minus 50 in pixels gives "-50" and the pixel unit after a space. A plus sign is added
        /// only to positive increments.
        /// </summary>
        private string SizeText(ChangeMode mode, int value)
        {
            if (mode == ChangeMode.DoNotChange)
                return Messages.OriginalSizeAbbreviation;
            if (mode == ChangeMode.SetToSpecific && value == 0)
                return Messages.FullSizeAbbreviation;
            return (mode == ChangeMode.Increment && value > 0 ? "+" : String.Empty) + value
                + (Units == Units.Percent ? Messages.PercentUnits : " " + Messages.PixelUnits);
        }

        public override bool LoadConfiguration(XmlNode parentNode)
        {
            // Every property is read with its current value as the fallback, so a missing element
            // keeps the constructor's value.
            WindowSelection = Read(parentNode, "WindowSelection", WindowSelection);
            WindowText = Read(parentNode, "WindowText", WindowText);
            Units = Read(parentNode, "Units", Units);
            MoveWindow = Read(parentNode, "MoveWindow", MoveWindow);
            RelativePosition = Read(parentNode, "RelativePosition", RelativePosition);
            XOffset = Read(parentNode, "XOffset", XOffset);
            YOffset = Read(parentNode, "YOffset", YOffset);
            ScreenID = Read(parentNode, "ScreenID", ScreenID);
            WidthMode = Read(parentNode, "WidthMode", WidthMode);
            Width = Read(parentNode, "Width", Width);
            HeightMode = Read(parentNode, "HeightMode", HeightMode);
            Height = Read(parentNode, "Height", Height);
            InvertDestination = Read(parentNode, "InvertDestination", InvertDestination);
            ChangeWindowState = Read(parentNode, "ChangeWindowState", ChangeWindowState);
            WindowState = Read(parentNode, "WindowState", WindowState);
            ChangeOpacity = Read(parentNode, "ChangeOpacity", ChangeOpacity);
            Opacity = Read(parentNode, "Opacity", Opacity);
            ChangeOrder = Read(parentNode, "ChangeOrder", ChangeOrder);
            Order = Read(parentNode, "Order", Order);
            return base.LoadConfiguration(parentNode);
        }

        /// <summary>
        /// The element's value, or the current value when the element is missing or unreadable.
        /// </summary>
        private static T Read<T>(XmlNode parentNode, string name, T value)
        {
            // An absent element returns the fallback without any parsing.
            XmlNode node = parentNode.SelectSingleNode(name);
            if (node == null)
                return value;
            try
            {
                // Enums are parsed by name, matching the ToString used in SaveConfiguration. Bools
                // and ints go through XmlConvert, and any parse failure is caught and returns the
                // fallback.
                if (typeof(T).IsEnum)
                    return (T)Enum.Parse(typeof(T), node.InnerText);
                if (typeof(T) == typeof(bool))
                    return (T)(object)XmlConvert.ToBoolean(node.InnerText);
                if (typeof(T) == typeof(int))
                    return (T)(object)XmlConvert.ToInt32(node.InnerText);
                // Only string properties reach this line here; for any other type the cast throws,
                // and the catch returns the fallback.
                return (T)(object)node.InnerText;
            }
            catch
            {
                return value;
            }
        }

        public override void SaveConfiguration(XmlWriter writer)
        {
            // Each element mirrors one Read call: enums are written by name, and bools and ints
            // through XmlConvert, so the values round-trip.
            writer.WriteElementString("WindowSelection", WindowSelection.ToString());
            writer.WriteElementString("WindowText", WindowText);
            writer.WriteElementString("Units", Units.ToString());
            writer.WriteElementString("MoveWindow", XmlConvert.ToString(MoveWindow));
            writer.WriteElementString("RelativePosition", RelativePosition.ToString());
            writer.WriteElementString("XOffset", XmlConvert.ToString(XOffset));
            writer.WriteElementString("YOffset", XmlConvert.ToString(YOffset));
            writer.WriteElementString("ScreenID", XmlConvert.ToString(ScreenID));
            writer.WriteElementString("WidthMode", WidthMode.ToString());
            writer.WriteElementString("Width", XmlConvert.ToString(Width));
            writer.WriteElementString("HeightMode", HeightMode.ToString());
            writer.WriteElementString("Height", XmlConvert.ToString(Height));
            writer.WriteElementString("InvertDestination", XmlConvert.ToString(InvertDestination));
            writer.WriteElementString("ChangeWindowState", XmlConvert.ToString(ChangeWindowState));
            writer.WriteElementString("WindowState", WindowState.ToString());
            writer.WriteElementString("ChangeOpacity", XmlConvert.ToString(ChangeOpacity));
            writer.WriteElementString("Opacity", XmlConvert.ToString(Opacity));
            writer.WriteElementString("ChangeOrder", XmlConvert.ToString(ChangeOrder));
            writer.WriteElementString("Order", Order.ToString());
            // The base configuration is written after the handler's own elements.
            base.SaveConfiguration(writer);
        }

        Control IWindowsFormsEditor.GetPropertyEditor()
        {
            return new SlimSizeHotKeyHandlerPropertyEditor(this);
        }

        /// <summary>
        /// The cast throws InvalidCastException for any other control; otherwise the editor writes
        /// its changes into this handler.
        /// </summary>
        void IWindowsFormsEditor.ApplyPropertyEditor(Control propertyEditor)
        {
            ((SlimSizeHotKeyHandlerPropertyEditor)propertyEditor).ApplyChanges(this);
        }

        /// <summary>
        /// Nothing to undo: the editor writes only into its own preview handler.
        /// </summary>
        void IWindowsFormsEditor.CancelPropertyEditor(Control propertyEditor)
        {
        }

        public bool ShowHelp(string context)
        {
            // Casts Provider directly, so a provider of another type throws InvalidCastException.
            return ((SlimSizeHotKeyHandlerProvider)Provider).ShowHelp(context);
        }
    }
}
