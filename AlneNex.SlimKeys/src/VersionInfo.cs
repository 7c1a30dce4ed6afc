namespace AlneNex.SlimKeys
{
    internal static class VersionInfo
    {
        public const string StaticVersion = "1.1";     // Includes a dot. e.g. "1.1" or "2.0"
        /// <summary>
        /// Here the build number extends the release number by one part.
        /// </summary>
        public const string DynamicVersion = "1.1.1"; // Typically one more dot. e.g. "1.1.1" or " 2.0.1"
    }
}
