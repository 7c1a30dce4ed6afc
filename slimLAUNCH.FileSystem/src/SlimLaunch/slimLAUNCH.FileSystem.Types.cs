/*
 * Lists where a launcher source can come from and how a started process's window is shown. Shell
 * folders are numbered by their CSIDL value, while custom kinds sit in a separate range.
 */
using System;

namespace AlneNex.SlimKeys.SlimLaunch
{
    internal enum FileSystemSourceType
    {
        [Obsolete("Conflicts with CSIDL.DESKTOP. Use CustomFolder instead.")]
        Custom = 0,
        /// <summary>
        /// Custom kinds start at 0x10000 so they stay clear of the CSIDL numbers below, where
        /// Custom's zero collided with the desktop folder.
        /// </summary>
        CustomFolder = 0x10000,
        SingleFile = 0x10001,

        // ReSharper disable InconsistentNaming
        AdminTools = 48,
        SharedAdminTools = 47,
        SharedDesktop = 25,
        SharedDocuments = 46,
        SharedFavorites = 31,
        SharedMusic = 53,
        SharedPictures = 54,
        SharedProgramGroups = 23,
        SharedStartMenu = 22,
        SharedStartUp = 24,
        SharedVideo = 55,
        Desktop = 16,
        Favorites = 6,
        Music = 13,
        Pictures = 39,
        Video = 14,
        Documents = 5,
        ProgramFiles = 38,
        CommonProgramFiles = 43,
        ProgramGroups = 2,
        StartMenu = 11,
        StartUp = 7,
        System = 37,
        Windows = 36
        // ReSharper restore InconsistentNaming
    }

    internal enum ProcessWindowStyleEx
    {
        Normal,
        Hidden,
        Minimized,
        Maximized,
        HiddenConsole
    }
}
