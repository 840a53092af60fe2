/*
 * Presents one user collection of books as a folder in the library browser. Its query keeps only
 * the books linked to this collection for the given user and tags each result with the collection
 * id. While subscribed, it listens for collection change events on the UI thread and raises a
 * Remove notification when books are taken out. Its context menu offers rename and delete commands
 * for this collection.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using BLToolkit.Data.Linq;
using System.Windows;
using System.Windows.Controls;
using Fb2Library.EventBroker;
using Fb2Library.Providers;
using Fb2Library.Entities;
using Fb2Library.Models;
using Fb2Library.Services;

namespace Fb2Library
{
	public class BookCollectionViewModel : BookCollectionFolderViewModel
	{
		#region [ Fields ]
		private SubscriptionToken _subscriptionToken;
		private readonly Lazy<IEventAggregator> _eventAggregator;
		#endregion [ Fields ]

		#region [ .ctor ]
		public BookCollectionViewModel(IConnectionProvider connectionProvider, string name, Int32 collectionId)
			: base(connectionProvider, name, collectionId)
		{
			// The aggregator is resolved only on first use, by casting the current Application to
			// IServiceLocator, so that cast must succeed when Subscribe or Unsubscribe first runs.
			_eventAggregator = new Lazy<IEventAggregator>(() =>
				((IServiceLocator)Application.Current).GetInstance<IEventAggregator>());
			ImageSource = "/Fb2Library;component/Icons/16/collection.png";
		}
		#endregion [ .ctor ]

		#region [ Properties ]
		public override System.Collections.ObjectModel.ObservableCollection<AbstractFolderViewModel> Children
		{
			// Returns null instead of a child collection.
			get { return null; }
		}
																			
		public override Boolean ShowHiddenItems
		{
			get { return true; }
		}

		private IEventAggregator EventAggregator
		{
			get { return _eventAggregator.Value; }
		}
		#endregion [ Properties ]

		#region [ Methods ]


		protected override void Subscribe()
		{
			// The token is kept so that Unsubscribe can detach this exact handler later.
			_subscriptionToken = EventAggregator.GetEvent<CollectionChangedEvent>()
					.Subscribe(ThreadOption.UIThread, OnCollectionChanged);
		}

		protected override void Unsubscribe()
		{
			// Uses the token stored by Subscribe, so this call depends on Subscribe having run
			// first.
			EventAggregator.GetEvent<CollectionChangedEvent>().Unsubscribe(_subscriptionToken);
		}

		internal override IQueryable<BookViewModel> GetQuery(BLToolkit.Data.DbManager db, int userId)
		{
			var query = GetBaseQuery(db, userId);

			// A book appears once for each BookCollection2 row matching its BookId with this
			// CollectionId and userId, so books outside the collection are dropped.
			return from b in query
				   join br in db.GetTable<BookCollection2>()
					on b.BookId equals br.BookId
				   where br.CollectionId == CollectionId
					&& br.UserId == userId
				   select new BookCollectionViewModel2
				   {
					   BookId = b.BookId,
					   BookTitle = b.BookTitle,
					   AuthorList = b.AuthorList,
					   Genrelist = b.Genrelist,
					   Sequence = b.Sequence,
					   SequenceNumber = b.SequenceNumber,
					   SequenceId = b.SequenceId,
					   FileSize = b.FileSize,
					   FilePath = b.FilePath,
					   Extension = b.Extension,
					   Lang = b.Lang,
					   DateInserted = b.DateInserted,
					   IsNotExists = b.IsNotExists,
					   Readed = b.Readed,
					   Favorite = b.Favorite,
					   ToRead = b.ToRead,
					   Rating = b.Rating,
					   CollectionId = br.CollectionId
				   };
		}

		void OnCollectionChanged(BookActionEventArgs obj)
		{
			// Only BooksRemoved is handled and every other action is ignored; Books must be
			// castable to IList, and 0 is passed as the starting index.
			if (obj.Action == ChangeKind.BooksRemoved)
			{
				var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)obj.Books, 0);
				OnCollectionChanged(e);
			}
		}

		public override ContextMenu ContextMenu
		{
			get {
				// A new menu is built on every get, and each item passes this view model as the
				// command parameter.
				return new Fluent.ContextMenu
				{
					Focusable = false,
					Items =
						{
							new Fluent.MenuItem
							{
								Focusable = false,
								Header = "Изменить название",
								Command = LibraryBrowserCommands.EditCollectionCommand,
								CommandParameter = this
							},
							new Fluent.MenuItem
							{
								Focusable = false,
								Header = "Удалить",
								Command = LibraryBrowserCommands.DeleteCollectionCommand,
								CommandParameter = this
							}
						}
				};
			}
		}
		#endregion [ Methods ]
	}
}
