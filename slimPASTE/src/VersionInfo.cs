/*
 * Holds the program's version strings as compile-time constants: a short form and a longer build
 * form.
 */
namespace AlneNex.SlimKeys
{
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    internal static class VersionInfo
    {
        public const string StaticVersion = "1.5";
        public const string DynamicVersion = "1.5.9575";
    }
}
