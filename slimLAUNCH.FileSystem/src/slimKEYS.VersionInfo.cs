/*
 * Holds the version strings as compile-time constants; DynamicVersion extends StaticVersion with a
 * third part.
 */
namespace AlneNex.SlimKeys
{
    internal static class VersionInfo
    {
        public const string StaticVersion = "1.5";
        public const string DynamicVersion = "1.5.9575";
    }
}
