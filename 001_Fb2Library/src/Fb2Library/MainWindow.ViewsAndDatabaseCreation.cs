namespace Fb2Library
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Configuration;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;
    using System.Runtime.Remoting;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Navigation;
    using System.Windows.Threading;
    using Fb2Library.Config;
    using Fb2Library.Data;
    using Fb2Library.Dialogs;
    using Fb2Library.EventBroker;
    using Fb2Library.Events;
    using Fb2Library.Options;
    using Fb2Library.Providers;
    using Fb2Library.Services;
    using Fb2Library.ViewModels;
    using BookCollection = Fb2Library.ViewModels.BookCollection;
    using Fb2Library.Views;
    using Fluent;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow,
        IObjectFactory, 
        IProgressMonitor,
        IViewManager, 
        IConnectionProvider, 
        Providers.IServiceProvider,
        IUserInfoProvider, 
        IAsyncManager, 
        INotificationManager,
        IPartImportsSatisfiedNotification,
        INotifyPropertyChanged
    {
        #region Implementation

        /// <summary>
        /// Handles the Closed event of the mainWindow control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void mainWindow_Closed(object sender, EventArgs e)
        {
            // Save window size and ribbon state
            try
            {
                // A configuration error while saving is swallowed so the views still get their
                // closed notifications and the queue is still completed.
                MainWindowConfigSection config = this.Settings;
                config.SaveWindowState(this);
                config.IsRibbonMinimized = this.ribbon.IsMinimized;

                // Save MRU list
                if (this.jumpListManager.RecentItems.Count > 0)
                {
                    MruListConfigSection mruListConfig = this.configManager.GetConfigSection<MruListConfigSection>(StringTable.GetString(2004125296));
                    // The stored list is replaced entirely, so its order and contents follow the
                    // jump list.
                    mruListConfig.Items.Clear();
                    foreach (RecentItem item in this.jumpListManager.RecentItems)
                    {
                        FileConfigElement element = new FileConfigElement(item);
                        mruListConfig.Items.Add(element);
                    }
                }
                // Settings are written even when there are no recent items; in that case the
                // stored MRU list is kept as it was.
                this.configManager.SaveChanges();
            }
            catch (ConfigurationErrorsException)
            {
            }

            // Close all active views
            foreach (KeyValuePair<Uri, Page> pair in this.activeViews)
            {
                ViewClosedEventArgs args = new ViewClosedEventArgs(pair.Key);
                this.eventAggregator.GetEvent<ViewClosedEvent>().Publish(args);
            }

            // After CompleteAdding, further Add calls on the low priority queue throw
            // InvalidOperationException; ShowDialogAsync and ShowNotification turn that into a
            // faulted task.
            this.lowPriorityQueue.CompleteAdding();
        }

        /// <summary>
        /// Raises the Closing event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base handlers run first, then each open view is asked in turn whether the window
            // may close.
            base.OnClosing(e);

            // Notify: Closing
            foreach (KeyValuePair<Uri, Page> pair in this.activeViews)
            {
                ViewClosingEventArgs args = new ViewClosingEventArgs(pair.Key);
                this.eventAggregator.GetEvent<ViewClosingEvent>().Publish(args);

                // One cancelling view is enough to keep the window open; the remaining views are
                // not asked.
                if (args.Cancel)
                {
                    e.Cancel = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Closes the view.
        /// </summary>
        /// <param name="viewUri">The view URI.</param>
        /// <exception cref="ArgumentNullException"><c>viewUri</c> is null.</exception>
        public void CloseView(Uri viewUri)
        {
            if (viewUri == null) throw new ArgumentNullException("viewUri");

            this.CloseView(viewUri, false);
        }

        /// <summary>
        /// Closes the view.
        /// </summary>
        /// <param name="viewUri">The view URI.</param>
        /// <exception cref="ArgumentNullException"><c>viewUri</c> is null.</exception>
        public void ForceClose(Uri viewUri)
        {
            if (viewUri == null) throw new ArgumentNullException("viewUri");

            this.CloseView(viewUri, true);
        }

        /// <summary>
        /// Closes the view.
        /// </summary>
        /// <param name="viewUri">The view URI.</param>
        /// <param name="forceClose">if set to true this instance is forced to close.</param>
        private void CloseView(Uri viewUri, bool forceClose)
        {
            // Check argument and current state
            if (!this.activeViews.ContainsKey(viewUri)) return;

            // A forced close skips the closing notification, so no subscriber can cancel it.
            if (!forceClose)
            {
                // Notify: Closing
                ViewClosingEventArgs args = new ViewClosingEventArgs(viewUri);
                this.eventAggregator.GetEvent<ViewClosingEvent>().Publish(args);
                // Any subscriber that sets Cancel stops the close before the journal, the
                // navigation or the collections are touched.
                if (args.Cancel) return;
            }

            NavigationService navigationService = this.viewFrame.NavigationService;

            // Close view action
            // Publishes ViewClosed, then removes the view's own tab, the view and its journal entries.
            Action closeView = new ViewCloseContext { Window = this, ViewUri = viewUri }.OnViewClosed;

            // Mark view entries in navigation journal
            this.journalAccessor.MarkVisitedEntries(viewUri);

            // Close view
            if (navigationService != null && navigationService.CanGoBack)
            {
                NavigationTarget target = navigationService.Content as NavigationTarget;
                if (target != null)
                {
                    Uri uri = new Uri(App.BaseUri, target.Uri);
                    // Only the page being closed triggers the back navigation; the compare ignores
                    // case, so URIs that differ only in case count as the same view.
                    if (string.Compare(uri.PathAndQuery, viewUri.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        NavigatedEvent navigatedEvent = this.eventAggregator.GetEvent<NavigatedEvent>();
                        // The frame blocks this method until the navigated handler clears
                        // Continue, so CloseView returns only after the back navigation has
                        // finished and the view has been removed.
                        DispatcherFrame frame = new DispatcherFrame(true);
                        SubscriptionToken[] tokens = new SubscriptionToken[1];

                        // Tokens are held in an array so the handler can unsubscribe itself; the
                        // token is not known until Subscribe returns, and the array lets the
                        // lambda read it later.
                        tokens[0] = navigatedEvent.Subscribe(
                            ThreadOption.UIThread,
                            true,
                            (args) =>
                            {
                                // Unsubscribing first makes the handler run once, so a later
                                // navigation cannot call closeView for a view that is already
                                // gone.
                                navigatedEvent.Unsubscribe(tokens[0]);
                                closeView();
                                frame.Continue = false;
                            }
                        );

                        // The visible page is left by navigating back before it is removed;
                        // closeView then runs from the navigated handler rather than here.
                        navigationService.GoBack();          // Page view is visible: navigate back first
                        Dispatcher.PushFrame(frame);

                        return;
                    }
                }
            }
            
            // Page view is not a visible page view: close view directly
            closeView();
        }

        /// <summary>
        /// Activates the view.
        /// </summary>
        /// <param name="viewUri">The view URI.</param>
        /// <exception cref="ArgumentNullException"><c>viewUri</c> is null.</exception>
        public void ActivateView(Uri viewUri)
        {
            if (viewUri == null) throw new ArgumentNullException("viewUri");

            if (this.pages.ContainsKey(viewUri))
            {
                this.tabControl.SelectedItem = this.pages[viewUri];
            }
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="dialog">The dialog.</param>
        /// <returns>The task represents the asynchronous operation.</returns>
        /// <exception cref="System.ArgumentNullException"><c>dialog</c> is null.</exception>
        public Task<TaskDialogResult> ShowDialogAsync(TaskDialog dialog)
        {
            if (dialog == null) throw new ArgumentNullException("dialog");

            TaskCompletionSource<TaskDialogResult> taskComplitionSourse = new TaskCompletionSource<TaskDialogResult>();
            
            DialogOperation requestItem = new DialogOperation(dialog, taskComplitionSourse);
            try
            {
                // When the queue has been completed the caller gets a faulted task instead of an
                // exception from this call.
                this.lowPriorityQueue.Add(requestItem);   
            }
            catch (InvalidOperationException ex)
            {
                taskComplitionSourse.SetException(ex);
            }
            
            return taskComplitionSourse.Task;
        }

        /// <summary>
        /// Starts the operation asynchronous.
        /// </summary>
        /// <typeparam name="T">Result type.</typeparam>
        /// <param name="operation">The operation.</param>
        /// <returns>The task represents the asynchronous operation.</returns>
        /// <exception cref="System.ArgumentNullException"><c>operation</c> is null.</exception>
        public Task<T> StartOperationAsync<T>(Func<T> operation)
        {
            if (operation == null) throw new ArgumentNullException("operation");

            TaskCompletionSource<T> taskComplitionSourse = new TaskCompletionSource<T>();
            
            AsyncInvoker<T> requestItem = new AsyncInvoker<T>(operation, taskComplitionSourse);
            try
            {
                // Operations go to the high priority queue and dialogs to the low priority one; a
                // completed queue gives a faulted task here too.
                this.highPriorityQueue.Add(requestItem);    
            }
            catch (InvalidOperationException ex)
            {
                taskComplitionSourse.SetException(ex);
            }

            return taskComplitionSourse.Task;
        }

        /// <summary>
        /// Shows the notification.
        /// </summary>
        /// <param name="severity">The notification severity.</param>
        /// <param name="scope">The notification scope.</param>
        /// <param name="header">The header content.</param>
        /// <param name="content">The content.</param>
        /// <param name="buttons">The buttons.</param>
        /// <returns>
        /// The task represents the asynchronous operation.
        /// </returns>
        public Task<TaskDialogResult> ShowNotification(NotificationSeverity severity, NotificationScope scope, object header, object content, TaskDialogButtons buttons)
        {
            return this.ShowNotification(severity, scope, header, content, TaskDialogButtonData.FromStandardButtons(buttons));
        }

        /// <summary>
        /// Shows the notification.
        /// </summary>
        /// <param name="severity">The notification severity.</param>
        /// <param name="scope">The notification scope.</param>
        /// <param name="header">The header content.</param>
        /// <param name="content">The content.</param>
        /// <param name="buttons">The buttons.</param>
        /// <returns>
        /// The task represents the asynchronous operation.
        /// </returns>
        public Task<TaskDialogResult> ShowNotification(NotificationSeverity severity, NotificationScope scope, object header, object content, IEnumerable<TaskDialogButtonData> buttons)
        {
            if (buttons == null) throw new ArgumentNullException("buttons");

            // Create notification data object
            TaskCompletionSource<TaskDialogResult> taskCompletionSource = new TaskCompletionSource<TaskDialogResult>();
            NotificationData data = new NotificationData(taskCompletionSource, buttons);
            data.Severity = severity;
            data.Scope = scope;
            data.Header = header;
            data.Content = content;
            data.Presenter = new NotificationDispatch { Completion = taskCompletionSource, Notification = data, Owner = this }.ShowNotification2;

            try
            {
                // The add is always done on the UI thread; if the call comes from another thread,
                // Invoke blocks that thread until the item is queued.
                Action queueRequest = () => this.lowPriorityQueue.Add(data);

                // Request adding it to this.lowPriorityQueue collection in UI thread
                if (this.CheckAccess())
                    queueRequest();
                else
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, queueRequest);
            }
            catch (Exception ex)
            {
                // Any failure, including an Add on a completed queue, is handed back through the
                // task instead of being thrown to the caller.
                taskCompletionSource.SetException(ex);
            }

            // Return async result
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Gets an object instance of the specified type.
        /// </summary>
        /// <typeparam name="T">Type of requested object.</typeparam>
        /// <returns>Instance of the specified type.</returns>
        public T Create<T>()
        {
            // Only IProgressMonitorDialog is supported; any other type argument throws
            // ArgumentException.
            if (typeof(T) == typeof(IProgressMonitorDialog))
            {
                ProgressMonitorDialog dialog = new ProgressMonitorDialog();
                dialog.Title = "Библиотека ФБ2";
                dialog.Owner = this;

                return (T)((object)dialog);
            }

            throw new ArgumentException("Type not registered.");
        }

        /// <summary>
        /// Handles the Executed event of the CloseViewCommand control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void CloseViewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Page page = e.Parameter as Page;
            if (page != null)
            {
                foreach (KeyValuePair<Uri, Page> pair in this.activeViews)
                {
                    if (pair.Value == page)
                    {
                        this.CloseView(pair.Key);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the CanExecute event of the CloseViewCommand control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void CloseViewCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            Page page = e.Parameter as Page;
            if (page != null)
            {
                Uri viewUri = null;
                foreach (KeyValuePair<Uri, Page> pair in this.activeViews)
                {
                    if (pair.Value == page)
                    {
                        viewUri = pair.Key;
                        break;
                    }
                }

                if (viewUri != null)
                {
                    // The page's creator is found as the navigation found it: by the page its target
                    // opens in, else by the view URI's local path (no query or fragment).
                    INavigableView view = page as INavigableView;
                    Uri uri = GetPageUri(view != null ? view.Target : null, new Uri(App.BaseUri, viewUri));
                    if (this.pageCreators.ContainsKey(uri))
                    {
                        ExportFactory<Page, IPageMetadataView> pageCreator = this.pageCreators[uri];
                        // CanExecute is left false when the page is not an active view or has no
                        // registered creator.
                        e.CanExecute = pageCreator.Metadata.IsClosable;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the visual ancestor.
        /// </summary>
        /// <param name="startElement">The element to start search at.</param>
        /// <param name="condition">The condition to test against.</param>
        /// <returns></returns>
        public static DependencyObject FindVisualAncestor(DependencyObject startElement, Predicate<DependencyObject> condition)
        {
            DependencyObject parent = startElement;

            // The start element itself is tested first; null is returned when no ancestor up to
            // the root matches.
            while (parent != null && !condition(parent))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent;
        }

        /// <summary>
        /// Handles the Initialized event of the DockPanel control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void DockPanel_Initialized(object sender, EventArgs e)
        {
            DependencyObject element = (DependencyObject)sender;
            // The cast is to ContentPresenter, so when no presenter is found the result is null
            // and the alignment is left as it is.
            ContentPresenter presenter = (ContentPresenter)FindVisualAncestor(element, (node) => node is ContentPresenter);

            if (presenter != null) presenter.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        }

        /// <summary>
        /// Handles the Loaded event of the SearchControl control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void SearchControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.searchTextBox = e.Source as SearchControl;
        }

        /// <summary>
        /// Handles the StartSearch event of the SearchControl control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void SearchControl_StartSearch(object sender, RoutedEventArgs e)
        {
            StartSearchCommand.Execute(null, this);
        }

        /// <summary>
        /// Handles the GotKeyboardFocus event of the SearchControl control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void SearchControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The ribbon state is kept so that it can be restored once the search box loses focus.
            this.lastTabSet = this.ribbon.ContextualGroups.FirstOrDefault(group => group.IsVisible);
            this.lastRibbonTab = this.ribbon.SelectedTabItem;

            SearchBoxTabSet tabSet = this.container.GetExportedValue<SearchBoxTabSet>();
            TabItem viewTabItem = this.tabControl.SelectedItem as TabItem;
            if (viewTabItem != null)
            {
                SolidColorBrush brush = viewTabItem.Background as SolidColorBrush;
                // The search tab set takes the colour of the selected view tab only when that tab
                // has a solid brush.
                if (brush != null) tabSet.Background = brush;
            }
            tabSet.Visibility = System.Windows.Visibility.Visible;

            RibbonTabItem searchTab = tabSet.Items.FirstOrDefault();
            if (searchTab != null)
            {
                this.ribbon.SelectedTabItem = searchTab;
            }
        }

        /// <summary>
        /// Handles the LostKeyboardFocus event of the SearchControl control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void SearchControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The ribbon update is delayed until the application is idle, so it does not run in
            // the middle of the focus change.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(this.ShowSearchBoxTabSet));
        }

        /// <summary>
        /// Handles the Executed event of the ConnectToServerCommand control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void ConnectToServerCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ConnectToServerDialog dialog = new ConnectToServerDialog();
            CompositionBatch batch = new CompositionBatch();
            AttributedModelServices.AddPart(batch, dialog);
            this.container.Compose(batch);

            dialog.Owner = this;
            dialog.Show();

            // Show is expected to block until the dialog closes, because Result is read right
            // after it.
            if (dialog.Result.StandardButton == TaskDialogButtons.OK)
            {
                this.analyticsMonitor.TrackFeature("MainWindow.Create Connection");

                try
                {
                    this.OpenDatabaseConnection(dialog.ConnectionSettings);
                }
                catch (UserCanceledException)
                {
                    // Logon cancelled by user
                }
            }
        }

        /// <summary>
        /// Handles the Executed event of the ShowOptionsCommand control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void ShowOptionsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OptionsDialog dialog = new OptionsDialog();
            CompositionBatch batch = new CompositionBatch();
            AttributedModelServices.AddPart(batch, dialog);
            this.container.Compose(batch);

            dialog.Owner = this;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Handles the Executed event of the CreateLegacyDbCommand control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        /// <exception cref="InvalidOperationException"></exception>
        private void CreateLegacyDbCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CreateDbDialog dialog = new CreateDbDialog();
            CompositionBatch batch = new CompositionBatch();
            AttributedModelServices.AddPart(batch, dialog);
            this.container.Compose(batch);

            FdpCreateDbOptions options = new FdpCreateDbOptions();

            dialog.Owner = this;
            dialog.Options = options;
            dialog.Show();

            if (dialog.Result.StandardButton == TaskDialogButtons.OK)
            {
                string fileName = options.FileName;
                string extension = Path.GetExtension(fileName);
                // A name whose extension is not .gdb or .fdb gets .gdb appended; for example
                // "books.txt" becomes "books.txt.gdb", and the comparison ignores case.
                if (string.IsNullOrEmpty(extension) || ((extension.ToLower() != ".gdb") && (extension.ToLower() != ".fdb")))
                {
                    fileName = fileName + ".gdb";
                }

                string selectedFolder = Path.GetDirectoryName(fileName);
                // A bare file name is placed in a "Библиотека ФБ2" folder under the user's
                // documents, which is created when it does not exist.
                if (string.IsNullOrEmpty(selectedFolder))
                {
                    string personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    selectedFolder = Path.Combine(personalFolder, "Библиотека ФБ2");
                    if (!Directory.Exists(selectedFolder))
                    {
                        Directory.CreateDirectory(selectedFolder);
                    }

                    fileName = Path.Combine(selectedFolder, Path.GetFileName(fileName));
                }
                options.FileName = Path.GetFullPath(fileName);

                // A new database is given a fresh GUID only when the dialog left the id empty.
                if (string.IsNullOrEmpty(options.DatabaseId))
                {
                    options.DatabaseId = Guid.NewGuid().ToString();
                }

                switch (options.SchemaVersion)
                {
                    case FdpCreateDbOptions.SchemaVersion40Legacy:
                        this.analyticsMonitor.TrackFeature("MainWindow.Create CollectionIndex (FbDataProvider40Legacy)");
                        break;

                    case FdpCreateDbOptions.SchemaVersion40:
                        this.analyticsMonitor.TrackFeature("MainWindow.Create CollectionIndex (FbDataProvider40)");
                        break;

                    case FdpCreateDbOptions.SchemaVersion30:
                        this.analyticsMonitor.TrackFeature("MainWindow.Create CollectionIndex (FbDataProvider30)");
                        break;

                    default:
                        // An unknown schema version throws before anything is created on disk.
                        throw new InvalidOperationException();
                }
                this.analyticsMonitor.TrackFeatureValue("MainWindow.Create.FbDataProvider.PageSize", options.PageSize);
                this.analyticsMonitor.TrackFeatureValue("MainWindow.Create.FbDataProvider.ForceWrites", options.ForceWrites ? 1 : 0);

                this.CreateDatabaseFile<LegacyDatabaseFactory>(options);
            }
        }

        /// <summary>
        /// Handles the Executed event of the CreateDbCommand control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void CreateDbCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FblCreateDbOptions options = new FblCreateDbOptions();

            this.ShowCreateDbDialog(options);
        }

        /// <summary>
        /// Handles the Executed event of the CreateDbFromFileCommand control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void CreateDbFromFileCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CreateFromFileDbOptions options = new CreateFromFileDbOptions();

            this.ShowCreateDbDialog(options);
        }

        /// <summary>
        /// Shows the create database dialog.
        /// </summary>
        /// <param name="options">The options.</param>
        private void ShowCreateDbDialog(Dialogs.FblCreateDbOptions options)
        {
            CreateDbDialog dialog = new CreateDbDialog();
            CompositionBatch batch = new CompositionBatch();
            AttributedModelServices.AddPart(batch, dialog);
            this.container.Compose(batch);

            dialog.Owner = this;
            dialog.Options = options;
            dialog.Show();

            if (dialog.Result.StandardButton == TaskDialogButtons.OK)
            {

                string fileName = options.FileName;
                string extension = Path.GetExtension(fileName);
                // As with the legacy path, any extension other than .db gets .db appended, so
                // "lib" becomes "lib.db".
                if (string.IsNullOrEmpty(extension) || (extension.ToLower() != ".db"))
                {
                    fileName = fileName + ".db";
                }

                string selectedFolder = Path.GetDirectoryName(fileName);
                if (string.IsNullOrEmpty(selectedFolder))
                {
                    string personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    selectedFolder = Path.Combine(personalFolder, "Библиотека ФБ2");
                    if (!Directory.Exists(selectedFolder))
                    {
                        Directory.CreateDirectory(selectedFolder);
                    }

                    fileName = Path.Combine(selectedFolder, Path.GetFileName(fileName));
                }
                options.FileName = Path.GetFullPath(fileName);

                if (string.IsNullOrEmpty(options.DatabaseId))
                {
                    options.DatabaseId = Guid.NewGuid().ToString();
                }

                this.CreateDatabaseFile<ArchiveDatabaseFactory>(options);
            }
        }

        /// <summary>
        /// Creates new database (file).
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="options">The options.</param>
        private void CreateDatabaseFile<T>(CreateDbOptions options) where T : IConnectionFactory
        {
            // Check file already exist
            if (File.Exists(options.FileName))
            {
                // Ask is it OK to overwrite it
                if (!options.IsOverwriteConfirmed)
                {
                    TaskDialog dialog = new TaskDialog();
                    dialog.Title = "Библиотека ФБ2";
                    dialog.Header = "Файл уже существует.";
                    dialog.Content = "Перезаписать?";
                    dialog.Owner = this;
                    dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Warning);
                    dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
                    dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
                    dialog.Show();
                    
                    if (dialog.Result.StandardButton != TaskDialogButtons.Yes)
                    {
                        return;
                    }
                }
            }

            // Get collection to index and scheduler
            BookCollection collection = options.Collection;
            // The scheduler is captured here on the UI thread so the final continuation can show
            // its dialog on that thread.
            TaskScheduler syncTaskContext = TaskScheduler.FromCurrentSynchronizationContext();

            // If collectin index task is time consuming
            ProgressMonitorDialog monitorDialog = null;
            ITaskToken mainTaskToken;
            // Only the remote and file-selection paths get their own progress dialog; a local
            // directory reports through this window.
            if (collection.CollectionType != ViewModels.CollectionType.Local)
            {
                monitorDialog = new ProgressMonitorDialog();
                monitorDialog.Title = "Библиотека ФБ2";
                monitorDialog.Owner = this;

                mainTaskToken = monitorDialog.BeginTask("Создание файла библиотеки...", 100, true);
            }
            else
            {
                mainTaskToken = this.BeginTask("Создание файла библиотеки...", 100, true);
            }

            // Begin task
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            // Cancelling from the progress UI cancels the token passed to the index continuation.
            mainTaskToken.TaskCanceled += (sender, e) => cancellationTokenSource.Cancel();
            Task<string> getCollectionFileTask;

            switch (collection.CollectionType)
            {
                case ViewModels.CollectionType.Local:
                    // The local collection has no file (nor Uri): the library is created empty.
                    getCollectionFileTask = Task.Factory.StartNew<string>(() => string.Empty);
                    break;

                case ViewModels.CollectionType.Online:
                    // The download gets 30 of the 100 progress units; its own scale is the byte
                    // length, cast to int.
                    ITaskToken downloadTask = mainTaskToken.BeginTask(new DownloadProgessTaskHeader(), (int)collection.Length, 30);
                    getCollectionFileTask = this.DownloadCollectionFile(downloadTask, collection.Uri, collection.Length);
                    break;

                case ViewModels.CollectionType.FromFile:
                    ITaskToken getFileTask = mainTaskToken.BeginTask("Выбор файла...", 100, 30);
                    getCollectionFileTask = this.SelectBookCollectionFile(getFileTask, collection);
                    break;

                default:
                    throw new InvalidOperationException(String.Empty);
            }

            CancellationToken token = cancellationTokenSource.Token;
            Task indexTask = getCollectionFileTask.ContinueWith((antecedent) =>
            {
                // Check cancellation
                if ((token.IsCancellationRequested) || (antecedent.IsCanceled))
                {
                    cancellationTokenSource.Cancel();
                    token.ThrowIfCancellationRequested();
                }

                // Check: failed to resolve collection file, or download failed (the local
                // collection's empty path is no failure)
                string filePath = antecedent.IsCompleted ? antecedent.Result : null;
                if (filePath == null)
                {
                    mainTaskToken.IsTaskCanceled = true;
                    token.ThrowIfCancellationRequested();
                }

                // Set: file name
                options.CollectionFile = filePath;

                // Create database and schema, initialize connection settings for new database
                IConnectionFactory factory = this.container.GetExportedValue<T>();

                // Schema creation takes 10 of the 100 progress units.
                ITaskToken setupTask = mainTaskToken.BeginTask("Создание структуры базы данных...", 100, 10);
                try
                {
                    factory.CreateDatabase(options.FileName, options);
                }
                catch (Exception)
                {
                    // A failure in CreateDb marks the task cancelled, and
                    // ThrowIfCancellationRequested is then expected to end the continuation as
                    // cancelled.
                    mainTaskToken.IsTaskCanceled = true;
                    token.ThrowIfCancellationRequested();
                    return;
                }

                // Dispose ends the setup step, a sub-task of the main token whichever monitor
                // shows it.
                setupTask.Dispose();

                // The local collection has nothing to index
                if (filePath.Length == 0)
                {
                    return;
                }

                // Index book collection
                if (collection is BookCollection)
                {
                    this.ImportBookCollection(mainTaskToken, factory.CreateFactory(options.FileName).CreateProvider(), options, filePath);
                    return;
                }

                // Only BookCollection instances can be indexed; any other collection type makes
                // the task fault.
                throw new InvalidOperationException(String.Empty);

            }, token);

            // Finish task
            Task finalizeTask = indexTask.ContinueWith((antecedent) =>
            {
                // Check cancellation
                if ((token.IsCancellationRequested) || (antecedent.IsCanceled))
                {
                    cancellationTokenSource.Cancel();
                    token.ThrowIfCancellationRequested();
                }

                mainTaskToken.Dispose();

                // Check failed
                if (antecedent.IsFaulted)
                {
                    string operationDescription = "Индексирование не завершено";
                    if (!string.IsNullOrEmpty(options.FileName))
                    {
                        operationDescription = operationDescription + "\n\r" + options.FileName;
                    }
                    string reason = "Не удалось открыть файл";
                    NotificationScope scope = NotificationScope.System;
                    NotificationSeverity severity = NotificationSeverity.Error;

                    TaskDialog dialog = new TaskDialog();
                    // The severity value is cast straight to a dialog icon, so the two enums have
                    // to stay aligned.
                    dialog.MainIcon = TaskDialogIconConverter.ConvertFrom((TaskDialogIcon)severity);
                    dialog.Header = scope + ": " + operationDescription;
                    dialog.Content = "Причина: " + reason;
                    dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));

                    // The error dialog belongs to the progress dialog when there is one, so it
                    // shows above it.
                    if (monitorDialog != null)
                        dialog.Owner = monitorDialog;
                    else
                        dialog.Owner = this;

                    dialog.Show();
                }
                else
                {
                    // The new library opens as a library file does
                    try
                    {
                        this.OpenDatabaseFile<T>(options.FileName);
                    }
                    catch (UserCanceledException)
                    {
                    }
                }

            }, CancellationToken.None, TaskContinuationOptions.None, syncTaskContext);

            // Show dialog
            if (monitorDialog != null) monitorDialog.Show();
        }
  
        /// <summary>
        /// Asks for the collection file on the UI thread. The task ends with the chosen file, or
        /// cancelled when the dialog is dismissed or the progress is cancelled.
        /// </summary>
        private Task<string> SelectBookCollectionFile(ITaskToken getFileTask, BookCollection collection)
        {
            FileDialogContext context = new FileDialogContext();
            context.cancellationSource = new CancellationTokenSource();
            context.cancellationToken = context.cancellationSource.Token;
            context.owner = this;
            context.taskToken = getFileTask;
            context.books = collection;
            getFileTask.TaskCanceled += context.OnCancelClicked;

            return Task.Factory.StartNew<string>(context.ShowOpenFileDialog, context.cancellationToken, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Downloads the collection file.
        /// </summary>
        /// <param name="downloadTask">The download task.</param>
        /// <param name="uri">The URI.</param>
        /// <param name="length">The length.</param>
        /// <returns>Task result is path to downloaded temporary collection file.</returns>
        private Task<string> DownloadCollectionFile(ITaskToken downloadTask, Uri uri, long length)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            downloadTask.TaskCanceled += (sender, e) => cancellationTokenSource.Cancel();
            Task<string> downloadCollectionFileTask = Task<string>.Factory.StartNew(() =>
            {
                SafeWebClient webClient = new SafeWebClient(length, downloadTask);
                // Every download goes to the same temporary file name, so the newer download
                // overwrites it.
                String tmpFilePath = Path.GetTempPath() + @"tmpcol.zip";
                webClient.DownloadFile(uri, tmpFilePath);

                return tmpFilePath;

            }, cancellationTokenSource.Token);

            return downloadCollectionFileTask;
        }
        #endregion
    }
}
