/*
 * Creates and writes shell shortcut files. The constructor creates the shell link COM object and
 * casts it to IShellLinkW, and the write-only setters hand their values straight to it. Save then
 * writes them through IPersistFile to the path given at construction. Properties must be set
 * before Save to appear in the file.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace AlneNex.Win32.Utils
{
    /// <summary>
    /// A Windows shell link (.lnk file), written through the shell's IShellLinkW and IPersistFile.
    /// </summary>
    public class ShellShortcut
    {
        /// <summary>
        /// ComImport with this GUID makes new ShellLink() create the COM object instead of a
        /// managed instance.
        /// </summary>
        [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
        private class ShellLink
        {
        }

        /// <summary>
        /// The methods must stay in exactly this order because COM calls go by vtable slot.
        /// Reordering, inserting or removing one would call the wrong native method.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F9-0000-0000-C000-000000000046")]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, IntPtr pfd, uint fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);
            void Resolve(IntPtr hwnd, uint fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }

        private readonly string m_linkPath;
        private readonly IShellLinkW m_link;

        public ShellShortcut(string linkPath)
        {
            m_linkPath = linkPath;
            // The cast performs a QueryInterface and throws InvalidCastException if the object
            // lacks the interface.
            m_link = (IShellLinkW)new ShellLink();
        }

        public string Description
        {
            set { m_link.SetDescription(value); }
        }

        public string Path
        {
            set { m_link.SetPath(value); }
        }

        /// <summary>
        /// The true argument makes the saved file the object's current file.
        /// </summary>
        public void Save()
        {
            ((IPersistFile)m_link).Save(m_linkPath, true);
        }
    }
}
