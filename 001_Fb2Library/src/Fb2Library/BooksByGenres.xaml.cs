/*
 * A WPF page that shows genre groups with their genres in a grid, and lists the books of the
 * chosen genre or group. The genre tree and the book list are loaded on BackgroundWorker threads.
 * Until the tree's collection view exists, filter and navigation-target requests wait in a locked
 * queue, which the tree's completion handler drains on the UI thread. Activating a grid record
 * (throttled) sets SelectedGenres, and that change reloads the books; setting Filter re-filters
 * genres first and then groups. Each genre keeps two kinds of book count, all books and books at
 * hand, tracked by state flags and topped up when the network status changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using Fb2Library.Behaviors;
using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Models;
using Fb2Library.Providers;
using Fb2Library.Services;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Reactive;
using System.Reactive.Linq;

namespace Fb2Library
{
	/// <summary>
	/// Interaction logic for BooksByGenres.xaml
	/// </summary>
	[PageMetadata("/BooksByGenres.xaml", MaxOccurs = 1, Position = 1, ShowOnStartup = true)]
	[Export(typeof(Page))]
	public partial class BooksByGenres : Page, INavigableView, IPartImportsSatisfiedNotification, INotifyPropertyChanged, IProvideCustomContentState, IFilteredView
	{
		/// <summary>
		/// The grid's source of GenreGroupViewModel items; null means the tree is not built yet or
		/// the connection changed, and requests are queued or skipped on that basis.
		/// </summary>
		private ListCollectionView viewSource;
		/// <summary>
		/// Every loaded genre keyed by its trimmed id (ordinal), used to write the extra counts
		/// back onto the view models that the grid already shows.
		/// </summary>
		private IDictionary<string, GenreViewModel> genreMap;
		/// <summary>
		/// Property descriptors of GenreViewModel that the DevExpress ExpressionEvaluator uses to
		/// evaluate Filter against each genre.
		/// </summary>
		private readonly PropertyDescriptorCollection properties;
		private NavigationTarget target;
		/// <summary>
		/// Work postponed until the tree is ready; it is touched from several threads, so every
		/// access takes lockObj.
		/// </summary>
		private readonly Queue<Action> actions;
		private readonly object lockObj = new object();

		private IConnectionProvider connectionProvider;
		private IEventAggregator eventAggregator;
		private IConfigManager configManager;
		private IUserInfoProvider userInfoProvider;
		private ILayoutManager layoutManager;
		private IImageLoadingService loadingService;
		private INetworkStatusProvider networkStatusProvider;
		private IDatabaseInfoProvider databaseInfoProvider;
		private NavigationService navigationService;
		private IEnumerable<Lazy<ICommand, ICommandMetadataView>> contextMenuCommands;
		private readonly ICommand setGridSplitterCommand;
		private readonly FieldLayout genreFieldLayout;
		private readonly FieldLayout groupFieldLayout;
		/// <summary>
		/// True between Activate and Deactivate; when a user change arrives outside that window,
		/// defaultView is set so the book reload waits for the next Activate.
		/// </summary>
		private bool currentView;
		private bool defaultView;
		private IViewLayout layout;
		private GroupCatalog genreTable;
		/// <summary>
		/// Cached result of ShouldHideUnavailableItems, exposed as HideUnavailableItems and read by
		/// every GenreViewModel.Count getter.
		/// </summary>
		private bool useOnlineGenreTable;
		/// <summary>
		/// Bit flags for which count kinds (AllBooks, AvailableBooks) are already loaded into the
		/// current tree; LoadGenreTree resets them and the count loaders add bits.
		/// </summary>
		private LoadFlags state;

		public BooksByGenres()
		{
			// Must run first: gridSplitter and genreGrid are created by the XAML and used by the
			// rest of the constructor.
			InitializeComponent();

			properties = TypeDescriptor.GetProperties(typeof(GenreViewModel));
			actions = new Queue<Action>();
			setGridSplitterCommand = new SidebarToggleCommand(gridSplitter);

			// The Rx stream waits until 750 ms pass with no new activation and then passes on only
			// the last one, so moving quickly through records starts one book load instead of
			// many. Throttle delivers on a timer thread, so the handler has to hop back to the
			// dispatcher.
			IObservable<EventPattern<RecordActivatedEventArgs>> view = Observable.FromEventPattern<RecordActivatedEventArgs>(genreGrid, "RecordActivated");

			IObservable<EventPattern<RecordActivatedEventArgs>> changes = view.Throttle(TimeSpan.FromMilliseconds(750));

			changes.Subscribe(OnRecordActivatedThrottled);

			// Looks up the genre and group layouts by the keys they have in the XAML;
			// OnFieldLayoutInitialized aligns the group columns with the genre columns.
			genreFieldLayout = genreGrid.FieldLayouts["Genres"];
			groupFieldLayout = genreGrid.FieldLayouts["Groups"];
		}

		private static readonly Uri XamlPathUri = new Uri("/BooksByGenres.xaml", UriKind.Relative);
		/// <summary>
		/// Shared empty selection. Static initializers run in textual order, so this must stay
		/// above SelectedGenresProperty, which uses it as its default value.
		/// </summary>
		private static readonly ReadOnlyCollection<GenreViewModel> EmptyGenres = new List<GenreViewModel>().AsReadOnly();

		#region RoutedCommands

		public static RoutedCommand CopyGenreNameCommand = new RoutedCommand("CopyGenreName", typeof(BooksByGenres));

		#endregion

		#region DependencyProperties

		/// <summary>
		/// The change callback reloads the book list. WPF calls it only when the new value differs,
		/// so assigning EmptyGenres again while it is already set does not reload.
		/// </summary>
		public static readonly DependencyProperty SelectedGenresProperty = DependencyProperty.Register("SelectedGenres", typeof(IList<GenreViewModel>), typeof(BooksByGenres), new FrameworkPropertyMetadata(EmptyGenres, OnSelectedGenresChanged));
		public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(CriteriaOperator), typeof(BooksByGenres), new FrameworkPropertyMetadata(null, OnFilterChanged));

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region IPartImportsSatisfiedNotification Members

		[Import(typeof(IConnectionProvider))]
		protected IConnectionProvider ConnectionProvider { set { connectionProvider = value; } }
		[Import(typeof(IEventAggregator))]
		protected IEventAggregator EventAggregator { set { eventAggregator = value; } }
		[Import(typeof(IUserInfoProvider))]
		protected IUserInfoProvider UserInfoProvider { set { userInfoProvider = value; } }
		[Import(typeof(IConfigManager))]
		protected IConfigManager ConfigManager { set { configManager = value; } }
		[Import(typeof(ILayoutManager))]
		protected ILayoutManager LayoutManager { set { layoutManager = value; } }
		[Import(typeof(IImageLoadingService))]
		protected IImageLoadingService LoadingService { set { loadingService = value; } }
		[Import(typeof(GroupCatalog))]
		private GroupCatalog GenreTable { set { genreTable = value; } }
		[Import]
		protected INetworkStatusProvider NetworkStatusProvider { set { networkStatusProvider = value; } }
		[Import]
		protected IDatabaseInfoProvider DatabaseInfoProvider { set { databaseInfoProvider = value; } }
		[ImportMany("GenreList.ContextMenu", typeof(ICommand), AllowRecomposition = true)]
		protected IEnumerable<Lazy<ICommand, ICommandMetadataView>> ContextMenuCommands { set { contextMenuCommands = value; CreateContextMenu(); } }
		[Import(typeof(NavigationService))]
		protected NavigationService Navigation { set { navigationService = value; } }

		#endregion

		private IList<GenreViewModel> SelectedGenres
		{
			get { return (IList<GenreViewModel>)GetValue(SelectedGenresProperty); }
			set
			{
				SetValue(SelectedGenresProperty, value);
			}
		}

		public CriteriaOperator Filter
		{
			get { return (CriteriaOperator)GetValue(FilterProperty); }
			set { SetValue(FilterProperty, value); }
		}

		public NavigationTarget Target
		{
			get { return target; }
			set
			{
				// Only a different target re-selects a genre, so assigning the same target twice
				// does nothing.
				if (target != value)
				{
					target = value;
					ActivateTarget();
				}
			}
		}

		public bool HideUnavailableItems
		{
			get { return useOnlineGenreTable; }
		}

		/// <summary>
		/// True only when all three hold: both services are present, the General section has
		/// HideUnavailableItems on, and the network is offline. Any other combination shows full
		/// counts.
		/// </summary>
		private bool ShouldHideUnavailableItems()
		{
			if (configManager != null && networkStatusProvider != null)
			{
				if (configManager.GetConfigSection<GeneralConfigSection>("General").HideUnavailableItems)
				{
					if (networkStatusProvider.NetworkStatus == NetworkStatus.Offline)
						return true;
				}
			}

			return false;
		}

		[NotifyProperty]
		private void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;

			handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#region Context menu

		/// <summary>
		/// The menu is assigned only when at least one command exists; with none, the grid keeps
		/// whatever context menu it had.
		/// </summary>
		private void CreateContextMenu()
		{
			var menu = new ContextMenu();

			AddMenuItems(menu.Items, contextMenuCommands);

			if (menu.Items.Count > 0)
				genreGrid.ContextMenu = menu;
		}

		private void AddMenuItems(ItemCollection items, IEnumerable<Lazy<ICommand, ICommandMetadataView>> commands)
		{
			// Header, template, icon and group flag come from the export metadata, whose values
			// may be arrays, hence FirstValue.
			foreach (Lazy<ICommand, ICommandMetadataView> lazyCommand in CommandCollectionHelper.Sort(commands))
			{
				ICommand command = lazyCommand.Value;

				var item = new MenuItem();
				item.Header = MetadataExtensions.FirstValue<string>(lazyCommand.Metadata.LabelTitle);
				item.HeaderTemplate = MetadataExtensions.FirstValue<object>((object[])lazyCommand.Metadata.LabelTemplate) as DataTemplate;
				item.Command = command;
				item.CommandTarget = this;

				string imageSource = MetadataExtensions.FirstValue<string>(lazyCommand.Metadata.SmallImageSource);

				if (!string.IsNullOrEmpty(imageSource))
				{
					// Relative image paths in the metadata are resolved against the application's
					// pack URI so that they load from its resources.
					var baseUri = new Uri("pack://application:,,,/");
					var imageUri = new Uri(imageSource, UriKind.Relative);
					var image = new Image();
					image.Source = new BitmapImage(new Uri(baseUri, imageUri));
					item.Icon = image;
				}

				bool beginGroup = MetadataExtensions.FirstValue<bool>(lazyCommand.Metadata.BeginGroup);

				// A separator goes before an item that begins a group, but never at the top of a
				// list.
				if (beginGroup && items.Count > 0)
					items.Add(new Separator());

				// Each command receives the grid's current SelectedItems as its parameter through
				// a live binding, not a snapshot.
				var binding = new Binding("SelectedItems");
				binding.Source = genreGrid;
				item.SetBinding(MenuItem.CommandParameterProperty, binding);

				items.Add(item);

				var provider = command as ICommandProvider;

				// A command that provides commands becomes a submenu, filled by the same method
				// recursively.
				if (provider != null)
					AddMenuItems(item.Items, provider.Commands);
			}
		}

		#endregion

		/// <summary>
		/// MEF calls this once every import is set, so eventAggregator, layoutManager and
		/// configManager can be used here.
		/// </summary>
		public void OnImportsSatisfied()
		{
			eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(ThreadOption.UIThread, OnConnectionStringChanged);
			eventAggregator.GetEvent<ConfigurationChangedEvent>().Subscribe(ThreadOption.UIThread, OnConfigurationChanged);
			eventAggregator.GetEvent<ScreenOrientationChangedEvent>().Subscribe(ThreadOption.UIThread, OnScreenOrientationChanged);
			eventAggregator.GetEvent<CurrentUserChangedEvent>().Subscribe(ThreadOption.UIThread, OnCurrentUserChanged);
			// A bookmark change only reloads the book list; the genre tree stays as it is.
			eventAggregator.GetEvent<BookMarkChanged>().Subscribe(ThreadOption.UIThread, e => LoadLibraryAsync());
			eventAggregator.GetEvent<NetworkStatusChangedEvent>().Subscribe(ThreadOption.UIThread, OnNetworkStatusChanged);

			// The layout is keyed by the page's XAML path; the three controls are registered
			// before ApplyLayout so that their saved state can be restored.
			layout = layoutManager.CreateLayout(XamlPathUri.ToString());

			layout.RegisterControl(genreGrid);
			layout.RegisterControl(bookList);
			layout.RegisterControl(gridSplitter);

			// Uses the publisher's thread rather than the UI thread, so the layout is saved while
			// the view is being closed.
			eventAggregator.GetEvent<ViewClosedEvent>().Subscribe(ThreadOption.PublisherThread, OnViewClosed);

			UpdateAppearance();

			useOnlineGenreTable = ShouldHideUnavailableItems();

			layoutManager.ApplyLayout(layout);
		}

		public void Activate()
		{
			currentView = true;

			// A user change that came in while the page was inactive left this flag set; the
			// reload happens now, once.
			if (defaultView)
			{
				LoadLibraryAsync();
				defaultView = false;
			}

			// The book list's commands and the sidebar toggle are bound only while the page is
			// active, and Deactivate unbinds them.
			bookList.RegisterCommands();

			MainWindow.ToggleSidebarCommand.RegisterCommand(setGridSplitterCommand);
		}

		public void Deactivate()
		{
			currentView = false;

			bookList.UnregisterCommands();

			MainWindow.ToggleSidebarCommand.UnregisterCommand(setGridSplitterCommand);
		}

		private void UpdateAppearance()
		{
			GeneralConfigSection section = configManager.GetConfigSection<GeneralConfigSection>("General");

			if (section != null)
			{
				TextOptions.SetTextFormattingMode(this, section.TextFormattingMode);
				TextOptions.SetTextRenderingMode(this, section.TextRenderingMode);
			}
		}

		/// <summary>
		/// Static change callbacks route WPF property changes to the instance: a new selection
		/// reloads books, a new filter re-filters the tree.
		/// </summary>
		private static void OnSelectedGenresChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			BooksByGenres view = source as BooksByGenres;
			if (view != null)
				view.LoadLibraryAsync();
		}

		private static void OnFilterChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			BooksByGenres view = source as BooksByGenres;
			if (view != null)
				view.ApplyFilter();
		}

		#region Library loading

		private void LoadLibraryAsync()
		{
			// The dependency property is read here on the UI thread; the worker gets only the
			// captured list.
			IList<GenreViewModel> selectedGenres = SelectedGenres;
			BookBuffer<BookViewModel> books = null;

			var worker = new BackgroundWorker();
			worker.DoWork += (s, e) => books = LoadLibrary(selectedGenres);

			var loader = new CompletionHandler();

			// The busy overlay is shown only while the grid is in its normal state, so it stays
			// hidden during incremental search in the grid.
			if (IncrementalSearchBehavior.GetDataPresenterState(genreGrid) == DataPresenterState.Normal)
				busyIndicator.IsBusy = true;

			// The BackgroundWorker is started from the UI thread, so this completion handler runs
			// back on that thread and may touch controls.
			worker.RunWorkerCompleted += (s, e) => OnLibraryCompleted(books, loader, e);
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// The books of the selected genres, each once, with the current user's marks; none without a selection or a
		/// database.
		/// </summary>
		private BookBuffer<BookViewModel> LoadLibrary(IList<GenreViewModel> selectedGenres)
		{
			if (selectedGenres.Count == 0 || string.IsNullOrEmpty(connectionProvider.ConnectionString))
				return new BookBuffer<BookViewModel>();

			// Matching uses GenreId, the trimmed name set in LoadGenreTree, against the GENREID
			// column of BOOK_GENRE.
			List<string> genreIds = selectedGenres.Select(g => g.GenreId).ToList();
			using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
			{
				var books = VirtualFolderViewModel.GetBaseQuery(db, userInfoProvider.CurrentUserId)
					.Where(b => db.GetTable<BookGenreRecord>().Any(g => g.BookId == b.BookId && genreIds.Contains(g.GenreId)));
				return new BookBuffer<BookViewModel>(books.ToList());
			}
		}

		private void OnLibraryCompleted(BookBuffer<BookViewModel> books, CompletionHandler loader, RunWorkerCompletedEventArgs e)
		{
			loader.Stop();
			busyIndicator.IsBusy = false;
			// The worker's exception is rethrown on the UI thread, wrapped, after the busy
			// indicator has been cleared.
			if (e.Error != null)
				throw new TargetInvocationException(e.Error);

			bookList.DataSource = books ?? BookViewModel.Empty;
		}

		/// <summary>
		/// Shows the tree the worker built, then runs what was queued while it was missing (the filter).
		/// </summary>
		private void OnGenreTreeCompleted(CompletionHandler loader, RunWorkerCompletedEventArgs e)
		{
			loader.Stop();
			busyIndicator.IsBusy = false;
			if (e.Error != null)
				throw new TargetInvocationException(e.Error);

			// Setting the grid source comes before draining the queue, because queued filter and
			// target actions work on the grid's records.
			genreGrid.DataSource = viewSource;
			Action[] queued;
			lock (lockObj)
			{
				// The queue is copied and cleared under the lock, and the actions run outside it,
				// so an action that queues again cannot deadlock.
				queued = actions.ToArray();
				actions.Clear();
			}
			foreach (Action action in queued)
				action();
		}

		#endregion

		public void Refresh()
		{
			// While a load shows the busy indicator, a refresh is ignored rather than starting a
			// second tree load.
			if (busyIndicator.IsBusy)
				return;

			InitializeGenreTreeAsync();
		}

		private void OnGenreTreeLoaded(object sender, EventArgs e)
		{
			bookList.DataSource = BookViewModel.Empty;
		}

		private void OnPageLoaded(object sender, RoutedEventArgs e)
		{
			// The tree is built on the first load, and again after a connection change has set
			// viewSource back to null.
			if (viewSource == null)
				InitializeGenreTreeAsync();
		}

		/// <summary>
		/// BLToolkit swaps calls of this method in a query for SQL: a CAST to TEXT on SQLite, the
		/// bare argument elsewhere. The body runs only if the call is evaluated in memory.
		/// </summary>
		[SqlExpression("SQLite", "CAST({0} AS TEXT)", 0, ServerSideOnly = true)]
		[CLSCompliant(false)]
		[SqlExpression("{0}", 0, ServerSideOnly = true)]
		private static string AsString<T>(T value)
		{
			throw new LinqException("'AsString' can only be used on the server side.");
		}

		#region Genre tree loading

		private void InitializeGenreTreeAsync()
		{
			var worker = new BackgroundWorker();
			worker.DoWork += LoadGenreTree;

			var loader = new CompletionHandler();

			busyIndicator.IsBusy = true;

			worker.RunWorkerCompleted += (s, e) => OnGenreTreeCompleted(loader, e);
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// These wrappers run the count loaders on thread-pool tasks; RefreshGenreCounts continues
		/// after them on the UI scheduler.
		/// </summary>
		private Task LoadOnlineCountsAsync()
		{
			return Task.Factory.StartNew(LoadOnlineCounts);
		}

		private Task LoadAvailableCountsAsync()
		{
			return Task.Factory.StartNew(LoadAvailableCounts);
		}

		/// <summary>
		/// This runs on a worker thread and builds genreMap in place. viewSource is assigned only
		/// after the whole tree is built, because the page-level
		/// null checks treat a non-null viewSource as meaning the tree is ready.
		/// </summary>
		private void LoadGenreTree(object sender, DoWorkEventArgs e)
		{
			if (!string.IsNullOrEmpty(connectionProvider.ConnectionString))
			{
				using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
				{
					var groups = from gg in db.GetTable<GenreGroup>()
								 select new GenreGroupViewModel
								 {
									 Id = gg.Id,
									 EnName = gg.EnName,
									 RuName = gg.RuName
								 };

					// The groups view is built locally and only published into viewSource at the
					// end, as the summary explains.
					var groupsView = new ListCollectionView(groups.ToList());

					var genreGroupDictonary = new Dictionary<string, GenreGroupViewModel>(groupsView.Count);

					foreach (GenreGroupViewModel i in groupsView)
						genreGroupDictonary[i.Id] = i;

					IQueryable<GenreViewModel> genres;

					// Online, each genre counts every book linked to it; offline, only books that
					// have a file name or that IsBookExists finds. The state flag records which
					// kind was loaded.
					if (networkStatusProvider.NetworkStatus == NetworkStatus.Online)
					{
						var counts = from bg in db.GetTable<BookGenreRecord>()
									 group bg by bg.GenreId into g
									 select new
									 {
										 GenreId = g.Key,
										 BookCount = g.Count()
									 };

						genres = from gi in db.GetTable<GenreInfo>()
								 join c in counts on gi.Name equals c.GenreId into g
								 from c in g.DefaultIfEmpty()
								 select new GenreViewModel(this)
								 {
									 Name = gi.Name,
									 EnDescription = gi.EnDescription,
									 RuDescription = gi.RuDescription,
									 GroupId = gi.GroupId,
									 Count = c.BookCount
								 };

						state = LoadFlags.AllBooks;
					}
					else
					{
						var counts = from x in db.GetTable<BookGenreRecord>()
									 join b in db.GetTable<BookInfo>() on x.BookId equals b.BookId
									 where b.FileName != null || Fb2Library.Entities.Linq.IsBookExists(db, b)
									 group x by x.GenreId into g
									 select new
									 {
										 GenreId = g.Key,
										 BookCount = g.Count()
									 };

						genres = from gi in db.GetTable<GenreInfo>()
								 join c in counts on gi.Name equals c.GenreId into g
								 from c in g.DefaultIfEmpty()
								 select new GenreViewModel(this)
								 {
									 Name = gi.Name,
									 EnDescription = gi.EnDescription,
									 RuDescription = gi.RuDescription,
									 GroupId = gi.GroupId,
									 Count = c.BookCount
								 };

						state = LoadFlags.AvailableBooks;
					}

					var inDb = genres.ToList();

					genreMap = new Dictionary<string, GenreViewModel>(inDb.Count, StringComparer.Ordinal);

					foreach (var genreViewModel in inDb)
					{
						// The map key and GenreId are the trimmed Name; a later row with the same
						// trimmed id replaces the earlier one in the map, though both rows are
						// added to their group.
						if (!string.IsNullOrEmpty(genreViewModel.Name))
							genreViewModel.GenreId = genreViewModel.Name.Trim();
						genreMap[genreViewModel.GenreId] = genreViewModel;

						GenreGroupViewModel group;

						// A genre whose GroupId matches no group stays in the map for count
						// updates but belongs to no group, so the grid never shows it.
						if (genreGroupDictonary.TryGetValue(genreViewModel.GroupId, out group))
						{
							genreViewModel.Group = group;
							group.Genres.Add(genreViewModel);
						}
					}

					viewSource = groupsView;
				}
			}
			else
			{
				// With no connection string, the tree and map are empty, so waiting actions still
				// run and see no genres.
				viewSource = new ListCollectionView(new List<GenreGroupViewModel>());
				genreMap = new Dictionary<string, GenreViewModel>(StringComparer.Ordinal);
			}
		}

		private void LoadOnlineCounts()
		{
			using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
			{
				var counts = from bg in db.GetTable<BookGenreRecord>()
							 group bg by bg.GenreId into g
							 select new
							 {
								 GenreName = AsString(g.Key),
								 BookCount = g.Count()
							 };

				// Called when going online after an offline load. Count then held books at hand;
				// it becomes the full count and OnlineCount the difference. Example: 7 at hand, 10
				// in all gives OnlineCount 3 and Count 10, which shows 7 while hiding is on.
				foreach (var anthology in counts)
				{
					GenreViewModel genre;

					if (genreMap.TryGetValue(anthology.GenreName.Trim(), out genre))
					{
						genre.OnlineCount = anthology.BookCount - genre.Count;
						genre.Count = anthology.BookCount;
					}
				}

				// Marks full counts as loaded, so later status changes skip this query.
				state |= LoadFlags.AllBooks;
			}
		}

		private void LoadAvailableCounts()
		{
			using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
			{
				var counts = from x in db.GetTable<BookGenreRecord>()
							 join b in db.GetTable<BookInfo>() on x.BookId equals b.BookId
							 where b.FileName != null || Fb2Library.Entities.Linq.IsBookExists(db, b)
							 group x by x.GenreId into g
							 select new
							 {
								 GenreName = AsString(g.Key),
								 BookCount = g.Count()
							 };

				// First every genre is treated as having no books at hand (OnlineCount = Count, so
				// hiding shows 0); the loop then corrects the genres that do have some.
				foreach (var genreViewModel in genreMap.Values)
				{
					genreViewModel.OnlineCount = genreViewModel.Count;
				}

				foreach (var anthology in counts)
				{
					GenreViewModel genre;

					if (genreMap.TryGetValue(anthology.GenreName.Trim(), out genre))
					{
						// Example: Count 10 and 7 books at hand give OnlineCount 3, so the Count
						// getter shows 7 while hiding is on.
						genre.OnlineCount = genre.Count - anthology.BookCount;
					}
				}

				state |= LoadFlags.AvailableBooks;
			}
		}

		#endregion

		/// <summary>
		/// Filter predicates for the collection views: a genre needs a positive Count (after
		/// hiding), a group needs at least one genre left in its filtered view.
		/// </summary>
		private static bool IsGenreNotEmpty(object item)
		{
			var genre = (GenreViewModel)item;

			return genre.Count > 0;
		}

		private static bool IsGroupNotEmpty(object item)
		{
			return ((GenreGroupViewModel)item).GenresView.Count > 0;
		}

		/// <summary>
		/// Before the tree exists, the update is queued for OnGenreTreeCompleted; afterwards it
		/// runs at once.
		/// </summary>
		private void ApplyFilter()
		{
			Action action = UpdateFilter;

			if (viewSource != null)
			{
				action();
				return;
			}

			lock (lockObj)
			{
				actions.Enqueue(action);
			}
		}

		private void UpdateFilter()
		{
			// Null when empty genres are shown, in which case only Filter, if set, limits the
			// genres.
			Predicate<object> filter1 = HideEmptyGenres();

			if (object.ReferenceEquals(Filter, null))
			{
				// The group filter is cleared first so the loop below reaches every group,
				// including those hidden by the previous pass.
				using (viewSource.DeferRefresh())
				{
					viewSource.Filter = null;
				}

				foreach (GenreGroupViewModel group in viewSource)
				{
					if (group.GenresView != null)
					{
						group.GenresView.Filter = (item) =>
						{
							if (filter1 != null)
								return filter1(item);

							return true;
						};
					}
				}

				// The group filter must come after the genre filters because IsGroupNotEmpty reads
				// the filtered GenresView.Count. Example: if all genres of a group have Count 0
				// and empty genres are hidden, the group disappears too.
				using (viewSource.DeferRefresh())
				{
					viewSource.Filter = IsGroupNotEmpty;
				}
			}
			else
			{
				// Filter is evaluated against each GenreViewModel through the page's property
				// descriptors; the result is combined with the empty-genre rule.
				var evaluator = new ExpressionEvaluator(properties, Filter, false);
				using (viewSource.DeferRefresh())
				{
					viewSource.Filter = null;
				}

				foreach (GenreGroupViewModel group in viewSource)
				{
					if (group.GenresView != null)
					{
						using (group.GenresView.DeferRefresh())
						{
							group.GenresView.Filter = delegate(object item)
							{
								bool matchesFilter = evaluator != null ? (bool)evaluator.Evaluate(item) : true;
								if (filter1 != null)
									return matchesFilter & filter1(item);

								return matchesFilter;
							};
						}
					}
				}

				using (viewSource.DeferRefresh())
				{
					viewSource.Filter = IsGroupNotEmpty;
				}
			}
		}

		/// <summary>
		/// Walks only visible groups and visible genres, so a genre hidden by the current filter
		/// cannot be found by SetActiveGenre.
		/// </summary>
		private IEnumerator<GenreViewModel> Genres
		{
			get
			{
				foreach (GenreGroupViewModel group in viewSource)
				{
					foreach (GenreViewModel genre in group.GenresView)
						yield return genre;
				}
			}
		}

		/// <summary>
		/// Same pattern as ApplyFilter: a target that arrives before the tree is built is queued.
		/// </summary>
		private void ActivateTarget()
		{
			if (target != null)
			{
				Action action = SetActiveGenre;

				if (viewSource != null)
				{
					action();
					return;
				}

				lock (lockObj)
				{
					actions.Enqueue(action);
				}
			}
		}

		private void SetActiveGenre()
		{
			Uri uri = new Uri(App.BaseUri, target.Uri);

			if (!string.IsNullOrEmpty(uri.Fragment))
			{
				// The target URI's fragment names the genre: "#id" becomes "id" after the leading
				// '#' is removed.
				string genreId = uri.Fragment.Remove(0, 1);

				if (!string.IsNullOrEmpty(genreId))
				{
					foreach (GenreViewModel genre in new GenericEnumerableWrapper<GenreViewModel>(Genres))
					{
						if (genre.GenreId == genreId)
						{
							DataRecord record = genreGrid.GetRecordFromDataItem(genre, true);
							// The existing selection is cleared and the genre's parent group
							// record expanded, so the activated genre is visible.
							genreGrid.SelectedItems.Records.Clear();

							if (record.ParentDataRecord != null)
							{
								record.ParentDataRecord.IsExpanded = true;
							}

							genreGrid.ActiveRecord = record;
							break;
						}
					}
				}
			}
		}

		private static Field OnInitGenreFieldLayout(Field field)
		{
			return field;
		}

		private static Field OnInitGroupFieldLayout(Field field)
		{
			Field newField = field;

			return newField;
		}

		private void OnLabelPresenterSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var presenter = sender as LabelPresenter;

			if (presenter != null)
			{
				// The genre field's stored label width follows the label's real width once they
				// differ by more than a pixel, which the group columns' bindings then pick up.
				double diff = Math.Abs(presenter.Field.Settings.LabelWidth - presenter.ActualWidth);

				if (diff > 1)
				{
					// A first-column label with an actual width of exactly 89.0 leaves the stored
					// width unchanged.
					if (presenter.Field.ActualPosition.Column == 0 && presenter.ActualWidth == 89.0)
					{
						return;
					}

					presenter.Field.Settings.LabelWidth = presenter.ActualWidth;
				}
			}
		}

		private void OnCopyGenreNameCommand(object sender, ExecutedRoutedEventArgs e)
		{
			// Acts only while the grid has keyboard focus. A group copies its RuName and a genre
			// its RuDescription.
			if (genreGrid.IsKeyboardFocusWithin)
			{
				var record = genreGrid.ActiveRecord as DataRecord;

				if (record != null)
				{
					if (record.DataItem != null)
					{
						var groupViewModel = record.DataItem as GenreGroupViewModel;

						if (groupViewModel != null)
						{
							Clipboard.SetText(groupViewModel.RuName);
							return;
						}

						var genreViewModel = record.DataItem as GenreViewModel;

						if (genreViewModel != null)
						{
							Clipboard.SetText(genreViewModel.RuDescription);
						}
					}
				}
			}
		}

		private void OnNavigateCommand(object sender, ExecutedRoutedEventArgs e)
		{
			IList<GenreViewModel> genres = SelectedGenres;

			if (genres != null)
			{
				// Details are shown for exactly one selected genre; OnCanNavigateCommand leaves
				// CanExecute false otherwise.
				if (genres.Count == 1)
				{
					navigationService.Navigate(new NavigationEntity(new Uri("/Details.xaml", UriKind.Relative), genres.First()));
				}
			}
		}

		private void OnCanNavigateCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			IList<GenreViewModel> genres = SelectedGenres;

			if (genres != null)
			{
				if (genres.Count == 1)
				{
					e.CanExecute = true;
				}
			}
		}

		private void OnAddEmptyBookCommand(object sender, ExecutedRoutedEventArgs e)
		{
			// Reading index 0 relies on OnCanAddEmptyBookCommand, which enables the command only
			// for exactly one selected genre.
			AddEmptyBook.Execute(connectionProvider, navigationService, SelectedGenres[0]);
		}

		private void OnCanAddEmptyBookCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			// A book goes under one genre; a group or an empty selection disables the command.
			e.CanExecute = SelectedGenres != null && SelectedGenres.Count == 1 && !databaseInfoProvider.IsReadOnly;
		}

		private void OnRecordActivatedThrottled(EventPattern<RecordActivatedEventArgs> pattern)
		{
			// Throttle calls in from a timer thread, so the handling is posted to the page's
			// dispatcher.
			Dispatcher.BeginInvoke(new Action(() => OnRecordActivated(pattern.Sender, pattern.EventArgs)));
		}

		private void OnRecordActivated(object sender, RecordActivatedEventArgs e)
		{
			var record = e.Record as DataRecord;

			if (record != null)
			{
				var group = record.DataItem as GenreGroupViewModel;

				if (group != null)
				{
					// A group selects all of its genres, including those the current filter hides,
					// because Genres is the unfiltered list.
					SelectedGenres = new ReadOnlyCollection<GenreViewModel>(group.Genres);
					return;
				}

				var genre = record.DataItem as GenreViewModel;

				if (genre != null)
				{
					SelectedGenres = new[] { genre };
					return;
				}
			}

			// Anything else, such as no record or an unexpected item, clears the selection, which
			// also empties the book list through the reload.
			SelectedGenres = EmptyGenres;
		}

		private void OnFieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e)
		{
			// Only the group layouts are aligned; the genre layout itself is the model and is left
			// unchanged.
			if (object.Equals(genreFieldLayout, e.FieldLayout))
				return;

			List<Field> leftFields = genreFieldLayout.Fields.Select(OnInitGenreFieldLayout).ToList();
			List<Field> rightFields = e.FieldLayout.Fields.Select(OnInitGroupFieldLayout).ToList();

			// Fields pair by index up to the shorter list; group fields beyond that keep their own
			// settings.
			for (int i = 0, l = Math.Min(leftFields.Count, rightFields.Count); i < l; i++)
			{
				rightFields[i].Settings.CellWidth = 0;
				rightFields[i].Settings.LabelWidth = 0;
				rightFields[i].Settings.AllowResize = false;
				Binding binding1 = new Binding();
				// The width follows the label width of the genre field at the same index, and the
				// visibility follows that field's visibility.
				binding1.Path = new PropertyPath("Settings.LabelWidth");
				binding1.Source = leftFields[i];
				BindingOperations.SetBinding(rightFields[i].Settings, FieldSettings.CellWidthProperty, binding1);
				Binding binding2 = new Binding();
				binding2.Path = new PropertyPath("(0)", Field.VisibilityProperty);
				binding2.Source = leftFields[i];
				BindingOperations.SetBinding(rightFields[i], Field.VisibilityProperty, binding2);
			}
		}

		private void OnCommandExecuting(object sender, ExecutingCommandEventArgs e)
		{
			// Cancels the grid's record-next and record-previous commands, so those keys do not
			// move the active record.
			if (e.Command == DataPresenterCommands.RecordNext || e.Command == DataPresenterCommands.RecordPrevious)
			{
				e.Cancel = true;
				e.Handled = true;
			}
		}

		private void OnConnectionStringChanged(EventArgs e)
		{
			// Only drops the tree; the next Loaded event or Refresh rebuilds it for the new
			// connection.
			viewSource = null;
		}

		private void OnConfigurationChanged(ConfigurationChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "GeneralConfigSection":
				case "UIConfigSection":
					UpdateAppearance();
					break;
				case "SqlSyntaxSection":
					lock (lockObj)
					{
						if (viewSource != null)
						{
							ApplyFilter();
						}
					}
					break;
				// Raising "Count" on the page reaches every GenreViewModel through its weak
				// listener, and each then raises its own Count. DeferRefresh holds the view's
				// refresh until that is done, and the filter is then applied to the new values.
				case "HideUnavailableItems":
					useOnlineGenreTable = ShouldHideUnavailableItems();
					lock (lockObj)
					{
						if (viewSource != null)
						{
							using (viewSource.DeferRefresh())
							{
								NotifyPropertyChanged("Count");
							}
							ApplyFilter();
						}
					}
					break;
			}
		}

		private void OnScreenOrientationChanged(ScreenOrientationChangedEventArgs e)
		{
			switch (e.Orientation)
			{
				case ScreenOrientation.Portrait:
					// Portrait collapses the sidebar splitter, landscape shows it, and other
					// orientations leave it as it is.
					gridSplitter.IsCollapsed = true;
					break;
				case ScreenOrientation.Landscape:
					gridSplitter.IsCollapsed = false;
					break;
			}
		}

		private void OnCurrentUserChanged(CurrentUserChangedEventArgs e)
		{
			if (currentView)
			{
				LoadLibraryAsync();
				return;
			}

			defaultView = true;
		}

		private void OnNetworkStatusChanged(NetworkStatusChangedEventArgs e)
		{
			// This handler runs on the UI thread, so the captured scheduler makes the filter
			// continuation run there too.
			TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();

			// Runs at ApplicationIdle priority, so the recount waits until the dispatcher has
			// nothing more urgent.
			Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() => RefreshGenreCounts(scheduler)));
		}

		/// <summary>
		/// Going online needs the full counts, going offline the counts of the books at hand; each kind is loaded once
		/// per genre tree (state), and the filter is applied again once the counts are in.
		/// </summary>
		private void RefreshGenreCounts(TaskScheduler scheduler)
		{
			useOnlineGenreTable = ShouldHideUnavailableItems();
			lock (lockObj)
			{
				if (viewSource == null)
					return;

				using (viewSource.DeferRefresh())
				{
					NotifyPropertyChanged("Count");
				}
			}

			Task task = null;
			if (networkStatusProvider.NetworkStatus == NetworkStatus.Online)
			{
				if ((state & LoadFlags.AllBooks) == 0)
					task = LoadOnlineCountsAsync();
			}
			else if ((state & LoadFlags.AvailableBooks) == 0)
			{
				task = LoadAvailableCountsAsync();
			}

			if (task != null)
				task.ContinueWith(t => ApplyFilter(), scheduler);
			else
				ApplyFilter();
		}

		private void OnViewClosed(ViewClosedEventArgs args)
		{
			// Paths are compared case-insensitively and the layout is saved only when this page's
			// view closes.
			if (Uri.Compare(args.ViewUri, XamlPathUri, UriComponents.PathAndQuery, UriFormat.Unescaped, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				layoutManager.SaveLayout(layout);
			}
		}

		/// <summary>
		/// Stores the filter and the selection in the navigation journal; Replay applies them when
		/// the user navigates back or forward.
		/// </summary>
		public CustomContentState GetContentState()
		{
			var state = new BooksByGenresContentState(Filter, SelectedGenres);

			return state;
		}

		#region Filter configuration handling

		/// <summary>
		/// Reads the General section each time, so a changed setting takes effect on the next
		/// UpdateFilter.
		/// </summary>
		private Predicate<object> HideEmptyGenres()
		{
			var configuration = configManager.GetConfigSection<GeneralConfigSection>("General");

			if (configuration.HideEmptyGenres)
				return IsGenreNotEmpty;

			return null;
		}

		#endregion

		#region Nested types

		/// <summary>
		/// BLToolkit mapping of the BOOK table, with file name, extension and text columns.
		/// </summary>
		[Table(Name = "BOOK")]
		private sealed class BookRecord
		{
			[Column(CanBeNull = false, Name = "BOOKID", IsPrimaryKey = true, IsDbGenerated = true)]
			public int BookId { get; set; }

			[Column(Name = "TEXT")]
			public byte[] Text { get; set; }

			[Column(Name = "FILENAME")]
			public string FileName { get; set; }

			[Column(Name = "EXT")]
			public string Extension { get; set; }

			public int OnlineBookCount { get; set; }
		}

		/// <summary>
		/// Link table from books to genres; LoadLibrary and the count queries filter and group on
		/// it.
		/// </summary>
		[Table(Name = "BOOK_GENRE")]
		private sealed class BookGenreRecord
		{
			[Column(CanBeNull = false, Name = "BOOKID")]
			public int BookId { get; set; }

			[Column(CanBeNull = false, Name = "GENREID")]
			public string GenreId { get; set; }

			[Column(CanBeNull = false, Name = "GROUPID")]
			public string GroupId { get; set; }
		}

		/// <summary>
		/// Pairs a genre id with a book view model.
		/// </summary>
		private sealed class GenreBookItem
		{
			public string GenreId { get; set; }

			public BookViewModel Book { get; set; }
		}

		/// <summary>
		/// A genre group with its genres and a filterable view over them. It listens weakly to each
		/// added genre's Count so that its own summed Count notifies in turn.
		/// </summary>
		private class GenreGroupViewModel : GenreGroup, INotifyPropertyChanged, IWeakEventListener
		{
			private readonly ObservableCollection<GenreViewModel> genres;
			private readonly ListCollectionView genresView;

			public GenreGroupViewModel()
			{
				genres = new ObservableCollection<GenreViewModel>();
				genres.CollectionChanged += OnGenresCollectionChanged;

				// The view wraps the same collection, so genres added later in LoadGenreTree show
				// up in it.
				genresView = new ListCollectionView(genres);
			}

			#region INotifyPropertyChanged Members

			public event PropertyChangedEventHandler PropertyChanged;

			private void OnGenresCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				switch (e.Action)
				{
					// Only additions get a listener; removals and resets are not handled here.
					case NotifyCollectionChangedAction.Add:

						foreach (GenreViewModel item in e.NewItems)
						{
							PropertyChangedEventManager.AddListener(item, this, "Count");
						}

						break;
				}
			}

			#endregion

			/// <summary>
			/// Sums each genre's Count getter, so while hiding is on it adds up the books at hand,
			/// over all genres including filtered ones.
			/// </summary>
			public int Count { get { return genres.Sum(x => x.Count); } }

			#region IWeakEventListener Members

			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(PropertyChangedEventManager))
				{
					var propertyChangedArgs = e as PropertyChangedEventArgs;

					if (propertyChangedArgs != null)
					{
						switch (propertyChangedArgs.PropertyName)
						{
							case "Count":
								{
									NotifyPropertyChanged("Count");
									break;
								}
						}
					}
				}

				// Returning true tells the weak event manager that the event was handled, whatever
				// its kind.
				return true;
			}

			#endregion

			[Localizable(false)]
			[NotifyProperty]
			private void NotifyPropertyChanged(string propertyName)
			{
				PropertyChangedEventHandler handler = PropertyChanged;

				handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			public ListCollectionView GenresView { get { return genresView; } }

			public IList<GenreViewModel> Genres { get { return genres; } }
		}

		/// <summary>
		/// A genre row as the grid binds it. The page reference lets Count depend on the page's
		/// hiding mode.
		/// </summary>
		private class GenreViewModel : GenreInfo, INotifyPropertyChanged, IWeakEventListener
		{
			private int count;
			private int onlineCount;
			private readonly BooksByGenres view;

			public GenreViewModel(BooksByGenres view)
			{
				this.view = view;
				// A weak listener on the page's "Count" notification, so the page can make every
				// genre re-raise Count without holding the genres alive.
				PropertyChangedEventManager.AddListener(view, this, "Count");
			}

			#region INotifyPropertyChanged Members

			public event PropertyChangedEventHandler PropertyChanged;

			#region IWeakEventListener Members

			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(PropertyChangedEventManager))
				{
					var propertyChangedArgs = e as PropertyChangedEventArgs;

					if (propertyChangedArgs != null)
					{
						switch (propertyChangedArgs.PropertyName)
						{
							case "Count":
								{
									NotifyPropertyChanged("Count");
									break;
								}
						}
					}
				}

				return true;
			}

			#endregion

			#endregion

			[Column(Name = "GRGENREID")]
			public string GroupId { get; set; }

			[Column(Name = "BOOKCOUNT")]
			public int Count
			{
				// While hiding is on, the count excludes OnlineCount and never goes below zero.
				// Example: count 10 and onlineCount 3 give 7, and onlineCount 12 gives 0.
				get
				{
					if (view != null && view.HideUnavailableItems)
					{
						return Math.Max(0, (count - onlineCount));
					}

					return count;
				}
				set
				{
					// Raises a change only when the value changes, so an equal value causes no
					// group or grid update.
					if (count != value)
					{
						count = value;
						NotifyPropertyChanged("Count");
					}
				}
			}

			public int OnlineCount
			{
				get { return onlineCount; }
				set
				{
					if (onlineCount != value)
					{
						// Count is raised as well, because the shown Count is derived from
						// OnlineCount while hiding is on.
						onlineCount = value;
						NotifyPropertyChanged("OnlineCount");
						NotifyPropertyChanged("Count");
					}
				}
			}

			public string GenreId { get; set; }

			public GenreGroupViewModel Group { get; set; }

			[Localizable(false)]
			[NotifyProperty]
			private void NotifyPropertyChanged(string propertyName)
			{
				PropertyChangedEventHandler handler = PropertyChanged;

				handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Journal entry for this page: it keeps the filter and the selected genre list, and Replay
		/// applies them to the page found in the navigation content.
		/// </summary>
		[Serializable]
		private sealed class BooksByGenresContentState : CustomContentState
		{
			private readonly CriteriaOperator filter;
			private readonly IList<GenreViewModel> selectedGenres;

			public BooksByGenresContentState(CriteriaOperator filter, IList<GenreViewModel> selectedGenres)
			{
				this.filter = filter;
				this.selectedGenres = selectedGenres;
			}

			public override void Replay(NavigationService navigationService, NavigationMode navigationMode)
			{
				var target = navigationService.Content as NavigationTarget;

				if (target != null)
				{
					var view = target.Page as BooksByGenres;

					if (view != null)
					{
						// Setting Filter runs OnFilterChanged, which re-filters at once or queues
						// the work until the tree is built.
						view.Filter = filter;

						XamDataGrid grid = view.genreGrid;
						IList<GenreViewModel> selectedGenres = this.selectedGenres;

						if (selectedGenres != null)
						{
							// Several genres select their group, a single genre selects itself.
							object itemToSelect = null;

							if (selectedGenres.Count > 1)
							{
								GenreViewModel genre = selectedGenres.First();
								itemToSelect = genre.Group;
							}
							else if (selectedGenres.Count == 1)
							{
								itemToSelect = selectedGenres.First();
							}

							if (itemToSelect != null)
							{
								DataRecord recordToSelect = grid.GetRecordFromDataItem(itemToSelect, true);

								if (recordToSelect != null && !recordToSelect.IsSelected)
								{
									// The existing selection is replaced only when the grid
									// already holds selected records; in any case the found record
									// becomes the active one.
									if (grid.SelectedItems.Records.Count > 0)
									{
										grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
										recordToSelect.IsSelected = true;
									}
								}

								grid.ActiveRecord = recordToSelect;
							}
							else
							{
								// An empty saved selection clears both the selection and the
								// active record.
								grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
								grid.ActiveRecord = null;
							}
						}
					}
				}
			}
		}

		#endregion
	}
}
