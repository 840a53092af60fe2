/*
 * Shows one import's found files and its process log, with the source and library versions of the
 * active log entry side by side. MainWindow sets ViewModel, which binds both grids to the runner's
 * collections and clears the book panes. The constructor wires the page's own commands through
 * CommandBindings. Scanning, importing and deleting source files run on BackgroundWorkers whose
 * completion handlers touch the UI afterwards. Context-menu commands imported through MEF get the
 * page as parameter and target, and read its state through IImportView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fb2Library.Commands;
using Fb2Library.Dialogs;
using Fb2Library.Import;
using Fb2Library.Services;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Microsoft.Win32;

namespace Fb2Library
{
	/// <summary>
	/// The page of one import: the files found in its source (the checked ones are imported) and the process log of
	/// what became of each book, with the source book and the library book of the log's active entry side by side.
	/// MainWindow hands it the import's runner once it has navigated here; the log's context-menu commands get the
	/// page as their IImportView.
	/// </summary>
	[Export(typeof(Page)), PageMetadata(SourcePath, MaxOccurs = 1, IsClosable = true)]
	public partial class ImportView : Page, IImportView
	{
		public const string SourcePath = "/ImportView.xaml";

		/// <summary>
		/// Null until MainWindow sets it. The CanExecute handlers test for null, so the commands
		/// stay disabled until then; the click and execute handlers assume it is set.
		/// </summary>
		private ImportRunner viewModel;
		/// <summary>
		/// Compared by reference in LoadBookInfo's completion, so a result for an entry that is no
		/// longer active is dropped.
		/// </summary>
		private Fb2DocumentEntry selectedDocumentEntry;
		/// <summary>
		/// This field and the next are filled asynchronously, one per worker, and reset to null
		/// whenever the selection changes.
		/// </summary>
		private BriefBookInfo sourceBookInfo;
		private BriefBookInfo libraryBookInfo;
		/// <summary>
		/// This field and the next are only stored for the commands that use IImportView; the page
		/// itself never reads them.
		/// </summary>
		private ProcessingState bookProcessingState;
		private int currentItemProgress;

		public ImportView()
		{
			InitializeComponent();
			importButton.Content = Properties.Strings.ImportDialog_ImportButtonText;
			// Every CanExecute handler sets Handled. The selection commands need selected log
			// rows, the log-wide ones a non-empty Documents, and the file-list ones a non-empty
			// Entries.
			CommandBindings.Add(new CommandBinding(ImportViewCommands.RemoveFromListCommand, OnRemoveFromList, OnProcessLogSelectionCanExecute));
			CommandBindings.Add(new CommandBinding(ImportViewCommands.DeleteSourceFileCommand, OnDeleteSourceFile, OnProcessLogSelectionCanExecute));
			CommandBindings.Add(new CommandBinding(ImportViewCommands.SaveProcessLogCommand, OnSaveProcessLog, OnProcessLogCanExecute));
			CommandBindings.Add(new CommandBinding(ImportViewCommands.ClearProcessLogCommand, OnClearProcessLog, OnProcessLogCanExecute));
			CommandBindings.Add(new CommandBinding(ImportViewCommands.SelectAllCommand, (s, e) => CheckEntries(true), OnFileListCanExecute));
			CommandBindings.Add(new CommandBinding(ImportViewCommands.UnselectAllCommand, (s, e) => CheckEntries(false), OnFileListCanExecute));
			CommandBindings.Add(new CommandBinding(ImportViewCommands.RemoveFromFileListCommand, OnRemoveFromFileList, OnFileListSelectionCanExecute));
			CommandBindings.Add(new CommandBinding(ImportViewCommands.RemoveProcessedItemsCommand, OnRemoveProcessedItems, OnFileListCanExecute));
			CommandBindings.Add(new CommandBinding(ImportViewCommands.ClearFileListCommand, OnClearFileList, OnFileListCanExecute));
		}

		/// <summary>
		/// RunTask calls BeginTask on this, and the ViewModel setter can call RunTask. The import
		/// must therefore be satisfied before ViewModel is set on a runner with no entries.
		/// </summary>
		[Import(typeof(IProgressMonitor))]
		protected IProgressMonitor ProgressMonitor { set; private get; }

		[Import(typeof(IVariableManager))]
		protected IVariableManager VariableManager { set; private get; }

		[ImportMany("ProcessLog.ContextMenu", typeof(ICommand), AllowRecomposition = true)]
		protected IEnumerable<Lazy<ICommand, ICommandMetadataView>> ProcessLogCommands
		{
			// Each recomposition builds a whole new menu from the current set and replaces the old
			// one.
			set { processLog.ContextMenu = CreateContextMenu(value); }
		}

		[ImportMany("SelectedFiles.ContextMenu", typeof(ICommand), AllowRecomposition = true)]
		protected IEnumerable<Lazy<ICommand, ICommandMetadataView>> SelectedFilesCommands
		{
			set { fileList.ContextMenu = CreateContextMenu(value); }
		}

		/// <summary>
		/// The import shown. A fresh import has its files still to be found, so they are looked for at once; a
		/// reopened log brings its entries along.
		/// </summary>
		internal ImportRunner ViewModel
		{
			get { return viewModel; }
			set
			{
				viewModel = value;
				// Clears the panes so they show no book of the previous runner. A pending load
				// then finds a different selected entry and is dropped.
				SetSelectedDocumentEntry(null);
				fileList.DataSource = value.Entries;
				processLog.DataSource = value.Documents;
				if (value.Entries.Count == 0)
				{
					// Total work is 0 because the number of files is not known before the scan,
					// and nothing runs after it.
					RunTask(Properties.Strings.ImportView_CollectFileEntriesTaskName, 0, value.Scan, null);
				}
			}
		}

		#region IImportView Members

		public SelectedRecordCollection SelectedItems
		{
			get { return processLog.SelectedItems.Records; }
		}

		public Fb2DocumentEntry SelectedDocumentEntry
		{
			get { return selectedDocumentEntry; }
		}

		public BriefBookInfo SourceBookInfo
		{
			get { return sourceBookInfo; }
		}

		public BriefBookInfo LibraryBookInfo
		{
			get { return libraryBookInfo; }
		}

		/// <summary>
		/// Explicit, so it is reachable only through IImportView.
		/// </summary>
		ProcessingState IImportView.BookProcessingState
		{
			get { return bookProcessingState; }
			set { bookProcessingState = value; }
		}

		public int CurrentItemProgress
		{
			get { return currentItemProgress; }
			set { currentItemProgress = value; }
		}

		ImportRunner IImportView.ViewModel
		{
			get { return viewModel; }
		}

		/// <summary>
		/// Runs on the caller's worker; a failure is given back for the caller to show.
		/// </summary>
		object IImportView.AppendNewBookItems(IEnumerable<Fb2DocumentEntry> entries)
		{
			try
			{
				// A NullTaskToken means this run gets no progress task of its own. Exceptions are
				// returned instead of thrown so the caller decides how to show them.
				viewModel.CreateNewItems(entries, new NullTaskToken());
			}
			catch (Exception e)
			{
				return e;
			}
			return null;
		}

		#endregion

		private void OnImportClick(object sender, RoutedEventArgs e)
		{
			// Captured in a local so the completion saves the log of the runner that ran, even if
			// ViewModel is replaced meanwhile.
			ImportRunner runner = viewModel;
			// Only checked entries still waiting count toward the progress total. For example, 10
			// entries with 6 checked, 2 of them already Added, give a total of 4.
			int count = runner.Entries.Count(x => x.IsChecked && x.Status == ImportStatus.ReadyToProcess);
			RunTask(Properties.Strings.ImportTaskName, count, runner.Process, () =>
				{
					// The log is kept after every run, done or cancelled, where the next import from the file system
					// takes it up again.
					if (runner.Source.AutoSaveImportLog)
					{
						runner.SaveLog(VariableManager.Substitute(Properties.ImportLog.Default.ImportLogPath, false));
					}
				});
		}

		/// <summary>
		/// The source book and the library book of the active entry are read off the UI thread, each shown against
		/// the other; a book that can't be read (its file gone, say) stays unshown.
		/// </summary>
		private void OnProcessLogActiveRecordChanged(object sender, RecordActivatedEventArgs e)
		{
			DataRecord record = e.Record as DataRecord;
			// Any record that is not a DataRecord, or holds no Fb2DocumentEntry, gives null and
			// leaves both panes empty.
			SetSelectedDocumentEntry(record != null ? record.DataItem as Fb2DocumentEntry : null);
			Fb2DocumentEntry document = selectedDocumentEntry;
			if (document != null)
			{
				ImportRunner runner = viewModel;
				// The two reads run on separate workers. Whichever finishes first shows its book
				// with a null complement; the second refreshes both controls with both books.
				LoadBookInfo(document, () => runner.Strategy.GetBriefInfo(runner.Source, document), book => sourceBookInfo = book);
				LoadBookInfo(document, () => runner.GetLibraryBookInfo(document), book => libraryBookInfo = book);
			}
		}

		private void LoadBookInfo(Fb2DocumentEntry document, Func<BriefBookInfo> read, Action<BriefBookInfo> store)
		{
			BackgroundWorker worker = new BackgroundWorker();
			// An exception from read lands in e.Error, and the completion then skips the store.
			worker.DoWork += (s, e) => e.Result = read();
			worker.RunWorkerCompleted += (s, e) =>
				{
					// Nothing is shown once another entry has become active.
					if (e.Error == null && document == selectedDocumentEntry)
					{
						store((BriefBookInfo)e.Result);
						// Both controls are set every time, so once both books have loaded each
						// control sees the other as its complement.
						sourceBookInfoControl.ComplementaryBook = libraryBookInfo;
						sourceBookInfoControl.SelectedBook = sourceBookInfo;
						libraryBookInfoControl.ComplementaryBook = sourceBookInfo;
						libraryBookInfoControl.SelectedBook = libraryBookInfo;
						// The book infos just changed, so command states that read them through
						// IImportView are re-evaluated.
						CommandManager.InvalidateRequerySuggested();
					}
				};
			worker.RunWorkerAsync();
		}

		private void SetSelectedDocumentEntry(Fb2DocumentEntry document)
		{
			selectedDocumentEntry = document;
			sourceBookInfo = null;
			libraryBookInfo = null;
			// Only SelectedBook is cleared; ComplementaryBook keeps its old value until the next
			// load completes.
			sourceBookInfoControl.SelectedBook = null;
			libraryBookInfoControl.SelectedBook = null;
		}

		#region Process log commands

		private void OnProcessLogCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = viewModel != null && viewModel.Documents.Count > 0;
			e.Handled = true;
		}

		private void OnProcessLogSelectionCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = viewModel != null && SelectedItems.Count > 0;
			e.Handled = true;
		}

		private void OnRemoveFromList(object sender, ExecutedRoutedEventArgs e)
		{
			viewModel.RemoveFromList(GetSelectedDocuments());
		}

		private void OnDeleteSourceFile(object sender, ExecutedRoutedEventArgs e)
		{
			List<Fb2DocumentEntry> documents = GetSelectedDocuments();
			// Picks the singular or plural wording of the confirmation.
			bool single = documents.Count == 1;
			if (!Confirm(single ? Properties.Strings.ImportView_DeleteSourceFileHeader : Properties.Strings.ImportView_DeleteSourceFilesHeader,
			             single ? Properties.Strings.ImportView_DeleteSourceFileConfirmation : Properties.Strings.ImportView_DeleteSourceFilesConfirmation))
			{
				return;
			}
			ImportRunner runner = viewModel;
			// Stopped when the worker completes, whether or not it failed.
			CompletionHandler completion = new CompletionHandler();
			BackgroundWorker worker = new BackgroundWorker();
			// documents is a list built on the UI thread before the worker starts, so later
			// selection changes do not affect it.
			worker.DoWork += (s, args) => runner.DeleteSourceFiles(documents);
			worker.RunWorkerCompleted += (s, args) =>
				{
					completion.Stop();
					if (args.Error != null)
					{
						// Only the fixed error texts are shown, not the exception itself.
						ShowError(Properties.Strings.ImportView_DeleteSourceFilesErrorHeader, Properties.Strings.ImportView_DeleteSourceFilesErrorContent);
					}
				};
			worker.RunWorkerAsync();
		}

		private void OnSaveProcessLog(object sender, ExecutedRoutedEventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Title = Properties.Strings.ImportView_SaveProcessLogDialogTitle;
			dialog.DefaultExt = ".xml";
			// ShowDialog returns a nullable bool; only true, a confirmed file name, saves.
			if (dialog.ShowDialog(Window.GetWindow(this)) == true)
			{
				viewModel.SaveLog(dialog.FileName);
			}
		}

		private void OnClearProcessLog(object sender, ExecutedRoutedEventArgs e)
		{
			if (Confirm(Properties.Strings.ImportView_ClearProcessLogConfirmationHeader, Properties.Strings.ImportView_ClearProcessLogConfirmationContent))
			{
				// The selection is cleared before the log so the panes do not keep showing a
				// removed entry.
				SetSelectedDocumentEntry(null);
				viewModel.ClearLog();
			}
		}

		private List<Fb2DocumentEntry> GetSelectedDocuments()
		{
			// Rows that are not DataRecords, or do not hold an Fb2DocumentEntry, are skipped. The
			// result is a snapshot list.
			return SelectedItems.OfType<DataRecord>().Select(x => x.DataItem).OfType<Fb2DocumentEntry>().ToList();
		}

		#endregion

		#region File list commands

		private void OnFileListCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = viewModel != null && viewModel.Entries.Count > 0;
			e.Handled = true;
		}

		private void OnFileListSelectionCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = viewModel != null && fileList.SelectedItems.Records.Count > 0;
			e.Handled = true;
		}

		private void CheckEntries(bool isChecked)
		{
			foreach (ImportEntry entry in viewModel.Entries)
			{
				// Every entry is changed, whatever its status.
				entry.IsChecked = isChecked;
			}
		}

		private void OnRemoveFromFileList(object sender, ExecutedRoutedEventArgs e)
		{
			RemoveEntries(fileList.SelectedItems.Records.OfType<DataRecord>().Select(x => x.DataItem).OfType<ImportEntry>());
		}

		private void OnRemoveProcessedItems(object sender, ExecutedRoutedEventArgs e)
		{
			if (Confirm(Properties.Strings.ImportView_RemoveProcessedItemsConfirmationHeader, Properties.Strings.ImportView_RemoveProcessedItemsConfirmationContent))
			{
				// Processed means any status other than ReadyToProcess, failures and duplicates
				// included.
				RemoveEntries(viewModel.Entries.Where(x => x.Status != ImportStatus.ReadyToProcess));
			}
		}

		private void OnClearFileList(object sender, ExecutedRoutedEventArgs e)
		{
			if (Confirm(Properties.Strings.ImportView_ClearFileListConfirmationHeader, Properties.Strings.ImportView_ClearFileListConfirmationContent))
			{
				viewModel.Entries.Clear();
				// The log saved after each run goes with the list, so the next import from the file system asks for
				// a folder again.
				if (viewModel.Source.AutoSaveImportLog)
				{
					// Same path substitution as the auto-save in OnImportClick. File.Delete does
					// not throw when the file is already gone.
					File.Delete(VariableManager.Substitute(Properties.ImportLog.Default.ImportLogPath, false));
				}
			}
		}

		private void RemoveEntries(IEnumerable<ImportEntry> entries)
		{
			// Copied first because callers may pass a query over viewModel.Entries itself, which
			// could not be enumerated while it is being modified.
			foreach (ImportEntry entry in entries.ToList())
			{
				viewModel.Entries.Remove(entry);
			}
		}

		#endregion

		/// <summary>
		/// Runs a step of the import off the UI thread under a progress task of its own; a failure is shown when it
		/// ends.
		/// </summary>
		private void RunTask(string name, int totalWork, Action<ITaskToken> work, Action completed)
		{
			// The token is disposed in the completion handler, whatever the outcome.
			ITaskToken token = ProgressMonitor.BeginTask(name, totalWork, true);
			CompletionHandler completion = new CompletionHandler();
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += (s, e) => work(token);
			worker.RunWorkerCompleted += (s, e) =>
				{
					token.Dispose();
					// On failure the exception dialog takes the place of Stop. completed still
					// runs, so an auto-saving import keeps its log after a failed run too.
					if (e.Error != null)
					{
						completion.ShowExceptionDialog(e.Error);
					}
					else
					{
						completion.Stop();
					}
					if (completed != null)
					{
						completed();
					}
					// The step may have changed the entries or the log, so the CanExecute handlers
					// are asked again.
					CommandManager.InvalidateRequerySuggested();
				};
			worker.RunWorkerAsync();
		}

		private bool Confirm(string header, string content)
		{
			TaskDialog dialog = new TaskDialog();
			dialog.Title = ApplicationInfo.Instance.Title;
			dialog.Header = header;
			dialog.Content = content;
			dialog.Owner = Window.GetWindow(this);
			dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Question);
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes));
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.No, true));
			dialog.Show();
			// Any close other than Yes counts as declining.
			return dialog.Result.StandardButton == TaskDialogButtons.Yes;
		}

		private void ShowError(string header, string content)
		{
			TaskDialog dialog = new TaskDialog();
			dialog.Title = ApplicationInfo.Instance.Title;
			dialog.Header = header;
			dialog.Content = content;
			dialog.Owner = Window.GetWindow(this);
			dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error);
			dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Close));
			dialog.Show();
		}

		/// <summary>
		/// Each command gets this page as its parameter and target (the routed ones are served by the page's
		/// bindings), in the order their AfterCommand names give; a command that offers further commands becomes a
		/// submenu.
		/// </summary>
		private ContextMenu CreateContextMenu(IEnumerable<Lazy<ICommand, ICommandMetadataView>> commands)
		{
			ContextMenu menu = new ContextMenu();
			AddContextMenuItems(menu.Items, commands);
			return menu;
		}

		private void AddContextMenuItems(ItemCollection items, IEnumerable<Lazy<ICommand, ICommandMetadataView>> commands)
		{
			foreach (Lazy<ICommand, ICommandMetadataView> lazyCommand in CommandCollectionHelper.Sort(commands))
			{
				MenuItem menuItem = new MenuItem();
				menuItem.Header = MetadataExtensions.FirstValue<string>(lazyCommand.Metadata.LabelTitle);
				menuItem.Command = lazyCommand.Value;
				menuItem.CommandParameter = this;
				menuItem.CommandTarget = this;
				// No separator goes before the first item of a menu or submenu, so BeginGroup on a
				// first item has no effect.
				if (MetadataExtensions.FirstValue<bool>(lazyCommand.Metadata.BeginGroup) && items.Count > 0)
				{
					items.Add(new Separator());
				}
				items.Add(menuItem);
				ICommandProvider commandProvider = lazyCommand.Value as ICommandProvider;
				if (commandProvider != null)
				{
					// Recursive. Submenu items get the same parameter and target, and may nest
					// deeper.
					AddContextMenuItems(menuItem.Items, commandProvider.Commands);
				}
			}
		}
	}
}
