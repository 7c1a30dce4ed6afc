using System;
using System.Collections.Generic;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// A hot key handler that searches a list of <i>ILaunchableItemSource</i> objects.
    /// </summary>
    public interface ILaunchableItemSourceHandler
    {
        /// <summary>
        /// Gets the sources of the handler.
        /// </summary>
        IList<ILaunchableItemSource> Sources { get; }
    }
}
