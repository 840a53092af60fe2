/*
 * Displays and edits information about the library database currently connected to. MEF fills the
 * imports, then OnImportsSatisfied subscribes to aggregator events and sets the read-only state.
 * Assigning Target, or calling Refresh, loads a provider-specific view model in the background. On
 * the UI thread the load then applies the configured mount point, installs the model as ViewModel
 * and DataContext, and starts a second background query for book, author and sequence statistics.
 * Edits to MountPoint and NamingPattern are recorded in dirtyFields and IsModified until a save
 * writes them to the configuration and the database. Every subscription is released when a
 * ViewClosedEvent for this page's URI arrives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.DatabaseTools.Models;
using Fb2Library.DatabaseTools.Properties;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Services;
using Fb2Library.ViewModels;
using Fb2Library.Providers;
using DatabaseInfoViewModel = Fb2Library.ViewModels.DatabaseInfoViewModel;

namespace Fb2Library.DatabaseTools
{
    [Export(typeof(Page))]
    [PageMetadata("/DatabaseInfoView.xaml", ShowOnStartup = false, MaxOccurs = 1, IsClosable = true)]
    public partial class DatabaseInfoView : Page, INavigableView, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Matched against the URI carried by each ViewClosedEvent; it is the same path that
        /// PageMetadata declares for this page.
        /// </summary>
        private readonly static Uri pageUri = new Uri("/DatabaseInfoView.xaml", UriKind.Relative);
        /// <summary>
        /// Names of view model properties edited since the last successful save. Only "MountPoint"
        /// and "NamingPattern" are ever added. Saving removes each one once it is written, and
        /// IsModified is then recomputed as whether any name remains.
        /// </summary>
        private readonly HashSet<string> dirtyFields;
        /// <summary>
        /// Kept in step with Title and IsModified by OnPropertyChanged.
        /// </summary>
        private readonly PageTitleContent titleContent = new PageTitleContent();
        
        private IConnectionProvider connectionProvider;
        private CompositionContainer container;
        private IConfigManager manager;
        private ISearchCatalogManager catalogManager;
        private IEventAggregator eventAggregator;
        private IUserInfoProvider userInfoProvider;
        /// <summary>
        /// Compared by reference in the Target setter. The connection string handler nulls this
        /// field directly, so the next assignment reloads even if it passes the same object again.
        /// </summary>
        private NavigationTarget target;
        /// <summary>
        /// Every subscription token is kept so that OnViewClosed can unsubscribe each event when
        /// the page closes.
        /// </summary>
        private SubscriptionToken searchCatalogStatusChangedToken;
        private SubscriptionToken connectionStringChangedToken;
        private SubscriptionToken viewClosedToken;
        private SubscriptionToken searchIndexStatusChangedToken;
        private SubscriptionToken configurationChangedToken;
        private SubscriptionToken userChangedToken;

        public static RoutedCommand SaveChangesCommand = new RoutedCommand("SaveChangesCommand", typeof(DatabaseInfoView));
        public static RoutedCommand BrowseFolderCommand = new RoutedCommand("BrowseFolderCommand", typeof(DatabaseInfoView));
        public static RoutedCommand EditPatternCommand = new RoutedCommand("EditPatternCommand", typeof(DatabaseInfoView)); 
        public static RoutedCommand ReindexSearchCatalogCommand = new RoutedCommand("ReindexSearchCatalogCommand", typeof(DatabaseInfoView));

        public readonly static DependencyProperty IsModifiedProperty;
        public readonly static DependencyProperty ViewModelProperty;
        public readonly static DependencyProperty IsBusyProperty;
        public readonly static DependencyProperty IsReadOnlyProperty;

        /// <summary>
        /// IsModified, IsBusy and IsReadOnly default to false, and ViewModel defaults to null. Only
        /// ViewModel has a change callback, which moves the PropertyChanged subscription and the
        /// DataContext to the new model. Changes to all four also reach the OnPropertyChanged
        /// override.
        /// </summary>
        static DatabaseInfoView()
        {
            IsModifiedProperty = DependencyProperty.Register(
                "IsModified", 
                typeof(bool), 
                typeof(DatabaseInfoView), 
                new UIPropertyMetadata(false));

            ViewModelProperty = DependencyProperty.Register(
                "ViewModel", 
                typeof(DatabaseInfoViewModel), 
                typeof(DatabaseInfoView), 
                new UIPropertyMetadata(null, OnViewModelPropertyChanged));

            IsBusyProperty = DependencyProperty.Register(
                "IsBusy",
                typeof(bool),
                typeof(DatabaseInfoView),
                new UIPropertyMetadata(false));

            IsReadOnlyProperty = DependencyProperty.Register(
                "IsReadOnly",
                typeof(bool),
                typeof(DatabaseInfoView),
                new UIPropertyMetadata(false));
        }

        public DatabaseInfoView()
        {
            InitializeComponent();
            dirtyFields = new HashSet<string>();
            // The page binds to nothing until a view model loads; OnViewModelPropertyChanged
            // replaces this value each time ViewModel changes.
            DataContext = null;
        }

        /// <summary>
        /// The imports are setter-only and store into fields. OnImportsSatisfied and the later
        /// handlers read those fields, so they rely on composition having set them.
        /// </summary>
        [Import(typeof(IConnectionProvider))]
        protected IConnectionProvider ConnectionProvider
        {
            set { connectionProvider = value; }
        }

        [Import(typeof(CompositionContainer))]
        protected CompositionContainer Container
        {
            set { container = value; }
        }

        [Import(typeof(IConfigManager))]
        protected IConfigManager Manager
        {
            set { manager = value; }
        }

        [Import(typeof(ISearchCatalogManager))]
        protected ISearchCatalogManager SearchCatalogManager
        {
            set { catalogManager = value; }
        }

        [Import(typeof(IEventAggregator))]
        protected IEventAggregator EventAggregator
        {
            set { eventAggregator = value; }
        }

        [Import(typeof(IUserInfoProvider))]
        protected IUserInfoProvider UserInfoProvider
        {
            set { userInfoProvider = value; }
        }

        /// <summary>
        /// The modules' templates for their own view models (SQL Server): their facts and their
        /// tools, shown where the page shows those of Firebird and SQLite.
        /// </summary>
        [ImportMany("DatabaseInfoView.DataTemplates")]
        protected IEnumerable<DataTemplate> DataTemplates
        {
            set { AddTemplates(providerInfo, value); }
        }

        [ImportMany("DatabaseInfoView.Commands.DataTemplates")]
        protected IEnumerable<DataTemplate> CommandsDataTemplates
        {
            // Registers the command templates in providerCommands' resources in the same way that
            // DataTemplates registers into providerInfo.
            set { AddTemplates(providerCommands, value); }
        }

        /// <summary>
        /// Each template serves its view model's type within the element.
        /// </summary>
        private static void AddTemplates(FrameworkElement element, IEnumerable<DataTemplate> templates)
        {
            foreach (DataTemplate template in templates)
            {
                // The indexer overwrites an existing key. A second template for the same DataType
                // therefore replaces the first instead of throwing.
                element.Resources[new DataTemplateKey(template.DataType)] = template;
            }
        }

        public bool IsModified
        {
            get { return (bool)GetValue(IsModifiedProperty); }
            set { SetValue(IsModifiedProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public PageTitleContent PageTitle
        {
            get { return titleContent; }
        }

        private Uri PageUri
        {
            get { return pageUri; }
        }

        public NavigationTarget Target
        {
            get { return target; }
            // Any different reference, null included, triggers a reload. OnNavigationTargetChanged
            // never reads the target, so the value only decides whether a reload runs.
            set
            {
                if (!ReferenceEquals(target, value))
                {
                    target = value; 
                    OnNavigationTargetChanged();
                }
            }
        }

        public DatabaseInfoViewModel ViewModel
        {
            get { return (DatabaseInfoViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        /// <summary>
        /// Called by MEF after all imports are set, so eventAggregator, userInfoProvider and
        /// manager can be used here. The status and configuration handlers are marshalled to the UI
        /// thread. The user-change handler runs on the publishing thread.
        /// </summary>
        public void OnImportsSatisfied()
        {
            viewClosedToken = eventAggregator.GetEvent<ViewClosedEvent>().Subscribe(
                OnViewClosed);

            searchCatalogStatusChangedToken = eventAggregator.GetEvent<SearchCatalogStatusChangedEvent>().Subscribe(
                ThreadOption.UIThread,
                args => OnCatalogStatusChanged());

            searchIndexStatusChangedToken = eventAggregator.GetEvent<SearchIndexStatusChangedEvent>().Subscribe(
                ThreadOption.UIThread,
                args => OnIndexStatusChanged());

            connectionStringChangedToken = eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(
                ThreadOption.UIThread,
                args => target = null);

            configurationChangedToken = eventAggregator.GetEvent<ConfigurationChangedEvent>().Subscribe(
                ThreadOption.UIThread,
                e =>
                {
                    // Only the two text-display keys reapply the text options; any other
                    // configuration change is ignored here.
                    switch (e.PropertyName)
                    {
                        case "GeneralConfig.TextFormattingMode":
                        case "GeneralConfig.TextRenderingMode":
                            SetTextOptions();
                            break;
                    }
                });

            userChangedToken = eventAggregator.GetEvent<CurrentUserChangedEvent>().Subscribe(
                ThreadOption.Publisher,
                OnCurrentUserChanged);

            // The page is writable only when the current user is both authorized and the owner.
            IsReadOnly = userInfoProvider.IsAuthorized == false ||
                            userInfoProvider.IsOwner == false;
            SetTextOptions();
        }

        private void OnViewClosed(ViewClosedEventArgs args)
        {
            // Only path and query are compared, unescaped and case-insensitively. For example,
            // "/databaseinfoview.xaml" matches pageUri.
            if (Uri.Compare(args.ViewUri, PageUri,
                UriComponents.PathAndQuery, UriFormat.Unescaped, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // After this the page no longer reacts to catalog, index, connection,
                // configuration or user events.
                eventAggregator.GetEvent<ViewClosedEvent>().Unsubscribe(viewClosedToken);
                eventAggregator.GetEvent<ConnectionStringChangedEvent>().Unsubscribe(connectionStringChangedToken);
                eventAggregator.GetEvent<SearchCatalogStatusChangedEvent>().Unsubscribe(searchCatalogStatusChangedToken);
                eventAggregator.GetEvent<SearchIndexStatusChangedEvent>().Unsubscribe(searchIndexStatusChangedToken);
                eventAggregator.GetEvent<ConfigurationChangedEvent>().Unsubscribe(configurationChangedToken);
                eventAggregator.GetEvent<CurrentUserChangedEvent>().Unsubscribe(userChangedToken);
            }
        }

        private void OnCurrentUserChanged(CurrentUserChangedEventArgs obj)
        {
            IsReadOnly = userInfoProvider.IsAuthorized == false || 
                            userInfoProvider.IsOwner == false;
            // Forces CanExecute to be re-evaluated, because EditPatternCommand depends on
            // IsReadOnly.
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnCatalogStatusChanged()
        {
            // Reads ViewModel once, so the checks and assignments act on the same instance. Events
            // that arrive before any model has loaded are ignored.
            DatabaseInfoViewModel viewModel = ViewModel;
            if (viewModel != null)
            {
                viewModel.CatalogStatus = catalogManager.CatalogStatus;
                viewModel.LastModified = catalogManager.LastModified;
                viewModel.NumberOfItems = catalogManager.NumberOfItems;
                // ReindexSearchCatalogCommand is enabled only while the catalog is Idle, so its
                // button state is refreshed here.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Like OnCatalogStatusChanged, but for the index status. No requery is forced because no
        /// CanExecute handler here reads IndexStatus.
        /// </summary>
        private void OnIndexStatusChanged()
        {
            DatabaseInfoViewModel viewModel = ViewModel;
            if (viewModel != null)
            {
                viewModel.IndexStatus = catalogManager.IndexStatus;
                viewModel.LastModified = catalogManager.LastModified;
                viewModel.NumberOfItems = catalogManager.NumberOfItems;
            }
        }

        /// <summary>
        /// Runs for every dependency property change on the page. It mirrors the relevant values
        /// into the title content and command states.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == Page.TitleProperty)
            {
                titleContent.Title = (string)e.NewValue;
            }
            else if (e.Property == IsModifiedProperty)
            {
                titleContent.IsModified = (bool)e.NewValue;
                CommandManager.InvalidateRequerySuggested();
            }
            else if (e.Property == IsBusyProperty)
            {
                CommandManager.InvalidateRequerySuggested();
            }
            else if (e.Property == IsReadOnlyProperty || e.Property == ViewModelProperty)
            {
                DatabaseInfoViewModel viewModel = ViewModel;
                if (viewModel != null)
                {
                    viewModel.CanWrite = IsReadOnly == false;
                }
            }
        }

        /// <summary>
        /// Detaches from the old model before attaching to the new one. Only the current model's
        /// edits then mark the page dirty, and a replaced model stops raising into it.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DatabaseInfoView view = d as DatabaseInfoView;
            if (view != null)
            {
                INotifyPropertyChanged eventSource = e.OldValue as INotifyPropertyChanged;
                if (eventSource != null)
                {
                    eventSource.PropertyChanged -= view.OnModelPropertyChanged;
                }
                eventSource = e.NewValue as INotifyPropertyChanged;
                if (eventSource != null)
                {
                    eventSource.PropertyChanged += view.OnModelPropertyChanged;
                }

                view.DataContext = e.NewValue;
            }
        }

        /// <summary>
        /// Any write to MountPoint or NamingPattern after the model is installed counts as an edit,
        /// including writes from the browse and pattern dialogs.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "MountPoint":
                case "NamingPattern":
                    dirtyFields.Add(e.PropertyName);
                    IsModified = true;
                    break;
                case "IsBusy":
                    // Mirrors the model's busy state into IsBusy. Through OnPropertyChanged that
                    // re-queries the Save and Reindex commands.
                    IsBusy = ViewModel.IsBusy;
                    break;
            }
        }

        /// <summary>
        /// Runs three queries on one DbManager on a worker thread and writes the results straight
        /// into the view model. IsLoading is set before the worker starts. The completion handler
        /// runs whether or not DoWork threw, so IsLoading is cleared in both cases.
        /// </summary>
        private void UpdateCollectionStatistic(DatabaseInfoViewModel viewModel)
        {
           BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) => 
                                {
                                    using (DbManager manager = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
                                    {
                                        // Returns a single row of aggregates over BOOK: the count,
                                        // the earliest and latest DATEIN, and the total FILESIZE.
                                        // These fill bookInfo, whose BookCount, FirstBook,
                                        // LastBook and TotalSize are copied below.
                                        manager.SetCommand("SELECT COUNT(BOOKID) AS BOOKCOUNT, MIN(DATEIN) AS MINDATE, MAX(DATEIN) AS MAXDATE, SUM(FILESIZE) AS TOTALSIZE FROM BOOK");
                                        BookInfoDataModel bookInfo = manager.ExecuteObject<BookInfoDataModel>();
                                        manager.SetCommand("SELECT COUNT(AUTORID) FROM AUTOR");
                                        int authorCount = manager.ExecuteScalar<int>();
                                        manager.SetCommand("SELECT COUNT(SEQUENCEID) FROM SEQUENCES");
                                        int sequenceCount = manager.ExecuteScalar<int>();

                                        viewModel.BookCount = bookInfo.BookCount;
                                        viewModel.AuthorCount = authorCount;
                                        viewModel.SequenceCount = sequenceCount;
                                        viewModel.FirstBook = bookInfo.FirstBook;
                                        viewModel.LastBook = bookInfo.LastBook;
                                        viewModel.TotalSize = bookInfo.TotalSize;
                                    }
                                };
            worker.RunWorkerCompleted += (s, e) => 
                {
                    viewModel.IsLoading = false;
                    CommandManager.InvalidateRequerySuggested();
                };
            viewModel.IsLoading = true;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The view model is resolved from the container under the connection provider's
        /// DataProviderName contract and filled with catalog status off the UI thread. When the
        /// connection string is empty, Result stays null and the completion handler clears
        /// ViewModel. When DoWork throws, ViewModel is left as it was.
        /// </summary>
        private void OnNavigationTargetChanged()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) => 
                                    {
                                        if (string.IsNullOrEmpty(connectionProvider.ConnectionString) == false)
                                        {
                                            DatabaseInfoViewModel viewModel = container.GetExportedValueOrDefault<DatabaseInfoViewModel>(connectionProvider.DataProviderName);
                                            viewModel.CatalogStatus = catalogManager.CatalogStatus;
                                            viewModel.IndexStatus = catalogManager.IndexStatus;
                                            viewModel.LastModified = catalogManager.LastModified;
                                            viewModel.NumberOfItems = catalogManager.NumberOfItems;
                                            e.Result = viewModel;
                                        }
                                    };
            worker.RunWorkerCompleted += (s, e) =>
                    {
                        if (e.Error == null)
                        {
                            DatabaseInfoViewModel viewModel = e.Result as DatabaseInfoViewModel;
                            if (viewModel != null)
                            {
                                // MountPoint is applied before the model is assigned to ViewModel,
                                // so no PropertyChanged subscription exists yet and the page is
                                // not marked dirty. An empty configured mount point keeps the
                                // model's own value.
                                IDatabaseConfigSection databaseSection = manager.GetDatabaseConfigSection();
                                if (string.IsNullOrEmpty(viewModel.DatabaseId) == false)
                                {
                                    IDatabaseSettingsElement element = databaseSection.Databases[viewModel.DatabaseId];
                                    if (element != null && string.IsNullOrEmpty(element.MountPoint) == false)
                                    {
                                        viewModel.MountPoint = element.MountPoint;
                                    }
                                }
                                ViewModel = viewModel;
                                // Statistics are loaded only after the model is installed, so the
                                // page already shows it while counts are pending.
                                UpdateCollectionStatistic(viewModel);
                            }
                            else
                                ViewModel = null;
                        }
                    };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Reloads regardless of Target, through the same background path.
        /// </summary>
        public void Refresh()
        {
            OnNavigationTargetChanged();
        }

        public void Activate()
        {
        }

        public void Deactivate()
        {
        }

        /// <summary>
        /// If the general section is null, the current text options stay as they are.
        /// </summary>
        private void SetTextOptions()
        {
            IGeneralConfigSection generalSection = manager.GetGeneralConfigSection();
            if (generalSection != null)
            {
                TextOptions.SetTextFormattingMode(this, generalSection.TextFormattingMode);
                TextOptions.SetTextRenderingMode(this, generalSection.TextRenderingMode);
            }
        }

        /// <summary>
        /// Saves the mount point to the configuration first, then the naming pattern to the
        /// database. Nothing happens without a model or a DatabaseId.
        /// </summary>
        private void SaveChangesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DatabaseInfoViewModel viewModel = ViewModel;
            if (viewModel == null || string.IsNullOrEmpty(viewModel.DatabaseId))
                return;

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (dirtyFields.Contains("MountPoint"))
                {
                    IDatabaseConfigSection databaseSection = manager.GetDatabaseConfigSection();
                    IDatabaseSettingsElement element = databaseSection.Databases[viewModel.DatabaseId];
                    // With no settings element for this DatabaseId, "MountPoint" stays dirty. For
                    // example, when both fields are dirty and the element is missing, only
                    // NamingPattern is saved and IsModified remains true.
                    if (element != null)
                    {
                        element.MountPoint = viewModel.MountPoint;
                        manager.SaveChanges();
                        // Tells other listeners that the mount point changed. This page's own
                        // configuration handler ignores this key.
                        eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedEventArgs("DatabaseSettings.MountPoint"));
                        dirtyFields.Remove("MountPoint");
                    }
                }

                if (dirtyFields.Contains("NamingPattern"))
                {
                    using (DbManager dbManager = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
                    {
                        // BLToolkit builds an UPDATE that sets NamingPattern on the DATABASEINFO
                        // rows whose DatabaseId matches. The field is cleared afterwards without
                        // checking how many rows changed.
                        dbManager.GetTable<DatabaseInfo>()
                            .Where(x => x.DatabaseId == viewModel.DatabaseId)
                            .Set(x => x.NamingPattern, () => viewModel.NamingPattern)
                            .Update();
                    }
                    dirtyFields.Remove("NamingPattern");
                }
            }
            finally
            {
                // The wait cursor is restored even if a save throws. In that case the IsModified
                // recomputation below is skipped and the flag keeps its previous value.
                Mouse.OverrideCursor = null;
            }
            IsModified = dirtyFields.Count != 0;
        }

        private void SaveChangesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save requires a loaded model and unsaved edits, and is blocked while the model
            // reports busy.
            e.CanExecute = (ViewModel != null && IsModified && IsBusy == false);
        }

        private void BrowseFolderCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
            // The dialog opens at the current mount point. Accepting it writes through the model,
            // and OnModelPropertyChanged marks MountPoint dirty.
            dialog.SelectedPath = ViewModel.MountPoint;
            dialog.ShowNewFolderButton = true;
            dialog.Description = Strings.DatabaseInfoView_BrowseFolderDialogDescription;
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                ViewModel.MountPoint = dialog.SelectedPath;
            }
        }

        private void EditPatternCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IPatternEditorDialog dialog = container.GetExportedValue<IPatternEditorDialog>();
            dialog.Owner = Window.GetWindow(this);
            dialog.Label = Strings.NamingPattern;
            dialog.Pattern = ViewModel.NamingPattern;
            dialog.Show();
            // The pattern is copied back only on OK. Through OnModelPropertyChanged that marks
            // NamingPattern dirty.
            if (dialog.Result.StandardButton == TaskDialogButtons.OK)
            {
                ViewModel.NamingPattern = dialog.Pattern;
            }
        }

        private void ReindexSearchCatalogCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Checks Idle again at execution time, because the catalog status can change after
            // CanExecute last ran.
            if (catalogManager.CatalogStatus == CatalogStatus.Idle)
            {
                catalogManager.Reindex();
            }
        }

        private void ReindexSearchCatalogCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // If catalogManager is not yet imported, CanExecute keeps its default of false.
            if (catalogManager != null)
            {
                e.CanExecute = catalogManager.CatalogStatus == CatalogStatus.Idle && IsBusy == false;
            }
        }

        private void EditPatternCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The pattern can be edited only while a model is loaded and the current user may
            // write.
            e.CanExecute = ViewModel != null && IsReadOnly == false;
        }
    }
}
