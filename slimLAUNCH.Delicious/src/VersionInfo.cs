/*
 * Version strings that DeliciousSource sends in its request user agent.
 */
namespace AlneNex.SlimKeys
{
	internal static class VersionInfo
	{
		public const string StaticVersion = "1.5";
		public const string DynamicVersion = "1.5.9575";
	}
}
