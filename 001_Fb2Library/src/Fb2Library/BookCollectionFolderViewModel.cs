/*
 * Folder node in the book collection tree that groups other collections and holds no books itself.
 * On the first read of Children it loads the child rows of its collection from the database. It
 * wraps each row in a view model chosen by the row's type, which can be a nested folder, a user
 * collection or a filtered smart collection. The loaded list is then cached. The override of
 * OnChildernCollectionChanged keeps each child's Parent pointing at this folder, and the
 * ContextMenu getter offers the create, edit and delete commands with the folder as their
 * parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using BLToolkit.Data;
using Fb2Library.Models;
using Fb2Library.Providers;

namespace Fb2Library
{
    public class BookCollectionFolderViewModel : StandardFolderViewModel
    {
        #region Properties

        private readonly IConnectionProvider _connectionProvider;
        private string _name;
        private readonly int _collectionId;
        /// <summary>
        /// Set once the first load finishes, so later reads of Children return the cached base
        /// collection without querying again; nothing here resets it.
        /// </summary>
        private bool _childrenLoaded;

        public BookCollectionFolderViewModel(IConnectionProvider connectionProvider, string name, int collectionId) :
            base(name)
        {
            if (connectionProvider == null)
                throw new ArgumentNullException("connectionProvider");
            if (name == null)
                throw new ArgumentNullException("name");

            _connectionProvider = connectionProvider;
            _name = name;
            _collectionId = collectionId;
            ImageSource = @"..\Images\collection-16.png";
        }

        public int CollectionId
        {
            get { return this._collectionId; }
        }

        public override string Name
        {
            get { return _name; }
        }

        public override bool IsCollapsible
        {
            get { return true; }
        }

        #endregion Properties

        /// <summary>
        /// Keeps Name in step with Title by storing its slug form, so renaming the folder changes
        /// Name as well.
        /// </summary>
        protected override void OnTitleChanged()
        {
            _name = TextSanitizer.ToSlug(Title);
        }

        public override ObservableCollection<AbstractFolderViewModel> Children
        {
            get
            {
                // If the query throws, the flag stays false and the next read of Children runs the
                // load again.
                if (!_childrenLoaded)
                {
                    using (var dbManager = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString))
                    {
                        // Only direct children are read, meaning rows whose ParentId equals this
                        // folder's id, and they are ordered by the LFT column so siblings appear
                        // in their stored order.
                        var collections = dbManager.GetTable<BookCollectionTable>()
                            .Where(_ => _.ParentId == _collectionId)
                            .OrderBy(_ => _.Left);

                        foreach (var collection in collections)
                        {
                            StandardFolderViewModel model = null;
                            // Type holds a CollectionType value as an int; rows with any other
                            // value produce no model and are skipped below.
                            switch (collection.Type)
                            {
                                case (int)CollectionType.ConstCollection:
                                    model = new BookCollectionFolderViewModel(_connectionProvider, TextSanitizer.ToSlug(collection.Name), collection.CollectionId);
                                    break;
                                case (int)CollectionType.UserCollection:
                                    model = new BookCollectionViewModel(_connectionProvider, TextSanitizer.ToSlug(collection.Name), collection.CollectionId);
                                    break;
                                case (int)CollectionType.SmartCollection:
                                    // Smart collections also get their filter query, and Limit and
                                    // MaxCount copied from the row, which cap how many records
                                    // they hold.
                                    var folder = new FilteredBookCollectionViewModel(_connectionProvider, collection.Filter, TextSanitizer.ToSlug(collection.Name), collection.CollectionId);
                                    folder.Limit = collection.Limit;
                                    folder.MaxCount = collection.MaxCount;
                                    model = folder;
                                    break;
                            }
                            if (model != null)
                            {
                                // Each model is built with the slug of the row name, then given
                                // the unmodified name as its display Title.
                                model.Title = collection.Name;
                                base.Children.Add(model);
                            }
                        }
                    }
                    _childrenLoaded = true;
                }
                return base.Children;
            }
        }

        /// <summary>
        /// Add attaches each new item to this folder and Remove detaches each old one; Replace,
        /// Move and Reset leave Parent untouched.
        /// </summary>
        protected override void OnChildernCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (AbstractFolderViewModel item in e.NewItems)
                        item.Parent = this;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (AbstractFolderViewModel item in e.OldItems)
                        item.Parent = null;
                    break;
            }
        }

        internal override IQueryable<BookViewModel> GetQuery(DbManager dbManager, int folderId)
        {
            // A folder lists no books of its own, so the query is empty whatever folderId is
            // passed.
            return Enumerable.Empty<BookViewModel>().AsQueryable();
        }

        /// <summary>
        /// Gets a context menu with commands specific to a book CollectionModel.
        /// </summary>
        public override ContextMenu ContextMenu
        {
            get
            {
                // A new menu is built on every read; none of the menu or its items take focus, and
                // each item passes this folder as CommandParameter.
                var contextMenu = new Fluent.ContextMenu { Focusable = false };
                contextMenu.Items.Add(new Fluent.MenuItem { Focusable = false, Header = "Новая подборка", Command = LibraryBrowserCommands.NewCollectionCommand, CommandParameter = this });
                contextMenu.Items.Add(new Fluent.MenuItem { Focusable = false, Header = "Новая выборка", Command = LibraryBrowserCommands.NewSmartCollectionCommand, CommandParameter = this });
                contextMenu.Items.Add(new Fluent.MenuItem { Focusable = false, Header = "Новый каталог", Command = LibraryBrowserCommands.NewCollectionFolderCommand, CommandParameter = this });
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(new Fluent.MenuItem { Focusable = false, Header = "Редактировать", Command = LibraryBrowserCommands.EditCollectionCommand, CommandParameter = this });
                contextMenu.Items.Add(new Fluent.MenuItem { Focusable = false, Header = "Удалить", Command = LibraryBrowserCommands.DeleteCollectionCommand, CommandParameter = this });
                return contextMenu;
            }
        }
    }
}
