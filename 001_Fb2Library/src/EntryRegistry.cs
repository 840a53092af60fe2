using System.Collections.Generic;
using System.Windows;

internal sealed partial class EntryRegistry
{
    /// <summary>
    /// Static, so all callers share one table; concurrent writes need locking.
    /// </summary>
    private static Dictionary<TypePairKey, LookupValue> entries;
}
