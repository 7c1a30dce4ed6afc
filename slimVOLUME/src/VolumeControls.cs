/*
 * Sets out the members that each volume backend provides: device, mute, volume range and step, and
 * setup and teardown.
 */
namespace AlneNex.SlimKeys.SlimVolume
{
	internal abstract class VolumeControls
	{
		public abstract string DeviceName { get; }
		public abstract bool IsMute { get; set; }
		public abstract int MaximumVolume { get; }
		public abstract int Volume { get; set; }
		public abstract int VolumeResolution { get; }
		public abstract void SelectNextDevice();
		public abstract void Initialize();
		public abstract void Shutdown();
	}
}
