/*
 * Shows quick search results. Setting Target to a SearchResultsPage runs Refresh, which finds book
 * ids in the full-text catalog on a worker task. It then loads those books from the database and
 * fills the book list in the catalog's order. Refresh relies on the four imported services having
 * been set. Activate and Deactivate register and unregister the list's commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using BLToolkit.Data;
using Fb2Library.Config;
using Fb2Library.Models;
using Fb2Library.Providers;
using Fb2Library.Services;

namespace Fb2Library
{
	/// <summary>
	/// The quick search's results: the books the full-text catalog finds for the target's search
	/// text, best match first, in the shared book list.
	/// </summary>
	[Export(typeof(Page)), PageMetadata(SourcePath, IsClosable = true)]
	public partial class SearchView : Page, INavigableView
	{
		public const string SourcePath = "/SearchView.xaml";

		private IConnectionProvider connectionProvider;
		private IUserInfoProvider userInfoProvider;
		private IConfigManager configManager;
		private LuceneSearchCatalog searchCatalog;
		private SearchResultsPage target;

		public SearchView()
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

		[Import(typeof(IConfigManager))]
		protected IConfigManager ConfigManager
		{
			set { configManager = value; }
		}

		[Import(typeof(LuceneSearchCatalog))]
		internal LuceneSearchCatalog SearchCatalog
		{
			set { searchCatalog = value; }
		}

		public NavigationTarget Target
		{
			get { return target; }
			set
			{
				SearchResultsPage v = value as SearchResultsPage;
				// A value that is not a SearchResultsPage becomes null, so it clears the target
				// and empties the list. Setting the same page again does nothing.
				if (!ReferenceEquals(target, v))
				{
					target = v;
					Refresh();
				}
			}
		}

		public void Refresh()
		{
			if (target == null)
			{
				bookList.DataSource = BookViewModel.Empty;
				return;
			}
			string searchText = target.SearchText;
			Title = string.Format(CultureInfo.CurrentCulture, Properties.Strings.SearchView_TitleWithQueryString, searchText);
			int maxItems = configManager.GetConfigSection<SearchConfigSection>(SearchConfigSection.SectionName).MaxSearchResults;
			int userId = userInfoProvider.CurrentUserId;
			// The page whose search this is, compared with target when the task ends.
			SearchResultsPage searched = target;
			busyIndicator.IsBusy = true;
			// The continuation runs on the UI synchronization context, so it may touch the
			// controls. If FindBooks threw, t.Result rethrows it wrapped in an AggregateException.
			Task.Factory.StartNew(() => FindBooks(searchText, maxItems, userId))
				.ContinueWith(t =>
				{
					busyIndicator.IsBusy = false;
					// A search started meanwhile shows its own results.
					if (ReferenceEquals(searched, target))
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

		/// <summary>
		/// The found books with the user's marks, in the catalog's order.
		/// </summary>
		private List<BookViewModel> FindBooks(string searchText, int maxItems, int userId)
		{
			int[] ids = searchCatalog.Search(searchText, maxItems).ToArray();
			// No hits, or no configured connection, gives an empty list without opening the
			// database.
			if (ids.Length == 0 || string.IsNullOrEmpty(connectionProvider.ConnectionString))
			{
				return new List<BookViewModel>();
			}
			using (DbManager db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
			{
				// Grouping by BookId keeps only the first row for each id, so a book that comes
				// back more than once is shown once.
				Dictionary<int, BookViewModel> books = VirtualFolderViewModel.GetBaseQuery(db, userId).Where(b => ids.Contains(b.BookId)).ToList()
					.GroupBy(b => b.BookId).ToDictionary(g => g.Key, g => g.First());
				// This restores the catalog's ranking: ids [7, 3] with books 3 and 7 loaded give
				// 7, then 3. An id with no row is dropped.
				return ids.Where(books.ContainsKey).Select(id => books[id]).ToList();
			}
		}
	}
}
