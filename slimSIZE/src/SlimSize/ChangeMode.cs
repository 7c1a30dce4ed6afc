namespace AlneNex.SlimKeys.SlimSize
{
    /// <summary>
    /// An enumeration of choices describing how a window should be moved/sized.
    /// </summary>
    internal enum ChangeMode
    {
#pragma warning disable CA1027 //// Mark enums with FlagsAttribute.
        /// <summary>
        /// Keep the window exactly where it is.
        /// </summary>
        DoNotChange,

        /// <summary>
        /// Set the style to something specific.
        /// </summary>
        SetToSpecific,

        /// <summary>
        /// Move relatively, adding or subtracting a value.
        /// </summary>
        Increment,
#pragma warning restore CA1027 //// Mark enums with FlagsAttribute.
    }
}
