/*
 * Lets the user turn selected duplicate entries of the import log into new book items. The command
 * is enabled only when the import view has a selected entry whose status is one of the duplicate
 * kinds and at least one selected row, and then defers to the base class check. Execution gathers
 * the Fb2DocumentEntry objects behind the selected grid records, records usage with the analytics
 * monitor, and appends them on a BackgroundWorker, routing exceptions from the work to a dialog on
 * completion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using EQATEC.Analytics.Monitor;
using Fb2Library;
using Fb2Library.EventBroker;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Settings;
using Infragistics.Windows.DataPresenter;

/// <summary>
/// Creates new book ids for selected items and imports docs into collection.
/// </summary>
[ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_CreateNewItemsCommand", AfterCommand = "AddBookWithNewIdCommand", ResourceType = typeof(Fb2Library.Properties.Strings))]
[Export(typeof(ImportEntriesCommand))]
sealed class ImportEntriesCommand : CollectionEditCommandBase
{
	/// <summary>
	/// Set through the imported property; OnExecute uses it once entries have been gathered.
	/// </summary>
	IAnalyticsMonitor analyticsMonitor;

	[Import(typeof(IAnalyticsMonitor))]
	public IAnalyticsMonitor AnalyticsMonitor
	{
		set { analyticsMonitor = value; }
	}

	protected override bool OnCanExecute(object parameter)
	{
		var importViewModel = parameter as IImportView;
		if (importViewModel != null)
		{
			var selectedDocEntry = importViewModel.SelectedDocumentEntry;
			if (selectedDocEntry != null && importViewModel.SelectedItems.Count > 0)
			{
				// The status is read from the focused entry only, not from each selected row.
				switch (selectedDocEntry.Status)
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
		IImportView importView = parameter as IImportView;
		if (importView != null)
		{
			SelectedRecordCollection selectedItems = importView.SelectedItems;
			if (selectedItems != null)
			{
				// Records that are not data rows, or whose item is not an Fb2DocumentEntry, are
				// skipped; if none remain, nothing is tracked or started.
				LinkedList<Fb2DocumentEntry> selectedItemsIndexes = new LinkedList<Fb2DocumentEntry>();
				foreach (Record selectedRecord in selectedItems)
				{
					Infragistics.Windows.DataPresenter.DataRecord dataRecord = selectedRecord as Infragistics.Windows.DataPresenter.DataRecord;
					if (dataRecord != null)
					{
						Fb2DocumentEntry docEntry = dataRecord.DataItem as Fb2DocumentEntry;
						if (docEntry != null)
						{
							selectedItemsIndexes.AddLast(docEntry);
						}
					}
				}

				if (selectedItemsIndexes.Count > 0)
				{
					analyticsMonitor.TrackFeature("CreateNewItems");
					analyticsMonitor.TrackFeatureValue("CreateNewItems-Total", selectedItemsIndexes.Count);

					var formatConverterWorker = new System.ComponentModel.BackgroundWorker();
					formatConverterWorker.DoWork += delegate(object sender, System.ComponentModel.DoWorkEventArgs e)
					{
						// With no schema version the result stays null, so completion shows
						// nothing.
						SchemaVersion schemaVersion = importView.ViewModel.SchemaVersion;
						if (schemaVersion != null)
						{
							if (schemaVersion.Major > 1)
							{
								e.Result = importView.AppendNewBookItems(selectedItemsIndexes);
							}
							else
							{
								// The exception is returned as the result instead of thrown, and
								// the completion handler shows it the same way as a thrown one.
								e.Result = new NotSupportedException(LocalizationService.GetString("ImportView_V1NotSupported"));
							}
						}
					};
					var completionHandler = new CompletionHandler();
					formatConverterWorker.RunWorkerCompleted += delegate(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
					{
						// Only exception results raise a dialog; any other non-null result is
						// ignored. An exception thrown inside DoWork arrives in e.Error and is
						// shown the same way.
						if (e.Error != null)
						{
							completionHandler.ShowExceptionDialog(e.Error);
						}
						else if (e.Result != null)
						{
							var exception = e.Result as Exception;
							if (exception != null)
							{
								completionHandler.ShowExceptionDialog(exception);
							}
						}
					};
					formatConverterWorker.RunWorkerAsync();
				}
			}
		}
	}
}
