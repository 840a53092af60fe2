/*
 * Adds a context-menu command to the import process log that moves the source files of the
 * selected import tasks on a background worker. Both OnCanExecute and OnExecute read the view's
 * selected grid records and keep only those whose data item is an ImportTask. Injected services
 * supply the work mode, analytics tracking and a progress task. Each file goes through the base
 * class's RelocateImportedFile, and progress returns to the view as a count of finished files.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Linq;
using EQATEC.Analytics.Monitor;
using Fb2Library;
using Fb2Library.CodeServices;
using Fb2Library.Data;
using Fb2Library.Import;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;
using Infragistics.Windows.DataPresenter;

[ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_MoveSourceBookCommand", AfterCommand = "CreateBookMetadataCommand", ResourceType = typeof(Strings))]
internal sealed partial class MoveSourceBookCommand : FileRelocationCommandBase {
	/// <summary>
	/// Set through the setter-only import properties below, not by the constructor, so they stay
	/// null until composition fills them.
	/// </summary>
	private IAnalyticsMonitor analyticsMonitor;
	private IProgressMonitor progressMonitor;
	private IDatabaseInfoProvider databaseInfoProvider;

	[ImportingConstructor]
	public MoveSourceBookCommand(IFileSystemManager fileSystemManager, IFoldersManager foldersManager)
		: base(fileSystemManager, foldersManager, "MoveSourceBookCommand", typeof(MoveSourceBookCommand)) {
	}

	[Import(typeof(IAnalyticsMonitor))]
	protected IAnalyticsMonitor AnalyticsMonitor {
		set { analyticsMonitor = value; }
	}

	[Import(typeof(IProgressMonitor))]
	protected IProgressMonitor ProgressMonitor {
		set { progressMonitor = value; }
	}

	[Import(typeof(IDatabaseInfoProvider))]
	protected IDatabaseInfoProvider DatabaseInfoProvider {
		set { databaseInfoProvider = value; }
	}

	protected override bool OnCanExecute(object parameter) {
		var view = parameter as IImportView;
		if (view != null) {
			// Moving is refused in Delete work mode, whatever is selected.
			if (databaseInfoProvider.WorkMode == EntityDataMode.Delete) {
				return false;
			}

			// A selection holding no ImportTask rows leaves the command disabled.
			var bookList = view.SelectedItems.OfType<DataRecord>().Select(p => p.DataItem).OfType<ImportTask>();
			if (bookList.Any()) {
				return true;
			}
		}

		return false;
	}

	protected override void OnExecute(object parameter) {
		var view = parameter as IImportView;
		if (view == null) {
			return;
		}

		var bookList = view.SelectedItems.OfType<DataRecord>().Select(p => p.DataItem).OfType<ImportTask>();
		// The count both skips an empty selection and gives the progress task its total.
		var canMove = bookList.Count();
		if (canMove > 0) {
			analyticsMonitor.TrackFeature(AnalyticsAction.MoveSourceBook);

			var backgroundWorker = new BackgroundWorker {WorkerReportsProgress = true, WorkerSupportsCancellation = true};
			backgroundWorker.DoWork += (s, e) => MoveSelectedBooks(view, backgroundWorker, e);
			ITaskToken taskToken = progressMonitor.BeginTask(Strings.Import_MoveSourceBook_Processing, canMove, cancelable: true);
			// UserState carries the finished-file count, not the percentage: after 3 of 8 files
			// the view shows 3.
			backgroundWorker.ProgressChanged += (s, e) => view.CurrentItemProgress = (int)e.UserState;
			// Resets the view and disposes the token after completion, cancellation or an error,
			// so the progress task always ends.
			backgroundWorker.RunWorkerCompleted += (s, e) => {
			                                       	view.BookProcessingState = ProcessingState.Default;
			                                       	view.CurrentItemProgress = 0;
			                                       	taskToken.Dispose();
			                                       };
			backgroundWorker.RunWorkerAsync();
		}
	}

	/// <summary>
	/// Moves the source file of each selected import task to the folder its status names, reporting
	/// the number of files done as the progress's UserState.
	/// </summary>
	private void MoveSelectedBooks(IImportView view, BackgroundWorker worker, DoWorkEventArgs e) {
		// Copied to a list so the count and indexing stay fixed while the loop runs.
		List<ImportTask> tasks = view.SelectedItems.OfType<DataRecord>().Select(p => p.DataItem).OfType<ImportTask>().ToList();
		for (int i = 0; i < tasks.Count; i++) {
			// Checked before each file, so files already moved stay moved when the user cancels.
			if (worker.CancellationPending) {
				e.Cancel = true;
				return;
			}
			RelocateImportedFile(tasks[i]);
			// Integer division: the second of 3 files reports 66 percent.
			worker.ReportProgress((i + 1) * 100 / tasks.Count, i + 1);
		}
	}
}
