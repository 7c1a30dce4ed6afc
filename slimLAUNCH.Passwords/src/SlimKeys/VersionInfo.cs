namespace AlneNex.SlimKeys
{
    /// <summary>
    /// Version strings for the program.
    /// </summary>
    internal static class VersionInfo
    {
        /// <summary>
        /// The static version.
        /// </summary>
        public const string StaticVersion = "1.5";

        /// <summary>
        /// The dynamic version.
        /// </summary>
        public const string DynamicVersion = "1.5.9575";
    }
}
