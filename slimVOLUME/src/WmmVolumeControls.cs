/*
 * Drives the system volume through the Windows multimedia mixer API. Initialize opens mixer 0,
 * finds its speakers destination line, looks up that line's volume and mute controls, and keeps a
 * details struct for each, with a small unmanaged buffer. The Volume and IsMute accessors then
 * marshal one value through those buffers on each call, so Initialize must succeed first. Shutdown
 * frees both buffers and closes the handle, clearing each field so a repeated call does nothing.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using AlneNex.Win32;

namespace AlneNex.SlimKeys.SlimVolume
{
	/// <summary>
	/// Implements volume manipulation using the legacy Windows Mixer under Vista.
	/// </summary>
	class WmmVolumeControls : VolumeControls
	{
		/// <summary>
		/// A fixed label, not read from the mixer.
		/// </summary>
		public override string DeviceName
		{
			get
			{
				return "Mixer";
			}
		}

		public override bool IsMute
		{
			get
			{
				// A failed read reports unmuted rather than throwing.
				int result = WinMM.mixerGetControlDetails(m_mixerHandle, ref m_muteDetails, WinMM.MIXER_GETCONTROLDETAILSF_VALUE);
				if (result == WinMM.MMSYSERR_NOERROR)
				{
					WinMM.MIXERCONTROLDETAILS_BOOLEAN details = (WinMM.MIXERCONTROLDETAILS_BOOLEAN)Marshal.PtrToStructure(m_muteDetails.paDetails, typeof(WinMM.MIXERCONTROLDETAILS_BOOLEAN));
					return details.fValue != 0;
				}

				return false;
			}

			set
			{
				WinMM.MIXERCONTROLDETAILS_BOOLEAN newMuteValue;
				newMuteValue.fValue = value ? 1 : 0;
				// Passing false skips releasing the buffer's old contents, which matters only for
				// fields that own unmanaged memory.
				Marshal.StructureToPtr(newMuteValue, m_muteDetails.paDetails, false);

				int result = WinMM.mixerSetControlDetails(m_mixerHandle, ref m_muteDetails, WinMM.MIXER_SETCONTROLDETAILSF_VALUE);
				// A failure is only reported through Trace; the setter does not throw.
				Trace.Assert(result == WinMM.MMSYSERR_NOERROR, "Failed to toggle the mute state.");
			}
		}

		public override int MaximumVolume
		{
			get
			{
				// 0xFFFF is 65535, the top of the range that Volume reads and writes.
				return 0xFFFF;
			}
		}

		public override int Volume
		{
			get
			{
				int result = WinMM.mixerGetControlDetails(m_mixerHandle, ref m_volumeDetails, WinMM.MIXER_GETCONTROLDETAILSF_VALUE);
				if (result == WinMM.MMSYSERR_NOERROR)
				{
					WinMM.MIXERCONTROLDETAILS_UNSIGNED unsignedValue = (WinMM.MIXERCONTROLDETAILS_UNSIGNED)Marshal.PtrToStructure(m_volumeDetails.paDetails, typeof(WinMM.MIXERCONTROLDETAILS_UNSIGNED));
					// The mixer returns an unsigned value, so anything above 65535 is caught and
					// clamped below.
					int scaledVolume = (int)unsignedValue.dwValue;
					if (scaledVolume > MaximumVolume)
					{
						Trace.Fail("A volume value was higher than the reported maximum.");
						return MaximumVolume;
					}

					return scaledVolume;
				}

				// A failed read reports zero volume.
				return 0;
			}

			set
			{
				// Clamping keeps the later uint cast from wrapping: -5 becomes 0 and 70000 becomes
				// 65535.
				if (value < 0)
				{
					value = 0;
				}
				else if (value > MaximumVolume)
				{
					value = MaximumVolume;
				}

				WinMM.MIXERCONTROLDETAILS_UNSIGNED newVolume;
				newVolume.dwValue = (uint)value;
				Marshal.StructureToPtr(newVolume, m_volumeDetails.paDetails, false);

				int result = WinMM.mixerSetControlDetails(m_mixerHandle, ref m_volumeDetails, WinMM.MIXER_SETCONTROLDETAILSF_VALUE);
				Trace.Assert(result == WinMM.MMSYSERR_NOERROR, "Failed to change the volume level.");
			}
		}

		public override int VolumeResolution
		{
			get
			{
				return 1024;
			}
		}

		public override void Initialize()
		{
			// A non-zero handle means a previous call succeeded, so later calls do nothing.
			if (m_mixerHandle == IntPtr.Zero)
			{
				// Device 0 is opened with no callback and no flags.
				int result = WinMM.mixerOpen(ref m_mixerHandle,
					0,
					IntPtr.Zero,
					IntPtr.Zero,
					0);

				if (result == WinMM.MMSYSERR_NOERROR)
				{
					WinMM.MIXERLINE mixerLine = new WinMM.MIXERLINE();
					// cbStruct must hold the struct size before the call, or the API rejects it.
					mixerLine.cbStruct = (uint)Marshal.SizeOf(mixerLine);
					mixerLine.dwComponentType = WinMM.MIXERLINE_COMPONENTTYPE_DST_SPEAKERS;
					// The lookup by component type returns the speakers line, whose dwLineID
					// selects its controls below.
					result = WinMM.mixerGetLineInfo(m_mixerHandle, ref mixerLine, WinMM.MIXER_GETLINEINFOF_COMPONENTTYPE);

					// Volume controls
					if (result == WinMM.MMSYSERR_NOERROR)
					{
						WinMM.MIXERLINECONTROLS mixerLineControls = new WinMM.MIXERLINECONTROLS();
						mixerLineControls.cbStruct = (uint)Marshal.SizeOf(mixerLineControls);
						mixerLineControls.dwLineID = mixerLine.dwLineID;
						mixerLineControls.dwControlType = WinMM.MIXERCONTROL_CONTROLTYPE_VOLUME;
						// With the one-by-type flag, one control fits in a buffer sized for a
						// single MIXERCONTROL.
						mixerLineControls.cControls = 1;
						mixerLineControls.cbmxctrl = (uint)Marshal.SizeOf(typeof(WinMM.MIXERCONTROL));
						mixerLineControls.pamxctrl = Marshal.AllocHGlobal((int)mixerLineControls.cbmxctrl);
						result = WinMM.mixerGetLineControls(m_mixerHandle, ref mixerLineControls, WinMM.MIXER_GETLINECONTROLSF_ONEBYTYPE);

						if (result == WinMM.MMSYSERR_NOERROR)
						{
							// Only the control ID is kept; the rest of the struct is discarded.
							WinMM.MIXERCONTROL mixerControl = (WinMM.MIXERCONTROL)Marshal.PtrToStructure(mixerLineControls.pamxctrl, typeof(WinMM.MIXERCONTROL));
							m_volumeDetails.cbStruct = (uint)Marshal.SizeOf(m_volumeDetails);
							m_volumeDetails.hwndOwner = IntPtr.Zero;
							m_volumeDetails.dwControlID = mixerControl.dwControlID;
							m_volumeDetails.cbDetails = (uint)Marshal.SizeOf(typeof(WinMM.MIXERCONTROLDETAILS_UNSIGNED));
							// The buffer holds one unsigned value for one channel, and the
							// accessors reuse it on every call.
							m_volumeDetails.paDetails = Marshal.AllocHGlobal((int)m_volumeDetails.cbDetails);
							m_volumeDetails.cChannels = 1;
						}

						// The query buffer is freed whether or not the lookup succeeded.
						Marshal.FreeHGlobal(mixerLineControls.pamxctrl);

						// Mute controls
						mixerLineControls = new WinMM.MIXERLINECONTROLS();
						mixerLineControls.cbStruct = (uint)Marshal.SizeOf(mixerLineControls);
						mixerLineControls.dwLineID = mixerLine.dwLineID;
						mixerLineControls.dwControlType = WinMM.MIXERCONTROL_CONTROLTYPE_MUTE;
						mixerLineControls.cControls = 1;
						mixerLineControls.cbmxctrl = (uint)Marshal.SizeOf(typeof(WinMM.MIXERCONTROL));
						mixerLineControls.pamxctrl = Marshal.AllocHGlobal((int)mixerLineControls.cbmxctrl);
						// A failed volume lookup is kept in result, so the mute lookup runs only after
						// a successful one.
						if (result == WinMM.MMSYSERR_NOERROR)
						{
							result = WinMM.mixerGetLineControls(m_mixerHandle, ref mixerLineControls, WinMM.MIXER_GETLINECONTROLSF_ONEBYTYPE);
						}

						if (result == WinMM.MMSYSERR_NOERROR)
						{
							// The mute control gets a buffer of its own, holding one boolean
							// value.
							WinMM.MIXERCONTROL mixerControl = (WinMM.MIXERCONTROL)Marshal.PtrToStructure(mixerLineControls.pamxctrl, typeof(WinMM.MIXERCONTROL));
							m_muteDetails.cbStruct = (uint)Marshal.SizeOf(m_muteDetails);
							m_muteDetails.hwndOwner = IntPtr.Zero;
							m_muteDetails.dwControlID = mixerControl.dwControlID;
							m_muteDetails.cbDetails = (uint)Marshal.SizeOf(typeof(WinMM.MIXERCONTROLDETAILS_BOOLEAN));
							m_muteDetails.paDetails = Marshal.AllocHGlobal((int)m_muteDetails.cbDetails);
							m_muteDetails.cChannels = 1;
						}

						Marshal.FreeHGlobal(mixerLineControls.pamxctrl);
					}
				}

				// result holds the status of the first step that failed. On any failure the volume
				// details buffer is freed and the handle is closed and cleared so a later Initialize
				// can retry, and the caller gets an exception.
				if (result != WinMM.MMSYSERR_NOERROR)
				{
					// The volume buffer may still be zero if its lookup failed; FreeHGlobal
					// accepts zero.
					Marshal.FreeHGlobal(m_volumeDetails.paDetails);
					m_volumeDetails.paDetails = IntPtr.Zero;

					if (m_mixerHandle != IntPtr.Zero)
					{
						WinMM.mixerClose(m_mixerHandle);
						m_mixerHandle = IntPtr.Zero;
					}

					// The handle is now zero, so the next Initialize starts over from mixerOpen.
					throw new ApplicationException("Unable to initialize mixer volume controls.");
				}
			}
		}

		/// <summary>
		/// This implementation has one mixer target and does nothing here.
		/// </summary>
		public override void SelectNextDevice()
		{
		}

		public override void Shutdown()
		{
			if (m_volumeDetails.paDetails != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(m_volumeDetails.paDetails);
				m_volumeDetails.paDetails = IntPtr.Zero;
			}

			if (m_muteDetails.paDetails != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(m_muteDetails.paDetails);
				m_muteDetails.paDetails = IntPtr.Zero;
			}

			if (m_mixerHandle != IntPtr.Zero)
			{
				WinMM.mixerClose(m_mixerHandle);
				m_mixerHandle = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Zero means no mixer is open; Initialize and Shutdown test this.
		/// </summary>
		private IntPtr m_mixerHandle = IntPtr.Zero;
		/// <summary>
		/// paDetails owns memory allocated in Initialize and released in Shutdown.
		/// </summary>
		private WinMM.MIXERCONTROLDETAILS m_volumeDetails = new WinMM.MIXERCONTROLDETAILS();
		private WinMM.MIXERCONTROLDETAILS m_muteDetails = new WinMM.MIXERCONTROLDETAILS();
	}
}
