using System;

namespace AlneNex.SlimKeys
{
    /// <summary>
    /// Add this optional attribute to your plugin assembly to identify it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class SlimKeysPluginAttribute : System.Attribute
    {
        public SlimKeysPluginAttribute()
        {
        }
    }
}
