namespace AlneNex.SlimKeys.SlimSize
{
    /// <summary>
    /// The set of measurement units.
    /// </summary>
    internal enum Units
    {
        /// <summary>
        /// Pixels - dots on the screen.
        /// </summary>
        Pixels,

        /// <summary>
        /// Percent - a portion of something out of 100.
        /// </summary>
        Percent
    }
}
