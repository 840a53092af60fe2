using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Win32;
using EQATEC.Analytics.Monitor;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Utils;
using Fb2Library.ViewModels;
using Fb2Library.Views;
using Fluent;
using Odyssey.Controls;
using Odyssey.Controls.Classes;
using Action = System.Action;

namespace Fb2Library
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : RibbonWindow, IObjectFactory, IProgressMonitor, IConnectionProvider, Providers.IServiceProvider, IUserInfoProvider, IAsyncManager, INotificationManager, IViewManager, INotifyPropertyChanged, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Gets a value that indicates whether user can edit data.
		/// </summary>
		public bool CanEdit
		{
			// Owners can always edit regardless of their CanEdit flag; with no signed-in user
			// nobody can edit.
			get { return currentUser != null ? currentUser.IsOwner ? true : currentUser.CanEdit : false; }
		}

		/// <summary>
		/// Gets an <see cref="IStorageService"/> object associated with the current <see cref="IConnectionProvider"/> object if any or <see langword="null"/> otherwise.
		/// </summary>
		public IStorageService Storage
		{
			get { return storageService; }
		}

		private ScreenOrientation ScreenOrientation
		{
			set
			{
				if (screenOrientation != value)
				{
					screenOrientation = value;

					OnScreenOrientationChanged();
				}
			}
		}

		/// <summary>
		/// Gets the name of the file associated with the current <see cref="IConnectionProvider"/> object if any or an empty string if none.
		/// </summary>
		public string CurrentFilename
		{
			get { return currentFilename; }
			private set
			{
				if (currentFilename != value)
				{
					currentFilename = value;

					NotifyPropertyChanged("CurrentFilename");
				}
			}
		}

		/// <summary>
		/// Gets the window title.
		/// </summary>
		[Localizable(false)]
		public string WindowTitle
		{
			get
			{
				try
				{
					if (!string.IsNullOrEmpty(currentFilename))
					{
						return Path.GetFileName(currentFilename) + " - " + Strings.AppTitle;
					}
				}
				catch (ArgumentException)
				{
					return Strings.AppTitle;
				}

				return Strings.AppTitle;
			}
		}

		/// <summary>
		/// Gets or sets the content for the status bar.
		/// </summary>
		public StatusBarItemContent StatusBarContent
		{
			get { return (StatusBarItemContent)GetValue(StatusBarContentProperty); }
			set { SetValue(StatusBarContentProperty, value); }
		}

		/// <summary>
		/// Gets a Boolean value indicating whether the window is in full screen mode.
		/// </summary>
		public bool FullScreenMode
		{
			get { return (bool)GetValue(FullScreenModeProperty); }
		}

		/// <summary>
		/// Gets the <see cref="System.Windows.Controls.TabControl"/> object used to display views.
		/// </summary>
		public TabControl TabControl
		{
			get { return tabControl; }
		}

		/// <summary>
		/// Gets the <see cref="NotificationData"/> objects.
		/// </summary>
		public NotificationData ActiveNotification
		{
			get { return notifications.FirstOrDefault(); }
		}

		/// <summary>
		/// Gets or sets the current skin.
		/// </summary>
		public SkinId SkinId
		{
			get { return skinId; }
			set
			{
				if (skinId != value)
				{
					skinId = value;

					OnSkinChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the URI of the view currently displayed in the MDI area.
		/// </summary>
		public Uri ActiveViewUri
		{
			get { return activeViewUri; }
			set
			{
				if (activeViewUri != value)
				{
					activeViewUri = value;

					NotifyPropertyChanged("FullScreenModeAvailable");

					OnActiveViewChanged();
				}
			}
		}

		/// <summary>
		/// Gets a collection of commands available for the currently active view.
		/// </summary>
		public IEnumerable<SwitchLayoutCommandItem> SwitchLayoutCommands
		{
			get
			{
				if (activeViewUri != null)
				{
					// The key drops the query and fragment, so every variant of a view URI maps to
					// the same layout command list. A view with no layouts gets an empty list.
					Uri baseUri = new Uri(App.BaseUri, activeViewUri);
					Uri key = new Uri(baseUri.LocalPath, UriKind.Relative);

					return new ReadOnlyCollection<SwitchLayoutCommandItem>(layoutCommands[key]);
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the data bound to the NetworkStatus control
		/// </summary>
		public NetworkStatusViewModel NetworkStatus
		{
			get { return networkStatus; }
		}

		private IDisposable BlockReentrancy()
		{
			monitor.Enter();

			return monitor;
		}

		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		[NotifyProperty]
		[Localizable(false)]
		private void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = propertyChangedHandler;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void OnScreenOrientationChanged()
		{
			if (eventAggregator != null)
			{
				eventAggregator.GetEvent<ScreenOrientationChangedEvent>().Publish(new ScreenOrientationChangedEventArgs(screenOrientation));
			}
		}

		private static ScreenOrientation GetScreenOrientation()
		{
			if (SystemParameters.PrimaryScreenHeight > SystemParameters.PrimaryScreenWidth)
			{
				return ScreenOrientation.Vertical;
			}
			else
			{
				return ScreenOrientation.Horizontal;
			}
		}

		private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
		{
			ScreenOrientation = GetScreenOrientation();
		}

		protected override AutomationPeer OnCreateAutomationPeer()
		{
			if (enableAccessibility)
			{
				return base.OnCreateAutomationPeer();
			}
			else
			{
				return new AccessibilityPeer(this);
			}
		}

		private static void OpenLinkInBrowser(string uri)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.FileName = uri;
			startInfo.UseShellExecute = true;
			
			try
			{
				Process.Start(startInfo);
			}
			catch (System.ComponentModel.Win32Exception)
			{
				// Ignore exceptions for e.g. lack of access rights, etc.
			}
		}

		/// <summary>
		/// Runs after MEF has filled the imports, so views, contextual tab sets, the config manager
		/// and the event aggregator can be used here. Keys of activeViews, pageCreators and
		/// pageTabs are relative URIs; a duplicate PageUri or ViewUri makes Add throw.
		/// </summary>
		public void OnImportsSatisfied()
		{
			Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

			activeViews = new Dictionary<Uri, Page>();

			pageCreators = new Dictionary<Uri, ExportFactory<Page, IPageMetadataView>>();

			// Views are instantiated in metadata Order; only those flagged ShowOnStartup get a
			// page now, the rest keep just their factory.
			foreach (var view in views.OrderBy(o => o.Metadata.Position))
			{
				if (view.Metadata.ShowOnStartup)
				{
					activeViews.Add(new Uri(view.Metadata.PageUri, UriKind.Relative), view.CreateExport().Value);
				}

				pageCreators.Add(new Uri(view.Metadata.PageUri, UriKind.Relative), view);
			}

			pageTabs = new Dictionary<Uri, Lazy<RibbonContextualTabGroup, IContextualTabSetMetadata>>();

			foreach (var contextualTabSet in contextualTabSets)
			{
				var c = contextualTabSet.Value;

				ribbon.ContextualGroups.Add(c);

				foreach (var t in c.Items)
				{
					ribbon.Tabs.Add(t);
				}

				pageTabs.Add(new Uri(contextualTabSet.Metadata.ViewUri, UriKind.Relative), contextualTabSet);
			}

			pages = new Dictionary<Uri, TabItem>();

			// The startup views get their tabs now; tabControl_Loaded puts them in the tab control.
			foreach (KeyValuePair<Uri, Page> activeView in activeViews)
			{
				AddPageTab(activeView.Key, activeView.Value, pageCreators[activeView.Key].Metadata);
			}

			networkStatus = new NetworkStatusViewModel(networkStatusProvider);
			// The ribbon's online and offline buttons bind their visibility through it.
			NotifyPropertyChanged("NetworkStatus");

			// Restore window size from the configuration file
			try
			{
				// Window state is restored only when the section already exists, so a first run
				// keeps the XAML defaults.
				if (configManager.IsSectionExists<MainWindowConfigSection>(ConfigFile.MainWindowSectionName))
				{
					MainWindowConfigSection settings = Settings;

					if (settings != null)
					{
						settings.LoadWindowState(this);

						ribbon.IsMinimized = settings.IsRibbonMinimized;
					}
				}

				GeneralConfigSection generalSettings = configManager.GetConfigSection<GeneralConfigSection>(ConfigFile.GeneralSectionName);

				if (generalSettings != null)
				{
					SkinId = generalSettings.ColorScheme;
					// Read before the window's automation peer is created, which decides between
					// the standard peer and AccessibilityPeer.
					enableAccessibility = generalSettings.EnableAccessibility;

					SetTextOptions(generalSettings);
				}
			}
			catch (ConfigurationException)
			{
				// Ignore and use defaults
			}

			// Analytics monitoring: once the application is ready the user is asked, unless the
			// answer is stored, and the monitor starts only after acceptance.
			AnalyticsConsentContext analyticsConsent = new AnalyticsConsentContext();
			analyticsConsent.acceptanceInfo = new UserAcceptanceInfo();
			analyticsConsent.applicationReadyEvent = eventAggregator.GetEvent<ApplicationReadyEvent>();
			analyticsConsent.subscriptionTokens = new SubscriptionToken[1];
			analyticsConsent.owner = this;
			analyticsConsent.subscriptionTokens[0] = analyticsConsent.applicationReadyEvent.Subscribe(ThreadOption.UIThread, true, analyticsConsent.HandleAnalyticsConsent);

			eventAggregator.GetEvent<ConfigurationChangedEvent>().Subscribe(ThreadOption.UIThread, e =>
			{
				// Only the two text settings trigger a refresh; other configuration changes are
				// ignored here.
				if ("GeneralSection.TextFormattingMode" == e.PropertyName || "GeneralSection.TextRenderingMode" == e.PropertyName)
				{
					SetTextOptions();
				}
			});

			eventAggregator.GetEvent<CurrentCultureChangedEvent>().Subscribe(ThreadOption.UIThread, e =>
			{
				// The menu is rebuilt so command labels pick up the new culture.
				OnApplicationMenuChanged();

				NotifyPropertyChanged("FlowDirection");
				NotifyPropertyChanged("ActiveViewUri");
			});

			eventAggregator.GetEvent<NetworkStatusChangedEvent>().Subscribe(ThreadOption.UIThread, e =>
			{
				networkStatus.RefreshMenuItems();
			});

			// Subscribe to a command line processing request event
			SubscriptionToken processCommandLineToken = null;
			// The subscription removes itself on first delivery so command line arguments are
			// processed once only, even if ApplicationReadyEvent is published again; the null
			// check guards against a second delivery queued before the unsubscribe takes effect.
			processCommandLineToken = eventAggregator.GetEvent<ApplicationReadyEvent>().Subscribe(ThreadOption.UIThread, true, e =>
			{
				if (processCommandLineToken != null)
				{
					eventAggregator.GetEvent<ApplicationReadyEvent>().Unsubscribe(processCommandLineToken);
					processCommandLineToken = null;

					ProcessCommandLineArgs(Fb2LibraryArgs.Args);
				}
			});

			// Subscribe to an update available event
			eventAggregator.GetEvent<ApplicationUpdateAvailableEvent>().Subscribe(ThreadOption.UIThread, args =>
			{
				// Captured inside the UI-thread handler so the continuation that shows the update's
				// choices (download, release notes, skip) also runs on the UI thread.
				TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();

				// The details button answers OK, which the handler waits for; a notice dismissed
				// otherwise offers nothing.
				ShowNotification(NotificationSeverity.Info, NotificationScope.System, Strings.MainWindow_UpdatesAvailableNotification_Header, Strings.MainWindow_UpdatesAvailableNotification_Content, new TaskDialogButtonData[]
				{
					new TaskDialogButtonData(TaskDialogButtons.OK, Strings.MainWindow_UpdatesAvailableNotification_DetailsButton, null)
				}).ContinueWith(new UpdateAvailableHandler { UpdateInfo = args, Owner = this }.OnUpdateDialogClosed, scheduler);
			});

			// Update routed commands not updatable by databinding
			NotifyPropertyChanged("SwitchLayoutCommands");
		}

		/// <summary>
		/// BeginInit/EndInit batch the removal and re-adding so resource lookups are refreshed
		/// once, not after each change. Every known skin is removed first so at most one set stays
		/// merged; an unlisted SkinId leaves none, falling back to the base resources.
		/// </summary>
		protected void OnSkinChanged()
		{
			ICollection<ResourceDictionary> mergedResourceDictionaries = Application.Current.Resources.MergedDictionaries;

			Application.Current.Resources.BeginInit();

			mergedResourceDictionaries.Remove(Skins.OfficeBlackSkin);
			mergedResourceDictionaries.Remove(Skins.OfficeSilverSkin);
			mergedResourceDictionaries.Remove(Skins.VistaSkin);
			mergedResourceDictionaries.Remove(Skins.WindowsSevenSkin);
			mergedResourceDictionaries.Remove(Skins.RibbonBlackSkin);
			mergedResourceDictionaries.Remove(Skins.RibbonSilverSkin);

			switch (SkinId)
			{
				// Office skins need both the window skin and the matching ribbon skin; Windows 7
				// and Vista add only one dictionary.
				case SkinId.Office2007Black:
				mergedResourceDictionaries.Add(Skins.OfficeBlackSkin);
				mergedResourceDictionaries.Add(Skins.RibbonBlackSkin);
				break;
				case SkinId.Office2007Silver:
				mergedResourceDictionaries.Add(Skins.OfficeSilverSkin);
				mergedResourceDictionaries.Add(Skins.RibbonSilverSkin);
				break;
				case SkinId.Windows7:
				mergedResourceDictionaries.Add(Skins.WindowsSevenSkin);
				break;
				case SkinId.Vista:
				mergedResourceDictionaries.Add(Skins.VistaSkin);
				break;
			}

			Application.Current.Resources.EndInit();
		}

		private void mainWindow_Loaded(object sender, RoutedEventArgs e)
		{
		}

		internal void ProcessCommandLineArgs(Fb2LibraryArgs args)
		{
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			// Queued on the dispatcher rather than run inline.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
			{
				ConfirmationsConfigSection confirmations = Confirmations;

				if (confirmations != null)
				{
					confirmations.Reset();
				}

				if (args.File != null)
				{
					try
					{
						OpenFile(args.File);
					}
					catch (UserCanceledException)
					{
					}
				}

				// The view to start in; when several switches are given, the first in this order wins.
				string startView = args.AuthorsView ? "/BooksByAuthors.xaml"
					: args.GenresView ? "/BooksByGenres.xaml"
					: args.SeriesView ? "/BooksBySeries.xaml"
					: args.LibraryBrowserView ? "/LibraryBrowser.xaml"
					: null;

				if (startView != null)
				{
					viewFrame.NavigationService.Navigate(new NavigationTarget(new Uri(startView, UriKind.Relative)));
				}
			}));
		}

		private void SetTextOptions()
		{
			GeneralConfigSection configSection = configManager.GetConfigSection<GeneralConfigSection>(ConfigFile.GeneralSectionName);

			// Stored as application resources so elements outside this window can pick up the same
			// modes. This overload assumes the section exists and throws on null.
			Application.Current.Resources["{x}" + TextOptions.TextFormattingModeProperty.Name] = configSection.TextFormattingMode;
			Application.Current.Resources["{x}" + TextOptions.TextRenderingModeProperty.Name] = configSection.TextRenderingMode;

			SetTextOptions(configSection);
		}

		private void SetTextOptions(GeneralConfigSection generalConfigSection)
		{
			// A null argument means re-read the section from configuration.
			if (generalConfigSection == null)
			{
				generalConfigSection = configManager.GetConfigSection<GeneralConfigSection>(ConfigFile.GeneralSectionName);
			}

			if (generalConfigSection != null)
			{
				TextOptions.SetTextFormattingMode(this, generalConfigSection.TextFormattingMode);
				TextOptions.SetTextRenderingMode(this, generalConfigSection.TextRenderingMode);
			}
		}

		protected MainWindowConfigSection Settings
		{
			get { return configManager.GetConfigSection<MainWindowConfigSection>(ConfigFile.MainWindowSectionName); }
		}

		protected ConfirmationsConfigSection Confirmations
		{
			get { return configManager.GetConfigSection<ConfirmationsConfigSection>(ConfigFile.ConfirmationsSectionName); }
		}
		
		private void OnApplicationMenuChanged()
		{
			Backstage backstage = ribbon.Menu as Backstage;

			if (backstage != null)
			{
				BackstageTabControl backstageTabControl = backstage.Content as BackstageTabControl;

				if (backstageTabControl != null)
				{
					ItemCollection items = backstageTabControl.Items;

					items.Clear();

					CreateApplicationMenu(items, applicationMenuCommands);
				}
			}
		}

		private void CreateApplicationMenu(ItemCollection items, IEnumerable<Lazy<ICommand, ICommandMetadataView>> commands)
		{
			// A separator is added only when items already exist, so the menu never starts with
			// one.
			foreach (Lazy<ICommand, ICommandMetadataView> commandDefinition in commands.AsSafeEnumerable())
			{
				ICommand command = commandDefinition.Value;

				bool separator = commandDefinition.Metadata.BeginGroup.AsSafeValue();

				if (separator)
				{
					if (items.Count > 0)
					{
						items.Add(new SeparatorTabItem());
					}
				}

				// Commands that also implement IBackstageTab become tabs whose content is bound to
				// the command's Content; all others become plain buttons.
				IBackstageTab backstageTab = command as IBackstageTab;

				if (backstageTab == null)
				{
					Fluent.Button item = new Fluent.Button();
					item.Header = commandDefinition.Metadata.LabelTitle.AsSafeValue();
					item.Command = command;

					string smallImageSource = commandDefinition.Metadata.SmallImageSource.AsSafeValue();

					if (!string.IsNullOrEmpty(smallImageSource))
					{
						Uri imageUri = new Uri(smallImageSource, UriKind.RelativeOrAbsolute);

						if (!imageUri.IsAbsoluteUri)
						{
							Uri baseUri = new Uri("pack://application:,,,/");
							imageUri = new Uri(baseUri, imageUri);
						}

						item.Icon = imageUri.ToString();
					}

					string keyTipKey = commandDefinition.Metadata.KeyTipKey.AsSafeValue();

					if (!string.IsNullOrEmpty(keyTipKey))
					{
						Fluent.KeyTip.SetKeys(item, keyTipKey);
					}

					items.Add(item);
				}
				else
				{
					BackstageTabItem item = new BackstageTabItem();
					item.Header = commandDefinition.Metadata.LabelTitle.AsSafeValue();

					item.SetBinding(ContentProperty, new Binding("Content") { Source = backstageTab });

					items.Add(item);
				}
			}
		}

		private void viewFrame_Navigated(object sender, NavigationEventArgs e)
		{
			NavigationTarget navigationTarget = e.Content as NavigationTarget;

			if (navigationTarget != null)
			{
				// The page the target was given shows it and serves the shared commands until the
				// next navigation deactivates it; a refresh deactivated nothing.
				INavigableView view = navigationTarget.Page as INavigableView;

				if (view != null)
				{
					view.Target = navigationTarget;

					if (navigationTarget.NavigationMode != NavigationMode.Refresh)
					{
						view.Activate();
					}
				}

				OnNavigated(navigationTarget);
			}

			// Those waiting for a navigation (a view being closed, a page to be handed its model)
			// get the page shown.
			eventAggregator.GetEvent<NavigatedEvent>().Publish(new NavigatedEventArgs(navigationTarget != null ? navigationTarget.Page : e.Content));
		}

		/// <summary>
		/// If the tab control is not loaded yet, the selection is stored and replayed from
		/// tabControl_Loaded; only the latest pending navigation is kept.
		/// </summary>
		private void OnNavigated(NavigationTarget target)
		{
			Action action = () =>
			{
				// The active view is the page the target is shown in, the URI its layouts are listed under.
				ActiveViewUri = GetPageUri(target, new Uri(App.BaseUri, target.Uri));

				if (pages.ContainsKey(target.Uri))
				{
					TabItem tabItem = pages[target.Uri];

					// Disabled tabs are never selected by navigation; setting an already selected
					// tab is skipped to avoid another SelectionChanged round trip.
					if (!tabItem.IsSelected && tabItem.IsEnabled)
					{
						tabItem.IsSelected = true;
					}
				}
			};

			if (tabControl != null)
			{
				action();
			}
			else
			{
				delayedAction = action;
			}
		}

		private void tabControl_Loaded(object sender, RoutedEventArgs e)
		{
			tabControl = (TabControl)e.Source;

			foreach (TabItem tabItem in pages.Values)
			{
				if (!tabControl.Items.Contains(tabItem))
				{
					tabControl.Items.Add(tabItem);
				}
			}

			if (delayedAction != null)
			{
				delayedAction();
				delayedAction = null;
			}

			NotifyPropertyChanged("SwitchLayoutCommands");
		}

		private void viewFrame_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			NavigationService navigationService = viewFrame.NavigationService;

			if (navigationService != null)
			{
				NavigationTarget navigationTarget = navigationService.Content as NavigationTarget;

				if (navigationTarget != null)
				{
					// Resolving against App.BaseUri and then taking PathAndQuery normalises the
					// target to the same relative form used as dictionary keys.
					Uri absoluteUri = new Uri(App.BaseUri, navigationTarget.Uri);
					Uri relativeUri = new Uri(absoluteUri.PathAndQuery, UriKind.Relative);

					navigationTarget.NavigationMode = e.NavigationMode;

					// Deactivate currently active view unless we're refreshing since in that case we don't know if this view is being
					// navigated away yet.
					if (navigationTarget.NavigationMode != NavigationMode.Refresh)
					{
						if (activeViews.ContainsKey(relativeUri))
						{
							// Save the content state
							IProvideCustomContentState provider = activeViews[relativeUri] as IProvideCustomContentState;

							if (provider != null)
							{
								e.ContentStateToSave = provider.GetContentState();
							}

							INavigableView view = activeViews[relativeUri] as INavigableView;

							if (view != null)
							{
								view.Deactivate();
							}
						}
					}
				}
			}

			// Pages that already exist are reused so the frame shows the same instance instead of
			// a new one.
			NavigationTarget ct = e.Content as NavigationTarget;

			if (ct != null)
			{
				Uri absoluteUri = new Uri(App.BaseUri, ct.Uri);
				Uri relativeUri = new Uri(absoluteUri.PathAndQuery, UriKind.Relative);

				if (activeViews.ContainsKey(relativeUri))
				{
					ct.Page = activeViews[relativeUri];
				}
				else
				{
					// A view not shown at start is created from its page creator on the first
					// navigation to it, and gets a tab of its own.
					Uri pageUri = GetPageUri(ct, absoluteUri);

					if (pageCreators.ContainsKey(pageUri))
					{
						ExportFactory<Page, IPageMetadataView> pageCreator = pageCreators[pageUri];
						Page page = pageCreator.CreateExport().Value;

						activeViews.Add(relativeUri, page);
						AddPageTab(relativeUri, page, pageCreator.Metadata);

						ct.Page = page;
					}
				}
			}
		}

		/// <summary>
		/// The page that shows a target: a book opens in the reader or the book info view, an author
		/// in the author view, search results in the search view, an import in the import view; other
		/// targets name their page by their path.
		/// </summary>
		private static Uri GetPageUri(NavigationTarget target, Uri absoluteUri)
		{
			// A book opens in the book info view when the target has the address the edit command
			// builds for it (the same string, with the book's id), otherwise in the reader.
			BookNavigationTarget2 book = target as BookNavigationTarget2;
			if (book != null)
				return book.BookInfo != null && target.Uri.OriginalString == string.Format(StringTable.ejy(2004201659), book.BookInfo.BookId)
					? new Uri("/BookInfoView.xaml", UriKind.Relative)
					: new Uri("/Fb2Reader.xaml", UriKind.Relative);
			if (target is AuthorInfoNavigationTarget)
				return new Uri("/AuthorInfoView.xaml", UriKind.Relative);
			if (target is SearchResultsPage)
				return new Uri("/SearchView.xaml", UriKind.Relative);
			if (target is ImportViewNavigationTarget)
				return new Uri(ImportView.SourcePath, UriKind.Relative);
			return new Uri(absoluteUri.LocalPath, UriKind.Relative);
		}

		private void AddPageTab(Uri viewUri, Page page, IPageMetadataView metadata)
		{
			// NavigateToTabPage reads the view back from the tab's Tag.
			TabItem tabItem = new TabItem { Header = metadata.PageTitle, Tag = page };

			pages.Add(viewUri, tabItem);

			if (tabControl != null)
			{
				tabControl.Items.Add(tabItem);
			}
		}

		private void NavigateToTabPage(TabItem page)
		{
			NavigationService navigationService = viewFrame.NavigationService;

			NavigationTarget navigationTarget = navigationService.Content as NavigationTarget;

			foreach (KeyValuePair<Uri, TabItem> t in pages)
			{
				// Tabs are matched by reference because pages maps URI to TabItem and the lookup
				// goes the other way.
				if (ReferenceEquals(t.Value, page))
				{
					if (navigationTarget != null)
					{
						Uri absoluteUri = new Uri(App.BaseUri, navigationTarget.Uri);
						Uri relativeUri = new Uri(absoluteUri.PathAndQuery, UriKind.Relative);

						// Don't navigate anywhere when the view is the same
						if (relativeUri == t.Key)
						{
							break;
						}
					}

					INavigableView view = page.Tag as INavigableView;

					// A view bound to its own target is navigated with that object so the frame
					// journal keeps its state; otherwise a new target is built from the tab's URI.
					if (view != null && view.Target != null)
					{
						// If it was specified, use a navigation target to which the view is bound
						// Based on: http://wpfextensions.codeplex.com/workitem/10191
						// Discussion: http://stackoverflow.com/questions/1663432/change-uri-keeping-history-in-wpf-frame-when-using-navigate
						navigationService.Navigate(view.Target);
					}
					else
					{
						navigationService.Navigate(new NavigationTarget(t.Key));
					}

					break;
				}
			}
		}

		private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			NavigationService navigationService = viewFrame.NavigationService;

			if (navigationService == null)
			{
				return;
			}

			// Selection changes made while the monitor blocks reentrancy are ignored, so changes
			// made in code do not start another navigation.
			if (monitor.IsBusy)
			{
				return;
			}

			// The first selection, which removes nothing, does not navigate; only a switch from
			// one tab to another does.
			if (e.RemovedItems.Count > 0)
			{
				if (e.AddedItems != null && e.AddedItems.Count > 0)
				{
					TabItem page = e.AddedItems[0] as TabItem;

					if (page != null)
					{
						NavigateToTabPage(page);
					}
				}
			}
		}

		private void OnActiveViewChanged()
		{
			NotifyPropertyChanged("ActiveViewUri");
			NotifyPropertyChanged("SwitchLayoutCommands");
		}

		private void NotificationButton_Click(object sender, RoutedEventArgs e)
		{
			// The button's data is the active notice's button that closes it.
			ActiveNotification.Close((TaskDialogButtonData)((FrameworkElement)sender).DataContext);
		}
	}
}
