/*
 * Implements the abstract volume controls by passing every property read, write and device switch
 * to one bridge object. Initialize and Shutdown do nothing.
 */
namespace AlneNex.SlimKeys.SlimVolume
{
	internal class VistaVolumeControls : VolumeControls
	{
		/// <summary>
		/// Created by the field initializer, so it exists before the constructor body runs and
		/// before any member is called.
		/// </summary>
		private VistaVolumeControlsBridge m_bridge = new VistaVolumeControlsBridge();

		#region VolumeControls Members

		public VistaVolumeControls()
		{
		}
		public override string DeviceName
		{
			get
			{
				return m_bridge.DeviceName;
			}
		}

		public override bool IsMute
		{
			get
			{
				return m_bridge.IsMute;
			}
			set
			{
				m_bridge.IsMute = value;
			}
		}

		public override int MaximumVolume
		{
			get
			{
				return m_bridge.MaximumVolume;
			}
		}

		public override int Volume
		{
			get
			{
				return m_bridge.Volume;
			}
			set
			{
				m_bridge.Volume = value;
			}
		}

		public override int VolumeResolution
		{
			get
			{
				return m_bridge.VolumeResolution;
			}
		}

		public override void Initialize()
		{
		}

		public override void SelectNextDevice()
		{
			m_bridge.SelectNextDevice();
		}

		public override void Shutdown()
		{
		}

		#endregion
	}
}
