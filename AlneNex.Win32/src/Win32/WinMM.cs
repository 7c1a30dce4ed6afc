/*
 * Declares the winmm.dll mixer entry points and the native structures they fill, for use through
 * platform invoke. In the usual order of calls, mixerOpen yields a handle, mixerGetLineInfo finds
 * a line by component type, mixerGetLineControls fetches one control of a type on that line, and
 * mixerGetControlDetails or mixerSetControlDetails read or write its value through a
 * MIXERCONTROLDETAILS that points at an unmanaged buffer of MIXERCONTROLDETAILS_UNSIGNED or
 * MIXERCONTROLDETAILS_BOOLEAN items. mixerClose releases the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace AlneNex.Win32
{
    /// <summary>
    /// The mixer functions of winmm.dll.
    /// </summary>
    public static class WinMM
    {
        /// <summary>
        /// Every DllImport below binds to this one library name.
        /// </summary>
        private const string Library = "winmm.dll";

        /// <summary>
        /// Each mixer function returns this value on success and a nonzero error code otherwise.
        /// </summary>
        public const int MMSYSERR_NOERROR = 0;
        /// <summary>
        /// These lengths are the SizeConst of the fixed string fields, so they must equal the
        /// native array sizes or every later field shifts.
        /// </summary>
        public const int MAXPNAMELEN = 32;
        public const int MIXER_SHORT_NAME_CHARS = 16;
        public const int MIXER_LONG_NAME_CHARS = 64;

        /// <summary>
        /// Zero selects the plain value query for both reading and writing control details.
        /// </summary>
        public const uint MIXER_GETCONTROLDETAILSF_VALUE = 0;
        public const uint MIXER_SETCONTROLDETAILSF_VALUE = 0;
        public const uint MIXER_GETLINEINFOF_COMPONENTTYPE = 3;
        public const uint MIXER_GETLINECONTROLSF_ONEBYTYPE = 2;
        public const uint MIXERLINE_COMPONENTTYPE_DST_SPEAKERS = 4;
        public const uint MIXERCONTROL_CONTROLTYPE_VOLUME = 0x50030001;
        public const uint MIXERCONTROL_CONTROLTYPE_MUTE = 0x20010002;

        /// <summary>
        /// With CharSet.Auto the strings marshal as wide characters, matching mixerGetLineInfo,
        /// which declares the same CharSet; the fields must keep the native order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MIXERLINE
        {
            /// <summary>
            /// Callers set cbStruct to Marshal.SizeOf of the structure before a call, and the API
            /// uses it to check the layout.
            /// </summary>
            public uint cbStruct;
            public uint dwDestination;
            public uint dwSource;
            public uint dwLineID;
            public uint fdwLine;
            /// <summary>
            /// IntPtr because the native field is pointer-sized on both 32- and 64-bit processes.
            /// </summary>
            public IntPtr dwUser;
            public uint dwComponentType;
            public uint cChannels;
            public uint cConnections;
            public uint cControls;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIXER_SHORT_NAME_CHARS)]
            public string szShortName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIXER_LONG_NAME_CHARS)]
            public string szName;
            public uint dwType;
            public uint dwDeviceID;
            public ushort wMid;
            public ushort wPid;
            public uint vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAXPNAMELEN)]
            public string szPname;
        }

        /// <summary>
        /// pamxctrl points to an unmanaged buffer of cControls MIXERCONTROL entries of cbmxctrl
        /// bytes each, which the caller allocates and frees.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MIXERLINECONTROLS
        {
            public uint cbStruct;
            public uint dwLineID;
            public uint dwControlType;
            public uint cControls;
            public uint cbmxctrl;
            public IntPtr pamxctrl;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MIXERCONTROL
        {
            public uint cbStruct;
            public uint dwControlID;
            public uint dwControlType;
            public uint fdwControl;
            public uint cMultipleItems;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIXER_SHORT_NAME_CHARS)]
            public string szShortName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIXER_LONG_NAME_CHARS)]
            public string szName;
            public int lMinimum;
            public int lMaximum;
            /// <summary>
            /// The reserved arrays fill the fixed-size native areas for bounds and metrics, so
            /// lMinimum, lMaximum and cSteps sit at their native offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] dwReservedBounds;
            public uint cSteps;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public uint[] dwReservedMetrics;
        }

        /// <summary>
        /// paDetails points to cChannels items of cbDetails bytes each, one of the two detail
        /// structures below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MIXERCONTROLDETAILS
        {
            public uint cbStruct;
            public uint dwControlID;
            public uint cChannels;
            public IntPtr hwndOwner;
            public uint cbDetails;
            public IntPtr paDetails;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MIXERCONTROLDETAILS_BOOLEAN
        {
            /// <summary>
            /// A native LONG where nonzero means the control is on.
            /// </summary>
            public int fValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MIXERCONTROLDETAILS_UNSIGNED
        {
            public uint dwValue;
        }

        /// <summary>
        /// phmx receives the opened handle, which must later be passed to mixerClose.
        /// </summary>
        [DllImport(Library)]
        public static extern int mixerOpen(ref IntPtr phmx, uint uMxId, IntPtr dwCallback, IntPtr dwInstance, uint fdwOpen);

        [DllImport(Library)]
        public static extern int mixerClose(IntPtr hmx);

        /// <summary>
        /// CharSet.Auto here must match the CharSet of MIXERLINE so both sides agree on the string
        /// width.
        /// </summary>
        [DllImport(Library, CharSet = CharSet.Auto)]
        public static extern int mixerGetLineInfo(IntPtr hmxobj, ref MIXERLINE pmxl, uint fdwInfo);

        [DllImport(Library, CharSet = CharSet.Auto)]
        public static extern int mixerGetLineControls(IntPtr hmxobj, ref MIXERLINECONTROLS pmxlc, uint fdwControls);

        /// <summary>
        /// No CharSet is needed because the details structures contain no strings.
        /// </summary>
        [DllImport(Library)]
        public static extern int mixerGetControlDetails(IntPtr hmxobj, ref MIXERCONTROLDETAILS pmxcd, uint fdwDetails);

        [DllImport(Library)]
        public static extern int mixerSetControlDetails(IntPtr hmxobj, ref MIXERCONTROLDETAILS pmxcd, uint fdwDetails);
    }
}
