/*
 * Holds two constant version strings, a short one and a longer one.
 */
namespace AlneNex.SlimKeys
{
	static class VersionInfo
	{
		public const string StaticVersion = "1.5";
		public const string DynamicVersion = "1.5.9575";
	}
}
