/*
 * Keeps raw COM pointers to the device enumerator, the current device and its endpoint volume.
 * SelectNextDevice delegates to LoadNextEndpoint, and Dispose hands cleanup to UnloadEndpoint.
 */
using System;
using System.Runtime.InteropServices;

namespace AlneNex.SlimKeys.SlimVolume
{
    public partial class VistaVolumeControlsBridge : IDisposable
    {
        private unsafe IMMDeviceEnumerator* m_pEnumerator;
        private unsafe IMMDevice* m_pDevice;
        private uint m_uDeviceIndex;
        private unsafe IAudioEndpointVolume* m_pEndpoint;

        public int MaximumVolume
        {
            get
            {
                return 1000;
            }
        }

        public int VolumeResolution { get { return 15; } }

        public void SelectNextDevice()
        {
            LoadNextEndpoint();
        }

        /// <summary>
        /// Endpoint cleanup runs only when disposing is true; a call with false does nothing.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.UnloadEndpoint();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose, finalization is skipped.
            GC.SuppressFinalize(this);
        }
    }
}
