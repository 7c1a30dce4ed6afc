/*
 * Holds a short and a longer version string as compile-time constants.
 */
namespace AlneNex.SlimKeys
{
  static class VersionInfo
  {
    public const string StaticVersion = "1.5";
    public const string DynamicVersion = "1.5.9575";
  }
}
