/*
 * Restores a Firebird database from a user-chosen backup file, replacing the current database, and
 * reports progress to a modal progress task. Execute shows an options dialog, turns its choices
 * into restore flags, and runs the restore service on a BackgroundWorker. The service's verbose
 * output lines drive a small state machine that converts table-by-table messages into percentages.
 * If requested, a fresh database id is then written into VERINFO. On completion the command clears
 * IsBusy, ends the progress task, and either shows the error or reconnects; CanExecute keeps it
 * disabled while the shared view model is busy, loading, read-only or not writable.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Commands;
using Fb2Library.DatabaseTools.Dialogs;
using Fb2Library.DatabaseTools.Models;
using Fb2Library.DatabaseTools.Properties;
using Fb2Library.Entities;
using Fb2Library.Dialogs;
using Fb2Library.Providers;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Services;

namespace Fb2Library.DatabaseTools.Commands
{
    class FdpRestoreDatabaseCommand : CommandBase, IWeakEventListener
    {
        private readonly FdpDatabaseViewModel model;
        private readonly IConnectionProvider connectionProvider;
        private readonly IProgressMonitor progressMonitor;
        private readonly Window mainWindow;

        public FdpRestoreDatabaseCommand(FdpDatabaseViewModel model, IConnectionProvider connectionProvider, IProgressMonitor progressMonitor, Window mainWindow)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            this.model = model;
            this.connectionProvider = connectionProvider;
            this.progressMonitor = progressMonitor;
            this.mainWindow = mainWindow;

            // An empty property name subscribes to every PropertyChanged notification of the
            // model. The weak event manager does not let the model keep this command alive.
            PropertyChangedEventManager.AddListener(model, this, string.Empty);
        }

        /// <summary>
        /// Only IsBusy, IsLoading and CanWrite re-raise CanExecuteChanged; other property names are
        /// ignored. Returning true tells the manager the event was handled.
        /// </summary>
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
            // The view model is captured by the worker lambda, so the restore reads the options
            // exactly as they were left when the dialog closed.
            RestoreOptionsViewModel viewModel = new RestoreOptionsViewModel();

            Dialogs.RestoreDatabaseDialog options = new Dialogs.RestoreDatabaseDialog();
            options.Title = "Fb2Library";
            options.Owner = mainWindow;
            options.ViewModel = viewModel;
            options.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK, Strings.DatabaseInfoView_RestoreButtonContent));
            options.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
            options.Show();

            // The work starts only when the OK (Restore) button was chosen; Cancel leaves the
            // database untouched and IsBusy unchanged.
            if (options.Result.StandardButton == TaskDialogButtons.OK)
            {
                BackgroundWorker worker = new BackgroundWorker();
                // The task total is 100, so every ReportProgress value below is a percentage.
                ITaskToken restoreTask = progressMonitor.BeginModalTask(Strings.DatabaseInfoView_RestoreTaskName, 100, false);

                worker.DoWork += (s, args) =>
                    {
                        // Pooled connections for this connection string are cleared first so that
                        // idle connections from this process do not keep the database open while
                        // it is replaced.
                        FbConnection.ClearPool(connectionProvider.ConnectionString);

                        // Replace is always set so the restore overwrites the existing database;
                        // each checked option adds one more flag.
                        FbRestoreFlags flags = FbRestoreFlags.Replace;
                        if (viewModel.DontBuildIndexes)
                            flags |= FbRestoreFlags.DeactivateIndexes;
                        if (viewModel.DontRecreateShadows)
                            flags |= FbRestoreFlags.NoShadow;
                        if (viewModel.DontValidate)
                            flags |= FbRestoreFlags.NoValidity;
                        if (viewModel.CommitEachTable)
                            flags |= FbRestoreFlags.IndividualCommit;
                        if (viewModel.UseAllSpace)
                            flags |= FbRestoreFlags.UseAllSpace;

                        FbRestore restore = new FbRestore();
                        restore.ConnectionString = connectionProvider.ConnectionString;
                        restore.Options = FbRestoreFlags.Replace;
                        restore.PageSize = viewModel.PageSize;
                        restore.Verbose = true;
                        restore.Options = flags;
                        // A single backup file is used, taken from the path chosen in the dialog.
                        restore.BackupFiles.Add(new FbBackupFile(viewModel.FileName, 2048));

                        // These locals are shared with the ServiceOutput handler below and hold
                        // the parsing state across output lines.
                        RestoreState state = RestoreState.Initial;
                        bool done = false;
                        int tableCount = 0;
                        double stepSize = 0;
                        double progress = 0;

                        // The Initial state counts "restoring table" lines during the metadata
                        // phase. "committing metadata" then sets progress to 5 and splits the
                        // remaining 90 points evenly per table. For example, 18 tables give a
                        // stepSize of 5, so progress reaches 95 after the last table and 100 at
                        // the end. With zero tables stepSize stays 0 and progress sits at 5 until
                        // the final report.
                        restore.ServiceOutput += (x, y) =>
                            {
                                switch (state)
                                {
                                    case RestoreState.Initial:
                                        if (y.Message.Contains("restoring table "))
                                            tableCount++;
                                        if (y.Message.Contains("committing metadata"))
                                        {
                                            state = RestoreState.BeginDataRestore;
                                            if (tableCount > 0)
                                            {
                                                stepSize = 90.0 / tableCount;
                                            }
                                            progress = 5;
                                            restoreTask.ReportProgress((int)progress);
                                            // Falling through lets the same message also be tested
                                            // for the start of the first table's data.
                                            goto case RestoreState.BeginDataRestore;
                                        }
                                        break;
                                    case RestoreState.BeginDataRestore:
                                        if (y.Message.Contains("restoring data for table "))
                                        {
                                            state = RestoreState.BeginTableRestore;
                                        }
                                        break;
                                    // A table's step is added only once, on its "records restored"
                                    // line. EndTableRestore then waits for the next table to
                                    // start.
                                    case RestoreState.BeginTableRestore:
                                        if (y.Message.Contains("records restored"))
                                        {
                                            progress += stepSize;
                                            restoreTask.ReportProgress((int)progress);
                                            state = RestoreState.EndTableRestore;
                                        }
                                        break;
                                    case RestoreState.EndTableRestore:
                                        if (y.Message.Contains("restoring data for table "))
                                            state = RestoreState.BeginTableRestore;
                                        break;
                                }

                                // The done flag is refreshed on every output line as well as by
                                // the polling loop below.
                                done = restore.State == FbServiceState.Closed;
                            };

                        restore.Execute();

                        // The service state is polled every 100 ms until it reports Closed, so the
                        // id change and the final 100% happen only after the restore has finished.
                        while (!done)
                        {
                            System.Threading.Thread.Sleep(100);
                            done = restore.State == FbServiceState.Closed;
                        }

                        // The first connection uses WIN1251 only to read the database's default
                        // character set. The second connection switches to that character set
                        // unless it is NONE or already WIN1251.
                        if (viewModel.ChangeDatabaseId)
                        {
                            FbConnectionStringBuilder ainQcs = new FbConnectionStringBuilder(connectionProvider.ConnectionString);
                            ainQcs.Charset = "WIN1251";

                            string charset;
                            using (DbManager manager = new DbManager(connectionProvider.DataProvider, ainQcs.ToString()))
                            {
                                manager.SetCommand("SELECT FIRST 1 RDB$CHARACTER_SET_NAME FROM RDB$DATABASE");
                                charset = manager.ExecuteScalar<string>();
                                if (!string.IsNullOrEmpty(charset))
                                    charset = charset.Trim();
                            }

                            if (string.Compare(ainQcs.Charset, charset, StringComparison.Ordinal) != 0 && string.Compare(charset, "NONE", StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                ainQcs.Charset = charset;
                            }

                            using (FbConnection connection = new FbConnection(ainQcs.ToString()))
                            {
                                connection.Open();

                                DataTable tableInfo = connection.GetSchema("Columns");
                                // The DB_ID column is added when the schema lacks it, so the
                                // update below has a column to write to.
                                if (tableInfo.Select("TABLE_NAME = 'VERINFO' AND COLUMN_NAME = 'DB_ID'").Length == 0)
                                {
                                    using (FbCommand command = connection.CreateCommand())
                                    {
                                        command.CommandType = System.Data.CommandType.Text;
                                        command.CommandText = "ALTER TABLE VERINFO ADD DB_ID VARCHAR(40)";
                                        command.ExecuteNonQuery();
                                    }
                                }

                                using (DbManager manager = new DbManager(connectionProvider.DataProvider, connection))
                                {
                                    // The update has no filter, so every row of the DatabaseInfo
                                    // table receives a newly generated GUID string.
                                    manager.GetTable<DatabaseInfo>()
                                        .Set(x => x.DatabaseId, () => Guid.NewGuid().ToString())
                                        .Update();
                                }
                            }
                        }

                        restoreTask.ReportProgress(100);
                    };

                // Because the worker is started from the UI thread, this handler runs there and
                // can safely touch the model and show dialogs.
                worker.RunWorkerCompleted += (s, args) =>
                    {
                        model.IsBusy = false;
                        restoreTask.EndTask();

                        if (args.Error != null)
                        {
                            new ErrorBox
                            {
                                Title = Strings.DatabaseInfoView_RestoreDatabaseHeader,
                                Header = Strings.DatabaseInfoView_RestoreDatabaseFailText,
                                Content = args.Error.Message,
                                Owner = mainWindow,
                                ExpansionContent = args.Error.ToString(),
                                Buttons = {new TaskDialogButtonData(TaskDialogButtons.OK)}
                            }.Show();
                        }
                        else
                        {
                            // Reconnecting only after success makes the connection provider reopen
                            // against the restored database.
                            connectionProvider.Reconnect();
                        }
                    };

                // IsBusy is set before the worker starts, so the change notification disables this
                // command and the other database commands for the whole run.
                model.IsBusy = true;
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// This condition is shared by all three database commands: no action while loading, busy,
        /// read-only, or without write access.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return !model.IsLoading && !model.IsBusy && !model.IsReadOnly && model.CanWrite;
        }

        /// <summary>
        /// These are the phases the restore output parser moves through: the metadata phase,
        /// waiting for the first table's data, inside one table's data, and between tables.
        /// </summary>
        private enum RestoreState
        {
            Initial,
            BeginDataRestore,
            BeginTableRestore,
            EndTableRestore
        }

    }
}
