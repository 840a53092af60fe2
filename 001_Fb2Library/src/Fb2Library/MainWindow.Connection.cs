/*
 * Opens a library database and makes it the application's active connection, and also opens import
 * logs. OpenDatabase builds a provider from a factory, reads the DatabaseInfo row with retry and
 * error dialogs, authenticates, offers schema migrations through CheckDatabaseSchema and registers
 * the database's storage in the composition container. OpenConnection then swaps the active
 * provider and Reconnect reloads database info, announces the change, records the database in
 * configuration and navigates home. The public Create members pass through to the active provider
 * and return null while none is set. Import logs pick a strategy from their XML root element
 * before the import view is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Xml;
using FirebirdSql.Data.FirebirdClient;
using BLToolkit.Data;
using Fb2Library;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Views;
using Microsoft.Win32;
using Action = System.Action;
using ConfigurationException = System.Configuration.ConfigurationException;
using IServiceProvider = Fb2Library.Providers.IServiceProvider;
using Task = System.Threading.Tasks.Task;
using Fb2Library.Import;

namespace Fb2Library
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow: 
		Fluent.RibbonWindow, 
		IViewManager, 
		IObjectFactory, 
		IConnectionProvider, 
		IServiceProvider,
		IUserInfoProvider,
		IAsyncManager,
		INotificationManager,
		IProgressMonitor
	{
		/// <summary>
		/// Returns a provider whose database has a DatabaseInfo row and an id. Every refusal,
		/// whether by an event subscriber, the user or an unusable database, surfaces as
		/// UserCanceledException. Only after authentication, the schema check and storage
		/// registration succeed is the factory remembered in connectionProviderFactory.
		/// </summary>
		private IConnectionProvider OpenDatabase(IConnectionProviderFactory factory,
		                                         ConnectionOptions connectionType)
		{
			var connectionStringChangingEvent = eventAggregator.GetEvent<ConnectionStringChangingEvent>();
			// Subscribers veto the switch by setting Cancel to true; it starts as false so the
			// switch goes ahead when no subscriber objects.
			var canceLocker = new CancelEventArgs(false);
			connectionStringChangingEvent.Publish(canceLocker);
			if (canceLocker.Cancel)
			{
				throw new UserCanceledException();
			}

			IConnectionProvider provider = null;
			DatabaseInfo info = null;

			// The loop repeats only when the user picks TryAgain after a DatabaseException. A
			// successful pass leaves at the inner break, and any other button that does not throw,
			// Refresh included, leaves at the outer break with whatever info has been read so far.
			while (true)
			{
				try
				{
					provider = factory.CreateProvider();
					using (var db = new DbManager(provider.DataProvider, provider.ConnectionString))
					{
						try
						{
							// The first query projects four columns, and DatabaseId is fetched by
							// a second query only when a row exists. FirstOrDefault leaves info
							// null on an empty table.
							info = (from x in db.GetTable<DatabaseInfo>()
							        select new DatabaseInfo
							               	{
							               		Version = x.Version,
							               		WorkMode = x.WorkMode,
							               		NamingPattern = x.NamingPattern,
							               		MountPoint = x.MountPoint
							               	}).FirstOrDefault();
							// info is non-null here only because the first query found a row.
							if (info != null)
							{
								info.DatabaseId = (from x in db.GetTable<DatabaseInfo>()
								                   select x.DatabaseId).FirstOrDefault();
							}
						}
						catch (DataException )
						{
						}

						// A row with a null DatabaseId can be repaired only on a writable
						// FdpSqlDataProvider. Any other provider gets an error and the open is
						// cancelled.
						if (info != null && info.DatabaseId == null)
						{
							if (provider.IsReadOnly || !(provider.DataProvider is FdpSqlDataProvider))
							{
								// Dialogs go through Dispatcher.Invoke so they run on the UI
								// thread whichever thread calls this method. Invoke blocks until
								// the dialog is closed, so the cancel below is thrown only after
								// the user has seen the message.
								Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
								                                                               	{
								                                                               		var taskDialog = new TaskDialog();
								                                                               		taskDialog.Title = ApplicationInfo.Instance.Title;
								                                                               		taskDialog.Header = Properties.Strings.MainWindow_DatabaseErrorHeader;
								                                                               		taskDialog.Content = Properties.Strings.MainWindow_DatabaseErrorMissedDatabaseId;
								                                                               		taskDialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error);
								                                                               		taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok));
								                                                               		// An invisible window is not used as owner, so the
								                                                               		// dialog can still appear while the main window is
								                                                               		// hidden.
								                                                               		taskDialog.Owner = IsVisible ? this : null;
								                                                               		taskDialog.Show();

								                                                               	}));
								throw new UserCanceledException();
							}
							// Yes writes a new id built from the connection string through
							// CreateDatabaseId. No, or any other result, cancels.
							var button = (TaskDialogButtons)Dispatcher.Invoke(DispatcherPriority.Normal, (Func<TaskDialogButtons>)(() =>
							                                                                                                               	{
							                                                                                                               		var taskDialog = new TaskDialog();
							                                                                                                               		taskDialog.Title = ApplicationInfo.Instance.Title;
							                                                                                                               		taskDialog.Header = Properties.Strings.MainWindow_DatabaseErrorHeader;
							                                                                                                               		taskDialog.Content = Properties.Strings.MainWindow_MissedDatabaseIdDescription;
							                                                                                                               		taskDialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error);
							                                                                                                               		taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
							                                                                                                               		taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
							                                                                                                               		taskDialog.Owner = IsVisible ? this : null;
							                                                                                                               		taskDialog.Show();
							                                                                                                               		return taskDialog.Result.StandardButton;
							                                                                                                               	}));
							if (button == TaskDialogButtons.Yes)
							{
								info.DatabaseId = CreateDatabaseId(provider.ConnectionString);
							}
							else
							{
								throw new UserCanceledException();
							}
						}
					}
					break;
				}
				catch (DatabaseException e)
				{
					// The provider's error message is shown with Refresh, Cancel and TryAgain, and
					// the user's choice is returned from the UI thread to this one.
					var button = (TaskDialogButtons)Dispatcher.Invoke(DispatcherPriority.Normal, (Func<TaskDialogButtons>)(
                    () =>
                       	{
                       		var taskDialog = new TaskDialog();
                       		taskDialog.Title = ApplicationInfo.Instance.Title;
                       		taskDialog.Header = Properties.Strings.MainWindow_DatabaseErrorHeader;
                       		taskDialog.Content = e.Message;
                       		taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Refresh));
                       		taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
                       		taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.TryAgain));
                       		taskDialog.Owner = IsVisible ? this : null;
                       		taskDialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error);
                       		taskDialog.Show();
                       		return taskDialog.Result.StandardButton;
                       	}));
					// Only TryAgain and Cancel/Close have cases here. Refresh matches none, so it
					// falls to the break after the catch.
					switch (button)
					{
						case TaskDialogButtons.TryAgain:
							continue;
						case TaskDialogButtons.Cancel:
						case TaskDialogButtons.Close:
							throw new UserCanceledException();
					}
				}
				break;
			}

			// Reached when the table was empty, when the DataException during the read was
			// swallowed, or when an error dialog was left with Refresh.
			if (info == null)
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
				                                                               	{
				                                                               		var taskDialog = new TaskDialog();
				                                                               		taskDialog.Title = ApplicationInfo.Instance.Title;
				                                                               		taskDialog.Header = Properties.Strings.MainWindow_DatabaseErrorHeader;
				                                                               		taskDialog.Content = Properties.Strings.MainWindow_DatabaseErrorMissedDatabaseInfo;
				                                                               		taskDialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error);
				                                                               		taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok));
				                                                               		taskDialog.Owner = IsVisible ? this : null;
				                                                               		taskDialog.Show();

				                                                               	}));
				throw new UserCanceledException();
			}

			// Authentication comes before the schema check, which tests IsAuthorized and IsOwner,
			// and both come before storage is created.
			Authenticate(info.DatabaseId, false, provider);
			CheckDatabaseSchema(provider);
			storageService = provider.CreateStorage();
			// The open library's storage is the IStorageService the services ask the container for.
			CompositionBatch storageBatch = new CompositionBatch();
			// The previous database's export is removed in the same batch that adds the new one,
			// so the container never holds two IStorageService exports for a single import.
			if (storagePart != null)
			{
				storageBatch.RemovePart(storagePart);
			}
			storagePart = storageBatch.AddExportedValue<IStorageService>(storageService);
			container.Compose(storageBatch);
			connectionProviderFactory = factory;

			return provider;
		}

		/// <summary>
		/// Migrations are offered only for a writable embedded database, and only to an authorized
		/// owner. In every other case the method returns without doing anything.
		/// </summary>
		private void CheckDatabaseSchema(IConnectionProvider provider)
		{
			if (provider.IsReadOnly || !provider.IsEmbedded)
			{
				return;
			}

			if (!IsAuthorized
			    || !IsOwner)
			{
				return;
			}

			var migrator = provider.CreateMigrator();
			var migrations = migrator.GetPendingMigrations().ToList();
			if (migrations.Any())
			{
				// The scheduler is captured inside Dispatcher.Invoke so that it wraps the UI
				// synchronization context, and the completion continuation below runs on the UI
				// thread.
				var scheduler = (TaskScheduler) Dispatcher.Invoke(DispatcherPriority.Normal, (Func<TaskScheduler>)(
                	() => TaskScheduler.FromCurrentSynchronizationContext()));
				var button = (TaskDialogButtons) Dispatcher.Invoke(DispatcherPriority.Normal, (Func<TaskDialogButtons>) (() =>
				                                                                                                          	{
				                                                                                                          		var taskDialog = new TaskDialog();
				                                                                                                          		taskDialog.Title = ApplicationInfo.Instance.Title;
                                                                                                          				taskDialog.Header = Properties.Strings.MainWindow_MigrateRequartHeader;
                                                                                                          				// If any pending migration is obligatory, the dialog
                                                                                                          				// offers only Ok and the user cannot decline.
                                                                                                          				// Otherwise it offers Yes and No.
                                                                                                          				if (migrations.Any(x => x.IsObligatory))
                                                                                                          				{
                                                                                                          					taskDialog.Content = Properties.Strings.MainWindow_MigrateRequartContent1;
                                                                                                          					taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok));
                                                                                                          				}
				                                                                                                          		else
				                                                                                                          		{
					                                                                                                          		taskDialog.Content = Properties.Strings.MainWindow_MigrateRequartContent2;
				                                                                                                          			taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
				                                                                                                          			taskDialog.Content = Properties.Strings.MainWindow_MigrateRequartContent2;
				                                                                                                          			taskDialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No));
				                                                                                                          		}
                                                                                                          				taskDialog.Owner = IsVisible ? this : null;
                                                                                                          				taskDialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Warning);
                                                                                                          				taskDialog.Show();
                                                                                                          				return taskDialog.Result.StandardButton;

				                                                                                                          	}));

				// Ok has no case, so after an obligatory prompt it falls through to the upgrade,
				// as Yes does. No skips migrating entirely. Cancel or Close, when the dialog
				// returns them, abort the open.
				switch (button)
				{
						case TaskDialogButtons.Yes:
						break;
						case TaskDialogButtons.No:
						return;
						case TaskDialogButtons.Cancel:
						case TaskDialogButtons.Close:
						throw new UserCanceledException();
				}
					
				
				var progressController = BeginModalTask(Properties.Strings.MainWindow_MigrationInProgress, 0, false);
				// The upgrade runs on a pool thread while PushFrame runs a nested message loop
				// here, so this method waits for the upgrade without blocking message processing.
				// The continuation clears Continue, which ends the frame, and then closes the
				// progress display.
				var nestedFrame = new DispatcherFrame(true);
				var task = Task.Factory.StartNew(() =>
				{
					migrator.Upgrade();
				});
				
				
				task.ContinueWith(r =>
				                  	{
				                  		nestedFrame.Continue = false;
				                  		progressController.EndTask();
				                  	}, scheduler);

				Dispatcher.PushFrame(nestedFrame);
				
				
				// A failed upgrade aborts the open only when an obligatory migration is pending.
				// If every pending migration is optional, a failure is ignored and opening
				// continues on the old schema.
				if (task.Status == TaskStatus.Faulted)
				{
					if (migrations.Any(x => x.IsObligatory))
					{
						throw new UserCanceledException();
					}	
				}
			}
		}
		
		/// <summary>
		/// Call this on the UI thread: FromCurrentSynchronizationContext needs that thread's
		/// context, and the continuation is posted back through it.
		/// </summary>
		private void CheckFullTextCatalog()
		{
			var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
			var task = StartOperationAsync(() =>
			                               	{
			                               		var status = catalogManager.IndexStatus;
			                               		// An Indexed status is downgraded to Empty when no
			                               		// BookInfo row exists, so a library without books is
			                               		// not reported as indexed.
			                               		if (status == IndexStatus.Indexed)
			                               		{
			                               			using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
			                               			{
			                               				if (!db.GetTable<BookInfo>().Any())
			                               				{
			                               					status = IndexStatus.Empty;
			                               				}
			                               			}
			                               		}
			                               		return status;
			                               	});
			// The status is answered on the UI thread: a prompt, or a reindex without one.
			task.ContinueWith(new CatalogCheckState { uiScheduler = scheduler, owner = this }.OnIndexStatusCompleted, scheduler);
		}

		/// <summary>
		/// Subscribers hear ClosingConnectionEvent while the old provider is still current. That
		/// provider's pools are cleared before it is replaced, and Reconnect then works against the
		/// new one.
		/// </summary>
		private void OpenConnection(IConnectionProvider provider)
		{
			var connectionChangingEvent = eventAggregator.GetEvent<ClosingConnectionEvent>();
			connectionChangingEvent.Publish(EventArgs.Empty);

			if (connectionProvider != null)
			{
				connectionProvider.ClearAllPools();
			}

			connectionProvider = provider;
			Reconnect();
		}

		public void Reconnect()
		{
			// Database info is loaded first because the changed event and the configuration lookup
			// below both rely on the current DatabaseId.
			databaseSchemaManager.LoadDatabaseInfo();

			var connectionChangedEvent = eventAggregator.GetEvent<ConnectionStringChangedEvent>();
			connectionChangedEvent.Publish(EventArgs.Empty);

			Action closeNotifications = () =>
				{
					// Only notifications scoped to the collection are closed. ToList copies them
					// first, so removing items does not alter the sequence being enumerated.
					var items = notifications.Where(x => x.Scope == NotificationScope.Collection).ToList();
					foreach (var item in items)
					{
						item.Close();
						notifications.Remove(item);
					}
					NotifyPropertyChanged("HasNotifications");	
				};
			// Reconnect may run on any thread. The notifications, and the HasNotifications change
			// that goes with them, are handled on the UI thread, directly if this is that thread
			// and through Invoke otherwise.
			if (Dispatcher.CheckAccess())
			{
				closeNotifications();
			}
			else
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, closeNotifications);
			}
			
			DatabaseConfigElement data = null;
			// When a database has an id but no configuration entry, one is created from the
			// current file name and saved. A ConfigurationException leaves data null, and a
			// database without an id also leaves it null.
			if (!string.IsNullOrEmpty(databaseSchemaManager.DatabaseId))
			{
				try
				{
					var databaseConfigSection = configManager.GetConfigSection<DatabaseConfigSection>(Properties.Strings.KEY_DATABASE_SECTION);
					data = databaseConfigSection.Databases[databaseSchemaManager.DatabaseId];
					if (data == null)
					{
						data = new DatabaseConfigElement();
						data.Id = databaseSchemaManager.DatabaseId;
						data.FileName = CurrentFilename;
						databaseConfigSection.Databases.Add(data);
						configManager.SaveChanges();
					}
				}
				catch (ConfigurationException)
				{
				}
			}

			var navigationEvent = eventAggregator.GetEvent<NavigatedEvent>();
			// The token is kept in a one-element array so the handler can refer to it, because it
			// is assigned only after Subscribe returns. The handler removes itself on the first
			// navigation, after which the collection update and the full-text check run.
			var reconnectState = new ReconnectState { Aggregator = data, NavigatedEventSource = navigationEvent, SubscriptionTokens = new SubscriptionToken[1], Window = this };
			// The subscription is made before navigating, so the handler is already in place when
			// the navigation to the home page fires NavigatedEvent.
			reconnectState.SubscriptionTokens[0] = navigationEvent.Subscribe(ThreadOption.UIThread, true, reconnectState.OnNavigatedSchema);
			
			viewFrame.NavigationService.Navigate(new NavigationTarget(new Uri("/FB2Library;component/Views/HomePageView.xaml", UriKind.Relative)));
			// The status bar reports compatibility mode as a warning. Otherwise it shows the ready
			// text.
			if (databaseSchemaManager.IsCompatibilityMode)
			{
				StatusBarContent = new StatusBarItemContent
                                   {
                                   	Severity = StatusBarItemSeverity.Warning,
                                   	Text = Properties.Strings.MainWindow_StatusBarCompatibilityMode
                                   };
			}
			else
			{
				StatusBarContent = new StatusBarItemContent
				                   	{
				                   		Text = Properties.Strings.MainWindow_StatusBarReady,
				                   	};
			}
		}

		/// <summary>
		/// Does nothing while no connection is open.
		/// </summary>
		public void ClearAllPools()
		{
			if (connectionProvider != null)
			{
				connectionProvider.ClearAllPools();
			}
		}

		/// <summary>
		/// This and the following factory members pass the call to the active provider. Each
		/// returns null while no connection is open, so callers must handle null.
		/// </summary>
		public AbstractMigrator CreateMigrator()
		{
			if (connectionProvider != null)
			{
				return connectionProvider.CreateMigrator();
			}
			
			return null;
		}

		public IDatabaseAccessProvider CreateAccessProvider()
		{
			if (connectionProvider != null)
			{
				return connectionProvider.CreateAccessProvider();
			}
			
			return null;
		}

		public IStorageService CreateStorage()
		{
			if (connectionProvider != null)
			{
				return connectionProvider.CreateStorage();
			}
			
			return null;
		}

		public IImportCommandFactory CreateCommandFactory()
		{
			if (connectionProvider != null)
			{
				return connectionProvider.CreateCommandFactory();
			}

			return null;
		}

		public DbManager CreateDbManager(string connectionString)
		{
			if (connectionProvider != null)
			{
				return connectionProvider.CreateDbManager(connectionString);
			}

			return null;
		}

		public DbManager CreateDbManager(System.Data.IDbConnection connection)
		{
			if (connectionProvider != null)
			{
				return connectionProvider.CreateDbManager(connection);
			}

			return null;
		}

		/// <summary>
		/// Returns null while no connection is open.
		/// </summary>
		public ISchemaVersion SchemaVersion
		{
			get { return connectionProvider != null ? connectionProvider.SchemaVersion : null; }
		}

		/// <summary>
		/// The dialog accepts database files and log files, and OpenFile receives either kind.
		/// UserCanceledException means the user or a subscriber stopped the open, so it ends the
		/// command without a message.
		/// </summary>
		private void OpenFileCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			VistaOpenFileDialog dialog = new VistaOpenFileDialog();
			dialog.Title = Properties.Strings.MainWindow_OpenFileDialogTitle;
			dialog.Filter = "Databases|*.FDB|Log files (*.log)|*.log";
			dialog.CheckFileExists = true;
			dialog.CheckPathExists = true;
			if (dialog.ShowDialog(this) == true)
			{
				try
				{
					OpenFile(dialog.FileName);
				}
				catch (UserCanceledException)
				{
				}
			}
		}

		/// <summary>
		/// Opens a page by its address, as the database tools page (a module's) is reached.
		/// </summary>
		private void GoToPageCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// A parameter that is not a string is ignored, and the string is navigated to as a
			// relative URI.
			string page = e.Parameter as string;
			if (page != null)
			{
				viewFrame.NavigationService.Navigate(new NavigationTarget(new Uri(page, UriKind.Relative)));
			}
		}

		/// <summary>
		/// A parameter that is not a RecentItem is ignored. A cancelled open is swallowed just as
		/// it is for the file dialog.
		/// </summary>
		private void OpenRecentItemCommand_Executed(object parameter)
		{
			RecentItem item = parameter as RecentItem;
			if (item != null)
			{
				try
				{
					OpenFile(item.Filename);
				}
				catch (UserCanceledException)
				{
				}	
			}
		}

		/// <summary>
		/// Only the first element, the root, is examined. "tags_repair_log" maps directly to
		/// FileSystemImportStrategy. Any other root is matched against each strategy's
		/// XmlRootElement metadata, and an unmatched root gives null. The reader is left on the
		/// root element, and ReadContext continues reading from that point.
		/// </summary>
		private IImportStrategy GetImportStrategy(XmlReader reader)
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					var name = reader.Name;
					switch (name)
					{
						case "tags_repair_log":
							return container.GetExportedValue<FileSystemImportStrategy>();
					}

					foreach (var factory in strategies)
					{
						if (factory.Metadata.XmlRootElement == reader.Name)
						{
							return factory.CreateExport().Value;	
						}
					}
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Without an open connection the log is ignored silently. Every failure, including an
		/// unrecognised root that surfaces as InvalidOperationException, ends in the same error
		/// dialog.
		/// </summary>
		private void OpenImportLog(string filename)
		{
			IImportStrategy strategy = null;

			if (connectionProvider == null)
			{
				return;
			}
			try
			{
				using (var stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
				using (var xmlReader = new XmlTextReader(stream))
				{
					// With no resolver, external resources referenced by the log, such as DTDs and
					// entities, are not fetched.
					xmlReader.XmlResolver = null;
					strategy = GetImportStrategy(xmlReader);
					if (strategy == null)
					{
						throw new InvalidOperationException();
					}
					var serializer = strategy.CreateOptions();
					var scanContext = serializer.ReadContext(xmlReader);
					OpenImportLog(filename, strategy, serializer, scanContext);
				}
			}
			catch (Exception)
			{
				var dialog = new TaskDialog();
				dialog.Title = ApplicationInfo.Instance.Title;
				dialog.Header = Properties.Strings.MainWindow_ImportLogOpenErrorHeader;
				dialog.Content = Properties.Strings.MainWindow_ImportLogOpenErrorContent;
				dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Close));
				dialog.Owner = IsVisible ? this : null;
				dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error);
				dialog.Show();
			}
		}

		private void OpenImportLog(string filename, IImportStrategy importStrategy,
		                           ImportLogSerializer logSerializer, ImportSourceBase scannerContext)
		{
			// A log that carries no database id is bound to the currently open database. The
			// duplicate-check and filter settings come from the imports configuration section on
			// every open, so they override whatever the log holds.
			if (string.IsNullOrEmpty(scannerContext.DatabaseId))
			{
				scannerContext.DatabaseId = databaseSchemaManager.DatabaseId;
			}
			var section = configManager.GetConfigSection<ImportsConfigSection>(ConfigFile.ImportsSectionName);
			scannerContext.DontCheckForDuplicate = section.DontCheckForDuplicate;
			scannerContext.Filter = section.Filter;
			// The runner is loaded from the serializer before the import view is shown, so the
			// view starts with the log's recorded state.
			var context = new ImportRunner(importStrategy, scannerContext);
			context.Load(logSerializer);
			ShowImportView(context);
		}
	}
}
