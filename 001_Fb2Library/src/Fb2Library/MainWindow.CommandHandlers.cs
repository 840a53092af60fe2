/*
 * Handles the main window's routed commands and ribbon events. Importing from the file system
 * first tries to resume from a saved import log and only starts a fresh import when there is no
 * log or it fails to load. Search commands edit the query text in place or send the view frame to
 * a results page. Login and logout publish a cancellable "changing" event before touching the
 * current-user fields, and logout then publishes a "changed" event. Logout and going offline share
 * a confirmation pattern whose "don't show again" choice is saved in the confirmations config
 * section. Full-screen mode keeps the previous resize mode and window style in fields so it can
 * restore them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Xml;

using Fluent;

using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Events;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Views;


namespace Fb2Library
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, IObjectFactory, IProgressMonitor, IConnectionProvider, Providers.IServiceProvider,
        IUserInfoProvider, IAsyncManager, INotificationManager, IViewManager, IPartImportsSatisfiedNotification, INotifyPropertyChanged
    {
        #region File menu commands
        /// <summary>
        /// Any exception while opening or parsing an existing log, including a header that
        /// ReadHeader rejects, is caught here and reported in an error dialog. Control then falls
        /// through to a fresh import, so a bad log never blocks importing. Only a successful read
        /// returns early.
        /// </summary>
        private void ImportFromFileSystemCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IImportStrategy strategy = container.GetExportedValue<FileSystemImportStrategy>();
            
            // The log path comes from a settings value after variable substitution, so the same
            // setting can resolve to different files.
            string logPath = variableManager.Substitute(Properties.ImportLog.Default.ImportLogPath, false);
            if (File.Exists(logPath))
            {
                try
                {
                    using (Stream stream = File.Open(logPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        // A header that fails the check is turned into an exception so it ends up
                        // in the same catch and error dialog as a read failure.
                        if (!ReadHeader(reader))
                            throw new InvalidOperationException();

                        // The strategy supplies its own serializer, and it is that serializer that
                        // turns the rest of the XML into an import source for OpenImportLog.
                        ImportLogSerializer options = strategy.CreateOptions();
                        ImportSourceBase result = options.ReadFrom(reader);

                        OpenImportLog(logPath, strategy, options, result);
                        return;
                    }
                }
                catch (Exception)
                {
                    TaskDialog dialog = new TaskDialog();
                    dialog.Title = Properties.Resources.ApplicationName;
                    dialog.Header = Properties.Strings.MainWindow_ImportLogOpenErrorHeader;
                    dialog.Content = Properties.Strings.MainWindow_ImportLogOpenErrorContent;
                    dialog.MaxWidth = 450;
                    // The dialog is given this window as owner only while the window is visible;
                    // otherwise it has no owner.
                    dialog.Owner = IsVisible ? this : null;
                    dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error);
                    dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok));
                    dialog.Show();
                }
            }

            // A fresh import is scoped to the current database id and searches subdirectories,
            // with found files selected in advance.
            FileSystemImportSource importSource = new FileSystemImportSource(databaseSchemaManager.DatabaseId);
            importSource.SelectFoundFiles = true;
            importSource.IncludeSubDirs = true;
            analyticsMonitor.TrackFeature("File system/Import zip");
            StartImport(strategy, importSource);
        }
        private void ImportFromFileSystemCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only once a connection provider exists.
            e.CanExecute = connectionProvider != null;
        }
        #endregion

        #region Help menu commands

        private void ShowAboutDialogCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The About dialog gets the frame's navigation service, so navigation it asks for
            // happens in the main view frame.
            AboutDialog dialog = new AboutDialog(viewFrame.NavigationService);
            dialog.Owner = this;
            dialog.Show();
        }
        #endregion

        #region SearchTextBox commands

        /// <summary>
        /// Appends a field template to the end of the search text and then selects the value
        /// between its first pair of quotes so the user can type over it.
        /// </summary>
        private void AddSearchFieldCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The lazy group captures the text between the first `:"` and the next quote.
            Regex regex = new Regex(@":""(.*?)""");
            string parameter = (string)e.Parameter;
            // A null search text counts as empty. Moving the caret to the end makes the insertion
            // below an append.
            string searchText = searchTextBox.SearchText ?? String.Empty;
            searchTextBox.SelectionStart = searchText.Length;

            int selectionStart = searchTextBox.SelectionStart;
            // A separating space is added only when the text does not already end in one and is
            // not empty. selectionStart then moves past that space.
            if (searchText.EndsWith(" ") || selectionStart == 0)
            {
                searchTextBox.SelectedText = parameter;
            }
            else
            {
                searchTextBox.SelectedText = " " + parameter;
                selectionStart++;
            }

            // Trace: text "foo" and parameter title:"x" give "foo title:\"x\"", with
            // selectionStart 4 and the group at index 7 in the parameter, so 'x' at 11 is selected
            // with length 1. An empty pair "" leaves the caret between the quotes.
            Match match = regex.Match(parameter);
            if (match.Success && match.Groups.Count > 1)
            {
                Group group = match.Groups[1];
                searchTextBox.SelectionStart = selectionStart + group.Index;
                searchTextBox.SelectionLength = group.Length;
            }
        }

        private void CloseSearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Keyboard focus leaves the search box by going to the view frame first and then
            // moving to the element after the ribbon.
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
            viewFrame.Focus();
            ribbon.MoveFocus(request);
        }

        private void StartSearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing happens when the search box is missing or its text is null or empty.
            if (searchTextBox != null)
            {
                string searchText = searchTextBox.SearchText;
                if (!String.IsNullOrEmpty(searchText))
                {
                    NavigationService navigationService = viewFrame.NavigationService;
                    if (navigationService != null)
                    {
                        // The relative URI is built from the text's hash code, so within a run the
                        // same query always gives the same URI.
                        Uri uri = new Uri(String.Format(@"search{0}", searchText.GetHashCode()), UriKind.Relative);
                        navigationService.Navigate(new SearchResultsPage(uri, searchText));
                    }
                }
            }
        }
        #endregion

        #region Authorization
        private void AuthenticateUserCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (connectionProvider != null)
            {
                // Subscribers can set Cancel to veto the user change before authentication starts.
                CancelEventArgs args = new CancelEventArgs();
                eventAggregator.GetEvent<CurrentUserChangingEvent>().Publish(args);
                if (args.Cancel)
                    return;
                
                try
                {
                    // The user cancelling the login raises UserCanceledException. It is swallowed
                    // here and treated as a normal outcome, not an error.
                    Authenticate(databaseSchemaManager.DatabaseId, true, connectionProvider);
                }
                catch (UserCanceledException)
                {
                }
            }
        }

        private void AuthenticateUserCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled under the same condition as importing: a connection provider must exist.
            e.CanExecute = connectionProvider != null;
        }
        #endregion

        /// <summary>
        /// Each branch runs only when the requested mode differs from the current FullScreenMode,
        /// so repeated calls with the same value do nothing.
        /// </summary>
        private void SwitchFullScreenMode(bool fullScreen)
        {
            if (fullScreen && !FullScreenMode)
            {
                // The resize mode and window style are saved in fields before they are
                // overwritten, so the exit branch can restore them.
                resizeMode = this.ResizeMode;
                this.ResizeMode = ResizeMode.NoResize;
                windowStyle = WindowStyle;
                // The window goes back to Normal before the style change and is maximized after
                // it, so the maximized size is taken for the borderless style.
                this.WindowState = WindowState.Normal;
                WindowStyle = WindowStyle.None;
                Topmost = true;
                this.WindowState = WindowState.Maximized;
                // FullScreenMode is set through its key, which marks it as a read-only dependency
                // property that only this class sets.
                SetValue(FullScreenModeKey, true);
                fullScreenPopup.IsOpen = true;
            }
            else if (!fullScreen && FullScreenMode)
            {
                fullScreenPopup.IsOpen = false;
                Topmost = false;
                // Leaving full screen always ends in the Normal state; the state from before
                // entering is not saved.
                this.WindowState = WindowState.Normal;
                WindowStyle = windowStyle;
                this.ResizeMode = resizeMode;
                SetValue(FullScreenModeKey, false);
            }
        }

        private void SwitchFullScreenModeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SwitchFullScreenMode(!FullScreenMode);
        }


        private void fullScreenPopup_Opened(object sender, EventArgs e)
        {
            // Ticks are marshalled to the UI context because the callback reads IsMouseOver and
            // closes the popup, which must happen on the dispatcher thread.
            IObservable<long> ticks = Observable.Interval(TimeSpan.FromSeconds(2.0)).ObserveOn(SynchronizationContext.Current);
            
            // Fires at most once. If the mouse has left the window when a 2-second tick arrives,
            // TakeWhile ends the sequence with nothing emitted and the popup stays open; if
            // the mouse is still over it on the first tick, the hint popup is closed.
            IObservable<long> ticksOneTime = ticks
                .TakeWhile(x => IsMouseOver)
                .Take(1)
                .SubscribeOn(SynchronizationContext.Current);

            IDisposable subscription = ticksOneTime.Subscribe(x =>
            {
                fullScreenPopup.IsOpen = false;
            });
        }

        
        private void CreateFBAFileCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        #region SelectSearchBox command

        private void SelectSearchBoxCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FocusManager.SetFocusedElement(this, searchTextBox);
        }
        #endregion
        
        #region OpenUrlInBrowser
        /// <summary>
        /// CanExecute starts false and becomes true only for a non-null parameter; the parameter's
        /// type is not checked here.
        /// </summary>
        private void OpenUrlInBrowserCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter != null)
                e.CanExecute = true;
        }

        private void OpenUrlInBrowserCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a string becomes empty and is ignored.
            string url = (e.Parameter as string) ?? String.Empty;
            if (String.IsNullOrEmpty(url))
                return;
            
            Uri uri;
            // Only absolute http and https URIs go to the browser; anything else is dropped
            // without a message.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    OpenLinkInBrowser(uri.ToString());
                }
            }
        }
        #endregion

        #region UserCommands

        #region LogoutUser

        private void LogoutUserCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The feature is tracked before confirmation, so logouts the user declines are counted
            // too.
            analyticsMonitor.TrackFeature("User/Logout");
            ConfirmationsConfigSection confirmationsConfig = configManager.GetConfigSection<ConfirmationsConfigSection>(ConfigFile.ConfirmationsSectionName);
            if (confirmationsConfig.Logout == ShowConfirmationMode.Show)
            {
                TaskDialog dialog = new TaskDialog();
                dialog.Title = Properties.Resources.ApplicationName;
                dialog.Header = Properties.Strings.LogoutUserCommand_ConfirmationHeader;
                dialog.Content = Properties.Strings.LogoutUserCommand_ConfirmationContent;
                dialog.MaxWidth = 450;

                dialog.ShowVerification = true;
                dialog.AllowDialogCancellation = false;
                dialog.Verification = Properties.Strings.DontShowThisMessageAgain;
                dialog.Owner = mainWindow;
                dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Shield);
                dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
                dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
                dialog.Show();

                switch (dialog.Result.StandardButton)
                {
                    case TaskDialogButtons.Yes:
                        // The suppress choice is saved only on Yes, so ticking the box and
                        // answering No changes nothing.
                        confirmationsConfig.Logout = dialog.Result.IsVerified ? ShowConfirmationMode.Suppress : ShowConfirmationMode.Show;
                        configManager.SaveChanges();
                        break;
                    case TaskDialogButtons.No:
                        return;
                }
            }
            // The logout itself can still be vetoed by a subscriber to the changing event after
            // the user confirms.
            CancelEventArgs args = new CancelEventArgs();
            eventAggregator.GetEvent<CurrentUserChangingEvent>().Publish(args);
            if (args.Cancel)
                return;
            // The changed-event args take the old id and name before the fields are cleared, so
            // subscribers learn which user logged out.
            CurrentUserChangedEventArgs args2 = new CurrentUserChangedEventArgs(currentUserId, currentUserName);
            currentUserId = 0;
            currentUserName = null;
            currentUser = null;
            eventAggregator.GetEvent<CurrentUserChangedEvent>().Publish(args2);
            // IsAuthorized is derived from the cleared state, so bindings are told to re-read it.
            NotifyPropertyChanged("IsAuthorized");
        }

        private void LogoutUserCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsAuthorized;
        }
        #endregion
        #endregion
        
        #region Layout commands
        private void LayoutGallery_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly selected layout item runs its command. A deselection adds no
            // items and has no effect.
            SwitchLayoutCommandItem item = e.AddedItems.OfType<SwitchLayoutCommandItem>().FirstOrDefault();
            if (item != null)
                item.Command.Execute(null);
        }
        #endregion

        #region Change network mode commands
        private void GoOnlineModeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            analyticsMonitor.TrackFeature("Network/Go online");
            // Going online is tried only from Offline; any other status is left as is.
            if (networkStatusProvider.NetworkStatus == Providers.NetworkStatus.Offline)
            {
                networkStatusProvider.GoOnline();
            }
        }

        private void GoOfflineModeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            analyticsMonitor.TrackFeature("Network/Go offline");
            // The confirmation and switch happen only from Online. Declining with No leaves the
            // network status unchanged.
            if (networkStatusProvider.NetworkStatus == Providers.NetworkStatus.Online)
            {
                ConfirmationsConfigSection confirmationsConfig = configManager.GetConfigSection<ConfirmationsConfigSection>(ConfigFile.ConfirmationsSectionName);
                if (confirmationsConfig.OfflineMode == ShowConfirmationMode.Show)
                {
                    TaskDialog dialog = new TaskDialog();
                    dialog.Title = Properties.Resources.ApplicationName;
                    dialog.Header = Properties.Strings.GoOfflineModeCommand_ConfirmationHeader;
                    dialog.Content = Properties.Strings.GoOfflineModeCommand_ConfirmationContent;
                    dialog.MaxWidth = 450;
                    
                    dialog.ShowVerification = true;
                    dialog.AllowDialogCancellation = false;
                    dialog.Verification = Properties.Strings.DontShowThisMessageAgain;
                    dialog.Owner = mainWindow;
                    dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Shield);
                    dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
                    dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
                    dialog.Show();

                    switch (dialog.Result.StandardButton)
                    {
                        case TaskDialogButtons.Yes:
                            // The same rule as logout applies: suppression is saved only when the
                            // user confirms.
                            confirmationsConfig.OfflineMode = dialog.Result.IsVerified ? ShowConfirmationMode.Suppress : ShowConfirmationMode.Show;
                            configManager.SaveChanges();
                            break;
                        case TaskDialogButtons.No:
                            return;
                    }
                }
                
                networkStatusProvider.GoOffline();
            }
        }
        #endregion

        /// <summary>
        /// Reads the ordering position from the export's metadata without creating the page.
        /// </summary>
        private static int GetPagePosition(ExportFactory<Page, IPageMetadataView> factory)
        {
            return factory.Metadata.Position;
        }

        private void HideBusyIndicator()
        {
            busyIndicator.IsBusy = false;
        }

        /// <summary>
        /// Warning shown when no database id is available. Like the import-log error, it is owned
        /// by this window only while the window is visible.
        /// </summary>
        private void ShowMissingDatabaseIdError()
        {
            TaskDialog dialog = new TaskDialog();
            dialog.Title = Properties.Resources.ApplicationName;
            dialog.Header = Properties.Strings.MainWindow_DatabaseErrorHeader;
            dialog.Content = Properties.Strings.MainWindow_DatabaseErrorMissedDatabaseId;
            dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Warning);
            dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok));
            dialog.Owner = IsVisible ? this : null;
            dialog.Show();
        }
    }
}
