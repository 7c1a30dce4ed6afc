namespace AlneNex.SlimKeys.SlimVolume
{
	/// <summary>
	/// Enumeration of actions that are able to be performed by hotkeys.
	/// </summary>
	public enum VolumeHotKeyAction
	{
		/// <summary>
		/// Lowers the volume.
		/// </summary>
		LowerVolume,
		/// <summary>
		/// Raises the volume.
		/// </summary>
		RaiseVolume,
		/// <summary>
		/// Mutes the volume.
		/// </summary>
		MuteVolume,
		/// <summary>
		/// Switches to the next device.
		/// </summary>
		ChangeDevice,
		/// <summary>
		/// Sets a volume level.
		/// </summary>
		SetVolume,
	}
}
