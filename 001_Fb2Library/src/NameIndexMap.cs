/*
 * Builds a lookup from each string in a list to its position, answering index and membership
 * queries without scanning the list.
 */
using System;
using System.Collections.Generic;

internal sealed class NameIndexMap
{
	private readonly Dictionary<String, Int32> _dictionary;

	#region Constructors

	public NameIndexMap(IList<String> list)
	{
		_dictionary = new Dictionary<String, Int32>();

		// For duplicate strings the later index overwrites, so [a, b, a] maps a to 2 and Count is
		// 2.
		for (Int32 i = 0; i < list.Count; i++)
			_dictionary[list[i]] = i;
	}

	#endregion

	#region Properties

	public Int32 Count
	{
		get { return _dictionary.Count; }
	}

	#endregion

	#region Methods

	public Int32 IndexOf(String key)
	{
		Int32 value;
		// A missing key yields -1.
		return _dictionary.TryGetValue(key, out value) ? value : -1;
	}

	public Boolean Contains(String key)
	{
		return _dictionary.ContainsKey(key);
	}

	#endregion
}
