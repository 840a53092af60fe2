using System;
using System.Collections.Generic;
using System.Windows;

internal sealed partial class EntryRegistry
{
    /// <summary>
    /// Static, so all callers share one table; concurrent writes need locking.
    /// </summary>
    private static Dictionary<TypePairKey, LookupValue> entries;

    /// <summary>
    /// The converter from a column of sourceType to a property of targetType, or null when the
    /// table has no such pair (the property then keeps its value).
    /// </summary>
    internal static LookupValue GetDapperMapper(Type sourceType, Type targetType)
    {
        LookupValue value;
        return entries.TryGetValue(new TypePairKey(sourceType, targetType), out value) ? value : null;
    }
}
