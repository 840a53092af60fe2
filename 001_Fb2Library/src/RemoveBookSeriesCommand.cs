/*
 * Context-menu command on the series list that deletes a series after a confirmation dialog. Its
 * services arrive through MEF property imports after the parameterless constructor runs, so they
 * are usable only from OnCanExecute and OnExecute. OnExecute gathers the SequenceInfo items of the
 * selected grid records and asks whether to also remove the books and their files. It then runs
 * the database deletion on a BackgroundWorker while a progress task from IProgressMonitor tracks
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Dialogs;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using EQATEC.Analytics.Monitor;
using Fb2Library.Entities;
using Fb2Library.EventBroker;

[ExportCommand("SerieList.ContextMenu", ResourceType = typeof(Strings), LabelTitle = "BooksBySeries_RemoveBookSerieCommand", AfterCommand = "AddEmptyBookCommand", BeginGroup = true, SmallImageSource = "/Images/cross.png")]
internal sealed class RemoveBookSeriesCommand : LibraryCommand
{
	#region Properties

	[Import(typeof(IDatabaseInfoProvider))]
	protected IDatabaseInfoProvider DatabaseInfoProvider { set; private get; }

	[Import]
	protected IUserInfoProvider UserInfoProvider { set; private get; }

	[Import(typeof(Fb2Library.Providers.IServiceProvider))]
	protected Fb2Library.Providers.IServiceProvider Provider { set; private get; }

	[Import(typeof(IAnalyticsMonitor))]
	protected IAnalyticsMonitor AnalyticsMonitor { set; private get; }

	[Import("MainWindow", typeof(Window))]
	protected Window MainWindow { set; private get; }

	[Import(typeof(IConnectionProvider))]
	protected IConnectionProvider ConnectionProvider { set; private get; }

	[Import(typeof(IEventAggregator))]
	protected IEventAggregator EventAggregator { set; private get; }

	[Import(typeof(IProgressMonitor))]
	protected IProgressMonitor ProgressMonitor { set; private get; }

	#endregion
	#region Methods-Command

	/// <summary>
	/// Requires a writable database and an authorized owner. Only the first DataRecord of the
	/// selection is checked for a SequenceInfo item.
	/// </summary>
	protected override bool OnCanExecute(object queryParams)
	{
		if (this.DatabaseInfoProvider.IsReadOnly)
			return false;
		if (!this.UserInfoProvider.IsAuthorized)
			return false;
		if (!this.UserInfoProvider.IsOwner)
			return false;
		Infragistics.Windows.DataPresenter.SelectedRecordCollection entities = queryParams as Infragistics.Windows.DataPresenter.SelectedRecordCollection;
		if (entities != null)
		{
			Infragistics.Windows.DataPresenter.DataRecord record = entities.OfType<Infragistics.Windows.DataPresenter.DataRecord>().FirstOrDefault();
			if (record != null)
			{
				SequenceInfo info = record.DataItem as SequenceInfo;
				if (info != null)
					return true;
			}
		}
		return false;
	}

	protected override void OnExecute(object queryParams)
	{
		IStorageService storageService = this.Provider.Storage;
		if (storageService == null)
			return;
		// Stays null when the parameter is not a selected-record collection; records that are not
		// DataRecords or carry another item type are skipped.
		ICollection<SequenceInfo> datas = null;
		{
			Infragistics.Windows.DataPresenter.SelectedRecordCollection entities = queryParams as Infragistics.Windows.DataPresenter.SelectedRecordCollection;
			if (entities != null)
			{
				datas = new List<SequenceInfo>();
				foreach (Infragistics.Windows.DataPresenter.Record record in entities)
				{
					Infragistics.Windows.DataPresenter.DataRecord dataRecord = record as Infragistics.Windows.DataPresenter.DataRecord;
					if (dataRecord != null)
					{
						SequenceInfo entityInfo = dataRecord.DataItem as SequenceInfo;
						if (entityInfo != null)
							datas.Add(entityInfo);
					}
				}
			}
		}
		if (datas != null && datas.Count() > 0)
		{
			// The feature is tracked before the dialog appears, so a cancelled dialog is counted
			// too.
			this.AnalyticsMonitor.TrackFeature("BookListControl.Commands.RemoveBatchFromSeriesCommand");
			{
				StackPanel mainStackPanel = new StackPanel();
				mainStackPanel.Orientation = Orientation.Vertical;
				mainStackPanel.Children.Add(new TextBlock(new Run(Strings.RemoveBookSerieCommand_RemoveBookSerieConfirmation)) { TextWrapping = TextWrapping.Wrap });
				StackPanel childStackPanel = new StackPanel();
				childStackPanel.Orientation = Orientation.Vertical;
				// 0x14 puts a 20-unit gap above the checkbox group.
				childStackPanel.Margin = new Thickness(0.0d, 0x14, 0.0d, 0.0d);
				var cbRemoveBooks = new CheckBox() { Margin = new Thickness(0.0d, 2.0d, 0.0d, 2.0d), Content = new TextBlock(new Run(Strings.RemoveBookSerieCommand_RemoveAllBooksCheckBox)) { TextWrapping = TextWrapping.Wrap } };
				childStackPanel.Children.Add(cbRemoveBooks);
				var cbRemoveFiles = new CheckBox() { Margin = new Thickness(0.0d, 2.0d, 0.0d, 2.0d), Content = new TextBlock(new Run(Strings.RemoveBookCommand_RemoveFilesCheckbox)) { TextWrapping = TextWrapping.Wrap } };
				// The files checkbox is enabled only while "remove all books" is checked, and it
				// is added to the dialog only for external storage.
				cbRemoveFiles.SetBinding(CheckBox.IsEnabledProperty, new System.Windows.Data.Binding("IsChecked") { Source = cbRemoveBooks });
				if (storageService.IsExternal) childStackPanel.Children.Add(cbRemoveFiles);
				mainStackPanel.Children.Add(childStackPanel);
				TaskDialog td = new TaskDialog() { Title = AssemblyInfo.DalvenorProductName, Header = Strings.RemoveBookSerieCommand_DeleteBookSerieHeader, Content = mainStackPanel, Owner = this.MainWindow, MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Warning), MaxWidth = 450 };
				td.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Yes, Strings.RemoveBookSerieCommand_DeleteButtonHeader, null));
				td.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel, true));
				td.Show();
				// Any result other than Yes, including Cancel, leaves the data unchanged.
				if (td.Result.StandardButton == TaskDialogButtons.Yes)
				{
					{
						// Only the first collected sequence is deleted. The checkbox states are
						// copied into locals here, on the UI thread, before the worker starts.
						var sequenceInfo = datas.First();
						bool reallyDeleteFiles = cbRemoveFiles.IsChecked ?? false;
						bool removeAllBooks = cbRemoveBooks.IsChecked ?? false;
						var bgw = new System.ComponentModel.BackgroundWorker();
						bgw.WorkerReportsProgress = true;
						bgw.WorkerSupportsCancellation = true;
						const int Progress = 99;
						// With removeAllBooks the task gets a total of 100 (Progress + 1);
						// otherwise -1 is passed in place of a total.
						var iTask = this.ProgressMonitor.BeginTask(Strings.RemoveBookSerieCommand_TaskName, removeAllBooks ? Progress + 1 : -1, true);
						bgw.DoWork += (sender, e) =>
						{
							// Both branches limit the deletion to series whose books belong to the
							// current user. One passes a predicate expression; the other passes a
							// filter object holding the same user id.
							if (removeAllBooks)
							{
								bgw.ReportProgress(1);
								storageService.DeleteSeriesInDb(sequenceInfo.ConstructFilterExpression(_ => _.BookScript.Book.UserId == this.UserInfoProvider.CurrentUserId));
								// After the delete, this loop advances the task from 0 to 98 with
								// a 5 ms pause each time, about half a second in all.
								for (int i = 0; i < Progress; i++)
								{
									iTask.Report(i);
									System.Threading.Thread.Sleep(5);
								}
							}
							else
								storageService.DeleteSeriesInDb(sequenceInfo.ConstructFilterExpression(context: new SequenceInfoFilter() { BookScript = new BookScriptInfoFilter() { Book = new BookInfoFilter() { UserId = this.UserInfoProvider.CurrentUserId } } }));
							// Both branches end by reporting 99, which the ProgressChanged handler
							// forwards to the task.
							bgw.ReportProgress(Progress);
						};
						bgw.ProgressChanged += (_, e) => { iTask.Report(e.ProgressPercentage); if (e.ProgressPercentage == (removeAllBooks ? 100 : 101)) { iTask.Dispose(); } };
						// RunWorkerCompleted fires whether DoWork finished or threw, so the
						// progress task is disposed on both paths.
						bgw.RunWorkerCompleted += (_, e) => { iTask.Dispose(); };
						bgw.RunWorkerAsync();
					};
				}
			};
		}
	}

	#endregion
	#region Constructors

	/// <summary>
	/// Parameterless so MEF can create the command; the imported properties are filled in
	/// afterwards.
	/// </summary>
	public RemoveBookSeriesCommand() { }

	#endregion
}
