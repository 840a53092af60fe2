/*
 * Shows a library folder tree next to a book list, and reloads the list on the UI side whenever
 * the selected folder, its query, the database connection, the current user or a bookmark changes.
 * MEF fills the imported services first; OnImportsSatisfied then subscribes to the event
 * aggregator and applies the saved layout. Picking a folder sets SelectedFolder, which rebuilds
 * SelectedPath, moves the change handlers to the new virtual folder and starts a background load.
 * Loads run through a RefreshContext on a BackgroundWorker, and only a result for the folder that
 * is still selected reaches the list. Activate and Deactivate attach and detach the page's
 * commands on shared command objects.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BLToolkit.Data.Linq;
using Fb2Library.Config;
using Fb2Library.Controls;
using Fb2Library.Controls.DragDrop;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Models;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using BLToolkit.Data;
using Odyssey.Controls;
using Strings = Fb2Library.Properties.Strings;

namespace Fb2Library {
  [PageMetadata("/LibraryBrowser.xaml", ShowOnStartup = true, MaxOccurs = 1, Position = 3)]
  [Export(typeof (Page))]
  public partial class LibraryBrowser : Page, INavigableView, IPartImportsSatisfiedNotification, IDragSource, IDropTarget {
    /// <summary>
    /// Compared with the path of each closed view, ignoring case, in OnViewClosed to decide whether
    /// this page's layout is saved.
    /// </summary>
    private static readonly Uri ViewUri = new Uri("/LibraryBrowser.xaml", UriKind.Relative);

    #region DependencyProperties

    /// <summary>
    /// Its change callback, SelectedBookChanged, has an empty body, so setting this property has no
    /// side effect here.
    /// </summary>
    public static readonly DependencyProperty SelectedBookProperty =
      DependencyProperty.Register("SelectedBook",
                                  typeof (BookInfo),
                                  typeof (LibraryBrowser),
                                  new FrameworkPropertyMetadata(null, SelectedBookChanged));

    /// <summary>
    /// Every change goes through SelectedFolderChanged to OnSelectedFolderChanged, so assigning a
    /// folder, or null, starts a book reload.
    /// </summary>
    public static readonly DependencyProperty SelectedFolderProperty =
      DependencyProperty.Register("SelectedFolder",
                                  typeof (AbstractFolderViewModel),
                                  typeof (LibraryBrowser),
                                  new FrameworkPropertyMetadata(null, SelectedFolderChanged));

    /// <summary>
    /// Defaults to an empty string, which SelectedPathChanged ignores. A path that resolves to the
    /// folder already selected leaves SelectedFolder unchanged, so no further change callback runs.
    /// </summary>
    public static readonly DependencyProperty SelectedPathProperty =
      DependencyProperty.Register("SelectedPath",
                                  typeof (String),
                                  typeof (LibraryBrowser),
                                  new UIPropertyMetadata(String.Empty, SelectedPathChanged));

    #endregion

    #region Import properties

    /// <summary>
    /// MEF sets all imports after the constructor has run, so the backing fields are still null
    /// inside the constructor and become usable from OnImportsSatisfied on.
    /// </summary>
    [Import(typeof (IConnectionProvider))]
    protected IConnectionProvider ConnectionProvider {
      get { return _connectionProvider; }
      set { _connectionProvider = value; }
    }

    [Import(typeof (IEventAggregator))]
    protected IEventAggregator EventAggregator {
      set { _eventAggregator = value; }
    }

    [Import(typeof (IUserInfoProvider))]
    protected IUserInfoProvider UserInfoProvider {
      set { _userInfoProvider = value; }
    }

    [Import(typeof (IConfigManager))]
    protected IConfigManager ConfigManager {
      set { _configManager = value; }
    }

    [Import(typeof (ILayoutManager))]
    protected ILayoutManager LayoutManager {
      set { _layoutManager = value; }
    }

    [Import(typeof (IImageLoadingService))]
    protected IImageLoadingService LoadingService {
      set { _loadingService = value; }
    }

    [Import(typeof (IDatabaseInfoProvider))]
    protected IDatabaseInfoProvider DatabaseInfoProvider {
      get { return _databaseInfoProvider; }
      set { _databaseInfoProvider = value; }
    }

    /// <summary>
    /// Used only in TreeView_SelectedItemChanged, to open a plain collection in its own page.
    /// </summary>
    [Import(typeof (System.Windows.Navigation.NavigationService))]
    protected System.Windows.Navigation.NavigationService Navigation {
      set { _navigation = value; }
    }

    /// <summary>
    /// The five imported commands are stored here and are attached to the matching
    /// LibraryBrowserCommands only while the page is active.
    /// </summary>
    [Import(typeof (NewCollectionFolderCommandContract))]
    protected ICommand NewCollectionFolderCommand {
      set { _newCollectionFolderCommand = value; }
    }

    [Import(typeof (CreateCollectionCommand))]
    protected ICommand NewCollectionCommand {
      set { _newCollectionCommand = value; }
    }

    [Import(typeof (NewSmartCollectionCommandContract))]
    protected ICommand NewSmartCollectionCommand {
      set { _newSmartCollectionCommand = value; }
    }

    [Import(typeof (DeleteBookCollectionCommand))]
    protected ICommand DeleteCollectionCommand {
      set { _deleteCollectionCommand = value; }
    }

    [Import(typeof (EditCollectionCommand2))]
    protected ICommand EditCollectionCommand {
      set { _editCollectionCommand = value; }
    }

    #endregion

    #region IPartImportsSatisfiedNotification Members

    /// <summary>
    /// Subscribes to events, builds the layout, applies the current text settings and then applies
    /// the layout, in that order.
    /// </summary>
    public void OnImportsSatisfied() {
      _eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(ThreadOption.UIThread, OnConnectionStringChanged);
      _eventAggregator.GetEvent<ConfigurationChangedEvent>().Subscribe(ThreadOption.UIThread, OnConfigurationChanged);
      _eventAggregator.GetEvent<CurrentUserChangedEvent>().Subscribe(ThreadOption.UIThread, OnCurrentUserChanged);
      // A bookmark change reloads at once, even while the page is inactive, unlike a user change,
      // which is deferred.
      _eventAggregator.GetEvent<BookMarkChanged>().Subscribe(ThreadOption.UIThread, a => CollectionChanged());
      // The book list has to be registered with the layout before ApplyLayout runs below, or its
      // saved settings would not reach it.
      _view = _layoutManager.CreateLayout("/LibraryBrowser.xaml");
      _view.RegisterControl(bookList);
      // Subscribed on the publisher thread, so the layout is saved synchronously while the close
      // event is being published.
      _eventAggregator.GetEvent<ViewClosedEvent>().Subscribe(ThreadOption.PublisherThread, OnViewClosed);

      // The configuration event reports only later changes, so the current text settings are
      // applied once here.
      OnConfigurationChanged();
      _layoutManager.ApplyLayout(_view);
    }

    #endregion

    #region INavigableView Members

    public NavigationTarget Target { get; set; }

    /// <summary>
    /// A user change that arrived while the page was inactive set _activationRequested; the
    /// deferred reload runs here, once, and the flag is cleared.
    /// </summary>
    public void Activate() {
      _isActive = true;
      if (_activationRequested) {
        Refresh();
        _activationRequested = false;
      }
      bookList.RegisterCommands();
      MainWindow.ToggleSidebarCommand.RegisterCommand(_toggleSidebarCommand);
      LibraryBrowserCommands.NewCollectionFolderCommand.RegisterCommand(_newCollectionFolderCommand);
      LibraryBrowserCommands.NewCollectionCommand.RegisterCommand(_newCollectionCommand);
      LibraryBrowserCommands.NewSmartCollectionCommand.RegisterCommand(_newSmartCollectionCommand);
      LibraryBrowserCommands.DeleteCollectionCommand.RegisterCommand(_deleteCollectionCommand);
      LibraryBrowserCommands.EditCollectionCommand.RegisterCommand(_editCollectionCommand);
    }

    /// <summary>
    /// Mirrors Activate, so while another page is shown the shared commands no longer reach this
    /// page's handlers.
    /// </summary>
    public void Deactivate() {
      _isActive = false;
      bookList.UnregisterCommands();
      MainWindow.ToggleSidebarCommand.UnregisterCommand(_toggleSidebarCommand);
      LibraryBrowserCommands.NewCollectionFolderCommand.UnregisterCommand(_newCollectionFolderCommand);
      LibraryBrowserCommands.NewCollectionCommand.UnregisterCommand(_newCollectionCommand);
      LibraryBrowserCommands.NewSmartCollectionCommand.UnregisterCommand(_newSmartCollectionCommand);
      LibraryBrowserCommands.DeleteCollectionCommand.UnregisterCommand(_deleteCollectionCommand);
      LibraryBrowserCommands.EditCollectionCommand.UnregisterCommand(_editCollectionCommand);
    }

    /// <summary>
    /// Returns as soon as the background load has started; the list updates when it completes.
    /// </summary>
    public void Refresh() {
      CollectionChanged();
    }

    #endregion

    /// <summary>
    /// Children of the library root. This is null only if the first root folder is not a
    /// LibraryRoot; the constructor always puts one there.
    /// </summary>
    public IList<AbstractFolderViewModel> Folders {
      get {
        var library = _rootFolders.FirstOrDefault() as LibraryRoot;
        if(library != null) {
          return library.Children;
        }
        return null;
      }
    }

    public LibraryRoot LibraryRoot {
      get { return _rootFolders.FirstOrDefault() as LibraryRoot; }
    }

    #region DependencyProperties

    public BookInfo SelectedBook {
      get { return (BookInfo) GetValue(SelectedBookProperty); }
      set { SetValue(SelectedBookProperty, value); }
    }

    public AbstractFolderViewModel SelectedFolder {
      get { return (AbstractFolderViewModel) GetValue(SelectedFolderProperty); }
      set { SetValue(SelectedFolderProperty, value); }
    }

    public String SelectedPath {
      get { return (String) GetValue(SelectedPathProperty); }
      set { SetValue(SelectedPathProperty, value); }
    }

    #endregion

    #region Fields and constructor

    /// <summary>
    /// Holds a single LibraryRoot built in the constructor. FindFolderByName starts every lookup
    /// from it.
    /// </summary>
    private readonly ObservableCollection<AbstractFolderViewModel> _rootFolders;
    private IConnectionProvider _connectionProvider;
    private IEventAggregator _eventAggregator;
    private IConfigManager _configManager;
    private IUserInfoProvider _userInfoProvider;
    private ILayoutManager _layoutManager;
    private IImageLoadingService _loadingService;
    private IDatabaseInfoProvider _databaseInfoProvider;
    private System.Windows.Navigation.NavigationService _navigation;
    private ICommand _newCollectionFolderCommand;
    private ICommand _newCollectionCommand;
    private ICommand _newSmartCollectionCommand;
    private ICommand _deleteCollectionCommand;
    private ICommand _editCollectionCommand;
    /// <summary>
    /// Built in the constructor around outlookBar and attached to MainWindow.ToggleSidebarCommand
    /// only while the page is active.
    /// </summary>
    private readonly ICommand _toggleSidebarCommand;
    /// <summary>
    /// True between Activate and Deactivate; OnCurrentUserChanged uses it to choose between
    /// reloading now and deferring the reload.
    /// </summary>
    private bool _isActive;
    private bool _activationRequested;
    private IViewLayout _view;
    /// <summary>
    /// Kept as a field because OnConnectionStringChanged empties and refills its Children from the
    /// database on every connection change.
    /// </summary>
    private CollectionsFolderViewModel _collectionsFolder;

    /// <summary>
    /// InitializeComponent has to come first, because the folder tree and the sidebar command use
    /// the named elements breadcrumbBar and outlookBar.
    /// </summary>
    public LibraryBrowser() {
      InitializeComponent();
      _collectionsFolder = new CollectionsFolderViewModel("Collections", "Collections", new AbstractFolderViewModel[0]);
      // The library root has three top layers: a views folder, a built-in folder and the
      // database-backed collections folder.
      _rootFolders = new ObservableCollection<AbstractFolderViewModel> {
        new LibraryRoot(Strings.Library_Root, new TopLayerFolder[] {
          new TopLayerFolder("ViewsFolder", Strings.Library_Views, new VirtualFolderViewModel[] {
            new GenreFolderViewModel("LibraryView") {
              Title = Strings.Library_Title, ResourceType = typeof (Strings), ImageSource = "Images/Folders/Identifiers Folder.png"
            },
            new AuthorFolderViewModel("AuthorsView") {
              Title = Strings.Library_Authors, ResourceType = typeof (Strings), ImageSource = "Images/Folders/People Folder.png"
            },
            new SeriesFolderViewModel("GenresView") {
              Title = Strings.Library_Genres, ResourceType = typeof (Strings), ImageSource = "Images/Folders/Tags Folder.png"
            }
          }) {
            ResourceType = typeof (Strings),
            ImageSource = "Images/Folders/Directory Closed.png"
          },
          new TopLayerFolder("BuiltInFolders", Strings.Library_BuiltIn, new StandardFolderViewModel2[] {
            new StandardFolderViewModel2("AllBooks", StandardFolderKind.AllBooks) {
              Title = Strings.Library_AllBooks, ResourceType = typeof (Strings), ImageSource = "Images/Smart Collection.png"
            },
            new StandardFolderViewModel2("RecentlyAdded", StandardFolderKind.RecentlyAdded) {
              Title = Strings.Library_RecentlyAdded, ResourceType = typeof (Strings), ImageSource = "Images/Smart Collection.png"
            },
            new StandardFolderViewModel2("RecentlyRead", StandardFolderKind.RecentlyRead) {
              Title = Strings.Library_RecentlyRead, ResourceType = typeof (Strings), ImageSource = "Images/Smart Collection.png"
            },
            new StandardFolderViewModel2("SearchResults", this, breadcrumbBar) {
              Title = Strings.Library_Search, ResourceType = typeof (Strings), ImageSource = "Images/Smart Collection.png"
            }
          }) {
            ResourceType = typeof (Strings),
            ImageSource = "Images/Smart Collection.png"
          },
          _collectionsFolder
        })
      };
      _toggleSidebarCommand = new SidebarToggleCommand(outlookBar);

      // Bindings in the page's markup resolve against this page's own properties.
      DataContext = this;
    }

    #endregion

    protected override void OnInitialized(EventArgs e) {
      base.OnInitialized(e);
      // Gives the list an empty source before the first load, so it never starts with a null one.
      bookList.DataSource = BookViewModel.Empty;
    }

    #region Event handlers

    /// <summary>
    /// Clears the selection, which also starts a reload, then updates the built-in folders and
    /// rebuilds the collections from the new database.
    /// </summary>
    private void OnConnectionStringChanged(EventArgs a) {
      SelectedFolder = null;
      var schemaVersion = _databaseInfoProvider.SchemaVersion;
      var topLayerFolder = FindFolderByName(Strings.Library_BuiltIn) as TopLayerFolder;
      if (topLayerFolder != null) {
        var lastImportFolder = (LastImportFolderViewModel) FindFolderByName(Strings.Library_LastImport);
        LastImportFolderViewModel folder;
        // The last-import folder is kept at index 0. It is inserted there the first time, replaced
        // there later, and removed from index 0 when the schema lacks the column.
        if(schemaVersion != null && schemaVersion.HasLastBookIdColumn) {
          folder = new LastImportFolderViewModel("LastImportedBooks", _databaseInfoProvider.DatabaseId) {Title = Strings.Library_LastImport, ResourceType = typeof (Strings), ImageSource = "Images/Smart Collection.png", Parent = topLayerFolder};
          if(lastImportFolder == null) {
            topLayerFolder.Children.Insert(0, folder);
          } else {
            topLayerFolder.Children[0] = folder;
          }
        } else {
          if(lastImportFolder != null) {
            topLayerFolder.Children.RemoveAt(0);
          }
        }
      }
      // Collections are cleared even when no usable database follows, so entries from the previous
      // connection never remain.
      _collectionsFolder.Children.Clear();
      if (!String.IsNullOrEmpty(_connectionProvider.ConnectionString) && schemaVersion != null && schemaVersion.HasCollectionTable) {
        using (var dbManager = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString)) {
          int? parentId = null;
          // The row with type -1 serves as the parent. If there is none, parentId stays null and
          // the filter matches only rows whose ParentId is null.
          var parent = dbManager.GetTable<BookCollectionTable>().FirstOrDefault(c => c.Type == -1);
          if (parent != null) parentId = parent.CollectionId;
          // Rows are taken in ascending Left order, and the children are added in that order. A
          // type -1 row with no parent matches too, but the switch below skips it.
          var collections = dbManager.GetTable<BookCollectionTable>().Where(c => c.ParentId == null || c.ParentId == parentId).OrderBy(c => c.Left);
          foreach (BookCollectionTable item in collections) {
            AbstractFolderViewModel newItem = null;
            // The slug becomes the folder name used in paths and lookups, while Title keeps the
            // raw name for display.
            var name = TextSanitizer.ToSlug(item.Name);
            // Type 0 becomes a collection folder, 1 a plain collection and 2 a filtered collection
            // with its Limit and MaxCount. Any other type leaves newItem null and is skipped.
            switch(item.Type) {
              case 0:
                newItem = new BookCollectionFolderViewModel(_connectionProvider, name, item.CollectionId);
                break;
              case 1:
                newItem = new BookCollectionViewModel(_connectionProvider, name, item.CollectionId);
                break;
              case 2:
                var folder = new FilteredBookCollectionViewModel(_connectionProvider, item.Filter, name, item.CollectionId);
                folder.Limit = item.Limit;
                folder.MaxCount = item.MaxCount;
                newItem = folder;
                break;
            }
            if(newItem != null) {
              newItem.Title = item.Name;
              _collectionsFolder.Children.Add(newItem);
            }
          }
        }
      }
    }

    /// <summary>
    /// Applies the text formatting and rendering modes to this page. If the configuration section
    /// is missing, the current modes stay as they are.
    /// </summary>
    private void OnConfigurationChanged() {
      var generalConfig = _configManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
      if (generalConfig != null) {
        TextOptions.SetTextFormattingMode(this, generalConfig.TextFormattingMode);
        TextOptions.SetTextRenderingMode(this, generalConfig.TextRenderingMode);
      }
    }

    /// <summary>
    /// Only the two text settings trigger a re-apply; every other property name is ignored.
    /// </summary>
    private void OnConfigurationChanged(ConfigurationChangedEventArgs a) {
      switch (a.PropertyName) {
        case "TextFormattingMode":
        case "TextRenderingMode":
          OnConfigurationChanged();
          break;
      }
    }

    private void OnSelectedFolderChanged(AbstractFolderViewModel oldFolder, AbstractFolderViewModel newFolder) {
      // Detaching from the previous virtual folder stops a folder that is no longer selected from
      // triggering reloads or removals.
      var oldVirtualFolder = oldFolder as VirtualFolderViewModel;
      if(oldVirtualFolder != null) {
        oldVirtualFolder.QueryChanged -= OnVirtualFolderQueryChanged;
        oldVirtualFolder.CollectionChanged -= OnVirtualFolderChanged;
      }
      // The walk climbs from the selected folder to the root. AddFirst puts the names in
      // root-first order, and empty names are skipped; a null selection yields an empty list.
      var queue = new LinkedList<String>();
      for(var folder = SelectedFolder; folder != null; folder = folder.Parent) {
        if(!String.IsNullOrEmpty(folder.Name)) {
          queue.AddFirst(folder.Name);
        }
      }
      SelectedPath = TextSanitizer.JoinItems(@"μΌλ³Έ◊ΪπεΥ»◊ΪδΌΞ\{0}", queue);

      // The handlers are attached only after the path is set, so a folder that is re-selected
      // through the path callback is not wired twice.
      var newVirtualFolder = SelectedFolder as VirtualFolderViewModel;
      if(newVirtualFolder != null) {
        newVirtualFolder.QueryChanged += OnVirtualFolderQueryChanged;
        newVirtualFolder.CollectionChanged += OnVirtualFolderChanged;
      }

      CollectionChanged();
    }

    /// <summary>
    /// The selected folder's query changed, so its books are loaded again from the database.
    /// </summary>
    private void OnVirtualFolderQueryChanged(object sender, EventArgs e) {
      CollectionChanged();
    }

    /// <summary>
    /// Only Remove is handled. Each removed item is taken as a book id, and every view model with
    /// that id leaves the current list without a reload; other actions change nothing.
    /// </summary>
    private void OnVirtualFolderChanged(object sender, NotifyCollectionChangedEventArgs e) {
      if (bookList.DataSource != null) {
        var dataSource = bookList.DataSource;
        switch (e.Action) {
          case NotifyCollectionChangedAction.Remove:
            foreach (int id in e.OldItems) {
              foreach (BookViewModel book in bookList.GetBooksById(id)) {
                dataSource.Remove(book);
              }
            }
            break;
        }
      }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Each call creates its own worker and context. Overlapping loads are allowed, and each result
    /// is checked against the selection when it completes.
    /// </summary>
    private void CollectionChanged() {
      var context = new RefreshContext();
      context.Owner = this;
      // SelectedFolder is a dependency property and cannot be read on the worker thread, so it is
      // captured here on the UI thread. A folder that is not virtual captures null.
      context.Folder = SelectedFolder as VirtualFolderViewModel;
      context.Books = null;
      var bw = new BackgroundWorker();
      bw.DoWork += context.OnDoWork;
      context.Progress = new CompletionHandler();
      busyIndicator.IsBusy = true;
      bw.RunWorkerCompleted += context.OnWorkCompleted;
      bw.RunWorkerAsync();
    }

    private AbstractFolderViewModel FindFolderByName(String path) {
      // Empty parts are dropped, so "Root\\Collections\\" splits into "Root" and "Collections". A
      // path with no names at all leaves nothing to index.
      var names = path.Split(new[] {'\\'}, StringSplitOptions.RemoveEmptyEntries);
      return FindFolderByName(0, names, LibraryRoot);
    }

    /// <summary>
    /// At each level, a match on the current folder's own name ends the search on the last name
    /// and otherwise moves on to the next name. Any other name is looked up among the children,
    /// and the search goes one level deeper. The first name that is not found returns null.
    /// </summary>
    private static AbstractFolderViewModel FindFolderByName(int index, IList<string> names, AbstractFolderViewModel root) {
      // With names ["Root","Fav"] and a root named "Root", index 0 matches the root itself. Index
      // 1 then looks for "Fav" among its children and returns the child it finds.
      var folderName = names[index];
      if(root.Name == folderName) {
        if(index == names.Count - 1) {
          return root;
        }
        return FindFolderByName(index + 1, names, root);
      }
      var child = root.FindChild(folderName);
      if(child != null) {
        if(index == names.Count - 1) {
          return child;
        }
        return FindFolderByName(index + 1, names, child);
      }
      return null;
    }

    private static void SelectedBookChanged(DependencyObject objekt, DependencyPropertyChangedEventArgs args) {
    }

    /// <summary>
    /// Forwards the old and new values from the static callback to the instance that owns the
    /// property.
    /// </summary>
    private static void SelectedFolderChanged(DependencyObject objekt, DependencyPropertyChangedEventArgs args) {
      var mainWindow = objekt as LibraryBrowser;
      if(mainWindow != null) {
        mainWindow.OnSelectedFolderChanged((AbstractFolderViewModel) args.OldValue, (AbstractFolderViewModel) args.NewValue);
      }
    }

    /// <summary>
    /// An empty or unresolvable path leaves the selection as it is. A resolved folder is marked
    /// selected in the tree and becomes SelectedFolder.
    /// </summary>
    private static void SelectedPathChanged(DependencyObject objekt, DependencyPropertyChangedEventArgs args) {
      var mainWindow = objekt as LibraryBrowser;
      var selectedPath = args.NewValue as String;
      if(mainWindow != null) {
        if(!String.IsNullOrEmpty(selectedPath)) {
          var folder = mainWindow.FindFolderByName(selectedPath);
          if(folder != null) {
            folder.IsSelected = true;
            mainWindow.SelectedFolder = folder;
          }
        }
      }
    }

    private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
      SelectedFolder = e.NewValue as AbstractFolderViewModel;
      // A plain collection (not a folder, not a smart collection) opens in the collection page, where its books can
      // be removed from it.
      if (SelectedFolder != null && SelectedFolder.GetType() == typeof (BookCollectionViewModel)) {
        _navigation.Navigate(new NavigationTarget(new Uri(Collection.SourcePath, UriKind.Relative), SelectedFolder));
      }
    }

    #endregion

    #region IDragSource Members

    /// <summary>
    /// One item is dragged as itself and several as a typed list. With zero items Data is not
    /// assigned, and whether copy or move is offered depends only on Data being non-null.
    /// </summary>
    void IDragSource.StartDrag(IDragInfo dragInfo) {
      int count = dragInfo.SourceItems.Cast<object>().Count();
      if (count == 1) {
        dragInfo.Data = dragInfo.SourceItems.Cast<object>().First();
      } else if(count > 1) {
        dragInfo.Data = TypeUtilities.CreateDynamicallyTypedList(dragInfo.SourceItems);
      }
      dragInfo.Effects = dragInfo.Data != null ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
    }

    /// <summary>
    /// Only collection folders can be dragged from this page.
    /// </summary>
    bool IDragSource.CanStartDrag(IDragInfo dragInfo) {
      return dragInfo.SourceItem is BookCollectionFolderViewModel;
    }

    void IDragSource.Dropped(IDropInfo dropInfo) {
    }

    void IDragSource.DragCancelled() {
    }

    #endregion

    #region IDropTarget Members

    void IDropTarget.Drop(IDropInfo dropInfo) {
    }

    /// <summary>
    /// Applies only to drags from a drag-drop source, which always get Move. A collection folder
    /// under the pointer is highlighted as a target, and any other position shows an insert marker.
    /// </summary>
    void IDropTarget.DragOver(IDropInfo dropInfo) {
      if (DragDropHelpers.IsDragDropSource(dropInfo)) {
        dropInfo.Effects = DragDropEffects.Move;
        if ((dropInfo.TargetItem != null) && dropInfo.TargetItem.GetType() == typeof (BookCollectionFolderViewModel)) {
          dropInfo.DropTargetAdorner = DropAdorners.Highlight;
        } else {
          dropInfo.DropTargetAdorner = DropAdorners.Insert;
        }
      }
    }

    #endregion

    /// <summary>
    /// While inactive, the reload is only flagged and runs on the next Activate, so repeated user
    /// changes cause a single reload.
    /// </summary>
    private void OnCurrentUserChanged(CurrentUserChangedEventArgs a) {
      if(_isActive) {
        Refresh();
      } else {
        _activationRequested = true;
      }
    }

    /// <summary>
    /// Other views closing leave this page's layout unsaved.
    /// </summary>
    private void OnViewClosed(ViewClosedEventArgs a) {
      if(Uri.Compare(a.ViewUri, ViewUri, UriComponents.PathAndQuery, UriFormat.Unescaped, StringComparison.InvariantCultureIgnoreCase) == 0) {
        _layoutManager.SaveLayout(_view);
      }
    }

    private sealed partial class RefreshContext {
      /// <summary>
      /// Captured on the UI thread when the load starts. OnWorkCompleted compares it with the
      /// selection to detect stale results.
      /// </summary>
      public VirtualFolderViewModel Folder;
      /// <summary>
      /// Filled by OnDoWork; it stays null when no query ran.
      /// </summary>
      public BookBuffer<BookViewModel> Books;
      public CompletionHandler Progress;
      public LibraryBrowser Owner;

      /// <summary>
      /// Runs the selected virtual folder's query for the current user on the worker thread. Without a virtual
      /// folder or a database no query runs and Books stays null.
      /// </summary>
      public void OnDoWork(object sender, DoWorkEventArgs e) {
        var connectionProvider = Owner._connectionProvider;
        if (Folder == null || String.IsNullOrEmpty(connectionProvider.ConnectionString)) {
          return;
        }
        using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString)) {
          // ToList runs the query inside the using block, so all rows are read before the database
          // manager is disposed.
          Books = new BookBuffer<BookViewModel>(Folder.GetQuery(db, Owner._userInfoProvider.CurrentUserId).ToList());
        }
      }

      /// <summary>
      /// Shows the loaded books unless another folder was selected meanwhile (its own reload shows its books); an
      /// empty list stands for no books.
      /// </summary>
      public void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e) {
        // The progress handler and busy indicator are reset before the error check, so a failed
        // load still clears them. The error is then rethrown on the UI thread, wrapped.
        Progress.Stop();
        Owner.busyIndicator.IsBusy = false;
        if (e.Error != null) {
          throw new TargetInvocationException(e.Error);
        }
        // Two null folders also match: when a non-virtual folder is selected, the list gets the
        // empty source.
        if (ReferenceEquals(Owner.SelectedFolder as VirtualFolderViewModel, Folder)) {
          Owner.bookList.DataSource = Books ?? BookViewModel.Empty;
        }
      }
    }
  }
}
