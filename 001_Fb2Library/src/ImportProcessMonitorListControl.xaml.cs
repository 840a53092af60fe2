/*
 * Adds a context-menu command on the process log that re-queues every source listed in the import
 * view's log. The analytics monitor, progress monitor, database info provider and main window come
 * in through write-only imported properties. OnCanExecute enables the command only for an import
 * view with a non-empty log outside single-user mode. OnExecute asks for confirmation and records
 * the feature. It then hands each log entry to the database client's import queue on a
 * BackgroundWorker, with progress tied to a task from the progress monitor.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using BLToolkit.Configuration;
using BLToolkit.Data;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Configuration;
using Fb2Library.Dialogs;
using Fb2Library.FictionBook;
using Fb2Library.Import;
using Fb2Library.Properties;
using FirebirdSql.Data.Isql;
using Microsoft.Win32;

[ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_MoveAllSourcesCommand", AfterCommand = "MoveSourceBookCommand", ResourceType = typeof(Strings))]
internal sealed class MoveAllSourcesCommand : FileRelocationCommandBase
{
    /// <summary>
    /// These four fields are set only by composition through the imported setters below;
    /// OnCanExecute dereferences _infoProvider, so composition must happen before the command is
    /// queried.
    /// </summary>
    private EQATEC.Analytics.Monitor.IAnalyticsMonitor _monitor;
    private IProgressMonitor _progressMonitor;
    private Fb2Library.Providers.IDatabaseInfoProvider _infoProvider;
    private Window _window;

    #region Implementation of IComponent
    [Import(typeof(EQATEC.Analytics.Monitor.IAnalyticsMonitor))]
    protected EQATEC.Analytics.Monitor.IAnalyticsMonitor AnalyticsMonitor
    {
        set { _monitor = value; }
    }

    [Import(typeof(IProgressMonitor))]
    protected IProgressMonitor ProgressMonitor
    {
        set { _progressMonitor = value; }
    }

    [Import(typeof(Fb2Library.Providers.IDatabaseInfoProvider))]
    protected Fb2Library.Providers.IDatabaseInfoProvider DatabaseInfoProvider
    {
        set { _infoProvider = value; }
    }

    [Import(@"MainWindow", typeof(Window))]
    protected Window MainWindow
    {
        set { _window = value; }
    }
    #endregion

    /// <summary>
    /// Determines whether the specified <paramref name="parameter"/> is valid to this command.
    /// </summary>
    /// <param name="parameter">The command parameter.</param>
    /// <returns>
    ///   <c>true</c> if command parameter is valid; otherwise, <c>false</c>.
    /// </returns>
    protected override bool OnCanExecute(object parameter)
    {
        var importView = parameter as IImportView;
        if (importView == null)
        {
            return false;
        }
        // In single-user work mode the command stays disabled, even when the log has entries.
        if (_infoProvider.WorkMode == DatabaseWorkModes.SingleUser)
        {
            return false;
        }
        if (importView.ProcessLog.Count > 0)
        {
            return true;
        }
        return false;
    }

    #region Overrides of FileRelocationCommandBase

    protected override void OnExecute(object parameter)
    {
        var importView = parameter as IImportView;
        if (importView != null)
        {
            // The count is taken once here, and the worker loops up to this snapshot, so entries
            // added to the log later are not enqueued.
            var count = importView.ProcessLog.Count;
            if (count > 0)
            {
                var dlg = new TaskDialog()
                          {
                              Title = @"MoveAllSources",
                              Header = Strings.MoveAllSourcesCommand_TaskDialogHeader,
                              Content = new TextBlock(new Run(Strings.MoveAllSourcesCommand_TaskDialogContent))
                                            {
                                                TextWrapping = TextWrapping.Wrap,
                                            },
                              Owner = _window,
                              MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Question),
                              MaxWidth = 450d
                          };
                // The Yes button carries the move label; the result is checked right after Show
                // returns.
                dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes, Strings.MoveAllSourcesCommand_MoveButtonText, null));
                dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No, true));
                dlg.Show();
                // Any result other than Yes, including closing the dialog, abandons the operation
                // before any tracking or work.
                if (dlg.Result.StandardButton != TaskDialogButtons.Yes)
                    return;
                _monitor.TrackFeature("PerformImport.MoveAllSources");
                var worker = new BackgroundWorker()
                                 {
                                     WorkerReportsProgress = true,
                                     WorkerSupportsCancellation = true
                                 };
                // Runs off the UI thread and enqueues the log entries in index order, one call per
                // entry.
                worker.DoWork += delegate(object sender, DoWorkEventArgs e)
                                     {
                                         for (int i = 0; i < count; i++)
                                         {
                                             Fb2Library.IProgressReporter reporter = e.Argument as Fb2Library.IProgressReporter;
                                             if (reporter != null)
                                             {
                                                 // Cancellation is checked before each entry, so
                                                 // entries already enqueued stay queued and the
                                                 // remaining ones are skipped.
                                                 if (reporter.IsCancellationPending)
                                                 {
                                                     e.Cancel = true;
                                                     return;
                                                 }
                                                 // Passes i + 1, so the first entry reports 1 and the
                                                 // last reports count.
                                                 reporter.ReportProgress(1, i + 1);
                                             }
                                             DatabaseProxy.GetClient().EnqueueImportSource(importView.ProcessLog[i]);
                                         }
                                     };
                // The task is created with the same count as its total, matching the values
                // reported by the loop.
                ITaskToken progressToken = _progressMonitor.BeginTask(Strings.MoveAllSourcesCommand_TaskName, count, true);
                worker.ProgressChanged += progressToken.OnProgress;
                // RunWorkerCompleted also fires after cancellation or an exception, so the token
                // is updated however the loop ends.
                worker.RunWorkerCompleted += (sender, e) => progressToken.DelegateProgressToNextTask = true;
                // Every handler is attached before the worker starts, so no progress or completion
                // event is raised without a listener.
                worker.RunWorkerAsync();
            }
        }
    }
    #endregion
}
