/*
 * Contract for an object that exposes a mutable collection of search-entry providers.
 */
using System.Collections.Generic;

namespace AlneNex.SlimKeys.SlimSearch
{
  public interface ISearchEntryManager
  {
    ICollection<ISearchEntryProvider> Providers { get; }
  }
}
