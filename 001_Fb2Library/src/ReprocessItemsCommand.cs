/*
 * Import-log context-menu command that collects the selected document entries, passes them to a
 * background worker and tracks the run in analytics. It is enabled for a wider set of statuses
 * than the replace command: duplicates, parsing, archive and database errors, entries needing a
 * description, and filtered-out entries. The closure objects share the view and the snapshot list
 * between OnExecute, the DoWork handler and the completion handler.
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
[Export(typeof(ReprocessItemsCommand))]
[ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_ReprocessItemsCommand", AfterCommand = "OpenSourceBookCommand", BeginGroup = true, ResourceType = typeof(Strings))]
internal sealed partial class ReprocessItemsCommand : CollectionEditCommandBase
{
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
				// Only the status of SelectedDocumentEntry decides; the other selected items are
				// not checked, and a status outside this list returns false without consulting the
				// base class.
				switch (documentEntry.Status)
				{
					case ImportStatus.Duplicate:
					case ImportStatus.DuplicateOlder:
					case ImportStatus.DuplicateIDsDiffer:
					case ImportStatus.DuplicateNewer:
					case ImportStatus.ParsingError:
					case ImportStatus.ArchiveError:
					case ImportStatus.DatabaseError:
					case ImportStatus.NeedDescription:
					case ImportStatus.FilteredOut:
					case ImportStatus.DuplicateTitleDiffer:
						return base.OnCanExecute(parameter);
				}
			}
		}

		return false;
	}

	protected override void OnExecute(object parameter)
	{
		ReprocessViewClosure viewClosure = new ReprocessViewClosure();
		viewClosure.View = parameter as IImportView;
		if (viewClosure.View != null)
		{
			SelectedRecordCollection selected = viewClosure.View.SelectedItems;
			if (selected != null)
			{
				ReprocessEntriesClosure entriesClosure = new ReprocessEntriesClosure();
				entriesClosure.ViewCapture = viewClosure;
				entriesClosure.Entries = new LinkedList<Fb2DocumentEntry>();
				// Non-DataRecord rows and rows whose data item is not an Fb2DocumentEntry are
				// skipped, so the list can be shorter than the selection count.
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

				// An empty snapshot means no analytics call and no worker.
				if (entriesClosure.Entries.Count > 0)
				{
					ReprocessWorkerClosure workerClosure = new ReprocessWorkerClosure();
					workerClosure.EntriesCapture = entriesClosure;
					workerClosure.ViewCapture = viewClosure;
					analyticsMonitor.TrackFeature("ReimportItemsCommand.OnExecute");
					analyticsMonitor.TrackFeatureValue("ReimportItemsCommand.OnExecute.Count", entriesClosure.Entries.Count);
					// A new worker is made per run; its DoWork handler runs off the UI thread,
					// while RunWorkerCompleted is raised through the context captured by
					// RunWorkerAsync.
					BackgroundWorker worker = new BackgroundWorker();
					worker.DoWork += entriesClosure.DoWork;
					workerClosure.Progress = new CompletionHandler();
					worker.RunWorkerCompleted += workerClosure.WorkerCompleted;
					worker.RunWorkerAsync();
				}
			}
		}
	}

	private sealed class ReprocessViewClosure
	{
		public IImportView View;
	}

	private sealed partial class ReprocessEntriesClosure
	{
		public ReprocessViewClosure ViewCapture;
		public LinkedList<Fb2DocumentEntry> Entries;
	}

	private sealed partial class ReprocessWorkerClosure
	{
		public ReprocessEntriesClosure EntriesCapture;
		public ReprocessViewClosure ViewCapture;
		public CompletionHandler Progress;
	}
}
