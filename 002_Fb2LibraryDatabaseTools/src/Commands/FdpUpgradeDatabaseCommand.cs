using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Fb2Library.Commands;
using Fb2Library.DatabaseTools.Models;
using Fb2Library.Dialogs;
using Fb2Library.Providers;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;

namespace Fb2Library.DatabaseTools.Commands
{
    class FdpUpgradeDatabaseCommand : CommandBase, IWeakEventListener
    {
        private readonly FdpDatabaseViewModel model;
        private readonly IConnectionProvider connectionProvider;
        private readonly IProgressMonitor progressMonitor;
        private readonly Window mainWindow;
        private readonly IDatabaseInfoProvider databaseInfoProvider;

        public FdpUpgradeDatabaseCommand(FdpDatabaseViewModel model, IConnectionProvider connectionProvider, IProgressMonitor progressMonitor, Window mainWindow, IDatabaseInfoProvider databaseInfoProvider)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            this.model = model;
            this.connectionProvider = connectionProvider;
            this.progressMonitor = progressMonitor;
            this.mainWindow = mainWindow;
            this.databaseInfoProvider = databaseInfoProvider;

            // An empty property name receives all property changes; the weak subscription keeps
            // the model from holding this command alive.
            PropertyChangedEventManager.AddListener(model, this, string.Empty);
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                PropertyChangedEventArgs args = (PropertyChangedEventArgs)e;
                switch (args.PropertyName)
                {
                    case "IsBusy":
                    case "IsLoading":
                    case "CanWrite":
                        OnCanExecuteChanged();
                        break;
                }
            }

            return true;
        }

        public override void Execute(object parameter)
        {
            TaskDialog dialog = new TaskDialog();
            dialog.Title = "Fb2Library";
            dialog.Header = "Database schema upgrade";
            dialog.Content = "This upgrade operation will update the schema of your database to " +
                             "the version '1.6.3'. The upgrade can make the database incompatible " +
                             "with older FbLibrarian versions. Backup the existing database before " +
                             "proceeding with the upgrade.";
            dialog.Owner = mainWindow;
            dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Warning);
            dialog.MaxWidth = 450;
            dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
            dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
            dialog.Show();

            // Any choice other than Yes, including closing the dialog, leaves the database and the
            // busy state untouched.
            if (dialog.Result.StandardButton != TaskDialogButtons.Yes)
                return;

            // The UI scheduler is captured here, so Execute must run on the UI thread for the
            // continuation to update the model and show dialogs there.
            TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            ITaskToken upgradeTaskToken = progressMonitor.BeginModalTask("Upgrade database...", 100, false);
            Task backupTask = Task.Factory.StartNew(() =>
                {
                    string resourceName = string.Empty;
                    switch (model.SchemaVersion)
                    {
                        case "1.3.7.0":
                            resourceName = "Fb2Library.DatabaseTools.Resources.upgrade137.sql.gz";
                            break;
                        case "1.5.0.0":
                            resourceName = "Fb2Library.DatabaseTools.Resources.upgrade150.sql.gz";
                            break;
                        default:
                            throw new InvalidOperationException(string.Format("Cannot upgrade the database schema from version {0}.", model.SchemaVersion));
                    }
                    FbScript script;
                    // The embedded resource is decompressed and read as Windows-1251 text, and the
                    // whole script is parsed into statements before any connection is opened.
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                        using (GZipStream decompress = new GZipStream(stream, CompressionMode.Decompress))
                            using (TextReader reader = new StreamReader(decompress, System.Text.Encoding.GetEncoding("Windows-1251")))
                    {
                        script = new FbScript(reader.ReadToEnd());
                        script.Parse();
                    }
                    using (FbConnection connection = new FbConnection(connectionProvider.ConnectionString))
                    {
                        connection.Open();
                        // All parsed statements run as one batch on a single open connection; a
                        // failing statement faults the task.
                        FbBatchExecution execution = new FbBatchExecution(connection);
                        execution.AppendSqlStatements(script);
                        execution.Execute(true);
                    }
                    // The version is written on a new connection after the batch connection has
                    // been disposed.
                    using (FbConnection connection = new FbConnection(connectionProvider.ConnectionString))
                    {
                        connection.Open();
                        using (FbCommand cmd = connection.CreateCommand())
                        {
                            cmd.CommandText = "UPDATE VERINFO SET VERSION = @version WHERE DB_ID = @id";
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.Add("@version", FbDbType.VarChar).Value = "1.6.3.0";
                            // Only the VERINFO row whose DB_ID equals the model's DatabaseId is
                            // updated. If no row matches, the statement changes nothing and raises
                            // no error.
                            cmd.Parameters.Add("@id", FbDbType.VarChar).Value = model.DatabaseId;
                            cmd.ExecuteNonQuery();
                        }
                    }
                });

            backupTask.ContinueWith((x) =>
                {
                    model.IsBusy = false;
                    upgradeTaskToken.EndTask();

                    // Flatten unwraps nested AggregateExceptions, so the message and details show
                    // the inner failures.
                    if (x.IsFaulted && x.Exception != null)
                    {
                        new ErrorBox
                            {
                                Title = "Fb2Library",
                                Header = "Database upgrade failed",
                                Content = "The database upgrade did not complete successfully. See the error details for more information.\n\n" +
                                x.Exception.Flatten().Message,
                                Owner = mainWindow,
                                ExpansionContent = x.Exception.Flatten().ToString(),
                                Buttons = { new TaskDialogButtonData(TaskDialogButtons.OK) }
                            }.Show();
                    }
                    else if (x.Status == TaskStatus.RanToCompletion)
                    {
                        // Reconnecting only after a successful run makes the connection provider
                        // reopen against the upgraded schema.
                        connectionProvider.Reconnect();
                    }

                }, CancellationToken.None, TaskContinuationOptions.None, uiScheduler);

            // IsBusy is set after the task has started. The continuation is queued to the UI
            // scheduler and cannot run until this method returns, so it cannot reset IsBusy before
            // it is set.
            model.IsBusy = true;
        }

        public override bool CanExecute(object parameter)
        {
            return !model.IsLoading && !model.IsBusy && !model.IsReadOnly && model.CanWrite;
        }

    }
}
