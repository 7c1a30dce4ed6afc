using System;
using System.Collections.Generic;
using System.Xml;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// A source of <i>LaunchableItem</i> objects searched by the slimLAUNCH launcher.
    /// </summary>
    public interface ILaunchableItemSource : IDisposable
    {
        /// <summary>
        /// Gets a textual description of the source.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the items of the source.
        /// </summary>
        IEnumerable<LaunchableItem> Items { get; }

        /// <summary>
        /// Gets the short name of the source.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the provider that created the source.
        /// </summary>
        ILaunchableItemProvider Provider { get; }

        /// <summary>
        /// Shows the source's own dialog.
        /// </summary>
        /// <returns><c>true</c> if the changes were accepted.</returns>
        bool Edit(HotKeyManager manager);

        /// <summary>
        /// Loads the source from its own configuration element.
        /// </summary>
        bool LoadConfiguration(XmlNode parentNode);

        /// <summary>
        /// Writes the source's configuration inside an element opened by the caller.
        /// </summary>
        void SaveConfiguration(XmlWriter writer);

        /// <summary>
        /// Starts a refresh of the items.
        /// </summary>
        void StartUpdate();

        /// <summary>
        /// Freezes the items while they are in use.
        /// </summary>
        void PauseUpdate();

        /// <summary>
        /// Ends a <see cref="PauseUpdate"/>.
        /// </summary>
        void ResumeUpdate();
    }
}
