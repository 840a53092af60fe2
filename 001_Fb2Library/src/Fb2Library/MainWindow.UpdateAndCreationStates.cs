/*
 * Nested helper classes of MainWindow hold the state for asynchronous UI workflows: reporting a
 * migration result, reacting to the first navigation after a reconnect, handling an offered
 * application update, downloading collection updates, closing views, showing notifications, and
 * creating a new database with an optional import. Each class keeps the fields its callbacks need
 * and exposes methods that are handed out as delegates to Task.ContinueWith, event subscriptions
 * or StartOperationAsync. The methods reach MainWindow's private members through an owner field,
 * so the creator must fill every field before the delegate can run. Results surface as task
 * dialogs, error boxes, published events or saved configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows;
using System.Windows.Navigation;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Events;
using Fb2Library.EventBroker;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.ViewModels;
using BookCollection = Fb2Library.ViewModels.BookCollection;
using Fb2Library.Views;
using Task = System.Threading.Tasks.Task;

namespace Fb2Library
{
	public partial class MainWindow : IObjectFactory, IProgressMonitor, IConnectionProvider, Providers.IServiceProvider, IUserInfoProvider, IAsyncManager, INotificationManager, IViewManager
	{
		private sealed partial class MigrationDialogContext
		{
			/// <summary>
			/// A faulted task with an exception gets an error box that carries the exception as
			/// expandable detail, a completed task gets an information dialog, and a cancelled task
			/// gets no dialog. Task.EndTask sits in finally, so it runs even when building or
			/// showing a dialog throws.
			/// </summary>
			public void ShowTaskOutcome(System.Threading.Tasks.Task task)
			{
				try
				{
					if (task.IsFaulted && task.Exception != null)
					{
						var errorBox = new ErrorBox();
						errorBox.Title = Properties.Strings.ProgressMonitorDialog_Title;
						errorBox.Header = StringTable.Get(2004119769);
						errorBox.Content = StringTable.Get(2004123241);
						// The dialog gets an owner only while the owner window is visible;
						// otherwise it is shown with a null owner.
						errorBox.Owner = OwnerWindow.owner.IsVisible ? OwnerWindow.owner : null;
						errorBox.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
						errorBox.ExpansionContent = task.Exception;
						errorBox.Show();
					}
					else if (task.Status == TaskStatus.RanToCompletion)
					{
						var taskDialog = new TaskDialog();
						taskDialog.Title = Properties.Strings.ProgressMonitorDialog_Title;
						taskDialog.Header = StringTable.Get(2004119769);
						taskDialog.Content = StringTable.Get(2004123274);
						taskDialog.Owner = OwnerWindow.owner.IsVisible ? OwnerWindow.owner : null;
						taskDialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Information);
						taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
						taskDialog.Show();
					}

					// Reached after either dialog returns or when no dialog was needed; it is
					// skipped if a dialog throws, while EndTask below still runs.
					WaitFrame.Continue = false;
				}
				finally
				{
					Task.EndTask();
				}
			}
		}

		private sealed class VersionFilter
		{
			public MainWindow Owner;
			public CollectionInfo Collection;

			public bool IsOlderThan(IndexVersionPair<SyndicationItem, string> pair)
			{
				// Ordinal comparison works character by character, not numerically: "2.1" sorts
				// before "2.10", so that pair is newer, but "10" sorts before "9" as well.
				return string.Compare(Collection.Version, pair.Version, StringComparison.Ordinal) < 0;
			}
		}

		private sealed partial class ReconnectState
		{
			public DatabaseConfigElement Aggregator;
			public NavigatedEvent NavigatedEventSource;
			public SubscriptionToken[] SubscriptionTokens;
			public MainWindow Window;

			/// <summary>
			/// The finally block unsubscribes the first token, so this handler acts on a single
			/// navigation even when it throws. Every back entry is removed first, which leaves the
			/// current page as the only journal entry, and the current page is then re-announced
			/// with Refresh mode.
			/// </summary>
			public void OnNavigatedSchema(NavigatedEventArgs eventArgs)
			{
				try
				{
					var schemaHolder = new SchemaVersionHolder();

					while (Window.viewFrame.NavigationService.CanGoBack)
					{
						Window.viewFrame.NavigationService.RemoveBackEntry();
					}

					var navigationTarget = Window.viewFrame.NavigationService.Content as NavigationTarget;
					if (navigationTarget != null)
					{
						navigationTarget.NavigationMode = NavigationMode.Refresh;
						Window.OnNavigated(navigationTarget);
					}

					schemaHolder.Version2 = Window.databaseSchemaManager.SchemaVersion;

					if (schemaHolder.Version2 != null)
					{
						// The mapping-table update starts only when a schema version is known, has
						// mapping tables, and the database is writable, the network is online and
						// the user is authorized and allowed to edit.
						if (schemaHolder.Version2.HasMappingTables == true
							&& Window.databaseSchemaManager.IsReadOnly == false
							&& Window.networkStatusProvider.NetworkStatus == Providers.NetworkStatus.Online
							&& Window.IsAuthorized == true
							&& Window.CanEdit == true)
						{
							var updater = new MappingTableUpdater();
							updater.SchemaHolder = schemaHolder;
							updater.Parent = this;
							// FromCurrentSynchronizationContext captures the context of the thread
							// running this handler, so the updater's later work can be scheduled
							// back onto it.
							updater.Scheduler = TaskScheduler.FromCurrentSynchronizationContext();

							Window.StartOperationAsync<bool>(new Func<bool>(updater.UpdateMappingTables));
						}
					}

					// StartOperationAsync is not awaited, so the full-text catalog check runs
					// right after the update is started, and also when no update was started.
					Window.CheckFullTextCatalog();
				}
				finally
				{
					((EventBase)NavigatedEventSource).Unsubscribe(SubscriptionTokens[0]);
				}
			}

			/// <summary>
			/// A reference box, so the updater and its nested state share the same SchemaVersion
			/// value.
			/// </summary>
			internal sealed class SchemaVersionHolder
			{
				public SchemaVersion Version2;
			}

			internal sealed partial class MappingTableUpdater
			{
				public SchemaVersionHolder SchemaHolder;
				public ReconnectState Parent;
				public TaskScheduler Scheduler;

				internal sealed class PendingHolder
				{
					/// <summary>
					/// Held in its own object so the queue can be shared by reference between the
					/// nested update states.
					/// </summary>
					public Queue<CollectionItem> PendingItems;
				}

				internal sealed partial class MappingUpdateState
				{
					public PendingHolder PendingHolder;
					public MappingTableUpdater Context;
					public SchemaVersionHolder SchemaState;
					public ReconnectState Owner;
					public Task<TaskDialogResult> DialogTask;
				}
			}
		}

		private sealed class UpdateAvailableHandler
		{
			public ApplicationUpdateAvailableEventArgs UpdateInfo;
			public MainWindow Owner;

			/// <summary>
			/// Continues only when the first dialog finished normally and OK was pressed. The next
			/// dialog offers command links with ids 0 to 3, where the release-notes link (id 1)
			/// appears only if a link is set. Its result is read after Show returns, and a null
			/// ButtonData ends the handler.
			/// </summary>
			public void OnUpdateDialogClosed(Task<TaskDialogResult> task)
			{
				if (task.Status != TaskStatus.RanToCompletion || task.Result.StandardButton != TaskDialogButtons.OK)
					return;

				var taskDialog = new UpdateAvailableDialog();
				taskDialog.Title = Properties.Strings.ProgressMonitorDialog_Title;
				taskDialog.Owner = Window.GetWindow(Owner);
				taskDialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Information);
				taskDialog.UpdateVersion = UpdateInfo.Version;

				taskDialog.CommandLinks.Add(new TaskDialogButtonData(0, Properties.Strings.UpdateAvailableDialog_DownloadNow, null, true));

				if (string.IsNullOrEmpty(UpdateInfo.ReleaseNotesLink) == false)
				{
					taskDialog.CommandLinks.Add(new TaskDialogButtonData(1, Properties.Strings.UpdateAvailableDialog_ReleaseNotes, null));
				}

				taskDialog.CommandLinks.Add(new TaskDialogButtonData(2, Properties.Strings.UpdateAvailableDialog_RemindMeLater, null));
				taskDialog.CommandLinks.Add(new TaskDialogButtonData(3, Properties.Strings.UpdateAvailableDialog_IgnoreThisUpdate, null));

				taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Close));

				taskDialog.Show();

				var result = taskDialog.Result.ButtonData;
				if (result == null)
					return;

				switch (result.Value)
				{
					case 0:
						{
							Uri uri = UpdateInfo.DownloadUri;

							// The offered URI is used only when it is absolute http or https; a
							// null, relative or ftp address falls back to
							// Constants.ApplicationWebsite.
							if (uri == null || !uri.IsAbsoluteUri || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
								uri = new Uri(Constants.ApplicationWebsite);

							OpenLinkInBrowser(uri.ToString());
							return;
						}
					case 1:
						{
							Uri uri;

							// The link is checked again here; a value that is not an absolute http
							// or https URI opens nothing.
							if ((String.IsNullOrEmpty(UpdateInfo.ReleaseNotesLink) == false) && System.Uri.TryCreate(UpdateInfo.ReleaseNotesLink, UriKind.Absolute, out uri) == true
									&& ((uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) == true))
							{
								OpenLinkInBrowser(uri.ToString());
							}

							return;
						}
					case 3:
						{
							// Ignoring stores the version as skipped and saves the config at once.
							// Id 2, remind me later, falls to default and stores nothing.
							var config = Owner.configManager.GetConfigSection<UpdatesConfigSection>("updates");

							config.SkippedVersion = UpdateInfo.Version;
							Owner.configManager.SaveChanges();
							return;
						}
					default:
						return;
				}
			}
		}

		private sealed partial class CollectionDownloadJob
		{
			public ITaskToken ProgressToken;
			public ProgressMonitorDialog ProgressDialog;
			public CancellationTokenSource CancellationSource;
			public int BatchCount;
			public int TotalBooks;
			public BufferBlock<CollectionItem> DownloadBuffer;
			public MainWindow Host;
			public DatabaseConfigElement Events;
			public Queue<CollectionItem> PendingDownloads;

			/// <summary>
			/// Must run before DownloadItem and ShowProgress, which both use the dialog and the
			/// root token it creates with 100 units.
			/// </summary>
			public void BeginProgress()
			{
				var progressMonitor = new UpdateMonitorDialog();
				progressMonitor.Title = Properties.Strings.ProgressMonitorDialog_Title;
				progressMonitor.Owner = Host;

				ProgressDialog = progressMonitor;
				ProgressToken = ProgressDialog.BeginTask(Properties.Strings.UpdateCollectionProgressMonitor_CheckForUpdates, 100, true);
			}

			public void OnCancelRequested(object sender, EventArgs e)
			{
				CancellationSource.Cancel();
			}

			public void DownloadItem(CollectionItem item)
			{
				var state = new DownloadItemState();
				state.Owner = this;
				state.Item = item;
				// Each item takes 100 / BatchCount of the root with integer division: 4 items get
				// 25 each, 3 items get 33 each, and a BatchCount of zero throws
				// DivideByZeroException.
				state.Progress = ProgressToken.BeginTask(string.Format(Properties.Strings.UpdateCollectionProgressMonitor_DownloadFile, state.Item.Version), 100, 100 / BatchCount);

				// The download sub-task counts bytes (ItemLength cast to int) and weighs 50 of the
				// item's 100 units.
				var taskToken = state.Progress.BeginTask(new DownloadProgessTaskHeader(), (int)state.Item.ItemLength, 50);
				var download = Host.DownloadCollectionFile(taskToken, state.Item.ItemUri, state.Item.ItemLength);
				// Both continuations carry the cancellation token, so cancelling before they start
				// keeps OnDownloaded and OnProcessed from running.
				var processed = download.ContinueWith(new Action<Task<string>>(state.OnDownloaded), CancellationSource.Token);
				processed.ContinueWith(new Action<Task>(state.OnProcessed), CancellationSource.Token);
			}

			/// <summary>
			/// With TotalBooks 1200 and a counted 1180, LastBookId is set to 1200 for this database
			/// and ImportCompletedEvent is published with (1200, 1180). No check runs when
			/// TotalBooks is 0. The progress token is ended and the dialog closed afterwards,
			/// outside any finally.
			/// </summary>
			public void OnImportFinished(Task task)
			{
				if (TotalBooks > 0)
				{
					using (var db = new DbManager(Host.connectionProvider.DataProvider, Host.connectionProvider.ConnectionString))
					{
						db.SetCommand(StringTable.Get(2004109055));
						int booksCount = db.ExecuteScalar<int>();

						if (booksCount != TotalBooks)
						{
							db.GetTable<CollectionInfo>()
								.Where(x => x.DatabaseId == Host.databaseSchemaManager.DatabaseId)
								.Set(x => x.LastBookId, () => (int?)TotalBooks)
								.Update();

							Host.eventAggregator.GetEvent<ImportCompletedEvent>().Publish(new ImportCompletedEventArgs(TotalBooks, booksCount));
						}
					}
				}

				ProgressToken.EndTask();
				ProgressDialog.Close();
			}

			public void ShowProgress()
			{
				ProgressDialog.Show();
			}

			internal sealed partial class DownloadItemState
			{
				public CollectionDownloadJob Owner;
				public ITaskToken Progress;
				public CollectionItem Item;
			}
		}

		private sealed class ViewCloseContext
		{
			public MainWindow Window;
			public Uri ViewUri;

			/// <summary>
			/// The close event is published before any cleanup. Tab removal depends on a registered
			/// page, while activeViews and the journal are cleaned unconditionally.
			/// </summary>
			public void OnViewClosed()
			{
				Window.eventAggregator.GetEvent<ViewClosedEvent>().Publish(new ViewClosedEventArgs(ViewUri));

				if (Window.pages.ContainsKey(ViewUri))
				{
					var tabItem = Window.pages[ViewUri];
					Window.tabControl.Items.Remove(tabItem);
					Window.pages.Remove(ViewUri);
				}

				Window.activeViews.Remove(ViewUri);
				Window.journalAccessor.RemoveEntry(ViewUri);
			}
		}

		private sealed class NotificationDispatch
		{
			public TaskCompletionSource<TaskDialogResult> Completion;
			public NotificationData Notification;
			public MainWindow Owner;

			public void ShowNotification2()
			{
				// FromCurrentSynchronizationContext throws InvalidOperationException on a thread
				// without a synchronization context, so this must be called where one exists. The
				// dismissal continuation then runs on that same context.
				var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

				Owner.notifications.Add(Notification);
				Owner.NotifyPropertyChanged(StringTable.Get(2004122929));
				Owner.NotifyPropertyChanged("ActiveNotification");

				Completion.Task.ContinueWith(new Action<Task<TaskDialogResult>>(OnNotificationDismissed), uiScheduler);
			}

			/// <summary>
			/// Undoes the add and raises the same two property notifications, whatever result the
			/// completed task carries.
			/// </summary>
			public void OnNotificationDismissed(Task<TaskDialogResult> task)
			{
				Owner.notifications.Remove(Notification);
				Owner.NotifyPropertyChanged(StringTable.Get(2004122929));
				Owner.NotifyPropertyChanged("ActiveNotification");
			}
		}

		private sealed class DatabaseCreation<TFactory> where TFactory : IConnectionFactory
		{
			public BookCollection Collection;
			public ProgressMonitorDialog ProgressDialog;
			public ITaskToken ProgressToken;
			public CancellationTokenSource CancellationSource;
			public CancellationToken CancelToken;
			public MainWindow Host;
			public CreateDbOptions Options;

			public void OnCancelRequested(object sender, EventArgs e)
			{
				CancellationSource.Cancel();
			}

			/// <summary>
			/// Reports 30 on the root token and returns an empty string; CreateAndImport skips the
			/// import for a null or empty result.
			/// </summary>
			public string ReportInitialProgress()
			{
				ProgressToken.ReportProgress(30);
				return string.Empty;
			}

			/// <summary>
			/// A faulted antecedent returns without action. A cancelled one cancels the shared
			/// source and throws OperationCanceledException from this continuation.
			/// </summary>
			public void CreateAndImport(Task<string> task)
			{
				if (task.IsFaulted == true)
				{
					return;
				}

				if (task.IsCanceled == true)
				{
					CancellationSource.Cancel();
					CancelToken.ThrowIfCancellationRequested();
					return;
				}

				if (task.Status == TaskStatus.RanToCompletion)
				{
					IConnectionFactory connectionFactory = Host.container.GetExportedValue<TFactory>();
					ITaskToken createDatabaseMonitor = ProgressToken.BeginTask(Properties.Strings.ImportBooksProgressMonitor_CreateDatabase, 100, 20);

					// Progress is forced to 100 and the sub-task ended even when CreateDatabase
					// throws, and the exception still propagates.
					try
					{
						connectionFactory.CreateDatabase(Options.FileName, (ICreateDbOptions)Options);
					}
					finally
					{
						createDatabaseMonitor.ReportProgress(100);
						createDatabaseMonitor.EndTask();
					}

					var connectionProviderFactory = connectionFactory.CreateFactory(Options.FileName);
					var connectionProvider = connectionProviderFactory.CreateProvider();
					var migrator = connectionProvider.CreateMigrator();

					// Pending migrations are applied to the fresh database before any books are
					// imported into it.
					if (migrator.GetPendingMigrations().Any() == true)
					{
						migrator.Upgrade();
					}

					if (string.IsNullOrEmpty(task.Result) == false)
					{
						Host.ImportBookCollection(ProgressToken, connectionProvider, Options, task.Result);
					}
				}
			}

			public void OnCreationFinished(Task task)
			{
				TimeSpan timeElapsed = TimeSpan.Zero;

				// Elapsed time is read before EndTask and only from tokens implementing
				// IProgessStatus; other tokens report TimeSpan.Zero.
				var progressStatus = ProgressToken as IProgessStatus;
				if (progressStatus != null)
				{
					timeElapsed = progressStatus.TimeElapsed;
				}

				ProgressToken.EndTask();

				if (ProgressDialog != null)
				{
					ProgressDialog.Close();
				}

				if (task.IsFaulted == true)
				{
					// A cancellation ends quietly here; any other fault is shown in an error box.
					if (task.Exception != null && task.Exception.InnerException is OperationCanceledException)
					{
						return;
					}

					var errorBox = new ErrorBox();
					errorBox.Title = Properties.Strings.ProgressMonitorDialog_Title;
					errorBox.Content = task.Exception != null ? task.Exception.GetBaseException().Message : string.Empty;
					errorBox.Owner = Host.mainWindow;
					errorBox.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
					errorBox.ExpansionContent = task.Exception;
					errorBox.Show();
				}
				else if (task.Status == TaskStatus.RanToCompletion)
				{
					// Success feedback needs both a completed task and no pending cancellation.
					// The dialog is shown only for non-local collections, but the new file is
					// opened in both cases, and a UserCanceledException from opening is swallowed.
					if (ProgressToken.CancellationPending == false)
					{
						if (Collection.CollectionType != ViewModels.CollectionType.Local)
						{
							var taskDialog = new TaskDialog();
							taskDialog.Title = Properties.Strings.ProgressMonitorDialog_Title;
							taskDialog.Header = Properties.Strings.ImportCollection_Success;
							taskDialog.Content = string.Format(Properties.Strings.ImportCollection_Completed, timeElapsed);
							taskDialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Shield);

							taskDialog.Owner = Host.mainWindow;
							taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK, true));

							taskDialog.Show();
						}

						try {
							Host.OpenDatabaseFile<TFactory>(Options.FileName);
						} catch (UserCanceledException) { }
					}
				}
			}
		}

		private sealed partial class DownloadCollection
		{
			public CancellationTokenSource Cancellation;
			public MainWindow Host;
			public ITaskToken ProgressToken;
			public Uri Address;
			public long ByteCount;

			public void OnCancelRequested(object sender, EventArgs e)
			{
				// Meant to be attached to a cancel event; it signals the shared source that the
				// download work observes.
				Cancellation.Cancel();
			}
		}
	}
}
