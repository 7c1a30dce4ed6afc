/*
 * Declares the COM calls that create an object from a class ID and clear a PROPVARIANT.
 */
using System;
using System.Runtime.InteropServices;

namespace AlneNex.Win32
{
    /// <summary>
    /// The COM functions of ole32.dll.
    /// </summary>
    public static class Ole32
    {
        private const string Library = "ole32.dll";

        public const uint CLSCTX_ALL = 0x17;

        /// <summary>
        /// Returns an HRESULT; on success ppv holds an interface pointer.
        /// </summary>
        [DllImport(Library)]
        public static extern int CoCreateInstance(ref Guid rclsid, IntPtr pUnkOuter, uint dwClsContext, ref Guid riid, out IntPtr ppv);

        [DllImport(Library)]
        public static extern int PropVariantClear(IntPtr pvar);
    }
}
