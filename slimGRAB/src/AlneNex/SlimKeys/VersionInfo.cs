/*
 * Holds short and build-qualified version strings as compile-time constants.
 */
namespace AlneNex.SlimKeys
{
  internal static class VersionInfo
  {
    public const string StaticVersion = "1.5";
    public const string DynamicVersion = "1.5.9575";
  }
}
