/*
 * Exposes the recent files and recent places of the injected RecentListProvider as four filtered
 * views, one pinned and one unpinned for each list. It also supplies the pin, unpin and remove
 * commands behind the main window's shared commands. Each command expects a RecentItem as its
 * parameter; with anything else it reports that it cannot run and does nothing. Pinning flips the
 * item's Pinned flag, and removing takes the item out of RecentItems.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Fb2Library.Commands;
using System.Windows.Data;
using Fb2Library.ObjectModel;

namespace Fb2Library.ViewModels
{

	/// <summary>
	/// Exported through MEF; the container builds the instance through the importing constructor,
	/// passing in the provider.
	/// </summary>
	[Export(typeof(RecentItemsViewModel))]
	sealed class RecentItemsViewModel
	{

		private readonly 	RecentListProvider 			fileStorage;

		private readonly 		CollectionView				pinnedItems;
		private readonly 		CollectionView				unpinnedItems;

		private readonly 		CollectionView				pinnedPlaces;
		private readonly 		CollectionView				unpinnedPlaces;

		private readonly 		ICommand					pinRecentItemCommand;
		private readonly 		ICommand					unpinRecentItemCommand;
		private readonly 		ICommand					removeFromRecentListCommand;

		[ImportingConstructor]
		public RecentItemsViewModel(	RecentListProvider fileStorage)
		{
			this.fileStorage = fileStorage;

			// Each list gets two views over the same source, split by the Pinned flag. The filters
			// cast every element to PinnableItem, so the lists must hold only PinnableItem
			// instances or the cast throws.
			this.pinnedItems = new ListCollectionView(fileStorage.RecentItems);
			this.pinnedItems.Filter = (Predicate<object>)(obj => ((PinnableItem)obj).Pinned);

			this.unpinnedItems = new ListCollectionView(fileStorage.RecentItems);
			this.unpinnedItems.Filter = (Predicate<object>)(obj => !((PinnableItem)obj).Pinned);

			this.pinnedPlaces = new ListCollectionView(fileStorage.RecentPlaces);
			this.pinnedPlaces.Filter = (Predicate<object>)(obj => ((PinnableItem)obj).Pinned);

			this.unpinnedPlaces = new ListCollectionView(fileStorage.RecentPlaces);
			this.unpinnedPlaces.Filter = (Predicate<object>)(obj => !((PinnableItem)obj).Pinned);

			this.pinRecentItemCommand = new DelegateCommand(PinRecentItem, CanPinRecentItem);
			this.unpinRecentItemCommand = new DelegateCommand(UnpinRecentItem, CanUnpinRecentItem);
			this.removeFromRecentListCommand = new DelegateCommand(RemoveFromRecentList, CanRemoveFromRecentList);

			// Registering with the shared MainWindowCommands lets menu handlers that invoke those
			// commands reach these delegates; each constructed instance registers its own set.
			MainWindowCommands.PinRecentItemCommand.RegisterCommand(pinRecentItemCommand);
			MainWindowCommands.UnpinRecentItemCommand.RegisterCommand(unpinRecentItemCommand);
			MainWindowCommands.RemoveFromRecentListCommand.RegisterCommand(removeFromRecentListCommand);
		}

		public CollectionView PinnedItems { get { return pinnedItems; } }
		public CollectionView UnpinnedItems { get { return unpinnedItems; } }

		public CollectionView PinnedPlaces { get { return pinnedPlaces; } }
		public CollectionView UnpinnedPlaces { get { return unpinnedPlaces; } }

		/// <summary>
		/// Example: a RecentItem with Pinned true returns false, so pinning is disabled; null or a
		/// non-RecentItem also returns false.
		/// </summary>
		private Boolean CanPinRecentItem(Object parameter)
		{
			RecentItem recentItem = parameter as RecentItem;
			return (recentItem != null) && (!recentItem.Pinned);
		}

		private void PinRecentItem(Object parameter)
		{
			RecentItem recentItem = parameter as RecentItem;
			if (recentItem != null)
			{
				recentItem.Pinned = true;
			}
		}

		/// <summary>
		/// The mirror of CanPinRecentItem: only a pinned RecentItem can be unpinned.
		/// </summary>
		private Boolean CanUnpinRecentItem(Object parameter)
		{
			RecentItem recentItem = parameter as RecentItem;
			if (recentItem != null)
			{
				return recentItem.Pinned;
			}
			return false;
		}

		private void UnpinRecentItem(Object parameter)
		{
			RecentItem recentItem = parameter as RecentItem;
			if (recentItem != null)
			{
				recentItem.Pinned = false;
			}
		}

		/// <summary>
		/// Any RecentItem can be removed, pinned or not.
		/// </summary>
		private Boolean CanRemoveFromRecentList(Object parameter)
		{
			RecentItem recentItem = parameter as RecentItem;
			if (recentItem != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes the item only from RecentItems; RecentPlaces is left as it is.
		/// </summary>
		private void RemoveFromRecentList(Object parameter)
		{
			RecentItem recentItem = parameter as RecentItem;
			if (recentItem != null)
			{
				fileStorage.RecentItems.Remove(recentItem);
			}
		}

	}

}
