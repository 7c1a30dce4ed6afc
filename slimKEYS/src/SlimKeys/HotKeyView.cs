/*
 * Four view choices: Provider and HotKey, each with a Small variant.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using AlneNex.Licensing;
using AlneNex.SlimKeys.Tracing;
using Microsoft.Win32;

namespace AlneNex.SlimKeys
{
	internal enum HotKeyView
	{
		Provider,
		HotKey,
		ProviderSmall,
		HotKeySmall,
	}
}
