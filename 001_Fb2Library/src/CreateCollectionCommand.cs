using System;
using System.ComponentModel.Composition;
using System.Windows;
using Fb2Library;
using Fb2Library.Dialogs;
using BLToolkit.Data;
using Fb2Library.Events;
using Fb2Library.Providers;
using Fb2Library.EventBroker;

[Export(typeof(CreateCollectionCommand))]
internal sealed class CreateCollectionCommand : CollectionCommandBase
{
    private readonly IConnectionProvider _connectionProvider;
    private readonly IEventAggregator _eventAggregator;
    private readonly Window _ownerWindow;

    [ImportingConstructor]
    public CreateCollectionCommand(IDatabaseInfoProvider databaseInfoProvider, IConnectionProvider connectionProvider, IEventAggregator eventAggregator, [Import("MainWindow")] Window ownerWindow)
        : base("AddBookCollectionCommand", databaseInfoProvider)
    {
        _connectionProvider = connectionProvider;
        _eventAggregator = eventAggregator;
        _ownerWindow = ownerWindow;
    }

    /// <summary>
    /// Acts only on the collections root or an existing collection folder; any other parameter does
    /// nothing.
    /// </summary>
    protected override void OnExecute(object parameter)
    {
        var parent = parameter as AbstractFolderViewModel;
        if (parent is CollectionsFolderViewModel || parent is BookCollectionFolderViewModel)
        {
            // Null creates a top-level collection; otherwise the new one is nested under the
            // selected collection.
            int? parentId = null;

            if (parent is BookCollectionFolderViewModel)
            {
                parentId = ((BookCollectionFolderViewModel)parent).CollectionId;
            }
            
            var vm = new FilterHostBase();

            var dlg = new ManualCollectionDialog();
            dlg.Title = Fb2Library.Properties.Strings.NewBookCollection_Title;
            dlg.DataContext = vm;
            dlg.Owner = _ownerWindow;
            dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
            dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
            
            // Result is read right after Show, so this relies on Show blocking until the dialog
            // closes.
            dlg.Show();

            if (dlg.Result.StandardButton == TaskDialogButtons.OK)
            {
                //Если раньше коллекций не было - то сдвигаем попапку влево на уровень создаваемой
                var children = ((TopLayerFolder) parent).Children;
                // Collapsing the empty parent first lets the later re-expand show the first child.
                if (children.Count == 0)
                {
                    parent.IsExpanded = false;
                }

                using (var db = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString))
                {
                    // Type 1 marks a collection created by the user through this dialog.
                    var type = new BookCollectionTable { Name = vm.Name, Type = 1 };
                    int id = InsertCollection(db, parentId, type);

                    // The folder key is a slug of the name, so two names with the same slug give
                    // folders with the same key.
                    var folder = new BookCollectionViewModel(_connectionProvider, TextSanitizer.ToSlug(vm.Name), id)
                    {
                        Title = vm.Name
                    };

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
