/*
 * Decides whether dragged items may be dropped on a collection and then inserts them there.
 * DragOver asks CanAcceptDrop and, if it agrees, shows a copy effect with the insertion adorner.
 * Drop first removes the items from their source list when the drag started in the same control,
 * which turns the drop into a move. AsList unwraps collection views to their underlying list, and
 * AsEnumerable turns single objects into one-item sequences.
 */
using Fb2Library.Controls.DragDrop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

public sealed class DragDropHelpers : Fb2Library.Controls.DragDrop.IDropTarget
{
	public void DragOver(Fb2Library.Controls.DragDrop.IDropInfo dropInfo)
	{
		if (DragDropHelpers.CanAcceptDrop(dropInfo))
		{
			dropInfo.Effects = System.Windows.DragDropEffects.Copy;
			dropInfo.DropTargetAdorner = DropAdorners.Insert;
		}
	}
	public void Drop(Fb2Library.Controls.DragDrop.IDropInfo dropInfo)
	{
		int num = dropInfo.InsertIndex;
		System.Collections.IList list = DragDropHelpers.AsList(dropInfo.TargetCollection);
		System.Collections.IEnumerable enumerable = DragDropHelpers.AsEnumerable(dropInfo.Data);
		// Same visual control: take the items out of the source list before inserting, so they are
		// moved, not duplicated.
		if (dropInfo.DragInfo.VisualSource == dropInfo.VisualTarget)
		{
			System.Collections.IList list2 = DragDropHelpers.AsList(dropInfo.DragInfo.SourceCollection);
			foreach (object current in enumerable)
			{
				int num2 = list2.IndexOf(current);
				if (num2 != -1)
				{
					list2.RemoveAt(num2);
					// Removing an item from before the insert point shifts later items down. For
					// example, moving index 1 to insert index 4 in the same list makes num 3, so
					// the item lands where the user aimed.
					if (object.ReferenceEquals(list2, list) && num2 < num)
					{
						num--;
					}
				}
			}
		}
		// Consecutive indexes keep a multi-item drop in its original order.
		foreach (object current2 in enumerable)
		{
			list.Insert(num++, current2);
		}
	}
	/// <summary>
	/// True when the drop comes from a drag this program started (a drag source filled its DragInfo), not from another
	/// program or the file manager.
	/// </summary>
	public static bool IsDragDropSource(Fb2Library.Controls.DragDrop.IDropInfo dropInfo)
	{
		return dropInfo != null && dropInfo.DragInfo != null;
	}
	public static bool CanAcceptDrop(Fb2Library.Controls.DragDrop.IDropInfo dropInfo)
	{
		// In the same collection, a list is all that is needed. Otherwise the source must not be
		// an ItemCollection, the target must exist and accept the data's type, and the target item
		// must not sit inside the source item, as when a tree node is dropped into its own child.
		return dropInfo != null && dropInfo.DragInfo != null && ((dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection) ? (DragDropHelpers.AsList(dropInfo.TargetCollection) != null) : (!(dropInfo.DragInfo.SourceCollection is System.Windows.Controls.ItemCollection) && dropInfo.TargetCollection != null && DragDropHelpers.HasCompatibleElementType(dropInfo.TargetCollection, dropInfo.Data) && !DragDropHelpers.IsItemsControlAncestor(dropInfo.VisualTargetItem, dropInfo.DragInfo.VisualSourceItem)));
	}
	public static System.Collections.IEnumerable AsEnumerable(object data)
	{
		// A string is IEnumerable, but it is wrapped as one item so it is not split into
		// characters.
		return (data is System.Collections.IEnumerable && !(data is string)) ? ((System.Collections.IEnumerable)data) : System.Linq.Enumerable.Repeat<object>(data, 1);
	}
	public static System.Collections.IList AsList(System.Collections.IEnumerable collection)
	{
		if (collection is System.ComponentModel.ICollectionView)
		{
			// A view is unwrapped to its SourceCollection; the result is null when that source is
			// not an IList.
			return ((System.ComponentModel.ICollectionView)collection).SourceCollection as System.Collections.IList;
		}
		return collection as System.Collections.IList;
	}
	protected static bool IsItemsControlAncestor(System.Windows.UIElement elementA, System.Windows.UIElement elementB)
	{
		// Climbs from the item's container up through each enclosing ItemsControl.
		for (System.Windows.Controls.ItemsControl itemsControl = System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer(elementA); itemsControl != null; itemsControl = System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer(itemsControl))
		{
			if (itemsControl == elementB)
			{
				return true;
			}
		}
		return false;
	}
	protected static bool HasCompatibleElementType(System.Collections.IEnumerable collection, object data)
	{
		System.Type[] type = collection.GetType().FindInterfaces(new System.Reflection.TypeFilter(DragDropHelpers.IsGenericEnumerableInterface), null);
		IEnumerable<Type> source = System.Linq.Enumerable.Select<System.Type, System.Type>(type, new System.Func<System.Type, System.Type>(DragDropHelpers.GetSingleGenericArgument));
		// When the collection implements IEnumerable<T>, the data's common base class must be
		// assignable to one such T. For example, a List<Book> accepts a Book or a subclass of it.
		if (System.Linq.Enumerable.Count<System.Type>(source) > 0)
		{
			Type commonBaseType = TypeUtilities.GetCommonBaseClass(DragDropHelpers.AsEnumerable(data));
			return source.Any(delegate(Type t)
			{
				return t.IsAssignableFrom(commonBaseType);
			});
		}
		// A collection with no generic element type accepts any data if it is an IList.
		return collection is System.Collections.IList;
	}
	private static bool IsGenericEnumerableInterface(Type theInterface, object filterCriteria)
	{
		return theInterface.IsGenericType && theInterface.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>);
	}
	private static System.Type GetSingleGenericArgument(System.Type t)
	{
		return t.GetGenericArguments().Single<System.Type>();
	}
}
