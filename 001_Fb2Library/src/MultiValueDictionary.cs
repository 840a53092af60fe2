/*
 * Maps each key to a list of values and keeps one List per key in a private Dictionary. AddValue
 * and the indexer getter create a key's list on first use, while AddKey and the explicit Add fail
 * on a key that is already present. Lookups and removals either touch one key's list or scan every
 * list in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class MultiValueDictionary<TKey, TValue> : IDictionary<TKey, IList<TValue>>
{
    readonly Dictionary<TKey, IList<TValue>> dictionary;

    public MultiValueDictionary()
    {
        dictionary = new Dictionary<TKey, IList<TValue>>();
    }

    public MultiValueDictionary(IEqualityComparer<TKey> comparer)
    {
        dictionary = new Dictionary<TKey, IList<TValue>>(comparer);
    }

    /// <summary>
    /// Dictionary.Add inside CreateList throws ArgumentException if the key already exists.
    /// </summary>
    public void AddKey(TKey key)
    {
        if (key == null) throw new ArgumentNullException(StringTable.GetString(2004300737));

        CreateList(key);
    }

    /// <summary>
    /// The ContainsKey check keeps CreateList from meeting a duplicate key. Duplicate values are
    /// kept, so adding 5 twice under one key leaves two entries.
    /// </summary>
    public void AddValue(TKey key, TValue item)
    {
        if (key == null) throw new ArgumentNullException(StringTable.GetString(2004300737));
        if (item == null) throw new ArgumentNullException(StringTable.GetString(2004210170));

        if (dictionary.ContainsKey(key))
            dictionary[key].Add(item);

        else
        {
            var list = CreateList(key);
            list.Add(item);
        }
    }

    List<TValue> CreateList(TKey key)
    {
        var list = new List<TValue>();
        dictionary.Add(key, list);
        return list;
    }

    public void Clear()
    {
        dictionary.Clear();
    }

    public bool ContainsValue(TValue item)
    {
        foreach (var pair in dictionary)
            if (pair.Value.Contains(item)) return true;
        return false;
    }

    public bool ContainsKey(TKey key)
    {
        if (key == null) throw new ArgumentNullException(StringTable.GetString(2004300737));

        return dictionary.ContainsKey(key);
    }

    /// <summary>
    /// Nothing runs until the result is enumerated. Changing the dictionary's keys during that
    /// enumeration makes the Dictionary enumerator throw InvalidOperationException.
    /// </summary>
    public IEnumerable<TValue> FindValuesByKey(Predicate<TKey> predicate)
    {
        foreach (var pair in dictionary)
            if (predicate(pair.Key))
                foreach (TValue value in pair.Value)
                    yield return value;
    }

    /// <summary>
    /// Tests every value under every key, so a value stored under two keys is yielded twice.
    /// </summary>
    public IEnumerable<TValue> FindValuesByValue(Predicate<TValue> predicate)
    {
        foreach (var pair in dictionary)
            foreach (var value in pair.Value)
                if (predicate(value))
                    yield return value;
    }

    public bool Remove(TKey key)
    {
        if (key == null) throw new ArgumentNullException(StringTable.GetString(2004300737));

        return dictionary.Remove(key);
    }

    /// <summary>
    /// Removes every element equal to item, using item.Equals. An unknown key is ignored and is not
    /// created.
    /// </summary>
    public void RemoveValue(TKey key, TValue item)
    {
        if (key == null)
            throw new ArgumentNullException(StringTable.GetString(2004300737));
        if (item == null)
            throw new ArgumentNullException(StringTable.GetString(2004210170));

        if (dictionary.ContainsKey(key))
        {
            var list = (List<TValue>)dictionary[key];
            list.RemoveAll(v => item.Equals(v));
        }
    }

    /// <summary>
    /// Only the lists change, not the dictionary's entries, so the enumeration stays valid. Keys
    /// whose lists become empty stay registered.
    /// </summary>
    public void RemoveValueFromAll(TValue item)
    {
        foreach (var pair in dictionary)
            RemoveValue(pair.Key, item);
    }

    /// <summary>
    /// Builds a new flattened copy on each read, so "a"→[1,2] and "b"→[3] give [1,2,3]. Edits to
    /// the copy do not reach the dictionary.
    /// </summary>
    public IList<TValue> Values
    {
        get
        {
            var list = new List<TValue>();
            foreach (var values in dictionary.Values)
                list.AddRange(values);
            return list;
        }
    }

    public ICollection<TKey> Keys
    {
        get { return dictionary.Keys; }
    }

    /// <summary>
    /// Reading an unknown key inserts and returns an empty list instead of throwing, so a plain
    /// read can raise Count.
    /// </summary>
    public IList<TValue> this[TKey key]
    {
        get
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, new List<TValue>());
            return dictionary[key];
        }
        set { dictionary[key] = value; }
    }

    /// <summary>
    /// Counts keys, not values: after AddValue("a", 1) and AddValue("a", 2) this is 1, while Values
    /// holds two items.
    /// </summary>
    public int Count
    {
        get { return dictionary.Count; }
    }

    void IDictionary<TKey, IList<TValue>>.Add(TKey key, IList<TValue> value)
    {
        if (key == null) throw new ArgumentNullException(StringTable.GetString(2004300737));
        if (value == null) throw new ArgumentNullException(StringTable.GetString(2004210170));

        dictionary.Add(key, value);
    }

    bool IDictionary<TKey, IList<TValue>>.TryGetValue(TKey key, out IList<TValue> value)
    {
        value = this[key];
        return true;
    }

    ICollection<IList<TValue>> IDictionary<TKey, IList<TValue>>.Values
    {
        get { return dictionary.Values; }
    }

    void ICollection<KeyValuePair<TKey, IList<TValue>>>.Add(KeyValuePair<TKey, IList<TValue>> item)
    {
        ((ICollection<KeyValuePair<TKey, IList<TValue>>>)dictionary).Add(item);
    }

    bool ICollection<KeyValuePair<TKey, IList<TValue>>>.Contains(KeyValuePair<TKey, IList<TValue>> item)
    {
        return ((ICollection<KeyValuePair<TKey, IList<TValue>>>)dictionary).Contains(item);
    }

    void ICollection<KeyValuePair<TKey, IList<TValue>>>.CopyTo(KeyValuePair<TKey, IList<TValue>>[] array, int arrayIndex)
    {
        ((ICollection<KeyValuePair<TKey, IList<TValue>>>)dictionary).CopyTo(array, arrayIndex);
    }

    bool ICollection<KeyValuePair<TKey, IList<TValue>>>.IsReadOnly
    {
        get { return ((ICollection<KeyValuePair<TKey, IList<TValue>>>)dictionary).IsReadOnly; }
    }

    bool ICollection<KeyValuePair<TKey, IList<TValue>>>.Remove(KeyValuePair<TKey, IList<TValue>> item)
    {
        return ((ICollection<KeyValuePair<TKey, IList<TValue>>>)dictionary).Remove(item);
    }

    IEnumerator<KeyValuePair<TKey, IList<TValue>>> IEnumerable<KeyValuePair<TKey, IList<TValue>>>.GetEnumerator()
    {
        return dictionary.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return dictionary.GetEnumerator();
    }
}
