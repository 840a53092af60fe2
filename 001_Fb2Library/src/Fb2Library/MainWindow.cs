using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using BLToolkit.Data.DataProvider;
using EQATEC.Analytics.Monitor;
using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Views;
using Fluent;
using VirtualFileSystem;
using VirtualFileSystem.impl;
using VirtualFileSystem.Provider.Local;
using VirtualFileSystem.SevenZip;
using ScreenOrientation = Fb2Library.Events.ScreenOrientation;

namespace Fb2Library
{
  [PartCreationPolicy(CreationPolicy.Shared)]
  [Export("MainWindow", typeof(System.Windows.Window))]
  [Export(typeof(IObjectFactory))]
  [Export(typeof(IProgressMonitor))]
  [Export(typeof(IUserInfoProvider))]
  [Export(typeof(IConnectionProvider))]
  [Export(typeof(Fb2Library.Providers.IServiceProvider))]
  [Export(typeof(IViewManager))]
  [Export(typeof(INotificationManager))]
  [Export(typeof(IAsyncManager))]
  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  public partial class MainWindow : RibbonWindow, INotificationManager, IProgressMonitor, INotifyPropertyChanged,
    IObjectFactory, IConnectionProvider, IUserInfoProvider, IPartImportsSatisfiedNotification,
    IViewManager, IAsyncManager, Fb2Library.Providers.IServiceProvider
  {
    private readonly global::BusyScope monitor = new global::BusyScope();
    private readonly List<TaskToken> taskList = new List<TaskToken>();
    private readonly object taskLock = new object();
    private static readonly Color[] colors = new Color[] {
      Color.FromRgb(138, 168, 228), Color.FromRgb(145, 186, 174), Color.FromRgb(246, 176, 120), Color.FromRgb(213, 164, 187),
      Color.FromRgb(180, 158, 222), Color.FromRgb(238, 149, 151), Color.FromRgb(183, 201, 151), Color.FromRgb(255, 216, 105)
    };

    private PropertyChangedEventHandler propertyChangedHandler;
    private TabControl tabControl;
    private SearchControl searchTextBox;
    private Action delayedAction;

    private IEnumerable<Lazy<ICommand, ICommandMetadataView>> applicationMenuCommands;
    private IEnumerable<ExportFactory<Page, IPageMetadataView>> views;

    private IEnumerable<Lazy<RibbonContextualTabGroup, IContextualTabSetMetadata>> contextualTabSets;
    private IDictionary<Uri, ExportFactory<Page, IPageMetadataView>> pageCreators;
    private IDictionary<Uri, Lazy<RibbonContextualTabGroup, IContextualTabSetMetadata>> pageTabs;
    private IDictionary<Uri, Lazy<object, IStatusBarItemMetadata>> statusBarItems;
    private global::MultiValueDictionary<Uri, SwitchLayoutCommandItem> layoutCommands;
    private IDictionary<Uri, Page> activeViews;
    private IDictionary<Uri, TabItem> pages;
    private Uri activeViewUri;
    private CompositionContainer container;
    private IEventAggregator eventAggregator;
    private IConfigManager configManager;
    private DatabaseSchemaManager databaseSchemaManager;
    private ISearchCatalogManager catalogManager;
    private IAnalyticsMonitor analyticsMonitor;
    private IEnumerable<ExportFactory<IImportStrategy, ILogSerializerMetadata>> strategies;
    private IVariableManager variableManager;
    private IMimeDatabase mimeDatabase;
    private global::RecentListProvider jumpListManager;
    private IStorageService storageService;
    private System.ComponentModel.Composition.Primitives.ComposablePart storagePart;
    private IUpdatesManager updatesManager;
    private INetworkStatusProvider networkStatusProvider;

    [Localizable(false)]
    public MainWindow()
    {
      notifications = new ObservableCollection<NotificationData>();
      notificationsView = new ListCollectionView(notifications);
      notificationsView.SortDescriptions.Add(
        new SortDescription(global::StringTable.GetString(2004122787), ListSortDirection.Descending));
      this.InitializeComponent();

      journalAccessor = new global::NavigationJournalTracker(viewFrame.NavigationService);
      SevenZipLibrary.DefaultCodePage = 866;
      sevenZipLibrary = new SevenZipLibrary(global::StringTable.GetString(2004122813));
      manager = new DefaultFileSystemManager();
      manager.setCacheStrategy(CacheStrategy.ON_RESOLVE);
      manager.init();
      SevenZipFileProvider sevenZipFileProvider = new SevenZipFileProvider(sevenZipLibrary);
      manager.addProvider(global::StringTable.GetString(2004193951), new DefaultLocalFileProvider());
      manager.addProvider(global::StringTable.GetString(2004105259), sevenZipFileProvider);
      manager.addExtensionMap(global::StringTable.GetString(2004105259), global::StringTable.GetString(2004105259));
      manager.addMimeTypeMap(global::StringTable.GetString(2004122766), global::StringTable.GetString(2004105259));
      manager.addProvider(global::StringTable.GetString(2004105265), sevenZipFileProvider);
      manager.addExtensionMap(global::StringTable.GetString(2004122776), global::StringTable.GetString(2004105265));
      manager.addMimeTypeMap(global::StringTable.GetString(2004122849), global::StringTable.GetString(2004105265));
      manager.addProvider(global::StringTable.GetString(2004122831), sevenZipFileProvider);
      manager.addExtensionMap(global::StringTable.GetString(2004122831), global::StringTable.GetString(2004122831));
      manager.addMimeTypeMap(global::StringTable.GetString(2004122837), global::StringTable.GetString(2004122831));
      manager.Replicator = new DefaultFileReplicator();


      screenOrientation = GetScreenOrientation();

      this.openRecentItemCommand = new DelegateCommand(OpenRecentItemCommand_Executed);
      MainWindowCommands.OpenRecentItemCommand.RegisterCommand(this.openRecentItemCommand);

      highPriorityQueue = new BlockingCollection<DispatcherWorkItem>();
      lowPriorityQueue = new BlockingCollection<DispatcherWorkItem>();
      Task.Factory.StartNew(() =>
      {
        try
        {
          BlockingCollection<DispatcherWorkItem>[] collections = new BlockingCollection<DispatcherWorkItem>[] { this.highPriorityQueue, this.lowPriorityQueue };
          while (true)
          {
            DispatcherWorkItem workItem;
            BlockingCollection<DispatcherWorkItem>.TakeFromAny(collections, out workItem);
            workItem.RunOnDispatcher(this.Dispatcher);
          }
        }
        catch (ArgumentException)
        { }
      });

      Odyssey.Controls.Classes.SkinManager.SkinId = Odyssey.Controls.Classes.SkinId.OfficeSilver;
    }

    /// <summary>
    /// Event raised when a property on an object has a new value.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        PropertyChangedEventHandler h;
        PropertyChangedEventHandler k = propertyChangedHandler;
        do
        {
          h = k;
          PropertyChangedEventHandler hl = (PropertyChangedEventHandler)Delegate.Combine(h, value);
          k = Interlocked.CompareExchange(ref propertyChangedHandler, hl, h);
        } while (k != h);
      }
      remove
      {
        PropertyChangedEventHandler h;
        PropertyChangedEventHandler k = propertyChangedHandler;
        do
        {
          h = k;
          PropertyChangedEventHandler hl = (PropertyChangedEventHandler)Delegate.Remove(h, value);
          k = Interlocked.CompareExchange(ref propertyChangedHandler, hl, h);
        } while (k != h);
      }
    }
    public static Color[] TabColors
    {
      get
      {
        return colors;
      }
    }

    public string ConnectionString
    {
      get
      {
        if (connectionProvider != null)
        {
          return connectionProvider.ConnectionString;
        }
        return null;
      }
    }

    public DataProviderBase DataProvider
    {
      get
      {
        if (connectionProvider != null)
        {
          return connectionProvider.DataProvider;
        }
        return null;
      }
    }

    public string DataProviderName
    {
      get
      {
        if (connectionProvider != null)
        {
          return connectionProvider.DataProviderName;
        }
        return null;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        if (connectionProvider != null)
        {
          return connectionProvider.IsReadOnly;
        }
        return true;
      }
    }

    public bool IsEmbedded
    {
      get
      {
        if (connectionProvider != null)
        {
          return connectionProvider.IsEmbedded;
        }
        return true;
      }
    }

    public IDictionary<string, string> Parameters
    {
      get { return connectionProvider != null ? connectionProvider.Parameters : null; }
    }

    public bool IsUnicode
    {
      get
      {
        if (connectionProvider != null)
        {
          return connectionProvider.IsUnicode;
        }
        return false;
      }
    }

    public IConnectionProviderFactory Factory
    {
      get
      {
        // The factory of the open connection, kept when it was opened.
        return connectionProviderFactory;
      }
    }

    [Import(typeof(CompositionContainer))]
    protected CompositionContainer Container
    {
      set
      {
        container = value;
      }
    }


    [Import(typeof(IEventAggregator))]
    protected IEventAggregator EventAggregator
    {
      set
      {
        eventAggregator = value;
      }
    }

    /// <summary>
    /// For reading and writing configuration.
    /// </summary>
    [Import(typeof(IConfigManager))]
    protected IConfigManager ConfigManager
    {
      set
      {
        this.configManager = value;
      }
    }

    [Import(typeof(DatabaseSchemaManager))]
    private DatabaseSchemaManager DatabaseSchemaManager
    {
      set
      {
        this.databaseSchemaManager = value;
      }
    }

    /// <summary>
    /// For search catalog operations
    /// </summary>
    [Import(typeof(LuceneSearchCatalog))]
    protected ISearchCatalogManager SearchCatalogManager
    {
      set
      {
        this.catalogManager = value;
      }
    }

    /// <summary>
    /// For application menu
    /// </summary>
    [ImportMany("Fb2Library.ApplicationMenu", typeof(ICommand), AllowRecomposition = true)]
    protected IEnumerable<Lazy<ICommand, ICommandMetadataView>> ApplicationMenuCommands
    {
      set
      {
        this.applicationMenuCommands = value;
        OnApplicationMenuChanged();
      }
    }

    [ImportMany(AllowRecomposition = true)]
    public IEnumerable<ExportFactory<Page, IPageMetadataView>> Views
    {
      get
      {
        return this.views;
      }
      set
      {
        this.views = value;
      }
    }

    [ImportMany(typeof(RibbonContextualTabGroup), AllowRecomposition = true)]
    protected IEnumerable<Lazy<RibbonContextualTabGroup, IContextualTabSetMetadata>> ContextualTabSets
    {
      set
      {
        this.contextualTabSets = value;
      }
    }

    [ImportMany("MainWindow.RightStatusBarItems", AllowRecomposition = true)]
    protected IEnumerable<Lazy<object, IStatusBarItemMetadata>> StatusBarItems
    {
      set
      {
        statusBarItems = new Dictionary<Uri, Lazy<object, IStatusBarItemMetadata>>();

        if (value != null)
        {
          foreach (Lazy<object, IStatusBarItemMetadata> metaCommand in value)
          {
            foreach (string s in metaCommand.Metadata.ViewUri)
            {
              statusBarItems[new Uri(s, UriKind.Relative)] = metaCommand;
            }
          }
        }
      }
    }

    [ImportMany("MainWindow.SwitchLayoutCommands", AllowRecomposition = true)]
    protected IEnumerable<Lazy<ICommand, ISwitchLayoutCommandMetadata>> LayoutCommands
    {
      set
      {
        layoutCommands = new global::MultiValueDictionary<Uri, SwitchLayoutCommandItem>();
        foreach (Lazy<ICommand, ISwitchLayoutCommandMetadata> el in value)
        {
          SwitchLayoutCommandItem item = new SwitchLayoutCommandItem(el.Metadata);
          item.Command = el.Value;
          item.SmallImage = el.Metadata.SmallImage;
          foreach (string uri in el.Metadata.PageUri)
          {
            layoutCommands.AddValue(new Uri(uri, UriKind.RelativeOrAbsolute), item);
          }
        }
      }
    }

    [Export(typeof(IFileSystemManager))]
    public IFileSystemManager FileSystemManager
    {
      get
      {
        return this.manager;
      }
    }

    [Export(typeof(SevenZipLibrary))]
    public SevenZipLibrary SevenZipLibrary
    {
      get
      {
        return sevenZipLibrary;
      }
    }

    [Export(typeof(NavigationService))]
    public NavigationService NavigationService
    {
      get
      {
        return viewFrame.NavigationService;
      }
    }

    [Import(typeof(IAnalyticsMonitor))]
    public IAnalyticsMonitor AnalyticsMonitor
    {
      set
      {
        this.analyticsMonitor = value;
      }
    }

    [ImportMany(AllowRecomposition = true)]
    internal IEnumerable<ExportFactory<IImportStrategy,ILogSerializerMetadata>> ImportStrategies
    {
      get
      {
        return this.strategies;
      }
      set
      {
        this.strategies = value;
      }
    }

    [Import(typeof(IVariableManager))]
    protected IVariableManager VariableManager
    {
      set
      {
        variableManager = value;
      }
    }

    [Import(typeof(IMimeDatabase))]
    protected IMimeDatabase MimeTypeDatabase
    {
      set
      {
        this.mimeDatabase = value;
      }
    }

    [Import(typeof(global::RecentListProvider))]
    internal global::RecentListProvider JumpListManager
    {
      set
      {
        this.jumpListManager = value;
      }
    }

    [Import(typeof(IUpdatesManager))]
    protected IUpdatesManager UpdatesManager
    {
      set
      {
        this.updatesManager = value;
      }
    }

    [Import(typeof(INetworkStatusProvider))]
    protected INetworkStatusProvider NetworkStatusProvider
    {
      set
      {
        this.networkStatusProvider = value;
      }
    }


    private readonly DefaultFileSystemManager manager;
    private readonly SevenZipLibrary sevenZipLibrary;
    /// <summary>
    /// Implementation of connection provider.
    /// </summary>
    private IConnectionProvider connectionProvider;
    private IConnectionProviderFactory connectionProviderFactory;
    private string currentFilename;
    private ScreenOrientation screenOrientation;
    private bool enableAccessibility;

    public static readonly DependencyProperty StatusBarContentProperty =
      DependencyProperty.Register(global::StringTable.GetString(2004122416), typeof(StatusBarItemContent), typeof(MainWindow), new UIPropertyMetadata(null));

    private static readonly DependencyPropertyKey FullScreenModeKey =
      DependencyProperty.RegisterReadOnly(global::StringTable.GetString(2004122379), typeof(bool), typeof(MainWindow), new UIPropertyMetadata(false));

    public static readonly DependencyProperty FullScreenModeProperty =
      FullScreenModeKey.DependencyProperty;

    /// <summary>
    /// User id
    /// </summary>
    private int currentUserId;
    /// <summary>
    /// Current user name
    /// </summary>
    private string currentUserName;
    /// <summary>
    /// Current user information
    /// </summary>
    private UserInfo currentUser;
    private WindowStyle windowStyle;
    private ResizeMode resizeMode;
    private readonly BlockingCollection<DispatcherWorkItem> highPriorityQueue;
    private readonly BlockingCollection<DispatcherWorkItem> lowPriorityQueue;
    private readonly ObservableCollection<NotificationData> notifications;
    private readonly CollectionView notificationsView;
    private Odyssey.Controls.Classes.SkinId skinId;
    private NetworkStatusViewModel networkStatus;

    public static RoutedUICommand CreateFBAFileCommand = new RoutedUICommand(global::StringTable.GetString(2004122468), global::StringTable.GetString(2004122488), typeof(MainWindow));
    public static RoutedUICommand CloseViewCommand = new RoutedUICommand(global::StringTable.GetString(2004122463), global::StringTable.GetString(2004122543), typeof(MainWindow));
    public static RoutedUICommand ShowAboutDialogCommand = new RoutedUICommand(global::StringTable.GetString(2004122502), global::StringTable.GetString(2004122505), typeof(MainWindow));
    public static RoutedUICommand CancelActiveTaskCommand = new RoutedUICommand(global::StringTable.GetString(2004122602), global::StringTable.GetString(2004122574), typeof(MainWindow));
    public static RoutedUICommand AddSearchFieldCommand = new RoutedUICommand(global::StringTable.GetString(2004122144), global::StringTable.GetString(2004122160), typeof(MainWindow));
    public static RoutedUICommand StartSearchCommand = new RoutedUICommand(global::StringTable.GetString(2004122132), global::StringTable.GetString(2004122211), typeof(MainWindow));
    public static RoutedUICommand CloseSearchCommand = new RoutedUICommand(global::StringTable.GetString(2004122232), global::StringTable.GetString(2004122199), typeof(MainWindow));
    public static RoutedUICommand SelectSearchBoxCommand = new RoutedUICommand(global::StringTable.GetString(2004122284), global::StringTable.GetString(2004122300), typeof(MainWindow));
    public static CompositeCommand ToggleSidebarCommand = new CompositeCommand();
    public static CompositeCommand ZoomInCommand = new CompositeCommand();
    public static CompositeCommand ZoomOutCommand = new CompositeCommand();
    public static CompositeCommand ZoomCommand = new CompositeCommand();
    public static RoutedUICommand SwitchFullScreenModeCommand = new RoutedUICommand(global::StringTable.GetString(2004122257), global::StringTable.GetString(2004122345), typeof(MainWindow));
    public static ICommand SortAscendingCommand = new global::AscendingSortList();
    public static ICommand SortDescendingCommand = new global::DescendingSortList();
    public static ICommand ClearSortingCommand = new global::ClearSortCommand();
    public static ICommand GroupByColumnCommand = new global::SortFieldCommand();
    public static RoutedUICommand ResetColumnLayoutCommand = new RoutedUICommand(global::StringTable.GetString(2004122327), global::StringTable.GetString(2004121901), typeof(MainWindow));
    private ICommand openRecentItemCommand;
    private RibbonContextualTabGroup lastTabSet;
    private RibbonTabItem lastRibbonTab;
    private global::NavigationJournalTracker journalAccessor;

    #region Common
    #region Properties

    public int CurrentUserId
    {
      get { return currentUserId; }
    }

    public string CurrentUserName
    {
      get { return currentUserName; }
    }

    public bool IsAuthorized
    {
      get
      {
        return currentUserId != 0 && !string.IsNullOrEmpty(currentUserName);
      }
    }

    public bool IsOwner
    {
      get
      {
        if (currentUser == null)
          return false;

        return currentUser.IsOwner;
      }
    }
    #endregion
    #endregion
  }
}
