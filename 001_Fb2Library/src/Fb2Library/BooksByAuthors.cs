/*
 * Lists authors in a grid and shows the books of the selected author in a list beside it. Authors
 * load on a background task from a query whose book counts depend on the network status: all
 * linked books when online, otherwise only books that have a FileName or pass IsBookExists. The
 * result is wrapped in a ListCollectionView whose filter combines the page's Filter criteria with
 * the hide-empty setting. Activating a grid record is throttled and then marshalled to the
 * dispatcher, where it sets SelectedAuthor; that change starts a BackgroundWorker which loads the
 * author's books. Aggregator events keep the counts, the id lookup and the filter in step with
 * book, author, configuration, user and network changes, and small nested state classes carry what
 * each asynchronous continuation needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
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
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Models;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

namespace Fb2Library
{
    [Export(typeof(Page)), PageMetadata("/BooksByAuthors.xaml", ShowOnStartup = true, MaxOccurs = 1, Position = 0)]
    public partial class BooksByAuthors : Page, INavigableView, IPartImportsSatisfiedNotification, INotifyPropertyChanged, IProvideCustomContentState, IFilteredView
    {
        /// <summary>
        /// Journal entry for this page: GetContentState snapshots the filter and the selections,
        /// and WPF navigation calls Replay when the user returns through the journal.
        /// </summary>
        [Serializable]
        private sealed class BooksByAuthorsContentState : CustomContentState
        {
            private readonly AuthorViewModel selectedAuthor;
            private readonly BookInfo selectedBook;
            private readonly CriteriaOperator filter;

            public BooksByAuthorsContentState(CriteriaOperator filter, AuthorViewModel selectedAuthor, BookInfo selectedBook)
            {
                this.filter = filter;
                this.selectedAuthor = selectedAuthor;
                this.selectedBook = selectedBook;
            }

            /// <summary>
            /// Acts only when the navigation content is a NavigationTarget wrapping a
            /// BooksByAuthors page; any other content is ignored. Setting Filter runs
            /// OnFilterChanged first, so the view is refiltered before the saved author's record is
            /// looked up.
            /// </summary>
            public override void Replay(NavigationService navigationService, NavigationMode navigationMode)
            {
                var page = navigationService.Content as NavigationTarget;
                if (page != null)
                {
                    var control = page.Page as BooksByAuthors;
                    if (control != null)
                    {
                        control.Filter = filter;
                        var dataGrid = control.dataGrid;
                        if (selectedAuthor != null)
                        {
                            var selection = dataGrid.GetRecordFromDataItem(selectedAuthor, false);
                            // The old selection is cleared only when some other record is selected
                            // and the saved author's record is not. With nothing selected, the
                            // record just becomes active.
                            if (selection != null && !selection.IsSelected && dataGrid.SelectedItems.Records.Count > 0)
                            {
                                dataGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                                selection.IsSelected = true;
                            }
                            dataGrid.ActiveRecord = selection;
                        }
                        else
                        {
                            // With no saved author, both the selection and the active record are
                            // cleared, so no author stays active after going back.
                            dataGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                            dataGrid.ActiveRecord = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the author–book link table. Each row ties one author id to one book id, so grouping
        /// rows by AuthorId and counting them gives an author's book count, as the count queries
        /// below do.
        /// </summary>
        [System.Data.Linq.Mapping.Table(Name = "BOOK_AUTOR")]
        private sealed class BookAuthorLink
        {
            [System.Data.Linq.Mapping.Column(CanBeNull = false, Name = "AUTORID")]
            public int AuthorId { get; set; }

            [System.Data.Linq.Mapping.Column(CanBeNull = false, Name = "BOOKID")]
            public int BookId { get; set; }

            [System.Data.Linq.Mapping.Column(Name = "OnlineBookCount")]
            public int OnlineBookCount { get; set; }
        }

        private sealed partial class NetworkStatusRefresh
        {
            /// <summary>
            /// Captured on the UI thread by OnNetworkStatusChanged, so the filter update after a
            /// count load runs back on that thread.
            /// </summary>
            public TaskScheduler scheduler;
            public BooksByAuthors owner;

            /// <summary>
            /// Going online needs the full counts, going offline the counts of the books at hand; each kind is loaded
            /// once per author list (loadFlags), and the filter is applied again once the counts are in.
            /// </summary>
            public void Run()
            {
                // Recomputed before the authors check, so the flag follows the new status even
                // when no author list has been loaded yet.
                owner.hideUnavailableItems = owner.IsHidingUnavailableItems();
                // Without an author list there is no view and no id lookup to write counts into;
                // the next load computes counts for the current status itself.
                if (owner.authors == null)
                {
                    return;
                }
                // DeferRefresh holds the view's refresh until it is disposed, so bindings reacting
                // to the notification do not make the view refresh once per change.
                using (owner.mainDataView.DeferRefresh())
                {
                    owner.OnPropertyChanged("HideUnavailableItems");
                }
                Task task = null;
                // LoadAuthors sets loadFlags to exactly one kind. For example, authors loaded
                // online have TotalCounts; switching offline loads the available counts and adds
                // AvailableCounts. Once both bits are set, later switches only refilter.
                if (owner.networkStatusProvider.NetworkStatus == NetworkStatus.Online)
                {
                    if ((owner.loadFlags & LoadFlags.TotalCounts) == 0)
                    {
                        task = owner.OnListBookRefreshed();
                    }
                }
                else if ((owner.loadFlags & LoadFlags.AvailableCounts) == 0)
                {
                    task = owner.OnLoadCounts();
                }
                if (task != null)
                {
                    // UpdateFilter touches the view, so it waits for the count task and runs on
                    // the UI scheduler. When no load is needed, it runs at once.
                    task.ContinueWith(t => owner.UpdateFilter(), scheduler);
                }
                else
                {
                    owner.UpdateFilter();
                }
            }
        }

        private sealed partial class RecordActivation
        {
            /// <summary>
            /// Carries one throttled activation event into a dispatcher callback. Apply hands the
            /// original sender and arguments to the record-activation handler.
            /// </summary>
            public EventPattern<RecordActivatedEventArgs> eventPattern;
            public BooksByAuthors owner;

            public void Apply()
            {
                owner.OnActiveRecordChanged(eventPattern.Sender, eventPattern.EventArgs);
            }
        }

        private sealed partial class AuthorBooksLoadState
        {
            /// <summary>
            /// Per-request state for one book load: selectedAuthor2 is the author selected when the
            /// request started, and books is filled by LoadBooks on the worker thread.
            /// </summary>
            public AuthorViewModel selectedAuthor2;
            public BookBuffer<BookViewModel> books;
            public CompletionHandler scope;
            public BooksByAuthors owner;

            /// <summary>
            /// The selected author's books with the current user's marks; none without an author or a database.
            /// </summary>
            public void LoadBooks(object sender, DoWorkEventArgs e)
            {
                var connectionProvider = owner.connectionProvider;
                // The early return leaves books null, and OnBooksLoaded then shows
                // BookViewModel.Empty. A cleared selection therefore empties the book list instead
                // of keeping the previous author's books.
                if (selectedAuthor2 == null || string.IsNullOrEmpty(connectionProvider.ConnectionString))
                {
                    return;
                }
                int authorId = selectedAuthor2.Id;
                using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
                {
                    // The base query already carries the current user's marks. It is narrowed to
                    // books that have a link row for this author id, which was read once into a
                    // local for the query to capture.
                    var query = VirtualFolderViewModel.GetBaseQuery(db, owner.userInfoProvider.CurrentUserId)
                        .Where(b => db.GetTable<BookAuthorLink>().Any(l => l.BookId == b.BookId && l.AuthorId == authorId));
                    // ToList runs the query while the DbManager is still open, before the using
                    // block disposes it.
                    books = new BookBuffer<BookViewModel>(query.ToList());
                }
            }

            /// <summary>
            /// Shows the books only while their author is still the selected one; a later selection shows its own.
            /// </summary>
            public void OnBooksLoaded(object sender, RunWorkerCompletedEventArgs e)
            {
                // The busy state is cleared before the error check, so a failed load does not
                // leave the indicator spinning.
                scope.Stop();
                owner.busyIndicator.IsBusy = false;
                if (e.Error != null)
                {
                    // RunWorkerCompleted reports a DoWork exception only through e.Error.
                    // Rethrowing here surfaces it on the UI thread.
                    throw new TargetInvocationException(e.Error);
                }
                // Worked case: author A is selected and its load starts; the user selects B before
                // it ends. A's completion then sees SelectedAuthor is B and drops its books, and
                // B's own load fills the list.
                if (ReferenceEquals(owner.SelectedAuthor, selectedAuthor2))
                {
                    owner.bookList.DataSource = books ?? BookViewModel.Empty;
                }
            }
        }

        private sealed partial class AuthorSelectionState
        {
            /// <summary>
            /// State for one author reload: author is the selection to restore, and scope is
            /// stopped when the load completes.
            /// </summary>
            public CompletionHandler scope;
            public BooksByAuthors owner;
            public AuthorViewModel author;

            /// <summary>
            /// Puts the loaded authors in the grid behind the page's filter, then selects the author that was selected
            /// before the reload (matched by id), or the one the navigation target names.
            /// </summary>
            public void OnAuthorsLoaded(Task<BookBuffer<AuthorViewModel>> task)
            {
                // Runs on the UI scheduler captured in Refresh. task.Result rethrows if
                // LoadAuthors failed.
                scope.Stop();
                owner.busyIndicator.IsBusy = false;
                owner.authors = task.Result;
                // Rebuilt from the new list, so every id lookup in the event handlers refers to
                // the current view model instances.
                owner.authorsDictionary = new AuthorLookup(owner.authors);
                owner.mainDataView = new ListCollectionView(owner.authors);
                // The filter is set before the view becomes the grid's DataSource, so the grid
                // first shows the filtered set.
                owner.UpdateFilter();
                owner.dataGrid.DataSource = owner.mainDataView;
                AuthorViewModel selection;
                // Matched by Id rather than by reference, because the reload created new view
                // model instances and the old reference is not in the list.
                if (author != null && owner.authorsDictionary.TryGetValue(author.Id, out selection))
                {
                    owner.dataGrid.ActiveRecord = owner.dataGrid.GetRecordFromDataItem(selection, false);
                }
                else
                {
                    owner.SelectTargetAuthor();
                }
            }
        }

        /// <summary>
        /// Writes to the attached debugger's output through the Win32 call. It is used only by the
        /// tracing in Refresh().
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "OutputDebugString")]
        private static extern void OutputDebugString(string message);

        /// <summary>
        /// Filtered view over authors. It is replaced on each load, and UpdateFilter and
        /// OnPropertyChanged work on its Filter.
        /// </summary>
        private ListCollectionView mainDataView;
        /// <summary>
        /// Null until the first load and again after a connection string change;
        /// AuthorListRegionCreated and the event handlers test this to decide whether to act.
        /// </summary>
        private BookBuffer<AuthorViewModel> authors;
        /// <summary>
        /// Id to view model lookup over authors, kept in step by the added and removed author
        /// handlers.
        /// </summary>
        private AuthorLookup authorsDictionary;
        /// <summary>
        /// AuthorViewModel property descriptors, against which ExpressionEvaluator resolves the
        /// property names in Filter.
        /// </summary>
        private readonly PropertyDescriptorCollection properties;
        private NavigationTarget target;
        /// <summary>
        /// Cached result of IsHidingUnavailableItems, exposed as HideUnavailableItems and refreshed
        /// on network and configuration changes.
        /// </summary>
        private bool hideUnavailableItems;
        private IConnectionProvider connectionProvider;
        private IEventAggregator eventAggregator;
        private IConfigManager configManager;
        private IUserInfoProvider userInfoProvider;
        private IDatabaseInfoProvider databaseInfoProvider;
        private ILayoutManager layoutManager;
        private IAuthorInfoService authorInfoService;
        private IProgressMonitor progressMonitor;
        private IImageLoadingService loadingService;
        private IAsyncManager asyncManager;
        private INetworkStatusProvider networkStatusProvider;
        private NavigationService navigation;
        private MergeAuthorsWindow mergeAuthorsWindow;
        private Window window;
        private readonly ICommand contextCommand;
        private IEnumerable<Lazy<ICommand, ICommandMetadataView>> contextMenuCommands;
        /// <summary>
        /// A user change while the page is inactive sets needReload, and Activate then performs the
        /// deferred book reload.
        /// </summary>
        private bool isActive;
        private bool needReload;
        /// <summary>
        /// Records which count kind the authors currently hold, so NetworkStatusRefresh loads each
        /// kind only once per list.
        /// </summary>
        private LoadFlags loadFlags;
        /// <summary>
        /// Stylus drag state: the press point, the press time and the grid offsets at press.
        /// OnStylusMove and OnStylusUp measure from these.
        /// </summary>
        private Point scrollPositionAtPress;
        private DateTime lastMoveTime;
        private Point scrollDownDataContext;
        private IViewLayout viewLayout;

        /// <summary>
        /// With recomposition, each change to the imported command set reassigns this setter, and
        /// the context menu is rebuilt.
        /// </summary>
        [ImportMany("AuthorList.ContextMenu", typeof(ICommand), AllowRecomposition = true)]
        protected IEnumerable<Lazy<ICommand, ICommandMetadataView>> ContextMenuCommands
        {
            set
            {
                contextMenuCommands = value;
                UpdateContextMenu();
            }
        }

        /// <summary>
        /// Main window, used as the owner of the confirmation and error dialogs.
        /// </summary>
        [Import("MainWindow")]
        protected Window Window
        {
            set { window = value; }
        }

        public const string SourcePath = "/BooksByAuthors.xaml";
        /// <summary>
        /// Compared with the closed view's URI in OnViewClosed, so only this page's closing saves
        /// its layout.
        /// </summary>
        static readonly Uri pageUri = new Uri(SourcePath, UriKind.Relative);
        /// <summary>
        /// Every value change of SelectedAuthor runs UpdateSelection, which reloads the book list.
        /// </summary>
        public static readonly DependencyProperty SelectedAuthorProperty =
            DependencyProperty.Register("SelectedAuthor", typeof (AuthorViewModel), typeof (BooksByAuthors),
                                        new FrameworkPropertyMetadata(null, OnSelectedAuthorChanged));
        /// <summary>
        /// Changes of SelectedBook are copied into SelectedItem by OnSelectedItemChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedBookProperty =
            DependencyProperty.Register("SelectedBook", typeof(BookInfo), typeof(BooksByAuthors),
                                        new FrameworkPropertyMetadata(null, OnSelectedItemChanged));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof (Object), typeof (BooksByAuthors),
                                        new UIPropertyMetadata());
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Changing Filter refilters the author view through OnFilterChanged.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", 
            typeof(CriteriaOperator), typeof(BooksByAuthors), new FrameworkPropertyMetadata(null, OnFilterChanged));

        /// <summary>
        /// Target of the inertia animation. The change callback pushes each animated value to the
        /// grid's vertical offset.
        /// </summary>
        public static readonly DependencyProperty ScrollOffsetProperty = DependencyProperty.Register("ScrollOffset", 
            typeof(double), typeof(BooksByAuthors), new UIPropertyMetadata(ScrollOffsetPropertyChanged));

        public BooksByAuthors()
        {
            InitializeComponent();
            // Read once, because every UpdateFilter call with criteria builds an evaluator over
            // these descriptors.
            properties = TypeDescriptor.GetProperties(typeof(AuthorViewModel));
            // Flicks are turned off so the stylus handlers below do the drag scrolling and inertia
            // themselves.
            Stylus.SetIsFlicksEnabled(dataGrid, false);
            // Binds AutoFit to the Visibility of every field in the Record layout. The converter
            // recomputes AutoFit whenever a field is shown or hidden.
            var multiBinding = new MultiBinding {Mode = BindingMode.OneWay, Converter = new VisibilitytoAutoFitConverter()};
            foreach (var field in dataGrid.FieldLayouts["Record"].Fields)
            {
                var binding = new Binding("Visibility") { Source = field };
                multiBinding.Bindings.Add(binding);
            }
            dataGrid.SetBinding(DataPresenterBase.AutoFitProperty, multiBinding);
            // Toggles the sidebar splitter; Activate registers it with the main window's command
            // and Deactivate unregisters it.
            contextCommand = new SidebarToggleCommand(gridSplitter);
            // Activation is applied only after 750 ms without another one. For example, arrowing
            // quickly through five authors loads books once, for the last. Throttle emits off the
            // UI thread, so the handler dispatches back to it.
            var connectable = Observable.FromEventPattern<RecordActivatedEventArgs>(dataGrid, "ActiveRecordChanged").Throttle(TimeSpan.FromMilliseconds(750));
            connectable.Subscribe(OnActiveRecordChanged);
        }

        /// <summary>
        /// Counts the Visible values among the bound field visibilities and yields AutoFit true
        /// when at most two are visible. For example, with one of three fields hidden, 2 ≤ 2 gives
        /// true; with all three shown, it gives false. It converts one way only.
        /// </summary>
        private class VisibilitytoAutoFitConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, 
                System.Globalization.CultureInfo culture)
            {
                var n = values.Cast<Visibility>().Count(q => q == Visibility.Visible);
                return n <= 2;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// MEF sets these imports before it calls OnImportsSatisfied, which subscribes to events
        /// and builds the layout through them.
        /// </summary>
        [Import(typeof (IConnectionProvider))]
        public IConnectionProvider ConnectionProvider
        {
            set { connectionProvider = value; }
        }

        [Import(typeof (IEventAggregator))]
        protected IEventAggregator EventAggregator
        {
            set { eventAggregator = value; }
        }

        [Import(typeof (IUserInfoProvider))]
        protected IUserInfoProvider UserInfoProvider
        {
            set { userInfoProvider = value; }
        }

        [Import(typeof (IDatabaseInfoProvider))]
        protected IDatabaseInfoProvider DatabaseInfoProvider
        {
            set { databaseInfoProvider = value; }
        }

        [Import(typeof (IConfigManager))]
        protected IConfigManager ConfigManager
        {
            set { configManager = value; }
        }

        [Import(typeof (ILayoutManager))]
        protected ILayoutManager LayoutManager
        {
            set { layoutManager = value; }
        }

        [Import(typeof (IAuthorInfoService))]
        protected IAuthorInfoService AuthorInfoService
        {
            set { authorInfoService = value; }
        }

        [Import(typeof (IProgressMonitor))] 
        protected IProgressMonitor ProgressMonitor
        {
            set { progressMonitor = value; }
        }

        [Import(typeof (MergeAuthorsWindow))]
        public MergeAuthorsWindow MergeAuthorsWindow
        {
            set { mergeAuthorsWindow = value; }
        }

        [Import(typeof(IImageLoadingService))]
        protected IImageLoadingService LoadingService
        {
            set { loadingService = value; }
        }

        [Import(typeof(IAsyncManager))]
        protected IAsyncManager AsyncManager
        {
            set { asyncManager = value; }
        }

        [Import(typeof(INetworkStatusProvider))]
        protected INetworkStatusProvider NetworkStatusProvider
        {
            set { networkStatusProvider = value; }
        }

        [Import(typeof(NavigationService))]
        protected NavigationService Navigation
        {
            set { navigation = value; }
        }

        /// <summary>
        /// Private dependency property; setting it runs OnSelectedAuthorChanged and so starts a
        /// book load.
        /// </summary>
        AuthorViewModel SelectedAuthor { get { return (AuthorViewModel)GetValue(SelectedAuthorProperty); }
            set { SetValue(SelectedAuthorProperty, value); }
        }

        public BookInfo SelectedBook { get { return (BookInfo)GetValue(SelectedBookProperty); }
            set { SetValue(SelectedBookProperty, value); }
        }

        public Object SelectedItem { get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public CriteriaOperator Filter { get { return (CriteriaOperator)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        public double ScrollOffset { get { return (double)GetValue(ScrollOffsetProperty); }
            set { SetValue(ScrollOffsetProperty, value); }
        }

        /// <summary>
        /// Only a different reference triggers selection. After each author load,
        /// AuthorSelectionState also calls SelectTargetAuthor when no earlier author is matched, so
        /// a target set before the authors arrive is applied then.
        /// </summary>
        public NavigationTarget Target
        {
            get { return target; }
            set
            {
                if (!ReferenceEquals(target, value))
                {
                    target = value;
                    SelectTargetAuthor();
                }
            }
        }

        public bool HideUnavailableItems { get { return hideUnavailableItems; } }

        /// <summary>
        /// True only when both services are imported, the general section's HideUnavailableItems is
        /// on, and the network status is Offline.
        /// </summary>
        bool IsHidingUnavailableItems()
        {
            if (configManager != null && networkStatusProvider != null)
            {
                var c = configManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
                if (c.HideUnavailableItems && (networkStatusProvider.NetworkStatus == NetworkStatus.Offline))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Snapshot kept in the navigation journal; BooksByAuthorsContentState.Replay restores it
        /// on return.
        /// </summary>
        public CustomContentState GetContentState()
        {
            return new BooksByAuthorsContentState(Filter, SelectedAuthor, SelectedBook);
        }

        [NotifyProperty]
        private void OnPropertyChanged(String propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Applies a count change and writes the author back into authors at its own index only
        /// when its filter result flipped. show holds the result before the change, and XOR with
        /// the result after it is true only on a flip. For example, with HideEmptyAuthors on,
        /// deleting an author's only book takes Count from 1 to 0; true XOR false is true, so the
        /// item is rewritten. Without a filter, only the change runs.
        /// </summary>
        void OnPropertyChanged(AuthorViewModel author, Action<AuthorViewModel> action)
        {
            var show = false;
            var filter = mainDataView.Filter;
            if (filter != null) show = filter(author);
            action(author);
            if (filter != null)
            {
                show ^= filter(author);
                if (show)
                {
                    var idx = authors.IndexOf(author);
                    if (idx >= 0) authors[idx] = author;
                }
            }
        }

        /// <summary>
        /// Subscribes to the aggregator events, marshalled to the UI thread except ViewClosed, then
        /// sets up the layout, the merge window and the text options. Every import used here must
        /// already be set.
        /// </summary>
        public void OnImportsSatisfied()
        {
            var ev = eventAggregator.GetEvent<ConnectionStringChangedEvent>();
            ev.Subscribe(ThreadOption.UIThread, OnConnectionStringChanged);

            var authorAdded = eventAggregator.GetEvent<AuthorAddedEvent>();
            authorAdded.Subscribe(ThreadOption.UIThread, OnAuthorAdded);

            var authorRemoved = eventAggregator.GetEvent<AuthorRemovedEvent>();
            authorRemoved.Subscribe(ThreadOption.UIThread, OnAuthorRemoved);

            var bookAdded = eventAggregator.GetEvent<BookAddedEvent>();
            bookAdded.Subscribe(ThreadOption.UIThread, OnBookAdded);

            var bookUpdated = eventAggregator.GetEvent<BookUpdatedEvent>();
            bookUpdated.Subscribe(ThreadOption.UIThread, OnBookUpdated);

            var bookRemoved = eventAggregator.GetEvent<BookRemovedEvent>();
            bookRemoved.Subscribe(ThreadOption.UIThread, OnBookDeleted);

            // A book marked (read, to read, favourite, rating, label) shows its mark once the list is read again.
            eventAggregator.GetEvent<BookMarkChanged>().Subscribe(ThreadOption.UIThread, e => UpdateSelection());

            var configChanged = eventAggregator.GetEvent<ConfigurationChangedEvent>();
            configChanged.Subscribe(ThreadOption.UIThread, OnConfigChanged);

            var screenOrientationChanged = eventAggregator.GetEvent<ScreenOrientationChangedEvent>();
            screenOrientationChanged.Subscribe(ThreadOption.UIThread, OnScreenOrientationChanged);

            var currentUserChanged = eventAggregator.GetEvent<CurrentUserChangedEvent>();
            currentUserChanged.Subscribe(ThreadOption.UIThread, OnCurrentUserChanged);

            var networkStatusChanged = eventAggregator.GetEvent<NetworkStatusChangedEvent>();
            networkStatusChanged.Subscribe(ThreadOption.UIThread, OnNetworkStatusChanged);

            // The layout is keyed by this page's path. The three controls are registered before
            // ApplyLayout, and OnViewClosed saves the same layout.
            viewLayout = layoutManager.CreateLayout(SourcePath);
            viewLayout.RegisterControl(dataGrid);
            viewLayout.RegisterControl(bookList);
            viewLayout.RegisterControl(gridSplitter);

            var viewClosedEvent = eventAggregator.GetEvent<ViewClosedEvent>();
            // Runs on the publisher's thread rather than being marshalled to the UI thread.
            viewClosedEvent.Subscribe(ThreadOption.PublisherThread, OnViewClosed);

            var currentCultureChanged = eventAggregator.GetEvent<CurrentCultureChangedEvent>();
            currentCultureChanged.Subscribe(ThreadOption.UIThread, OnCurrentCultureChanged);

            // The shared merge window becomes a modal child of contentGrid, and both merge and
            // synonym commands reuse it.
            mergeAuthorsWindow.IsModal = true;
            contentGrid.Children.Add(mergeAuthorsWindow);
            LoadTextFormattingMode();
            hideUnavailableItems = IsHidingUnavailableItems();

            layoutManager.ApplyLayout(viewLayout);
        }

        /// <summary>
        /// Runs the book reload deferred by a user change while inactive, then registers the book
        /// list and sidebar commands. Deactivate unregisters them again.
        /// </summary>
        public void Activate()
        {
            isActive = true;
            if (needReload)
            {
                UpdateSelection();
                needReload = false;
            }

            bookList.RegisterCommands();
            MainWindow.ToggleSidebarCommand.RegisterCommand(contextCommand);
        }

        public void Deactivate()
        {
            isActive = false;
            bookList.UnregisterCommands();
            MainWindow.ToggleSidebarCommand.UnregisterCommand(contextCommand);
        }

        /// <summary>
        /// Loads authors only when none are held, which is the first time or after a connection
        /// string change cleared them. Refresh() itself skips while the busy indicator is on.
        /// </summary>
        private void AuthorListRegionCreated(object sender, RoutedEventArgs e)
        {
            if (authors != null) return;
            Refresh();
        }

        /// <summary>
        /// Starts the book list with the empty source until an author's books arrive.
        /// </summary>
        private void PageInitialized(object sender, EventArgs e)
        {
            bookList.DataSource = BookViewModel.Empty;
        }

        /// <summary>
        /// Applies the configured text formatting and rendering modes to the whole page. A missing
        /// section leaves the current modes.
        /// </summary>
        private void LoadTextFormattingMode()
        {
            var config = configManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
            if (config != null)
            {
                TextOptions.SetTextFormattingMode(this, config.TextFormattingMode);
                TextOptions.SetTextRenderingMode(this, config.TextRenderingMode);
            }
        }

        /// <summary>
        /// Every change, including to null, starts a book load for the new value.
        /// </summary>
        static void OnSelectedAuthorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var view = sender as BooksByAuthors;
            if (view != null)
            {
                view.UpdateSelection();
            }
        }

        /// <summary>
        /// Mirrors SelectedBook into SelectedItem. UpdateSelection also writes the author there, so
        /// SelectedItem holds whichever changed last.
        /// </summary>
        static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var view = sender as BooksByAuthors;
            if (view != null)
            {
                view.SelectedItem = e.NewValue;
            }
        }

        /// <summary>
        /// Starts a book load for the current SelectedAuthor and keeps the grid's active record on
        /// that author. With a null author the worker still runs, and its completion shows the
        /// empty list.
        /// </summary>
        private void UpdateSelection()
        {
            var author = SelectedAuthor;
            var state = new AuthorBooksLoadState
            {
                owner = this,
                selectedAuthor2 = author,
                books = null,
                scope = new CompletionHandler()
            };
            // The busy overlay is shown only while incremental search is idle, so typing a search
            // in the grid is not covered by it.
            if (IncrementalSearchBehavior.GetDataPresenterState(dataGrid) == DataPresenterState.Idle)
            {
                busyIndicator.IsBusy = true;
            }
            // The worker is created on the UI thread, so its RunWorkerCompleted handler runs there
            // while DoWork runs on the thread pool.
            var bgw = new BackgroundWorker();
            bgw.DoWork += state.LoadBooks;
            bgw.RunWorkerCompleted += state.OnBooksLoaded;
            SelectedItem = author;
            bgw.RunWorkerAsync();

            // When the selection came from elsewhere, such as a content state or a target, the
            // grid is moved to that author. The throttled activation then sets SelectedAuthor to
            // the same value, and WPF raises no change callback for an equal value, so there is no
            // second load.
            if (author != null)
            {
                var record = dataGrid.ActiveRecord as DataRecord;
                // ReSharper disable CompareNonConstrainedGenericWithNull
                if (record != null)
                // ReSharper restore CompareNonConstrainedGenericWithNull
                {
                    if (!ReferenceEquals(record.DataItem, author))
                    {
                        dataGrid.ActiveRecord = dataGrid.GetRecordFromDataItem(author, false);
                    }
                }
                else
                {
                    dataGrid.ActiveRecord = dataGrid.GetRecordFromDataItem(author, false);
                }
            }
        }

        /// <summary>
        /// Reloads without an author to restore, so selection falls back to the navigation target.
        /// </summary>
        private void RefreshAll()
        {
            Refresh(null);
        }

        /// <summary>
        /// Never run directly. BLToolkit replaces calls to it inside a query with
        /// FullNameExpression, or with DisplayNameExpression for the Firebird configuration.
        /// </summary>
        [MethodExpression("FullNameExpression")]
        [MethodExpression("Firebird", "DisplayNameExpression")]
        static String GetName(Author a)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds author =&gt; author.FullName from the property getter, for the query translation
        /// above.
        /// </summary>
        [ExpressionSource]
        private static System.Linq.Expressions.Expression<Func<Author, string>> FullNameExpression()
        {
            var a = System.Linq.Expressions.Expression.Parameter(typeof (Author), "author");
            var f = System.Linq.Expressions.Expression.Property(a, typeof(Author).GetMethod("get_FullName"));
            return System.Linq.Expressions.Expression.Lambda<Func<Author, string>>(f, a);
        }

        /// <summary>
        /// Same shape as FullNameExpression, but reads DisplayName.
        /// </summary>
        [ExpressionSource]
        private static System.Linq.Expressions.Expression<Func<Author, string>> DisplayNameExpression()
        {
            var a = System.Linq.Expressions.Expression.Parameter(typeof(Author), "author");
            var f = System.Linq.Expressions.Expression.Property(a, typeof(Author).GetMethod("get_DisplayName"));
            return System.Linq.Expressions.Expression.Lambda<Func<Author, string>>(f, a);
        }

        #region Refresh

        /// <summary>
        /// Shows the busy state, runs LoadAuthors through the async manager, and continues on the
        /// scheduler captured here. It must therefore be called on the UI thread.
        /// </summary>
        private void Refresh(AuthorViewModel author)
        {
            var state = new AuthorSelectionState { author = author, owner = this };
            var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            state.scope = new CompletionHandler();
            busyIndicator.IsBusy = true;
            var task = asyncManager.StartOperationAsync(LoadAuthors);
            task.ContinueWith(state.OnAuthorsLoaded, scheduler);
        }

        /// <summary>
        /// Loads total link counts per author on a worker task. Count still holds the available
        /// count, so the difference becomes OnlineCount. For example, with 3 available and 5 linked
        /// books, OnlineCount becomes 2 and Count becomes 5. Ids missing from the lookup are
        /// skipped, and authors without links keep their values.
        /// </summary>
        private Task OnListBookRefreshed()
        {
            var task = Task.Factory.StartNew(delegate ()
            {
                using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
                {
                    var groupedBooks = from a in db.GetTable<BookAuthorLink>()
                                       group a by a.AuthorId into g
                                       select new
                                       {
                                           AuthorId = g.Key,
                                           BookCount = g.Count()
                                       };
                    foreach (var a in groupedBooks)
                    {
                        AuthorViewModel authorViewModel;
                        if (authorsDictionary.TryGetValue(a.AuthorId, out authorViewModel))
                        {
                            authorViewModel.OnlineCount = a.BookCount - authorViewModel.Count;
                            authorViewModel.Count = a.BookCount;
                        }
                    }
                    loadFlags |= LoadFlags.TotalCounts;
                }
            });
            return task;
        }

        /// <summary>
        /// Loads available counts while Count still holds totals. Each OnlineCount starts equal to
        /// Count, then authors with available books get Count minus that number. For example, Count
        /// 5 with 3 available gives OnlineCount 2; an author with none available and Count 4 keeps
        /// 4. Count is not changed.
        /// </summary>
        private Task OnLoadCounts()
        {
            var task = Task.Factory.StartNew(delegate()
            {
                using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
                {
                    var authorsWithOnlineBooks = from a in db.GetTable<BookAuthorLink>()
                        join b in db.GetTable<BookInfo>() on a.BookId equals b.BookId
                        where b.FileName != null || Entities.Linq.IsBookExists(db, b)
                        select a;
                    var groupedAuthors = from a in authorsWithOnlineBooks
                        group a by a.AuthorId into g
                        select new
                        {
                            AuthorId = g.Key,
                            BookCount = g.Count()
                        };
                    foreach (var a in authors)
                    {
                        a.OnlineCount = a.Count;
                    }
                    foreach (var a in groupedAuthors)
                    {
                        AuthorViewModel authorViewModel;
                        if (authorsDictionary.TryGetValue(a.AuthorId, out authorViewModel))
                        {
                            authorViewModel.OnlineCount = authorViewModel.Count - a.BookCount;
                        }
                    }
                    loadFlags |= LoadFlags.AvailableCounts;
                }
            });
            return task;
        }

        /// <summary>
        /// Runs on the async manager's worker. Without a connection string it returns an empty
        /// buffer. Otherwise it returns real authors followed by visible synonyms; synonym rows
        /// carry the real author's id, a null FullName and IsAlias set.
        /// </summary>
        private BookBuffer<AuthorViewModel> LoadAuthors()
        {
            if (!string.IsNullOrEmpty(connectionProvider.ConnectionString))
            {
                IQueryable<AuthorViewModel> enumerable;
                using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
                {
                    var authorQuery = db.GetTable<Author>().Select(a => new AuthorViewModel {Id = a.Id, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName, NickName = a.NickName, FullName = GetName(a), IsAlias = false})
                        .Concat(db.GetTable<AuthorSynonym>().Where(o => o.Visible == true).Select(a => new AuthorViewModel {Id = a.AuthorId, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName, NickName = a.NickName, FullName = null, IsAlias = true}));
                    // Online counts every link row; offline counts only links to books with a
                    // FileName or passing IsBookExists. GroupJoin with DefaultIfEmpty is a left
                    // join, so authors without counted books stay in the list.
                    if (networkStatusProvider.NetworkStatus == NetworkStatus.Online)
                    {
                        enumerable = authorQuery.GroupJoin(from a in db.GetTable<BookAuthorLink>()
                                                       group a by a.AuthorId into g
                                                       select new
                                                       {
                                                           AuthorId = g.Key,
                                                           BookCount = g.Count()
                                                       }, o => o.Id, p => p.AuthorId, (a, g) => new
                                                           {
                                                               a,
                                                               g
                                                           })
                                                     .SelectMany(o => o.g.DefaultIfEmpty(), (s, t) => new { s.a, t })
                                                     .Select(
                                                       a =>
                                                       new AuthorViewModel(this)
                                                           {
                                                               Id =
                                                                   a.a.Id,
                                                               FirstName =
                                                                   a.a.FirstName,
                                                               MiddleName =
                                                                   a.a.MiddleName,
                                                               LastName =
                                                                   a.a.LastName,
                                                               NickName =
                                                                   a.a.NickName,
                                                               FullName =
                                                                   a.a.FullName,
                                                               IsAlias =
                                                                   a.a.IsAlias,
                                                               Count =
                                                                   a.t.BookCount
                                                           });
                        // Assigned rather than combined, so a reload drops the count kind loaded
                        // before it.
                        loadFlags = LoadFlags.TotalCounts;
                    }
                    else
                    {
                        enumerable = authorQuery.GroupJoin((from a in db.GetTable<BookAuthorLink>()
                                                        join b in db.GetTable<BookInfo>() on a.BookId equals b.BookId
                                                        where b.FileName != null || Entities.Linq.IsBookExists(db, b)
                                                        group a by a.AuthorId into g
                                                        select new
                                                        {
                                                            AuthorId = g.Key,
                                                            BookCount = g.Count()
                                                        }), o => o.Id, p => p.AuthorId, (a, g) => new
                                                        {
                                                            a,
                                                            g
                                                        })
                                                     .SelectMany(o => o.g.DefaultIfEmpty(), (s, t) => new { s.a, t })
                                                     .Select(
                                                       a =>
                                                       new AuthorViewModel(this)
                                                       {
                                                           Id =
                                                                   a.a.Id,
                                                           FirstName =
                                                                   a.a.FirstName,
                                                           MiddleName =
                                                                   a.a.MiddleName,
                                                           LastName =
                                                                   a.a.LastName,
                                                           NickName =
                                                                   a.a.NickName,
                                                           FullName =
                                                                   a.a.FullName,
                                                           IsAlias =
                                                                   a.a.IsAlias,
                                                           Count =
                                                                   a.t.BookCount
                                                       });
                        loadFlags = LoadFlags.AvailableCounts;
                    }
                    // ToList runs the query before the DbManager is disposed.
                    return new BookBuffer<AuthorViewModel>(enumerable.ToList());
                }
            }
            return new BookBuffer<AuthorViewModel>();
        }

        /// <summary>
        /// Public reload that keeps the selected author. It is skipped, with a trace and stack
        /// written to the debug output, while the busy indicator is on.
        /// </summary>
        public void Refresh()
        {
            OutputDebugString("Refresh As Client Refresh Conditionally: ");
            if (busyIndicator.IsBusy)
            {
                OutputDebugString("Refresh skipped");
                OutputDebugString("Cancel Refresh with " + Environment.StackTrace);
                return;
            }
            Refresh(SelectedAuthor);
        }

        /// <summary>
        /// Receives the throttled event off the UI thread and queues it to the dispatcher, because
        /// setting SelectedAuthor needs the UI thread.
        /// </summary>
        private void OnActiveRecordChanged(EventPattern<RecordActivatedEventArgs> e)
        {
            var activation = new RecordActivation { eventPattern = e, owner = this };
            Dispatcher.BeginInvoke(new Action(activation.Apply));
        }

        /// <summary>
        /// Any record without an AuthorViewModel item, or no record at all, clears SelectedAuthor.
        /// </summary>
        private void OnActiveRecordChanged(object sender, RecordActivatedEventArgs e)
        {
            var record = e.Record as DataRecord;
            var author = record != null ? record.DataItem as AuthorViewModel : null;
            if (author != null)
            {
                SelectedAuthor = author;
            }
            else
            {
                SelectedAuthor = null;
            }
        }

        /// <summary>
        /// Returns null when HideEmptyAuthors is off, so with no criteria the view has no filter
        /// and shows every author.
        /// </summary>
        Predicate<object> GetHideEmptyItemsPredicate()
        {
            var c = configManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
            if (c.HideEmptyAuthors)
            {
                return a => ((AuthorViewModel) a).Count > 0;
            }
            return null;
        }

        /// <summary>
        /// With no Filter, only the hide-empty predicate applies. Otherwise an evaluator is built
        /// once per call, and an author with Count 0 is rejected before the criteria are evaluated
        /// when hiding empty authors. DeferRefresh makes the view filter once when the block ends.
        /// </summary>
        private void UpdateFilter()
        {
            if (ReferenceEquals(Filter, null))
            {
                mainDataView.Filter = GetHideEmptyItemsPredicate();
            }
            else
            {
                var evaluator = new ExpressionEvaluator(properties, Filter, false);
                using (mainDataView.DeferRefresh())
                {
                    var emptyPredicate = GetHideEmptyItemsPredicate();
                    mainDataView.Filter = a =>
                        {
                            if (emptyPredicate != null && !emptyPredicate(a))
                            {
                                return false;
                            }
                            return evaluator.Fit(a);
                        };
                }
            }
        }

        static void OnFilterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var view = sender as BooksByAuthors;
            if (view != null)
            {
                view.UpdateFilter();
            }
        }

        /// <summary>
        /// Selects the author whose id is the target URI's fragment. For example, "#42" becomes 42
        /// once its leading character is removed. The search runs over the filtered view, so an
        /// author hidden by the filter is not selected. A non-numeric or empty fragment selects
        /// nothing, and only the first match is used.
        /// </summary>
        private void SelectTargetAuthor()
        {
            if (target != null)
            {
                var uri = new Uri(App.BaseUri, target.Uri);
                if (!string.IsNullOrEmpty(uri.Fragment))
                {
                    int id;
                    if (int.TryParse(uri.Fragment.Remove(0, 1), out id))
                    {
                        foreach (AuthorViewModel author in mainDataView)
                        {
                            if (author.Id != id) continue;
                            var record = dataGrid.GetRecordFromDataItem(author, false);
                            dataGrid.SelectedItems.Records.Clear();
                            dataGrid.ActiveRecord = record;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each animated value becomes the grid's vertical offset directly.
        /// </summary>
        private static void ScrollOffsetPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = (BooksByAuthors) sender;
            control.dataGrid.ScrollInfo.SetVerticalOffset((double) e.NewValue);
        }

        /// <summary>
        /// Adds inertia only when the stylus lifts within 0.4 s of lastMoveTime, which OnStylusDown
        /// sets. Worked case: a drag from y 300 to 100 in 0.2 s gives velocity 1000 (capped at
        /// 2500). The direction is +1 because the finger moved up, and the distance is
        /// 1000²/1960·0.5 ≈ 255. The duration 1000/980·0.5 ≈ 0.51 rounds to 1 s, and SpeedRatio 0.5
        /// plays it at half speed.
        /// </summary>
        private void Animate(double oldValue, double newValue, DateTime oldTime, DateTime newTime)
        {
            var inertiaTimeDiff = newTime.Subtract(oldTime).TotalSeconds;
            if (inertiaTimeDiff < 0.4d)
            {
                var inertiaDist = Math.Max(Math.Abs(newValue - oldValue), 0);
                var inertiaVelocity = inertiaDist/inertiaTimeDiff;
                inertiaVelocity = Math.Min(2500.0, inertiaVelocity);
                var velocityDirection = 1;
                if (newValue > oldValue) velocityDirection = -1;
                var inertiaMoveDurationSecs = inertiaVelocity/980.0*.5;
                var inertiaMoveDistance = inertiaVelocity*inertiaVelocity/1960*.5;
                var inertiaAnimation = new DoubleAnimation();
                inertiaAnimation.From = dataGrid.ScrollInfo.VerticalOffset;
                inertiaAnimation.To = dataGrid.ScrollInfo.VerticalOffset + inertiaMoveDistance * velocityDirection;
                inertiaAnimation.DecelerationRatio = .9;
                inertiaAnimation.SpeedRatio = .5;
                inertiaAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, Convert.ToInt32(inertiaMoveDurationSecs), 0));
                BeginAnimation(ScrollOffsetProperty, inertiaAnimation);
            }
        }

        /// <summary>
        /// Records the press point, time and grid offsets, and captures the stylus so moves outside
        /// the grid still arrive.
        /// </summary>
        private void OnStylusDown(object sender, StylusDownEventArgs e)
        {
            scrollPositionAtPress = e.GetPosition(this);
            lastMoveTime = DateTime.Now;
            scrollDownDataContext.X = dataGrid.ScrollInfo.HorizontalOffset;
            scrollDownDataContext.Y = dataGrid.ScrollInfo.VerticalOffset;
            dataGrid.CaptureStylus();
        }

        /// <summary>
        /// The delta equals press minus current position on each axis, applied to the offsets taken
        /// at press. For example, a press at y 300 moved to y 250 sets the vertical offset to its
        /// value at press plus 50. The event is marked handled.
        /// </summary>
        private void OnStylusMove(object sender, StylusEventArgs e)
        {
            if (dataGrid.IsStylusCaptured)
            {
                var position = e.GetPosition(this);
                var delta = new Point(position.X > scrollPositionAtPress.X ? -(position.X - scrollPositionAtPress.X) : scrollPositionAtPress.X - position.X, position.Y > scrollPositionAtPress.Y ? -(position.Y - scrollPositionAtPress.Y) : scrollPositionAtPress.Y - position.Y);
                dataGrid.ScrollInfo.SetHorizontalOffset(scrollDownDataContext.X + delta.X);
                dataGrid.ScrollInfo.SetVerticalOffset(scrollDownDataContext.Y + delta.Y);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Releases the capture and passes the press and release heights to Animate, which decides
        /// from the elapsed time whether inertia applies.
        /// </summary>
        private void OnStylusUp(object sender, StylusEventArgs e)
        {
            if (dataGrid.IsStylusCaptured)
            {
                dataGrid.ReleaseStylusCapture();
            }
            Animate(scrollPositionAtPress.Y, e.GetPosition(this).Y, lastMoveTime, DateTime.Now);
        }

        /// <summary>
        /// Cancels and handles the grid's RecordNext and RecordPrevious commands, so those commands
        /// never move the active record.
        /// </summary>
        private void OnExecutingCommand(object sender, Infragistics.Windows.Controls.Events.ExecutingCommandEventArgs e)
        {
            if (e.Command == DataPresenterCommands.RecordNext || e.Command == DataPresenterCommands.RecordPrevious)
            {
                e.Cancel = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Fills the shared merge window for the selected author and shows it. CanExecute keeps the
        /// command disabled without a selected author, which author.DisplayName relies on. A nested
        /// DispatcherFrame blocks this handler while the UI keeps running, until the window's
        /// Closed event ends the frame. The handler sits in an array so the delegate can
        /// unsubscribe itself.
        /// </summary>
        private void OnMergeAuthorsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var author = SelectedAuthor;

            mergeAuthorsWindow.Caption = String.Format(Strings.BooksByAuthors_MergeAuthorWith, author.DisplayName);
            mergeAuthorsWindow.Filter = null;
            mergeAuthorsWindow.Authors = authors;
            mergeAuthorsWindow.SourceAuthor = SelectedAuthor;
            mergeAuthorsWindow.UpdateSourceFiles = true;
            mergeAuthorsWindow.SelectedAuthor = null;
            mergeAuthorsWindow.MergeButtonText = Strings.BooksByAuthors_MergeAuthorsButtonText;
            mergeAuthorsWindow.ShowUpdateSources = true;
            mergeAuthorsWindow.Show();

            var frame = new DispatcherFrame { Continue = true };
            EventHandler[] handler = { null };
            handler[0] = delegate(object s, EventArgs args)
            {
                frame.Continue = false;
                mergeAuthorsWindow.Closed -= handler[0];
            };
            mergeAuthorsWindow.Closed += handler[0];
            Dispatcher.PushFrame(frame);

            // Only a true DialogResult continues; cancelling or closing the window ends the
            // command here.
            var dialogResult = mergeAuthorsWindow.DialogResult;
            if (dialogResult.HasValue && dialogResult.Value)
            {
                var destinationAuthor = mergeAuthorsWindow.SelectedAuthor;
                var message = String.Format(Strings.BooksByAuthors_MergeAuthorsConfirmationContent, destinationAuthor.DisplayName, author.DisplayName);
                var dialog = new TaskDialog
                                 {
                                     Title = "FreeBookManager",
                                     Header = (string)Strings.BooksByAuthors_MergeAuthorsConfirmationHeader,
                                     Content = message,
                                     MaxWidth = 450,
                                     Owner = window,
                                     MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Warning)
                                 };
                dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
                dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
                dialog.Show();
                // Only Yes starts the merge. The service runs it with a progress token, and the
                // continuation returns to the UI thread captured here.
                if (dialog.Result.StandardButton == TaskDialogButtons.Yes)
                {
                    var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    var pool = new CompletionHandler();
                    var token = progressMonitor.BeginTask(Strings.MergeAuthorsTaskName, 100, false);
                    var task = authorInfoService.MergeAuthors(token, author.Id, destinationAuthor.Id, mergeAuthorsWindow.UpdateSourceFiles, false);
                    task.ContinueWith(a =>
                    {
                      pool.Dispose();
                      token.EndTask();
                      // Only faults containing a MergeAuthorsException, after flattening, show the
                      // error dialog; other faults end with no message from this handler.
                      if (a.IsFaulted)
                      {
                          var innerExceptions = a.Exception;
                          if (innerExceptions != null)
                          {
                              var exception = innerExceptions.Flatten();
                              if (exception.InnerExceptions.OfType<MergeAuthorsException>().Any())
                              {
                                  var dialogE = new TaskDialog
                                                    {
                                                        Title = "FreeBookManager",
                                                        Header = (string)Strings.BooksByAuthors_MergeAuthorsErrorHeader,
                                                        MaxWidth = 450,
                                                        Content =
                                                            new TextBlock(new Run(Strings.BooksByAuthors_MergeAuthorsErrorContent))
                                                                {TextWrapping = TextWrapping.Wrap},
                                                        Owner = window,
                                                        MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error)
                                                    };
                                  dialogE.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
                                  dialogE.Show();
                              }
                          }
                      }
                  }, scheduler);
                }
            }
        }

        /// <summary>
        /// CanExecute stays false without a selected author. With one, it is true only for a
        /// non-alias author on a writable database, for an authorized owner.
        /// </summary>
        private void OnMergeAuthorsCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var author = SelectedAuthor;
            if (author != null)
            {
                e.CanExecute = !author.IsAlias && !databaseInfoProvider.IsReadOnly && userInfoProvider.IsAuthorized && userInfoProvider.IsOwner;
            }
        }

        /// <summary>
        /// Same modal flow as the merge command, but with update-sources hidden, and MakeSynonym
        /// runs on confirmation. Its continuation only disposes the handler and ends the progress
        /// task.
        /// </summary>
        private void OnMarkAuthorAsSynonymCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var author = SelectedAuthor;

            mergeAuthorsWindow.Caption = String.Format(Strings.BooksByAuthors_MarkAuthorAsSynonym, author.DisplayName);
            mergeAuthorsWindow.Filter = null;
            mergeAuthorsWindow.Authors = authors;
            mergeAuthorsWindow.SourceAuthor = SelectedAuthor;
            mergeAuthorsWindow.ShowUpdateSources = false;
            mergeAuthorsWindow.SelectedAuthor = null;
            mergeAuthorsWindow.MergeButtonText = Strings.BooksByAuthors_MarkAuthorAsSynonymButtonText;
            mergeAuthorsWindow.Show();

            var frame = new DispatcherFrame { Continue = true };
            EventHandler[] handler = { null };
            handler[0] = delegate(object s, EventArgs args)
            {
                frame.Continue = false;
                mergeAuthorsWindow.Closed -= handler[0];
            };
            mergeAuthorsWindow.Closed += handler[0];
            Dispatcher.PushFrame(frame);

            var dialogResult = mergeAuthorsWindow.DialogResult;
            if (dialogResult.HasValue && dialogResult.Value)
            {
                var destinationAuthor = mergeAuthorsWindow.SelectedAuthor;
                var message = String.Format(Strings.BooksByAuthors_MarkAuthorAsSynonymConfirmationContent, destinationAuthor.DisplayName, author.DisplayName);
                var dialog = new TaskDialog
                                 {
                                     Title = "FreeBookManager",
                                     Header = (string)Strings.BooksByAuthors_MarkAuthorAsSynonymConfirmationHeader,
                                     Content = message,
                                     MaxWidth = 450,
                                     Owner = window,
                                     MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Warning)
                                 };
                dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
                dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
                dialog.Show();

                if (dialog.Result.StandardButton != TaskDialogButtons.Yes) return;
                var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                var pool = new CompletionHandler();
                var token = progressMonitor.BeginTask(Strings.MarkAuthorAsSynonymTaskName, 100, false);
                var task = authorInfoService.MakeSynonym(token, author.Id, destinationAuthor.Id);
                task.ContinueWith(a =>
                                      {
                                          pool.Dispose();
                                          token.EndTask();
                                      }, scheduler);
            }
        }

        /// <summary>
        /// Copies the author's display name only while the grid holds keyboard focus; otherwise
        /// this handler does nothing.
        /// </summary>
        private void OnCopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (dataGrid.IsKeyboardFocusWithin)
            {
                var record = dataGrid.ActiveRecord as DataRecord;
                if (record != null)
                {
                    var author = record.DataItem as AuthorViewModel;
                    if (author != null)
                    {
                        Clipboard.SetText(author.DisplayName);
                    }
                }
            }
        }

        /// <summary>
        /// Navigates to the author metadata view, passing the selected author as the entity.
        /// </summary>
        private void OnViewMetadataCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var author = SelectedAuthor;
            // ReSharper disable CompareNonConstrainedGenericWithNull
            if (author != null)
            // ReSharper restore CompareNonConstrainedGenericWithNull
            {
                navigation.Navigate(new NavigationEntity(new Uri(AuthorMetadataView.SourcePath, UriKind.Relative), author));
            }
        }

        /// <summary>
        /// Passes the current SelectedAuthor to the shared add-empty-book routine.
        /// </summary>
        private void OnAddEmptyBookCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AddEmptyBook.Execute(connectionProvider, navigation, SelectedAuthor);
        }

        /// <summary>
        /// Requires a selected author and a writable database.
        /// </summary>
        private void OnAddEmptyBookCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedAuthor != null && !databaseInfoProvider.IsReadOnly;
        }

        /// <summary>
        /// Left false without an author; any selected author enables viewing metadata.
        /// </summary>
        private void OnViewMetadataCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            var author = SelectedAuthor;
            // ReSharper disable CompareNonConstrainedGenericWithNull
            if (author != null)
            // ReSharper restore CompareNonConstrainedGenericWithNull
            {
                e.CanExecute = true;
            }
        }
        #endregion

        /// <summary>
        /// Builds one menu item per command in the sorted order, taking the first value of each
        /// metadata entry. A separator is added only when a command starts a group and items
        /// already exist. An ICommandProvider gets its own commands as a submenu, added by
        /// recursion.
        /// </summary>
        private void AddMenuItems(ItemCollection menuItems, IEnumerable<Lazy<ICommand, ICommandMetadataView>> commands)
        {
            foreach (var lazyCommand in CommandCollectionHelper.Sort(commands))
            {
                var c = lazyCommand.Value;
                var menuItem = new MenuItem
                {
                    Header = MetadataExtensions.FirstValue<string>(lazyCommand.Metadata.LabelTitle),
                    HeaderTemplate = MetadataExtensions.FirstValue<object>((object[])lazyCommand.Metadata.LabelTemplate) as DataTemplate,
                    Command = c,
                    CommandTarget = this
                };
                var source = MetadataExtensions.FirstValue<string>(lazyCommand.Metadata.SmallImageSource);
                if (!string.IsNullOrEmpty(source))
                {
                    // The icon path in metadata is relative and is resolved against this component
                    // base.
                    var baseUri = new Uri("pack://application:,,,/ListLib;component/");
                    var iconUri = new Uri(source, UriKind.Relative);
                    menuItem.Icon = new Image {Source = new BitmapImage(new Uri(baseUri, iconUri))};
                }
                var beginGroup = MetadataExtensions.FirstValue<bool>(lazyCommand.Metadata.BeginGroup);
                if (beginGroup && menuItems.Count > 0)
                {
                    menuItems.Add(new Separator());
                }
                // Every command receives the grid's selected records as its parameter through a
                // binding, so it sees the current selection when it runs.
                var binding = new Binding("SelectedItems.Records") {Source = dataGrid};
                menuItem.SetBinding(MenuItem.CommandParameterProperty, binding);
                menuItems.Add(menuItem);
                var provider = c as ICommandProvider;
                if (provider != null)
                {
                    AddMenuItems(menuItem.Items, provider.Commands);
                }
            }
        }

        /// <summary>
        /// Builds a new menu on each call, so labels are read again after imports or the culture
        /// change. The grid's menu is replaced only when the new one has items; an empty build
        /// keeps the previous menu.
        /// </summary>
        private void UpdateContextMenu()
        {
            var contextMenu = new ContextMenu();
            AddMenuItems(contextMenu.Items, contextMenuCommands);
            if (contextMenu.Items.Count > 0)
            {
                dataGrid.ContextMenu = contextMenu;
            }
        }

        /// <summary>
        /// Dropping the list makes the change handlers ignore events and lets the next region
        /// creation reload from the new database.
        /// </summary>
        private void OnConnectionStringChanged(EventArgs e)
        {
            authors = null;
        }

        /// <summary>
        /// Appends a view model for the new author. The lookup keeps an existing entry when the id
        /// is already present.
        /// </summary>
        private void OnAuthorAdded(AuthorAddedEventArgs e)
        {
            if (authors != null)
            {
                var author = new AuthorViewModel(this, e.Author);
                authors.Add(author);
                if (!authorsDictionary.ContainsKey(author.Id))
                {
                    authorsDictionary.Add(author.Id, author);
                }
            }
        }

        /// <summary>
        /// Removes only when the id is in the lookup; both the list and the lookup lose the entry.
        /// </summary>
        private void OnAuthorRemoved(AuthorRemovedEventArgs e)
        {
            if (authors != null)
            {
                var id = e.Author.Id;
                AuthorViewModel author;
                if (authorsDictionary.TryGetValue(id, out author))
                {
                    authors.Remove(author);
                    authorsDictionary.Remove(id);
                }
            }
        }

        /// <summary>
        /// Each linked author already in the lookup gains one book through the filter-aware helper.
        /// </summary>
        private void OnBookAdded(BookAddedEventArgs e)
        {
            if (authors != null && e.Authors != null)
            {
                foreach (Author a in e.Authors)
                {
                    AuthorViewModel author;
                    if (authorsDictionary.TryGetValue(a.Id, out author))
                    {
                        OnPropertyChanged(author, x => x.Count++);
                    }
                }
            }
        }

        /// <summary>
        /// Ids in Authors lose a book and ids in UpdatedAuthors gain one, so an id in both ends
        /// unchanged. For example, Authors [1, 2] with UpdatedAuthors [2, 3] gives 1 −1, 2 ±0 and 3
        /// +1.
        /// </summary>
        private void OnBookUpdated(BookUpdatedEventArgs e)
        {
            if (authors != null)
            {
                AuthorViewModel author;
                if (e.Authors != null)
                {
                    foreach (int id in e.Authors)
                    {
                        if (authorsDictionary.TryGetValue(id, out author))
                        {
                            OnPropertyChanged(author, x => x.Count--);
                        }
                    }
                }
                if (e.UpdatedAuthors != null)
                {
                    foreach (int id in e.UpdatedAuthors)
                    {
                        if (authorsDictionary.TryGetValue(id, out author))
                        {
                            OnPropertyChanged(author, x => x.Count++);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each listed author in the lookup loses one book through the filter-aware helper, so one
        /// hidden by HideEmptyAuthors leaves the view.
        /// </summary>
        private void OnBookDeleted(BookRemovedEventArgs e)
        {
            if (authors != null && e.Authors != null)
            {
                foreach (int id in e.Authors)
                {
                    AuthorViewModel author;
                    if (authorsDictionary.TryGetValue(id, out author))
                    {
                        OnPropertyChanged(author, x => x.Count--);
                    }
                }
            }
        }

        private void OnConfigChanged(ConfigurationChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "TextFormattingMode":
                case "TextRenderingMode":
                    LoadTextFormattingMode();
                    break;
                case "HideEmptyAuthors":
                    UpdateFilter();
                    break;
                // Recomputes the flag and refilters, like NetworkStatusRefresh, but without
                // reloading counts.
                case "HideUnavailableItems":
                    hideUnavailableItems = IsHidingUnavailableItems();
                    using (mainDataView.DeferRefresh())
                    {
                        OnPropertyChanged("HideUnavailableItems");
                    }
                    UpdateFilter();
                    break;
            }
        }

        /// <summary>
        /// Portrait collapses the splitter and landscape expands it; other orientations leave it
        /// unchanged.
        /// </summary>
        private void OnScreenOrientationChanged(ScreenOrientationChangedEventArgs e)
        {
            switch (e.Orientation)
            {
                case ScreenOrientation.Portrait:
                    gridSplitter.IsCollapsed = true;
                    break;
                case ScreenOrientation.Landscape:
                    gridSplitter.IsCollapsed = false;
                    break;
            }
        }

        /// <summary>
        /// Book marks depend on the current user, so the book list is reloaded now when the page is
        /// active, or on the next Activate. Nothing happens without a selected author.
        /// </summary>
        private void OnCurrentUserChanged(CurrentUserChangedEventArgs e)
        {
            if (SelectedAuthor != null)
            {
                if (isActive)
                {
                    UpdateSelection();
                    return;
                }
                needReload = true;
            }
        }

        /// <summary>
        /// The scheduler is captured on the UI thread this handler runs on. Invoke at
        /// ApplicationIdle waits until the dispatcher is idle and runs the refresh before
        /// returning.
        /// </summary>
        private void OnNetworkStatusChanged(NetworkStatusChangedEventArgs e)
        {
            var refresh = new NetworkStatusRefresh
            {
                owner = this,
                scheduler = TaskScheduler.FromCurrentSynchronizationContext()
            };
            Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(refresh.Run));
        }

        private void OnViewClosed(ViewClosedEventArgs e)
        {
            // The path and query are compared case-insensitively, so only this page's closing
            // saves its layout.
            if (Uri.Compare(e.ViewUri, pageUri, UriComponents.PathAndQuery, UriFormat.Unescaped, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                layoutManager.SaveLayout(viewLayout);
            }
        }

        /// <summary>
        /// The culture changed, so the context menu is rebuilt to read its labels again.
        /// </summary>
        private void OnCurrentCultureChanged(CurrentCultureChangedEventArgs e)
        {
            UpdateContextMenu();
        }
    }
}
