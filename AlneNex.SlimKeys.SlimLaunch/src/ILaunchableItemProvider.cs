using System;
using System.Drawing;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// A hot key handler provider that creates sources and items for slimLAUNCH.
    /// </summary>
    public interface ILaunchableItemProvider
    {
        /// <summary>
        /// Gets the name of the provider, as stored in the configuration.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a textual description of the provider.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the icon of the provider.
        /// </summary>
        Icon Icon { get; }

        /// <summary>
        /// Creates an empty item of the provider, or null if it has none.
        /// </summary>
        LaunchableItem CreateItem();

        /// <summary>
        /// Creates a new source of the provider.
        /// </summary>
        ILaunchableItemSource CreateSource();
    }
}
