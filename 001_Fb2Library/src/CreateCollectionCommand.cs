/*
 * Creates a book collection folder, a plain collection or a smart collection under the folder
 * passed as the command parameter. OnExecute shows a dialog. On OK it inserts a row through
 * InsertCollection, builds a matching folder view model, adds it to the parent's children and
 * publishes BookCollectionAddedEvent. The constructor fixes the kind for each instance: the
 * exported command makes user collections, while the two sealed subclasses pass ConstCollection or
 * SmartCollection.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Fb2Library;
using Fb2Library.Dialogs;
using BLToolkit.Data;
using DevExpress.Data.Filtering.Helpers;
using Fb2Library.Events;
using Fb2Library.Providers;
using Fb2Library.EventBroker;

[Export(typeof(CreateCollectionCommand))]
internal class CreateCollectionCommand : CollectionCommandBase
{
    private readonly IConnectionProvider _connectionProvider;
    private readonly IEventAggregator _eventAggregator;
    private readonly Window _ownerWindow;
    /// <summary>
    /// Chooses the dialog, the stored row type and the view model class that OnExecute builds.
    /// </summary>
    private readonly CollectionType _collectionType;

    /// <summary>
    /// MEF builds this export with the default kind, CollectionType.UserCollection.
    /// </summary>
    [ImportingConstructor]
    public CreateCollectionCommand(IDatabaseInfoProvider databaseInfoProvider, IConnectionProvider connectionProvider, IEventAggregator eventAggregator, [Import("MainWindow")] Window ownerWindow)
        : this(databaseInfoProvider, connectionProvider, eventAggregator, ownerWindow, CollectionType.UserCollection)
    {
    }

    /// <summary>
    /// The command that adds a collection folder, a collection or a smart collection.
    /// </summary>
    protected CreateCollectionCommand(IDatabaseInfoProvider databaseInfoProvider, IConnectionProvider connectionProvider, IEventAggregator eventAggregator, Window ownerWindow, CollectionType collectionType)
        : base("AddBookCollectionCommand", databaseInfoProvider)
    {
        _connectionProvider = connectionProvider;
        _eventAggregator = eventAggregator;
        _ownerWindow = ownerWindow;
        _collectionType = collectionType;
    }

    protected override void OnExecute(object parameter)
    {
        var parent = parameter as AbstractFolderViewModel;
        // Any other parameter, null included, does nothing. A CollectionsFolderViewModel creates a
        // top-level collection with a null parentId, and a BookCollectionFolderViewModel nests it
        // under its CollectionId.
        if (parent is CollectionsFolderViewModel || parent is BookCollectionFolderViewModel)
        {
            int? parentId = null;

            if (parent is BookCollectionFolderViewModel)
            {
                parentId = ((BookCollectionFolderViewModel)parent).CollectionId;
            }
            
            // The smart collection's dialog holds its own FilterControlAdapter, drawn by the dialog's filter tree.
            TaskDialog dlg = _collectionType == CollectionType.SmartCollection ? (TaskDialog)new SmartCollectionDialog() : new ManualCollectionDialog { DataContext = new FilterHostBase() };
            // Both dialogs are read through the same FilterHostBase, which supplies the name that
            // was entered.
            var vm = (FilterHostBase)dlg.DataContext;
            dlg.Title = Fb2Library.Properties.Strings.NewBookCollection_Title;
            dlg.Owner = _ownerWindow;
            dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
            dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
            
            dlg.Show();

            // Any other result, such as Cancel, leaves the database and the tree unchanged.
            if (dlg.Result.StandardButton == TaskDialogButtons.OK)
            {
                //Если раньше коллекций не было - то сдвигаем попапку влево на уровень создаваемой
                var children = ((TopLayerFolder) parent).Children;
                if (children.Count == 0)
                {
                    parent.IsExpanded = false;
                }

                // The connection lasts through the insert, the view model creation and the event
                // publication, and is disposed afterwards.
                using (var db = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString))
                {
                    // The row's type is the command's: 0 a folder, 1 a collection, 2 a smart collection with its filter.
                    var type = new BookCollectionTable { Name = vm.Name, Type = (int)_collectionType };
                    var criteria = vm as FilterControlAdapter;
                    // Only a FilterControlAdapter context carries filter data; otherwise Filter,
                    // Limit and MaxCount are not assigned on the row.
                    if (criteria != null)
                    {
                        type.Filter = CriteriaToBasicStyleParameterlessProcessor.ToString(criteria.FilterCriteria);
                        type.Limit = criteria.Limit;
                        type.MaxCount = criteria.MaxCount;
                    }
                    // The id returned for the new row becomes the view model's id, which ties the
                    // tree node to the stored collection.
                    int id = InsertCollection(db, parentId, type);

                    // The slug goes into the view model's name, while Title keeps the text as it
                    // was typed.
                    string name = TextSanitizer.ToSlug(vm.Name);
                    // For example, CreateSmartCollectionCommand with a FilterControlAdapter
                    // context yields a FilteredBookCollectionViewModel carrying the stored filter
                    // string, Limit and MaxCount. The folder command always yields a plain
                    // BookCollectionFolderViewModel, and any other kind without filter data yields
                    // a BookCollectionViewModel.
                    BookCollectionFolderViewModel folder = _collectionType == CollectionType.ConstCollection
                        ? new BookCollectionFolderViewModel(_connectionProvider, name, id)
                        : criteria != null
                            ? new FilteredBookCollectionViewModel(_connectionProvider, type.Filter, name, id) { Limit = type.Limit, MaxCount = type.MaxCount }
                            : new BookCollectionViewModel(_connectionProvider, name, id);
                    folder.Title = vm.Name;

                    children.Add(folder);

                    //Требуется для сдвига …
                    parent.IsExpanded = true;

                    //Если полка создана - необходимо обновить основное дерево. Событие публикуем…
                    _eventAggregator.GetEvent<BookCollectionAddedEvent>().Publish(new BookCollectionAddedEventArgs());
                }
            }
        }
    }

}

/// <summary>
/// The library browser's new collection folder (LibraryBrowserCommands.NewCollectionFolderCommand).
/// </summary>
[Export(typeof(NewCollectionFolderCommandContract))]
internal sealed class CreateCollectionFolderCommand : CreateCollectionCommand, NewCollectionFolderCommandContract
{
    /// <summary>
    /// Exported under NewCollectionFolderCommandContract; it follows the same flow but creates a
    /// folder row and a folder view model.
    /// </summary>
    [ImportingConstructor]
    public CreateCollectionFolderCommand(IDatabaseInfoProvider databaseInfoProvider, IConnectionProvider connectionProvider, IEventAggregator eventAggregator, [Import("MainWindow")] Window ownerWindow)
        : base(databaseInfoProvider, connectionProvider, eventAggregator, ownerWindow, CollectionType.ConstCollection)
    {
    }
}

/// <summary>
/// The library browser's new smart collection (LibraryBrowserCommands.NewSmartCollectionCommand).
/// </summary>
[Export(typeof(NewSmartCollectionCommandContract))]
internal sealed class CreateSmartCollectionCommand : CreateCollectionCommand, NewSmartCollectionCommandContract
{
    /// <summary>
    /// Exported under NewSmartCollectionCommandContract; the SmartCollectionDialog supplies the
    /// filter settings that are stored with the row.
    /// </summary>
    [ImportingConstructor]
    public CreateSmartCollectionCommand(IDatabaseInfoProvider databaseInfoProvider, IConnectionProvider connectionProvider, IEventAggregator eventAggregator, [Import("MainWindow")] Window ownerWindow)
        : base(databaseInfoProvider, connectionProvider, eventAggregator, ownerWindow, CollectionType.SmartCollection)
    {
    }
}
