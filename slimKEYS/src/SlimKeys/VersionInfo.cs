/*
 * Holds two version strings as constants, one with two parts and one with three.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using System.Security.Principal;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
	internal static class VersionInfo
	{
		public const string StaticVersion = "1.5";
		public const string DynamicVersion = "1.5.9575";
	}
}
