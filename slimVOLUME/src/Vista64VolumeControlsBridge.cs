namespace AlneNex.SlimKeys.SlimVolume
{
    /// <summary>
    /// The bridge for 64-bit processes. The pointer code of VistaVolumeControlsBridge does not
    /// depend on the process bitness, so it is the same bridge.
    /// </summary>
    public class Vista64VolumeControlsBridge : VistaVolumeControlsBridge
    {
    }
}
