using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// A read-only view over a live dictionary: later changes to the dictionary show through it.
/// </summary>
internal sealed class ReadOnlyMapView<TKey, TValue> : ReadOnlyDictionary<TKey, TValue>
{
	public ReadOnlyMapView(IDictionary<TKey, TValue> dictionary)
		: base(dictionary)
	{
	}
}
