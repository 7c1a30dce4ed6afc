namespace AlneNex.SlimKeys.SlimSize
{
    /// <summary>
    /// Where the Z-order of a window should be changed to.
    /// </summary>
    internal enum WindowOrder
    {
        /// <summary>
        /// Do not always on top, nor always on bottom.
        /// </summary>
        Normal,

        /// <summary>
        /// Always stay aboe all other windows.
        /// </summary>
        AlwaysOnTop,

        /// <summary>
        /// Not always on top.
        /// </summary>
        NotAlwaysOnTop,

        /// <summary>
        /// Infront of other windows.
        /// </summary>
        Front,

        /// <summary>
        /// Behind other windows, but above the desktop background.
        /// </summary>
        Back
    }
}
