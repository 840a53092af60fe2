/*
 * Edits an existing book collection, either a smart one defined by a filter or a manual one that
 * only has a name. The run picks the dialog by the folder's runtime type and shows it owned by the
 * main window. Only on OK does it write the new values to the collection's database row, matched
 * by its id, and then copy them into the folder view model. Without a schema that has the
 * collection table, the command stays disabled.
 */
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using Fb2Library;
using Fb2Library.Dialogs;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Providers;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

[Export(typeof(EditCollectionCommand2))]
internal sealed class EditCollectionCommand2 : CollectionCommandBase
{
	private readonly IDatabaseInfoProvider databaseInfoProvider;
	private readonly IConnectionProvider connectionProvider;
	private readonly IEventAggregator eventAggregator;
	private readonly Window mainWindow;
	[ImportingConstructor]
	public EditCollectionCommand2(IDatabaseInfoProvider databaseInfoProvider, IConnectionProvider connectionProvider, IEventAggregator eventAggregator, [Import("MainWindow")] Window mainWindow) : base(StringTable.ejy(2004201574), databaseInfoProvider)
	{
		this.databaseInfoProvider = databaseInfoProvider;
		this.connectionProvider = connectionProvider;
		this.eventAggregator = eventAggregator;
		this.mainWindow = mainWindow;
	}

	private void EditSmartCollection(FilteredBookCollectionViewModel folder)
	{
		// The filter is stored as text: it is parsed into a criteria tree for the dialog and
		// turned back into text on OK.
		SmartCollectionDialog dialog = new SmartCollectionDialog();
		FilterControlAdapter criteria = new FilterControlAdapter();
		dialog.Title = StringTable.ejy(2004158489);
		dialog.Owner = mainWindow;
		dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
		dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
		criteria.Name = folder.Title;
		criteria.Limit = folder.Limit;
		criteria.MaxCount = folder.MaxCount;
		// An empty filter is not parsed, and the adapter keeps its default criteria (an empty And group).
		if (!string.IsNullOrEmpty(folder.Filter))
		{
			criteria.FilterCriteria = CriteriaOperator.Parse(folder.Filter);
		}
		// The adapter announces its limit, count and filter tree under hidden names, so the dialog's
		// view is given it once it holds the collection's settings.
		dialog.DataContext = criteria;
		dialog.Show();
		// Cancel, or closing without OK, leaves both the database and the folder untouched.
		if (dialog.Result.StandardButton == TaskDialogButtons.OK)
		{
			// The text is built once so the database and the view model get the same string.
			string filter = CriteriaToBasicStyleParameterlessProcessor.ToString(criteria.FilterCriteria);
			// The row is updated before the view model, so a failing update throws before the
			// folder shows values that were never saved.
			using (DbManager db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
			{
				db.GetTable<BookCollectionTable>()
					.Where(t => t.CollectionId == folder.CollectionId)
					.Set(t => t.Name, () => criteria.Name)
					.Set(t => t.Filter, () => filter)
					.Set(t => t.Limit, () => criteria.Limit)
					.Set(t => t.MaxCount, () => criteria.MaxCount)
					.Update();
			}
			folder.Title = criteria.Name;
			folder.Filter = filter;
			folder.Limit = criteria.Limit;
			folder.MaxCount = criteria.MaxCount;
		}
	}

	private void EditManualCollection(BookCollectionFolderViewModel folder)
	{
		ManualCollectionDialog dialog = new ManualCollectionDialog();
		FilterHostBase manualViewModel = new FilterHostBase();
		dialog.DataContext = manualViewModel;
		dialog.Title = StringTable.ejy(2004158489);
		dialog.Owner = mainWindow;
		dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
		dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
		manualViewModel.Name = folder.Title;
		dialog.Show();
		if (dialog.Result.StandardButton == TaskDialogButtons.OK)
		{
			// Only the name is saved, and unlike the smart branch, a BookCollectionChangedEvent is
			// published afterwards.
			using (DbManager db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
			{
				db.GetTable<BookCollectionTable>()
					.Where(t => t.CollectionId == folder.CollectionId)
					.Set(t => t.Name, () => manualViewModel.Name)
					.Update();
			}
			folder.Title = manualViewModel.Name;
			eventAggregator.GetEvent<BookCollectionChangedEvent>().Publish(new BookCollectionChangedEventArgs());
		}
	}

	protected override void OnExecute(object parameter)
	{
		BookCollectionFolderViewModel folder = parameter as BookCollectionFolderViewModel;
		if (folder == null)
		{
			return;
		}
		// The smart type is a kind of collection folder, so it is tested first; any other folder
		// is treated as manual.
		FilteredBookCollectionViewModel smartFolder = folder as FilteredBookCollectionViewModel;
		if (smartFolder != null)
		{
			EditSmartCollection(smartFolder);
			return;
		}
		EditManualCollection(folder);
	}

	protected override bool OnCanExecute(object parameter)
	{
		SchemaVersion schemaVersion = databaseInfoProvider.SchemaVersion;
		// A null schema version, or any parameter that is not a collection folder, disables the
		// command.
		return schemaVersion != null && (schemaVersion.HasCollectionTable && parameter is BookCollectionFolderViewModel);
	}
}
