/*
 * Holds two version strings as compile-time constants for the program.
 */
namespace AlneNex.SlimKeys
{
    static class VersionInfo
    {

        public const string StaticVersion = "1.5";
        /// <summary>
        /// Begins with StaticVersion's text and adds a third number.
        /// </summary>
        public const string DynamicVersion = "1.5.9575";
    }
}
