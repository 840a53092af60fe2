/*
 * Shows the books of one collection, the BookCollectionViewModel passed as the target's parameter.
 * The query runs on a worker task and the rows are swapped into the book list on the UI thread.
 * Both a new Target and every CollectionChangedEvent go through Refresh. The event is subscribed
 * once MEF has filled the imports, because the subscription needs the injected event aggregator.
 * The connection and user providers must also be set before the first Refresh. Activate and
 * Deactivate hook the book list's commands on and off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using BLToolkit.Data;
using Fb2Library.EventBroker;
using Fb2Library.Models;
using Fb2Library.Providers;

namespace Fb2Library
{
	/// <summary>
	/// The books of one collection (the target's parameter, a collection of the library browser),
	/// each row carrying its collection, so "Remove from Collection" can act on it. A change of the
	/// collections reloads the list.
	/// </summary>
	[Export(typeof(Page)), PageMetadata(SourcePath, IsClosable = true)]
	public partial class Collection : Page, INavigableView, IPartImportsSatisfiedNotification
	{
		public const string SourcePath = "/Collection.xaml";

		private IConnectionProvider connectionProvider;
		private IUserInfoProvider userInfoProvider;
		private IEventAggregator eventAggregator;
		private NavigationTarget target;

		public Collection()
		{
			InitializeComponent();
		}

		[Import(typeof(IConnectionProvider))]
		protected IConnectionProvider ConnectionProvider
		{
			set { connectionProvider = value; }
		}

		[Import(typeof(IUserInfoProvider))]
		protected IUserInfoProvider UserInfoProvider
		{
			set { userInfoProvider = value; }
		}

		[Import(typeof(IEventAggregator))]
		protected IEventAggregator EventAggregator
		{
			set { eventAggregator = value; }
		}

		public void OnImportsSatisfied()
		{
			// Subscribed on the UI thread because Refresh touches page controls; the event's
			// payload is ignored and the current collection is reloaded.
			eventAggregator.GetEvent<CollectionChangedEvent>().Subscribe(ThreadOption.UIThread, e => Refresh());
		}

		public NavigationTarget Target
		{
			get { return target; }
			set
			{
				if (!ReferenceEquals(target, value))
				{
					target = value;
					Refresh();
				}
			}
		}

		public void Refresh()
		{
			// A parameter of any other type is treated the same as having no target.
			BookCollectionViewModel collection = target != null ? target.Parameter as BookCollectionViewModel : null;
			if (collection == null || string.IsNullOrEmpty(connectionProvider.ConnectionString))
			{
				bookList.DataSource = BookViewModel.Empty;
				return;
			}
			Title = collection.Title;
			int userId = userInfoProvider.CurrentUserId;
			busyIndicator.IsBusy = true;
			Task.Factory.StartNew(() =>
				{
					using (DbManager db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
					{
						// The collection builds its own query for this user; ToList runs it before
						// the connection is disposed.
						return collection.GetQuery(db, userId).ToList();
					}
				})
				.ContinueWith(t =>
				{
					busyIndicator.IsBusy = false;
					// Another collection opened meanwhile shows its own books.
					if (target != null && ReferenceEquals(target.Parameter, collection))
					{
						// Two refreshes of the same collection object both pass the check, so
						// whichever task finishes last sets the list.
						bookList.DataSource = new BookBuffer<BookViewModel>(t.Result);
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		public void Activate()
		{
			bookList.RegisterCommands();
		}

		public void Deactivate()
		{
			bookList.UnregisterCommands();
		}
	}
}
