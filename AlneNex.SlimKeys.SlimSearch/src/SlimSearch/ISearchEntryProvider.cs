using System;
using System.Collections.Generic;

namespace AlneNex.SlimKeys.SlimSearch
{
  /// <summary>
  /// A plug-in source of shortcut types and ready-made shortcuts. CreateInstance is expected to
  /// accept the types listed in SearchEntryTypes.
  /// </summary>
  public interface ISearchEntryProvider
  {
    /// <summary>
    ///    Creates a SearchEntry of the specified type.
    /// </summary>
    /// 
    /// <param name="searchEntryType">
    ///    The SearchEntry type.
    /// </param>
    /// 
    /// <returns>
    ///    The SearchEntry object.
    /// </returns>
    SearchEntry CreateInstance(Type searchEntryType);

    /// <summary>
    ///    Gets an enumeration of predefined SearchEntry objects.
    /// </summary>
    /// 
    /// <value>
    ///    The predefined SearchEntry objects.
    /// </value>
    IEnumerable<SearchEntry> PredefinedSearchEntries { get; }

    /// <summary>
    ///    The SearchEntry types exposed by the provider.
    /// </summary>
    /// 
    /// <value>
    ///    The search entry types.
    /// </value>
    IEnumerable<Type> SearchEntryTypes { get; }
  }
}
