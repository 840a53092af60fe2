/*
 * Backs up the Firebird database with FbBackup on a BackgroundWorker once the options dialog is
 * confirmed with OK. IsBusy is set true before the worker starts and false when it completes.
 * Because the command listens weakly to the model's PropertyChanged, those changes make bound
 * controls query CanExecute again, so the command is unavailable during the run. A modal progress
 * task spans the backup and is ended in the completion handler before an error box or a success
 * dialog is shown.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Fb2Library.Commands;
using Fb2Library.DatabaseTools.Dialogs;
using Fb2Library.DatabaseTools.Models;
using Fb2Library.DatabaseTools.Properties;
using Fb2Library.Dialogs;
using Fb2Library.Providers;
using FirebirdSql.Data.Services;

namespace Fb2Library.DatabaseTools.Commands
{
    /// <summary>
    /// Backs up the open database to a file chosen in a dialog, with the options ticked there.
    /// Availability follows the view model's busy, loading and write state.
    /// </summary>
    class FdpBackupDatabaseCommand : CommandBase, IWeakEventListener
    {
        private readonly FdpDatabaseViewModel model;
        private readonly IConnectionProvider connectionProvider;
        private readonly IProgressMonitor progressMonitor;
        private readonly Window mainWindow;

        public FdpBackupDatabaseCommand(FdpDatabaseViewModel model, IConnectionProvider connectionProvider, IProgressMonitor progressMonitor, Window mainWindow)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            this.model = model;
            this.connectionProvider = connectionProvider;
            this.progressMonitor = progressMonitor;
            this.mainWindow = mainWindow;

            // An empty name subscribes to every property, and the weak event manager keeps the
            // model from holding this command alive. ReceiveWeakEvent picks out the names it cares
            // about.
            PropertyChangedEventManager.AddListener(model, this, string.Empty);
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                PropertyChangedEventArgs args = (PropertyChangedEventArgs)e;
                switch (args.PropertyName)
                {
                    // A change to any of these raises CanExecuteChanged, so bound controls ask
                    // CanExecute again.
                    case "IsBusy":
                    case "IsLoading":
                    case "CanWrite":
                        OnCanExecuteChanged();
                        break;
                }
            }

            // Returns true for every event, including property names it ignores.
            return true;
        }

        public override void Execute(object parameter)
        {
            BackupOptionsViewModel viewModel = new BackupOptionsViewModel();

            BackupDatabaseDialog options = new BackupDatabaseDialog();
            options.Title = "Fb2Library";
            options.Owner = mainWindow;
            options.ViewModel = viewModel;
            options.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK, Strings.DatabaseInfoView_BackupButtonContent));
            options.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
            options.Show();

            // Any result other than OK returns without starting a backup.
            if (options.Result.StandardButton == TaskDialogButtons.OK)
            {
                BackgroundWorker worker = new BackgroundWorker();
                // Both worker handlers capture this token: DoWork reports 100 when the backup
                // finishes, and the completion handler ends the task.
                ITaskToken backupTask = progressMonitor.BeginModalTask(Strings.DatabaseInfoView_BackupTaskName, 100, false);

                worker.DoWork += (s, args) =>
                    {
                        // The flags start empty and follow the dialog's choices, with
                        // GarbageCollection inverted because Firebird's flag turns collection off.
                        // For example, all three options unticked gives NoGarbageCollect only.
                        FbBackupFlags flags = 0;
                        if (viewModel.IgnoreChecksums)
                            flags |= FbBackupFlags.IgnoreChecksums;
                        if (viewModel.IgnoreLimboTransactions)
                            flags |= FbBackupFlags.IgnoreLimbo;
                        if (!viewModel.GarbageCollection)
                            flags |= FbBackupFlags.NoGarbageCollect;

                        FbBackup backup = new FbBackup();
                        backup.ConnectionString = connectionProvider.ConnectionString;
                        backup.Options = flags;
                        backup.BackupFiles.Add(new FbBackupFile(viewModel.FileName, 2048));
                        // This runs on the worker thread. An exception here skips ReportProgress
                        // and reaches RunWorkerCompleted as args.Error.
                        backup.Execute();

                        backupTask.ReportProgress(100);
                    };

                worker.RunWorkerCompleted += (s, args) =>
                    {
                        // The busy flag is cleared and the task is ended before any dialog
                        // appears, whether the backup failed or not.
                        model.IsBusy = false;
                        backupTask.EndTask();

                        if (args.Error != null)
                        {
                            // Shows the message, with the full exception text as expandable
                            // content.
                            new ErrorBox
                            {
                                Title = Strings.DatabaseInfoView_BackupDatabaseHeader,
                                Header = Strings.DatabaseInfoView_BackupDatabaseFailText,
                                Content = args.Error.Message,
                                Owner = mainWindow,
                                ExpansionContent = args.Error.ToString(),
                                Buttons = { new TaskDialogButtonData(TaskDialogButtons.OK) }
                            }.Show();
                        }
                        else
                        {
                            new TaskDialog
                            {
                                Title = "Fb2Library",
                                Header = Strings.DatabaseInfoView_BackupDatabaseHeader,
                                Content = Strings.DatabaseInfoView_BackupSuccessText,
                                Owner = mainWindow,
                                Buttons = { new TaskDialogButtonData(TaskDialogButtons.OK) }
                            }.Show();
                        }
                    };

                // Set before the worker starts, so CanExecute returns false and a second backup
                // can't begin meanwhile.
                model.IsBusy = true;
                worker.RunWorkerAsync();
            }
        }

        public override bool CanExecute(object parameter)
        {
            // Every condition must hold: not loading, not busy, not read-only, and writable.
            return !model.IsLoading && !model.IsBusy && !model.IsReadOnly && model.CanWrite;
        }
    }
}
