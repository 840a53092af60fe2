/*
 * Helpers and small state classes that `MainWindow` uses while starting up, opening or upgrading
 * the database, importing books, checking the full-text catalog and asking for analytics consent.
 * The static predicates and pair accessors fit delegate shapes for filters and queries. The nested
 * context classes carry fields that a caller must fill before it hands one of their methods to an
 * event, a task continuation or a dataflow block. Several dialogs read their `Result` right after
 * `Show()`, so those flows rely on `Show` returning only after the user has closed the dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BLToolkit.Data;
using EQATEC.Analytics.Monitor;
using Fb2Library.Config;
using Fb2Library.Data.Migrations;
using Fb2Library.Dialogs;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Import;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.ViewModels;
using BookCollection = Fb2Library.ViewModels.BookCollection;
using Fb2Library.Views;

namespace Fb2Library
{
	public partial class MainWindow : Fluent.RibbonWindow, IObjectFactory, IProgressMonitor, IConnectionProvider, Fb2Library.Providers.IServiceProvider, IUserInfoProvider, IAsyncManager, INotificationManager, IViewManager, System.ComponentModel.Composition.IPartImportsSatisfiedNotification, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Asks Yes or No about a database that lacks its id and returns the button the user
		/// pressed.
		/// </summary>
		private TaskDialogButtons ShowMissingDatabaseIdDialog()
		{
			TaskDialog dialog = new TaskDialog
			{
				Title = Properties.Resources.WindowTitle,
				Header = Strings.MainWindow_DatabaseErrorHeader,
				Content = Strings.MainWindow_MissedDatabaseIdDescription,
				MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error),
			};
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
			// A hidden window is not used as the owner, so the dialog is not parented to a window
			// that is not shown.
			var owner = IsVisible ? this : null;
			dialog.Owner = owner;
			dialog.Show();
			return dialog.Result.StandardButton;
		}

		/// <summary>
		/// Must be called on the UI thread, because the scheduler captures that thread's
		/// synchronization context; with no current context, `FromCurrentSynchronizationContext`
		/// throws `InvalidOperationException`.
		/// </summary>
		private static TaskScheduler GetUiScheduler()
		{
			return TaskScheduler.FromCurrentSynchronizationContext();
		}

		/// <summary>
		/// Predicate that picks the migrations the user cannot decline.
		/// </summary>
		private static bool IsObligatoryMigration(IMigrationMetadata migration)
		{
			return migration.IsObligatory;
		}

		/// <summary>
		/// True only for notifications with system scope.
		/// </summary>
		private static bool IsGlobalNotification(NotificationData notification)
		{
			return notification.Scope == NotificationScope.System;
		}

		private static bool IsContentPresenter(DependencyObject element)
		{
			return element is ContentPresenter;
		}

		private static bool IsTabGroupVisible(Fluent.RibbonContextualTabGroup group)
		{
			return group.Visibility == Visibility.Visible;
		}

		/// <summary>
		/// Collapses the search box tab set and makes the previously shown tab set visible again,
		/// unless that tab set is the search box itself. It then reselects the ribbon tab
		/// remembered in `lastRibbonTab`.
		/// </summary>
		private void ShowSearchBoxTabSet()
		{
			SearchBoxTabSet searchBox = container.GetExportedValue<SearchBoxTabSet>();
			searchBox.Visibility = Visibility.Collapsed;
			if (lastTabSet != null)
			{
				lastTabSet.Visibility = lastTabSet is SearchBoxTabSet ? Visibility.Collapsed : Visibility.Visible;
			}
			ribbon.SelectedTabItem = lastRibbonTab;
		}

		/// <summary>
		/// An extension matches only when both its element name and its namespace equal the
		/// looked-up strings. The version and category checks share the same namespace entry.
		/// </summary>
		private static bool IsVersionExtension(SyndicationElementExtension extension)
		{
			return extension.OuterName == StringTable.Get(2004105769)
				&& extension.OuterNamespace == StringTable.Get(2004217922);
		}

		private static bool IsCategoryExtension(SyndicationElementExtension extension)
		{
			return extension.OuterName == StringTable.Get(2004124162)
				&& extension.OuterNamespace == StringTable.Get(2004217922);
		}

		/// <summary>
		/// Pairs each feed item with the version read by `GetElementVersion`, so items can later be
		/// grouped or sorted by version and then unwrapped with `GetItem`.
		/// </summary>
		private static IndexVersionPair<SyndicationItem, string> GetItemWithVersion(SyndicationItem item)
		{
			return new IndexVersionPair<SyndicationItem, string>(item, GetElementVersion(item));
		}

		private static string GetVersion(IndexVersionPair<SyndicationItem, string> pair)
		{
			return pair.Version;
		}

		private static SyndicationItem GetItem(IndexVersionPair<SyndicationItem, string> pair)
		{
			return pair.Index;
		}

		/// <summary>
		/// Selects links whose relationship type equals the looked-up string.
		/// </summary>
		private static bool HasRelationshipType(SyndicationLink link)
		{
			return link.RelationshipType == StringTable.Get(2004221746);
		}

		/// <summary>
		/// Reads and clears the full-screen popup's `IsOpen` flag; the `tick` value plays no part
		/// in either result.
		/// </summary>
		private bool IsFullScreenOpen(long tick)
		{
			return fullScreenPopup.IsOpen;
		}

		private void CloseFullScreen(long tick)
		{
			fullScreenPopup.IsOpen = false;
		}

		/// <summary>
		/// State for choosing a file to import. `owner`, `books`, `taskToken` and the cancellation
		/// fields must be set before `ShowOpenFileDialog` runs.
		/// </summary>
		private sealed class FileDialogContext
		{
			public CancellationTokenSource cancellationSource;
			public CancellationToken cancellationToken;
			public MainWindow owner;
			public ITaskToken taskToken;
			public BookCollection books;

			public void OnCancelClicked(object sender, EventArgs e)
			{
				cancellationSource.Cancel();
			}

			public string ShowOpenFileDialog()
			{
				ISet<string> formats = MimeUtils.KnownArchiveFormats;
				// Capacity counts the Fb2 filter, one filter per archive format and one trailing
				// entry. With three archive formats of which two resolve to a MIME type, the list
				// ends with four filters.
				var filters = new List<string>(formats.Count + 2);
				filters.Add(DefaultMimeTypes.GetFilter(DefaultMimeTypes.Fb2));
				foreach (string format in formats)
				{
					IMimeType mimeType = owner.mimeDatabase.GetMimeType(format);
					// Formats the MIME database does not know are skipped, so they get no filter.
					if (mimeType != null)
					{
						filters.Add(DefaultMimeTypes.GetFilter(mimeType));
					}
				}
				filters.Add(StringTable.Get(2004123037));

				var dialog = new VistaOpenFileDialog
				{
					Filter = TextSanitizer.JoinAll(StringTable.Get(2004203747), filters),
					CheckFileExists = true,
					CheckPathExists = true,
					DefaultExt = StringTable.Get(2004112743)
				};
				try
				{
					// `ShowDialog` returns a nullable bool, so only an explicit `true` counts as
					// acceptance; `false` and `null` both take the cancel path.
					if (dialog.ShowDialog(owner) == true)
					{
						// `MediaType` is set only when the chosen file's type is recognized;
						// otherwise it keeps its previous value.
						IMimeType fileType = owner.mimeDatabase.GetFileType(dialog.FileName);
						if (fileType != null)
						{
							books.MediaType = fileType.Name;
						}
						return dialog.FileName;
					}
					// On cancel, the task token is cancelled before the `finally` block ends it.
					taskToken.Cancel();
				}
				finally
				{
					// The task is ended on both paths, including when the user accepts the dialog
					// and the method returns the file name.
					taskToken.EndTask();
				}
				// On the cancel path this blocks until the cancellation source is signalled, for
				// example through `OnCancelClicked`. It then throws so the caller's pipeline stops
				// as cancelled instead of receiving a path.
				cancellationToken.WaitHandle.WaitOne();
				throw new OperationCanceledException(cancellationToken);
			}
		}

		/// <summary>
		/// Remembers how the database was being opened, so the error dialog can pick its text.
		/// </summary>
		private sealed class OpenDatabaseState
		{
			public MainWindow owner;
			public ConnectionOptions openState;

			public void ShowOpenErrorDialog()
			{
				var dialog = new TaskDialog
				{
					Title = Properties.Resources.WindowTitle
				};
				// Both branches use the same header; only the content differs. Opening a chosen
				// database file gets the file-specific text.
				if (openState == ConnectionOptions.OpenDatabase)
				{
					dialog.Header = Strings.MainWindow_DatabaseOpenErrorHeader;
					dialog.Content = Strings.MainWindow_DatabaseOpenFileError;
				}
				else
				{
					dialog.Header = Strings.MainWindow_DatabaseOpenErrorHeader;
					dialog.Content = Strings.MainWindow_DatabaseOpenError;
				}
				dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
				dialog.Owner = owner.IsVisible ? owner : null;
				dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Warning);
				dialog.Show();
			}
		}

		/// <summary>
		/// The handler has the `EventHandler` shape, so disposing the mapped file can be attached
		/// to an event.
		/// </summary>
		private sealed class MappedFileDisposer
		{
			public System.IO.MemoryMappedFiles.MemoryMappedFile mappedFile;

			public void DisposeMappedFile(object sender, EventArgs e)
			{
				mappedFile.Dispose();
			}
		}

		/// <summary>
		/// Offers Retry or Cancel after a `DatabaseException`. The header and content follow
		/// `errorContext.openState`, and the exception message appears in the expandable section.
		/// </summary>
		private sealed class ConnectionErrorContext2
		{
			public OpenDatabaseState errorContext;
			public DatabaseException exception;

			public TaskDialogButtons ShowConnectionErrorDialog()
			{
				ErrorBox dialog = new ErrorBox
				{
					Title = Properties.Resources.WindowTitle
				};
				if (errorContext.openState == ConnectionOptions.OpenDatabase)
				{
					dialog.Header = Strings.MainWindow_DatabaseOpenErrorHeader;
					dialog.Content = Strings.MainWindow_DatabaseOpenErrorContent;
				}
				else
				{
					dialog.Header = Strings.MainWindow_DatabaseConnectingErrorHeader;
					dialog.Content = Strings.MainWindow_DatabaseConnectingErrorContent;
				}
				dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Retry));
				dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
				dialog.Owner = errorContext.owner.IsVisible ? errorContext.owner : null;
				dialog.ExpansionContent = exception.Message;
				dialog.Show();
				return dialog.Result.StandardButton;
			}
		}

		/// <summary>
		/// Holds the migrator and the list of pending migrations that the dialog decides about.
		/// </summary>
		private sealed class MigrationContext
		{
			public AbstractMigrator migrator;
			public List<IMigrationMetadata> pendingMigrations;
			public MainWindow owner;

			public TaskDialogButtons ShowMigrationDialog()
			{
				var dialog = new TaskDialog
				{
					Title = Properties.Resources.WindowTitle,
					Header = Properties.Resources.MigrationIsNecessaryMessageTitle,
					Content = Properties.Resources.MigrationIsNecessaryMessageText,
					MaxWidth = 450,
				};
				dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
				// The No button is offered only when none of the pending migrations is obligatory.
				// With three pending migrations and one of them obligatory, the dialog shows just
				// Yes and Cancel.
				if (!pendingMigrations.Any(IsObligatoryMigrationItem))
				{
					dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
				}
				dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
				dialog.Owner = owner.IsVisible ? owner : null;
				dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Information);
				dialog.Show();
				return dialog.Result.StandardButton;
			}

			public void UpgradeDatabase()
			{
				migrator.Upgrade();
			}

			private static bool IsObligatoryMigrationItem(IMigrationMetadata migration)
			{
				return migration.IsObligatory;
			}
		}

		/// <summary>
		/// State shared by the import dataflow. `ExecuteImportBatch` receives the arrays built by
		/// `batchBlock`, and `progressTask` carries one progress task from batch to batch.
		/// </summary>
		private sealed class ImportContext
		{
			public CancellationTokenSource cancellationSource;
			public ITaskToken progressTask;
			public BatchBlock<AbstractImportCommand> batchBlock;
			public BatchImportContext importContext;
			public ActionBlock<AbstractImportCommand[]> actionBlock;
			public ITaskToken taskMonitor;
			public IConnectionProvider connectionProvider2;

			public void OnCancelRequested(object sender, EventArgs e)
			{
				cancellationSource.Cancel();
			}

			/// <summary>
			/// Runs one batch inside a single connection and transaction. Progress report commands
			/// open and close progress tasks, and every other command is counted and executed.
			/// </summary>
			public void ExecuteImportBatch(AbstractImportCommand[] commands)
			{
				int executed = 0;
				using (var manager = new DbManager(connectionProvider2.DataProvider, connectionProvider2.ConnectionString))
				using (IDbTransaction transaction = manager.BeginTransaction())
				{
					foreach (AbstractImportCommand command in commands)
					{
						// Cancellation stops the loop, but the commands already run in this batch
						// are still committed below.
						if (cancellationSource.IsCancellationRequested)
						{
							break;
						}
						var report = command as ReportImportProgressCommand;
						if (report != null)
						{
							// A report with progress 0 marks the start of a new record set. It
							// steps and ends any open task with the count gathered so far, resets
							// the counter and begins a task whose total is the report's record
							// count.
							if (report.Progress == 0)
							{
								if (progressTask != null)
								{
									progressTask.Step(executed);
									progressTask.EndTask();
								}
								executed = 0;
								progressTask = taskMonitor.BeginTask(new BatchImportProgressTaskHeader(), report.RecordCount, 4);
							}
							else if (report.Progress == report.RecordCount && progressTask != null)
							{
								progressTask.Step(executed);
								progressTask.EndTask();
								progressTask = null;
								executed = 0;
							}
						}
						else
						{
							try
							{
								// The counter goes up before `Execute`, so a command that throws
								// still counts toward progress.
								executed++;
								command.Execute(manager, importContext);
							}
							catch (Exception)
							{
							}
						}
					}
					// Any count left at the end of the batch is stepped into the task that is
					// still open. That task stays open for the next batch.
					if (progressTask != null)
					{
						progressTask.Step(executed);
					}
					transaction.Commit();
				}
			}

			/// <summary>
			/// Both completion methods take a `Task`, so they can serve as `ContinueWith` callbacks
			/// that complete their dataflow block.
			/// </summary>
			public void CompleteBatchBlock(Task task)
			{
				batchBlock.Complete();
			}

			public void CompleteActionBlock(Task task)
			{
				actionBlock.Complete();
			}
		}

		private sealed partial class CatalogCheckState
		{
			public TaskScheduler uiScheduler;
			public MainWindow owner;

			/// <summary>
			/// Acts only when the status task ran to completion with Missing, Corrupted or
			/// Outdated. In Ask mode it shows the dialog asynchronously; in AlwaysYes mode it
			/// reindexes at once; in any other mode it does nothing.
			/// </summary>
			public void OnIndexStatusCompleted(Task<IndexStatus> task)
			{
				if (task.Status != TaskStatus.RanToCompletion)
				{
					return;
				}
				if (task.Result != IndexStatus.Missing && task.Result != IndexStatus.Corrupted && task.Result != IndexStatus.Outdated)
				{
					return;
				}
				var holder = new ConfirmationsHolder();
				holder.confirmations = owner.Confirmations;
				if (holder.confirmations.CreateFullTextCatalogMessage == ShowConfirmationMode.Ask)
				{
					var context = new ConfirmationDialogContext();
					context.holder = holder;
					context.handler = this;
					context.dialog = new TaskDialog();
					context.dialog.Title = Properties.Resources.WindowTitle;
					// The header is chosen from the catalog manager's current `IndexStatus`, not
					// from `task.Result`.
					switch (owner.catalogManager.IndexStatus)
					{
						case IndexStatus.Missing:
						case IndexStatus.Corrupted:
							context.dialog.Header = Strings.MainWindow_CreateFullTextIndex;
							break;
						case IndexStatus.Outdated:
							context.dialog.Header = Strings.MainWindow_UpdateFullTextIndex;
							break;
					}
					context.dialog.Content = Strings.MainWindow_CreateFullTextIndexDescription;
					context.dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
					context.dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
					context.dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Information);
					context.dialog.Owner = owner.IsVisible ? owner : null;
					context.dialog.ShowVerification = true;
					context.dialog.Verification = Strings.DontShowThisMessageAgain;
					Task dialogTask = owner.ShowDialogAsync(context.dialog);
					// The continuation runs on the UI scheduler because it reads the dialog
					// result, saves configuration and starts reindexing.
					dialogTask.ContinueWith(context.OnDialogClosed, uiScheduler);
					return;
				}
				if (holder.confirmations.CreateFullTextCatalogMessage == ShowConfirmationMode.AlwaysYes)
				{
					owner.catalogManager.Reindex();
				}
			}

			/// <summary>
			/// Wraps the confirmations section so the dialog context can update the same section
			/// that was read here.
			/// </summary>
			internal sealed class ConfirmationsHolder
			{
				public ConfirmationsConfigSection confirmations;
			}

			internal sealed partial class ConfirmationDialogContext
			{
				public ConfirmationsHolder holder;
				public CatalogCheckState handler;
				public TaskDialog dialog;

				/// <summary>
				/// Yes rebuilds the index. With "don't show again" ticked the answer is kept: Yes
				/// as AlwaysYes, No as Suppress.
				/// </summary>
				public void OnDialogClosed(Task task)
				{
					// A faulted or cancelled dialog task leaves the settings and the index
					// untouched.
					if (task.Status != TaskStatus.RanToCompletion)
					{
						return;
					}
					bool yes = dialog.Result.StandardButton == TaskDialogButtons.Yes;
					if (dialog.Result.IsVerified)
					{
						holder.confirmations.CreateFullTextCatalogMessage = yes ? ShowConfirmationMode.AlwaysYes : ShowConfirmationMode.Suppress;
						handler.owner.configManager.SaveChanges();
					}
					if (yes)
					{
						handler.owner.catalogManager.Reindex();
					}
				}
			}
		}

		/// <summary>
		/// Asks for analytics consent once the application is ready, then starts the monitor if
		/// consent was given.
		/// </summary>
		private sealed class AnalyticsConsentContext
		{
			public UserAcceptanceInfo acceptanceInfo;
			public ApplicationReadyEvent applicationReadyEvent;
			public SubscriptionToken[] subscriptionTokens;
			public MainWindow owner;

			public void HandleAnalyticsConsent(EventArgs e)
			{
				try
				{
					// The dialog appears only when no answer has been stored yet.
					if (acceptanceInfo.AcceptState == UserAcceptState.Unknown)
					{
						var dialog = new UserFeedbackDialog();
						dialog.Owner = owner;
						dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes, StringTable.Get(2004123123), null));
						dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No, StringTable.Get(2004123128), null));
						dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel, StringTable.Get(2004123092), null));
						dialog.Show();
						switch (dialog.Result.StandardButton)
						{
							case TaskDialogButtons.Yes:
								acceptanceInfo.AcceptState = UserAcceptState.Accepted;
								acceptanceInfo.Save();
								break;
							case TaskDialogButtons.No:
								acceptanceInfo.AcceptState = UserAcceptState.Declined;
								acceptanceInfo.Save();
								break;
							// Cancel or Close saves the info without changing the accept state.
							case TaskDialogButtons.Cancel:
							case TaskDialogButtons.Close:
								acceptanceInfo.Save();
								break;
						}
					}
					// This also covers consent that was given earlier, in which case no dialog is
					// shown.
					if (acceptanceInfo.AcceptState == UserAcceptState.Accepted)
					{
						owner.analyticsMonitor.Start();
					}
				}
				finally
				{
					// The first subscription token is released even if the dialog throws, so this
					// handler does not run again for later ready events.
					applicationReadyEvent.Unsubscribe(subscriptionTokens[0]);
				}
			}
		}

		private sealed partial class MigrationDialogContext
		{
			/// <summary>
			/// Fields only: the migration context, the task token and a `DispatcherFrame` for
			/// waiting on the migration dialog.
			/// </summary>
			public MigrationContext OwnerWindow;
			public ITaskToken Task;
			public DispatcherFrame WaitFrame;
		}
	}
}
