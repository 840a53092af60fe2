using System.Collections.Generic;

internal sealed partial class MapValueReaders
{
    /// <summary>
    /// Shared across all instances; values are object, so lookups must cast.
    /// </summary>
    private static Dictionary<TypePairKey, object> entries;
}
