namespace AlneNex.SlimKeys.SlimSize
{
    /// <summary>
    /// How a window should be selected for resizing.
    /// </summary>
    internal enum WindowSelection
    {
        /// <summary>
        /// The currently selected window is the one.
        /// </summary>
        ActiveWindow,

        /// <summary>
        /// Select the window based on its title.
        /// </summary>
        WindowByCaption,

        /// <summary>
        /// Select the window based on its internal class name.
        /// </summary>
        WindowByClassName
    }
}
