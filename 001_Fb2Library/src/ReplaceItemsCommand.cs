/*
 * Import-log context-menu command that hands the selected duplicate entries to a background
 * worker. OnCanExecute enables it only for duplicate statuses; OnExecute copies the selected
 * document entries into a list, records analytics, and starts a BackgroundWorker. The nested
 * closure objects carry the view and the entry list between OnExecute, the DoWork handler and the
 * completion handler, which all reference the same ReplaceViewClosure instance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;

using Fb2Library;
using Fb2Library.Import;
using Fb2Library.Properties;

using EQATEC.Analytics.Monitor;

using Infragistics.Windows.DataPresenter;

/// <summary>
/// Команда принудительного переимпортирования выделенных элементов.
/// </summary>
[Export(typeof(ReplaceItemsCommand))]
[ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_ReplaceItemsCommand", AfterCommand = "ReprocessItemsCommand", ResourceType = typeof(Strings))]
internal sealed partial class ReplaceItemsCommand : CollectionEditCommandBase
{
    /// <summary>
    /// Filled by MEF composition through the write-only AnalyticsMonitor property.
    /// </summary>
    private IAnalyticsMonitor analyticsMonitor;

    [Import(typeof(IAnalyticsMonitor))]
    public IAnalyticsMonitor AnalyticsMonitor
    {
        set { analyticsMonitor = value; }
    }

    protected override bool OnCanExecute(object parameter)
    {
        IImportView target = parameter as IImportView;
        if (target != null)
        {
            Fb2DocumentEntry documentEntry = target.SelectedDocumentEntry;
            if (documentEntry != null && target.SelectedItems.Count > 0)
            {
                // Only the status of SelectedDocumentEntry is checked, not that of every selected
                // item; any of these five duplicate statuses passes on to the base check, and
                // every other status disables the command.
                switch (documentEntry.Status)
                {
                    case ImportStatus.Duplicate:
                    case ImportStatus.DuplicateOlder:
                    case ImportStatus.DuplicateIDsDiffer:
                    case ImportStatus.DuplicateNewer:
                    case ImportStatus.DuplicateTitleDiffer:
                        return base.OnCanExecute(parameter);
                }
            }
        }

        return false;
    }

    protected override void OnExecute(object parameter)
    {
        ReplaceViewClosure viewClosure = new ReplaceViewClosure();
        viewClosure.View = parameter as IImportView;
        if (viewClosure.View != null)
        {
            SelectedRecordCollection selected = viewClosure.View.SelectedItems;
            if (selected != null)
            {
                ReplaceEntriesClosure entriesClosure = new ReplaceEntriesClosure();
                entriesClosure.ViewCapture = viewClosure;
                // The snapshot is built on the calling thread before the worker starts; records
                // that are not DataRecords, or whose data item is not an Fb2DocumentEntry, are
                // skipped.
                entriesClosure.Entries = new LinkedList<Fb2DocumentEntry>();
                foreach (Record record in selected)
                {
                    DataRecord dataRecord = record as DataRecord;
                    if (dataRecord != null)
                    {
                        Fb2DocumentEntry documentEntry = dataRecord.DataItem as Fb2DocumentEntry;
                        if (documentEntry != null)
                        {
                            entriesClosure.Entries.AddLast(documentEntry);
                        }
                    }
                }

                // If nothing qualifying was selected, no worker is created and nothing is tracked.
                if (entriesClosure.Entries.Count > 0)
                {
                    ReplaceWorkerClosure workerClosure = new ReplaceWorkerClosure();
                    workerClosure.EntriesCapture = entriesClosure;
                    workerClosure.ViewCapture = viewClosure;
                    analyticsMonitor.TrackFeature("ForceReplaceItemsCommand.OnExecute");
                    analyticsMonitor.TrackFeatureValue("ForceReplaceItemsCommand.OnExecute.Count", entriesClosure.Entries.Count);
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += entriesClosure.DoWork;
                    // Progress is assigned before RunWorkerAsync, so it is already set whenever
                    // the completion handler runs.
                    workerClosure.Progress = new CompletionHandler();
                    // DoWork runs on a thread-pool thread, while RunWorkerCompleted is raised
                    // through the synchronization context captured by RunWorkerAsync, normally the
                    // UI thread.
                    worker.RunWorkerCompleted += workerClosure.WorkerCompleted;
                    worker.RunWorkerAsync();
                }
            }
        }
    }

    private sealed class ReplaceViewClosure
    {
        public IImportView View;
    }

    private sealed partial class ReplaceEntriesClosure
    {
        public ReplaceViewClosure ViewCapture;
        public LinkedList<Fb2DocumentEntry> Entries;
    }

    private sealed partial class ReplaceWorkerClosure
    {
        public ReplaceEntriesClosure EntriesCapture;
        public ReplaceViewClosure ViewCapture;
        public CompletionHandler Progress;
    }
}
