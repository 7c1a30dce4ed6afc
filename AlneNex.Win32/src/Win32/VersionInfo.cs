/*
 * Holds two version strings as constants, visible only within this assembly.
 */
using System;

namespace AlneNex.Win32
{
    internal static class VersionInfo
    {
        public const string Version = "1.0";
        public const string FileVersion = "1.0.4";
    }
}
