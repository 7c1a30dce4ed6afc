namespace AlneNex.SlimKeys.SlimSize
{
    /// <summary>
    /// A point from which size and/or position may be kept when a window is resized.
    /// </summary>
    internal enum AnchorPoint
    {
        /// <summary>
        /// The left edge of the anchored window will remain constant.
        /// </summary>
        Left,

        /// <summary>
        /// The right edge of the anchored window will remain constant.
        /// </summary>
        Right,

        /// <summary>
        /// The top edge of the anchored window will remain constant.
        /// </summary>
        Top,

        /// <summary>
        /// The bottom edge of the anchored window will remain constant.
        /// </summary>
        Bottom,

        /// <summary>
        /// The center of the anchored window horizontally will remain constant.
        /// </summary>
        CenterWidth,

        /// <summary>
        /// The center of the anchored window vertically will remain constant.
        /// </summary>
        CenterHeight
    }
}
