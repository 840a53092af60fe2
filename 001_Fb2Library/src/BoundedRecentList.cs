/*
 * Keeps a most-recent-first list that is capped at a maximum size. It wraps an observable
 * collection and passes that collection's change notifications on to its own listeners. Adding an
 * item moves it to the front if it is already present. Otherwise the item is inserted at the
 * front, after the last unpinned entry is evicted when the list is full. Items that raise
 * property-change notifications are tracked through weak event listeners, so a FileName change is
 * reported as an in-place replacement. The non-generic list interface allows reads, add and
 * remove, but positional insertion and assignment throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Windows.Threading;
using Fb2Library.ObjectModel;

internal sealed class BoundedRecentList<T> : IEnumerable<T>, ICollection<T>, System.Collections.ICollection, System.Collections.IEnumerable, System.Collections.IList, System.Collections.Specialized.INotifyCollectionChanged, System.Windows.IWeakEventListener
{
	/// <summary>
	/// Backing store; every change to it is forwarded through Collection_CollectionChanged, so all
	/// mutations made here reach CollectionChanged listeners.
	/// </summary>
	private readonly System.Collections.ObjectModel.ObservableCollection<T> _collection;

	/// <summary>
	/// Capacity limit; Add evicts to stay under it, and the check before the insert keeps the count
	/// from exceeding it.
	/// </summary>
	private readonly int _maxCount;

	public BoundedRecentList(int maximumCount)
	{
		_maxCount = maximumCount;
		_collection = new System.Collections.ObjectModel.ObservableCollection<T>();
		_collection.CollectionChanged += Collection_CollectionChanged;
	}

	public BoundedRecentList(IEnumerable<T> items, int maximumCount)
	{
		_maxCount = maximumCount;
		_collection = new System.Collections.ObjectModel.ObservableCollection<T>(items);
		// Items supplied up front get the same weak property-change listener that Add registers,
		// so later FileName changes on them are reported too.
		foreach (T item in _collection)
		{
			INotifyPropertyChanged pc = item as INotifyPropertyChanged;
			if (pc != null)
			  System.ComponentModel.PropertyChangedEventManager.AddListener(pc, this, string.Empty);
		}
		_collection.CollectionChanged += Collection_CollectionChanged;
	}
	public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;
	/// <summary>
	/// Called by PropertyChangedEventManager for tracked items. A FileName change raises a Replace
	/// event at the item's current index, with the same item as both old and new value, so bound
	/// views redraw that entry. Every path returns true, which tells the manager the event was
	/// handled.
	/// </summary>
	public bool ReceiveWeakEvent(System.Type managerType, object sender, System.EventArgs e)
	{
		if (managerType == typeof(System.ComponentModel.PropertyChangedEventManager))
		{
			   string propName = ((PropertyChangedEventArgs)e).PropertyName;
			    if (propName != null)
				if (propName == "FileName")
				{
					int itemindex = _collection.IndexOf((T)sender);
					// The sender is not in the list at the moment, so there is no index to report.
					if (itemindex < 0)
						return true;
					OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Replace, sender, sender, itemindex));
				}
		}
		return true;
	}
	protected void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
	{
		var eh = CollectionChanged;
		if (eh != null)
		{
			eh(this, args);
		}
	}

	public IEnumerator<T> GetEnumerator()
	{
		foreach (T item in _collection)
		{
			yield return item;
		}
	}
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	/// <summary>
	/// With a maximum of 3 and a list [A,B,C], adding D scans from index 2 down to 1 and removes
	/// the first unpinned entry. If C is unpinned the result is [D,A,B]; if C is pinned and B is
	/// not, it is [D,A,C]. Adding B again only moves it, giving [B,A,C].
	/// </summary>
	public void Add(T item)
	{
		if(item == null)
			throw new ArgumentNullException("item");
		int itemindex = _collection.IndexOf(item);
		if(itemindex < 0)
		{
			INotifyPropertyChanged pc = item as INotifyPropertyChanged;
			if (pc != null)
				System.ComponentModel.PropertyChangedEventManager.AddListener(pc, this, string.Empty);
			if(_collection.Count >= this._maxCount)
			{
				// Index 0 is never evicted. If every entry from the end down to index 1 is pinned,
				// nothing is removed and the count check below skips the insert.
				for(int i = _collection.Count - 1; i > 0; i--)
				{
					// Entries that are not a PinnableItem count as unpinned and can be evicted.
					PinnableItem ai = _collection[i] as PinnableItem;
					if(ai == null || !ai.Pinned)
					{
						pc = ai as INotifyPropertyChanged;
						if(pc != null)
						  System.ComponentModel.PropertyChangedEventManager.RemoveListener(pc, this, string.Empty);
						_collection.RemoveAt(i);
						break;
					}
				}
			}
			if(_collection.Count < this._maxCount)
			   _collection.Insert(0, item);
		}
		else
			_collection.Move(itemindex, 0);
	}
	/// <summary>
	/// Listeners are detached from every item before the list is emptied, so cleared items no
	/// longer trigger Replace events.
	/// </summary>
	public void Clear()
	{
		foreach (T item in _collection)
		{
			INotifyPropertyChanged pc = item as INotifyPropertyChanged;
			if(pc != null)
			   System.ComponentModel.PropertyChangedEventManager.RemoveListener(pc, this, string.Empty);
		}
		_collection.Clear();
	}
	public bool Contains(T item)
	{
		return _collection.Contains(item);
	}
	public void CopyTo(T[] array, int arrayIndex)
	{
		_collection.CopyTo(array, arrayIndex);
	}
	/// <summary>
	/// The listener is detached before removal; the method returns false when the item was not
	/// present.
	/// </summary>
	public bool Remove(T item)
	{
		INotifyPropertyChanged pc = item as INotifyPropertyChanged;
		if(pc != null)
		   System.ComponentModel.PropertyChangedEventManager.RemoveListener(pc, this, string.Empty);
		return _collection.Remove(item);
	}
	public int Count
	{
		get { return _collection.Count; }
	}
	public bool IsReadOnly
	{
		get { return false; }
	}
	void System.Collections.ICollection.CopyTo(Array array, int arrayIndex)
	{
		this._collection.CopyTo((T[])array, arrayIndex);
	}
	object System.Collections.ICollection.SyncRoot
	{
		get { return null; }
	}
	bool System.Collections.ICollection.IsSynchronized
	{
		get { return false; }
	}
	/// <summary>
	/// Goes through the generic Add, so the move-to-front and eviction rules apply here too; a
	/// value that is not a T throws InvalidCastException.
	/// </summary>
	int System.Collections.IList.Add(object value)
	{
		Add((T)value);
		   return _collection.Count - 1;
	}
	bool System.Collections.IList.Contains(object value)
	{
		return Contains((T)value);
	}
	int System.Collections.IList.IndexOf(object value)
	{
		return _collection.IndexOf((T)value);
	}
	/// <summary>
	/// Positional insertion is refused, since Add alone decides the order of items.
	/// </summary>
	void System.Collections.IList.Insert(int index, object value)
	{
		throw new NotSupportedException();
	}
	void System.Collections.IList.Remove(object value)
	{
		Remove((T)value);
	}
	void System.Collections.IList.RemoveAt(int index)
	{
		throw new NotSupportedException();
	}
	object System.Collections.IList.this[int index]
	{
		get
		{
			return _collection[index];
		}
		set
		{
			throw new NotSupportedException();
		}
	}
	bool System.Collections.IList.IsFixedSize
	{
		get { return false; }
	}
	/// <summary>
	/// Passes the inner collection's events on with their original arguments, but with this list as
	/// the sender.
	/// </summary>
	private void Collection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		 this.OnCollectionChanged(e);
	}
}
