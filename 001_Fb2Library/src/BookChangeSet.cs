/*
 * Abstract base for a group of book edits that subclasses apply to the database, to an
 * IFictionBook and to a BookViewModel. The protected toggle helpers record an edit by cancelling a
 * matching entry in one collection or else adding it to the other, and every toggle sets
 * IsChanged.
 */
using System;
using System.Collections.Generic;
using Fb2Library.EventBroker;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using BLToolkit.Data;
using Fb2Library.Models;


internal abstract class BookChangeSet : ChangeTrackingBase
{
	#region Abstract methods

	public abstract void ApplyToDatabase(IDatabaseAccessProvider databaseAccessProvider, DbManager db);

	public abstract void ApplyToBook(IFictionBook fictionBook);

	public abstract void ApplyToViewModel(BookViewModel bookViewModel);

	#endregion
	#region Protected methods

	/// <summary>
	/// An item found in sourceList is removed from it rather than added to targetList, so two
	/// toggles leave both lists as they were; IsChanged is still set.
	/// </summary>
	protected void ToggleListMembership<T>(IList<T> targetList, IList<T> sourceList, T item)
	{
		int index = sourceList.IndexOf(item);
		if (index >= 0)
		{
			sourceList.RemoveAt(index);
		}
		else
			targetList.Add(item);
		IsChanged = true;
	}

	/// <summary>
	/// Roles swapped: presence is checked in targetList, and absence adds the item to sourceList.
	/// </summary>
	protected void ToggleListMembershipReversed<T>(IList<T> targetList, IList<T> sourceList, T item)
	{
		int index = targetList.IndexOf(item);
		if (index >= 0)
		{
			targetList.RemoveAt(index);
		}
		else
			sourceList.Add(item);
		IsChanged = true;
	}

	/// <summary>
	/// Set version of the toggle; adding an item already in targetList leaves the set unchanged.
	/// </summary>
	protected void ToggleSetMembership<T>(ISet<T> targetList, ISet<T> sourceList, T item)
	{
		if (sourceList.Contains(item))
			sourceList.Remove(item);
		else
			targetList.Add(item);
		IsChanged = true;
	}

	protected void ToggleSetMembershipReversed<T>(ISet<T> targetList, ISet<T> sourceList, T item)
	{
		if (targetList.Contains(item))
			targetList.Remove(item);
		else
			sourceList.Add(item);
		IsChanged = true;
	}

	#endregion
}
