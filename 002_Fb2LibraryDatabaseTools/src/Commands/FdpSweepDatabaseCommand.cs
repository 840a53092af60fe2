/*
 * Sweeps the database through the Firebird validation service with the SweepDatabase option,
 * running the work on a BackgroundWorker. A modal progress task is begun before the work and ended
 * on completion, but no intermediate progress is reported. There is no confirmation dialog, and
 * nothing is reloaded after success; failures show an error box with the exception details.
 * Command availability follows the same model flags and weak property-change subscription as the
 * other database commands.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Fb2Library.Commands;
using Fb2Library.DatabaseTools.Models;
using Fb2Library.DatabaseTools.Properties;
using Fb2Library.Dialogs;
using Fb2Library.Providers;
using FirebirdSql.Data.Services;

namespace Fb2Library.DatabaseTools.Commands
{
    class FdpSweepDatabaseCommand : CommandBase, IWeakEventListener
    {
        private readonly FdpDatabaseViewModel model;
        private readonly IConnectionProvider connectionProvider;
        private readonly IProgressMonitor progressMonitor;
        private readonly Window mainWindow;

        public FdpSweepDatabaseCommand(FdpDatabaseViewModel model, IConnectionProvider connectionProvider, IProgressMonitor progressMonitor, Window mainWindow)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            this.model = model;
            this.connectionProvider = connectionProvider;
            this.progressMonitor = progressMonitor;
            this.mainWindow = mainWindow;

            // An empty property name receives all property changes of the model, and the weak
            // subscription does not keep this command alive.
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
            BackgroundWorker worker = new BackgroundWorker();
            // The task is started with a total of 100 but is only ended, never stepped, so it acts
            // as a busy indicator.
            ITaskToken sweepTaskToken = progressMonitor.BeginModalTask(Strings.DatabaseInfoView_SweepDatabaseTaskName, 100, false);

            worker.DoWork += (s, args) =>
                {
                    FbValidation service = new FbValidation();
                    service.ConnectionString = connectionProvider.ConnectionString;
                    service.Options = FbValidationFlags.SweepDatabase;
                    // The sweep runs on the worker thread; any exception it throws surfaces as
                    // args.Error in the completion handler.
                    service.Execute();
                };

            worker.RunWorkerCompleted += (s, args) =>
                {
                    // The completion handler runs on the UI thread, so it can reset IsBusy and
                    // show the error box directly.
                    model.IsBusy = false;
                    sweepTaskToken.EndTask();

                    if (args.Error != null)
                    {
                        new ErrorBox
                        {
                            Title = Strings.DatabaseInfoView_SweepDatabaseErrorHeader,
                            Header = Strings.DatabaseInfoView_SweepDatabaseErrorText,
                            Content = args.Error.Message,
                            Owner = mainWindow,
                            ExpansionContent = args.Error.ToString(),
                            Buttons = { new TaskDialogButtonData(TaskDialogButtons.OK) }
                        }.Show();
                    }
                };

            // Setting IsBusy before the worker starts disables the commands through their
            // CanExecute checks until the completion handler resets it.
            model.IsBusy = true;
            worker.RunWorkerAsync();
        }

        public override bool CanExecute(object parameter)
        {
            return !model.IsLoading && !model.IsBusy && !model.IsReadOnly && model.CanWrite;
        }


    }
}
