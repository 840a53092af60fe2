/*
 * Loads the books of one series for the current user on a worker task and shows them in the page's
 * book list. Setting Target to a different object calls Refresh. Refresh takes the series from a
 * NavigationEntity target and queries it on its own DbManager off the UI thread. The rows come
 * back on the UI context captured at the start. The connection and user providers arrive through
 * MEF imports and must be set before Target is assigned. Activate and Deactivate hook the book
 * list's commands on and off.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using BLToolkit.Data;
using Fb2Library.Models;
using Fb2Library.Providers;

namespace Fb2Library
{
	/// <summary>
	/// The books of one series, the one the series page's Show books navigates here with (a
	/// NavigationEntity), with the current user's marks.
	/// </summary>
	[Export(typeof(Page)), PageMetadata(SourcePath, IsClosable = true)]
	public partial class BooksBySeriesEx : Page, INavigableView
	{
		public const string SourcePath = "/BooksBySeries-ex.xaml";

		private IConnectionProvider connectionProvider;
		private IUserInfoProvider userInfoProvider;
		private NavigationTarget target;

		public BooksBySeriesEx()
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

		public NavigationTarget Target
		{
			get { return target; }
			set
			{
				// Only a new object reloads; assigning the same target again keeps the list
				// already shown.
				if (!ReferenceEquals(target, value))
				{
					target = value;
					Refresh();
				}
			}
		}

		public void Refresh()
		{
			NavigationEntity entity = target as NavigationEntity;
			Fb2Library.Entities.SequenceInfo sequence = entity != null ? entity.BookSerie : null;
			// With no series, or no connection string, the list is emptied and no query runs.
			if (sequence == null || string.IsNullOrEmpty(connectionProvider.ConnectionString))
			{
				bookList.DataSource = BookViewModel.Empty;
				return;
			}
			Title = sequence.SequenceName;
			// Both ids are read here on the UI thread, so the task below uses these values rather
			// than the entity.
			int sequenceId = sequence.SequenceId;
			int userId = userInfoProvider.CurrentUserId;
			busyIndicator.IsBusy = true;
			Task.Factory.StartNew(() =>
				{
					using (DbManager db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
					{
						// ToList runs the query before the using block disposes the DbManager.
						return BooksBySeries.GetSeriesBooks(db, userId, sequenceId).ToList();
					}
				})
				.ContinueWith(t =>
				{
					// This runs on the UI context captured in Refresh, so controls may be touched
					// here; the busy flag is cleared even when the result is dropped.
					busyIndicator.IsBusy = false;
					// Another series opened meanwhile shows its own books.
					if (entity == target)
					{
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
