namespace AlneNex.SlimKeys
{
    /// <summary>
    /// Information about the version of this program.
    /// </summary>
    internal static class VersionInfo
    {
        /// <summary>
        /// A human-readable version number.
        /// </summary>
        public const string StaticVersion = "1.5";

        /// <summary>
        /// A version number to show the date and time of this build.
        /// </summary>
        public const string DynamicVersion = "1.5.9575";
    }
}
