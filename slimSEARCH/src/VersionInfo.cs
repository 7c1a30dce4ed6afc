/*
 * Holds the program's version strings as compile-time constants.
 */
namespace AlneNex.SlimKeys
{
	internal static class VersionInfo
	{
		public const string StaticVersion = "1.5";
		/// <summary>
		/// Starts with StaticVersion and adds one more component.
		/// </summary>
		public const string DynamicVersion = "1.5.9575";
	}
}
