using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Controls;
using System.Windows.Input;
using BLToolkit.Data;
using Fb2Library.Models;
using Fb2Library.Providers;

namespace Fb2Library
{
	/// <summary>
	/// The info of the book the edit command navigates here with (a BookNavigationTarget2): its
	/// title, cover, authors, genres and series, and the publishing and document fields, which
	/// Save writes to the book's row.
	/// </summary>
	[PageMetadata(SourcePath, ShowOnStartup = false, IsClosable = true), Export(typeof(Page))]
	public partial class BookInfoView : Page, INavigableView
	{
		public const string SourcePath = "/BookInfoView.xaml";

		private IConnectionProvider connectionProvider;
		private IUserInfoProvider userInfoProvider;
		private CompositionContainer compositionContainer;
		private BookNavigationTarget2 navigationTarget;
		private BookInfoViewModel book;
		private BookInfoNode documentInfo;
		private BookInfoTracker publishInfo;

		public BookInfoView()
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

		[Import(typeof(CompositionContainer))]
		protected CompositionContainer Container
		{
			set { compositionContainer = value; }
		}

		public NavigationTarget Target
		{
			get { return navigationTarget; }
			set
			{
				// A target of any other type, or one that names a file, shows no book.
				BookNavigationTarget2 v = value as BookNavigationTarget2;
				if (!ReferenceEquals(navigationTarget, v))
				{
					navigationTarget = v;
					Refresh();
				}
			}
		}

		/// <summary>
		/// Reads the book again: the view model (composed, so it reads the authors, genres, series
		/// and cover) and the change-tracking publishing and document fields.
		/// </summary>
		public void Refresh()
		{
			if (navigationTarget == null || navigationTarget.BookInfo == null)
			{
				book = null;
				documentInfo = null;
				publishInfo = null;
			}
			else
			{
				book = new BookInfoViewModel { BookId = navigationTarget.BookInfo.BookId, BookTitle = navigationTarget.BookInfo.BookTitle };
				compositionContainer.SatisfyImportsOnce(book);
				documentInfo = new BookInfoNode(book, connectionProvider);
				publishInfo = new BookInfoTracker(book, connectionProvider);
				Title = book.BookTitle;
			}
			bookPanel.DataContext = book;
			documentInfoPanel.DataContext = documentInfo;
			publishInfoPanel.DataContext = publishInfo;
		}

		public void Activate()
		{
		}

		public void Deactivate()
		{
		}

		private void OnCanSaveExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = book != null && userInfoProvider.IsAuthorized && userInfoProvider.CanEdit
				&& (documentInfo.IsChanged || publishInfo.IsChanged);
			e.Handled = true;
		}

		/// <summary>
		/// Writes each changed set of fields to the library, then takes them as saved.
		/// </summary>
		private void OnSaveExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			DataAccessBase accessProvider = new DataAccessBase();
			compositionContainer.SatisfyImportsOnce(accessProvider);
			using (DbManager db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
			{
				if (documentInfo.IsChanged)
				{
					documentInfo.ChangeSet.ApplyToDatabase(accessProvider, db);
				}
				if (publishInfo.IsChanged)
				{
					publishInfo.ChangeSet.ApplyToDatabase(accessProvider, db);
				}
			}
			documentInfo.AcceptChanges();
			publishInfo.AcceptChanges();
			e.Handled = true;
		}
	}
}
