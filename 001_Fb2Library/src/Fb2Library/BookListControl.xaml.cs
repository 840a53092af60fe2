/*
 * Hosts the book list: it shows the DataSource rows, keeps a lookup from book id to rows, sorts
 * through the default collection view and turns commands imported from the container into its
 * context menu. The constructor builds delegate handlers for the selection and sorting composite
 * commands and satisfies its imports through the container the App exposes. RegisterCommands adds
 * the exported handlers on first use and attaches all handlers; UnregisterCommands detaches them,
 * so the two are called in pairs as the page activates and deactivates. The id lookup is built
 * lazily and cleared whenever the data source or its contents change.
 */
namespace Fb2Library
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Fb2Library.Commands;
    using Fb2Library.Models;
    using Fb2Library.Services;

    /// <summary>
    /// The book list the browsing pages share: shows the page's books, offers the commands
    /// exported to "BookListControl.ContextMenu" on its context menu (each given the selected
    /// books), and while its page is active serves the list commands of BookListControlCommands.
    /// </summary>
    public partial class BookListControl : UserControl, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Changing the source moves the CollectionChanged subscription and clears the cached id
        /// lookup.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(BookBuffer<BookViewModel>), typeof(BookListControl), new FrameworkPropertyMetadata(null, OnDataSourceChanged));

        /// <summary>
        /// The selected books as the context menu's commands take them (a list of BookInfo).
        /// </summary>
        public static readonly DependencyProperty SelectedBooksProperty =
            DependencyProperty.Register("SelectedBooks", typeof(List<Fb2Library.Entities.BookInfo>), typeof(BookListControl));

        /// <summary>
        /// The composite commands and the contracts of the commands that serve them.
        /// </summary>
        private static readonly KeyValuePair<CompositeCommand, string>[] exportedHandlers = {
            new KeyValuePair<CompositeCommand, string>(BookListControlCommands.DownloadBookCommand, "DownloadSelectedBooksCommand"),
            new KeyValuePair<CompositeCommand, string>(BookListControlCommands.SaveToDiskCommand, "SaveToDiskCommand"),
            new KeyValuePair<CompositeCommand, string>(BookListControlCommands.RemoveBookCommand, "RemoveBookCommand"),
            new KeyValuePair<CompositeCommand, string>(BookListControlCommands.ToggleMarkAsReadCommand, "ReadStatusCommand"),
            new KeyValuePair<CompositeCommand, string>(BookListControlCommands.ToggleMarkToReadCommand, "ToReadStatusCommand"),
            new KeyValuePair<CompositeCommand, string>(BookListControlCommands.ToggleMarkAsFaoriteCommand, "FavoriteStatusCommand") };

        /// <summary>
        /// Pairs of composite command and handler; RegisterCommands and UnregisterCommands walk the
        /// same list, so anything added here is attached and detached together with the rest.
        /// </summary>
        private readonly List<KeyValuePair<CompositeCommand, ICommand>> handlers = new List<KeyValuePair<CompositeCommand, ICommand>>();
        /// <summary>
        /// Written by the import and read by OnImportsSatisfied to build the menu; null when no
        /// imports were satisfied.
        /// </summary>
        private IEnumerable<Lazy<ICommand, ICommandMetadataView>> contextMenuCommands;
        /// <summary>
        /// Null when the control runs without the App, for example in the designer; then neither a
        /// context menu nor the exported handlers are added.
        /// </summary>
        private CompositionContainer container;
        private bool exportedHandlersAdded;
        /// <summary>
        /// Cache behind Books, reset to null on every source or collection change.
        /// </summary>
        private ILookup<int, BookViewModel> books;
        /// <summary>
        /// The last chosen sort property and direction: the ascending and descending commands keep
        /// the property, and the property commands keep the direction.
        /// </summary>
        private string sortProperty = "BookTitle";
        private ListSortDirection sortDirection = ListSortDirection.Ascending;

        public BookListControl()
        {
            InitializeComponent();
            // These handlers ignore their parameter; each acts only on this list view.
            handlers.Add(Handler(BookListControlCommands.SelectAllCommand, p => listView.SelectAll()));
            handlers.Add(Handler(BookListControlCommands.SelectNoneCommand, p => listView.UnselectAll()));
            handlers.Add(Handler(BookListControlCommands.InvertSelectionCommand, p => InvertSelection()));
            handlers.Add(Handler(BookListControlCommands.SetBookTitleSortingModeCommand, p => Sort("BookTitle", sortDirection)));
            handlers.Add(Handler(BookListControlCommands.SetAuthorsSortingModeCommand, p => Sort("AuthorList", sortDirection)));
            handlers.Add(Handler(BookListControlCommands.SetGenresSortingModeCommand, p => Sort("Genrelist", sortDirection)));
            handlers.Add(Handler(BookListControlCommands.SetSequenceSortingModeCommand, p => Sort("Sequence", sortDirection)));
            // For example, after SetAuthorsSortingMode the list sorts by AuthorList, and a
            // following SortDescending runs Sort("AuthorList", Descending).
            handlers.Add(Handler(BookListControlCommands.SortAscendingCommand, p => Sort(sortProperty, ListSortDirection.Ascending)));
            handlers.Add(Handler(BookListControlCommands.SortDescendingCommand, p => Sort(sortProperty, ListSortDirection.Descending)));
            // The control is made by its page's XAML, not by the container, so it asks for its
            // imports itself; the designer has no application that locates services.
            IServiceLocator locator = Application.Current as IServiceLocator;
            if (locator != null)
            {
                container = locator.GetInstance<CompositionContainer>();
                container.SatisfyImportsOnce(this);
            }
        }

        [ImportMany("BookListControl.ContextMenu", typeof(ICommand), AllowRecomposition = true)]
        protected IEnumerable<Lazy<ICommand, ICommandMetadataView>> ContextMenuCommands
        {
            set { contextMenuCommands = value; }
        }

        public BookBuffer<BookViewModel> DataSource
        {
            get { return (BookBuffer<BookViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// The shown books by id; a book stands under its id once for each row that shows it.
        /// </summary>
        public ILookup<int, BookViewModel> Books
        {
            get
            {
                // Only non-group rows are indexed, and without a DataSource the lookup stays null.
                // A book shown in two groups appears twice, so Books[7] gives two rows for book 7
                // in that case.
                if (books == null && DataSource != null)
                {
                    books = DataSource.Where(b => !b.IsGroup).ToLookup(b => b.BookId);
                }
                return books;
            }
        }

        public IList SelectedItems
        {
            get { return listView.SelectedItems; }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only selected items that are BookInfo instances are kept, and a new list is built on
            // each change, so the bound menu commands always get a fresh list.
            SetValue(SelectedBooksProperty, listView.SelectedItems.OfType<Fb2Library.Entities.BookInfo>().ToList());
        }

        public void OnImportsSatisfied()
        {
            ContextMenu menu = new ContextMenu();
            AddMenuItems(menu.Items, contextMenuCommands);
            // An empty menu is replaced by null, so a right-click shows nothing when no command
            // was exported.
            listView.ContextMenu = menu.Items.Count > 0 ? menu : null;
        }

        /// <summary>
        /// The page calls this when it becomes active: the shared list commands then act on this
        /// list.
        /// </summary>
        public void RegisterCommands()
        {
            // The exported commands are looked up once, on the first activation, when the
            // container holds every part.
            if (container != null && !exportedHandlersAdded)
            {
                exportedHandlersAdded = true;
                foreach (KeyValuePair<CompositeCommand, string> handler in exportedHandlers)
                {
                    // Exports are requested by contract name as object and cast to ICommand, so a
                    // non-command export under one of these names throws InvalidCastException
                    // here; every matching export is added, so one contract can give several
                    // handlers.
                    foreach (Lazy<object, object> export in container.GetExports(typeof(object), null, handler.Value))
                    {
                        handlers.Add(new KeyValuePair<CompositeCommand, ICommand>(handler.Key, (ICommand)export.Value));
                    }
                }
            }
            // Every handler is attached on each call, both the built-in ones from the constructor
            // and the exported ones.
            foreach (KeyValuePair<CompositeCommand, ICommand> handler in handlers)
            {
                handler.Key.RegisterCommand(handler.Value);
            }
        }

        public void UnregisterCommands()
        {
            foreach (KeyValuePair<CompositeCommand, ICommand> handler in handlers)
            {
                handler.Key.UnregisterCommand(handler.Value);
            }
        }

        /// <summary>
        /// Returns every row shown for the id, or nothing when the id is absent or there is no
        /// DataSource, since an ILookup gives an empty sequence for a missing key.
        /// </summary>
        public IEnumerable<BookViewModel> GetBooksById(int bookId)
        {
            return GetGroupBooks(bookId);
        }

        private IEnumerable<BookViewModel> GetGroupBooks(int groupKey)
        {
            ILookup<int, BookViewModel> bookLookup = this.Books;
            if (bookLookup != null)
            {
                foreach (var book in bookLookup[groupKey])
                {
					yield return book;
                }
            }
        }

        /// <summary>
        /// Wraps the action in a DelegateCommand and pairs it with the composite command it serves.
        /// </summary>
        private KeyValuePair<CompositeCommand, ICommand> Handler(CompositeCommand command, Action<object> execute)
        {
            return new KeyValuePair<CompositeCommand, ICommand>(command, new DelegateCommand(execute));
        }

        private void InvertSelection()
        {
            // The selection is copied first because SelectAll changes SelectedItems; with five
            // rows and two selected, the other three end up selected.
            List<object> selected = listView.SelectedItems.Cast<object>().ToList();
            listView.SelectAll();
            foreach (object item in selected)
            {
                listView.SelectedItems.Remove(item);
            }
        }

        private void Sort(string property, ListSortDirection direction)
        {
            sortProperty = property;
            sortDirection = direction;
            // Sorting goes through the default view of the items source, which other bindings to
            // that source share. With no items source the view is null, and only the remembered
            // property and direction change.
            ICollectionView view = CollectionViewSource.GetDefaultView(listView.ItemsSource);
            if (view != null)
            {
                // Clearing first keeps a single sort key at a time.
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription(property, direction));
            }
        }

        /// <summary>
        /// Each command gets the selected books as its parameter; a command that offers further
        /// commands becomes a submenu.
        /// </summary>
        private void AddMenuItems(ItemCollection menuItems, IEnumerable<Lazy<ICommand, ICommandMetadataView>> commands)
        {
            if (commands == null)
            {
                return;
            }
            foreach (Lazy<ICommand, ICommandMetadataView> lazyCommand in commands)
            {
                // A command that builds its own item (the label colours, the collection removal) shows in that one.
                IMenuItemContainerProvider containerProvider = lazyCommand.Value as IMenuItemContainerProvider;
                // Reading Value creates the exported command on first access.
                MenuItem menuItem = containerProvider != null ? containerProvider.CreateItemContainer(lazyCommand.Value) : new MenuItem();
                menuItem.Command = lazyCommand.Value;
                menuItem.Header = MetadataExtensions.FirstValue<string>(lazyCommand.Metadata.LabelTitle);
                // LabelTemplate metadata is cast to an object array, so metadata of another type
                // throws InvalidCastException; a first value that isn't a DataTemplate leaves the
                // template null.
                menuItem.HeaderTemplate = MetadataExtensions.FirstValue<object>((object[])lazyCommand.Metadata.LabelTemplate) as DataTemplate;
                menuItem.IsCheckable = MetadataExtensions.FirstValue<bool>(lazyCommand.Metadata.IsCheckable);
                // A separator goes before a BeginGroup item only when items already exist, so no
                // menu or submenu starts with one.
                if (MetadataExtensions.FirstValue<bool>(lazyCommand.Metadata.BeginGroup) && menuItems.Count > 0)
                {
                    menuItems.Add(new Separator());
                }
                // The parameter is bound to this control's SelectedBooks, so each item, submenu
                // items included, gets the current selection when it runs.
                menuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("SelectedBooks") { Source = this });
                menuItems.Add(menuItem);
                ICommandProvider provider = lazyCommand.Value as ICommandProvider;
                if (provider != null)
                {
                    // Submenu items are built the same way, recursively, from the provider's
                    // commands.
                    AddMenuItems(menuItem.Items, provider.Commands);
                }
            }
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BookListControl control = (BookListControl)d;
            // The as casts treat null and any other type as no source.
            BookBuffer<BookViewModel> oldSource = e.OldValue as BookBuffer<BookViewModel>;
            BookBuffer<BookViewModel> newSource = e.NewValue as BookBuffer<BookViewModel>;
            if (oldSource != null)
            {
                oldSource.CollectionChanged -= control.OnDataSourceCollectionChanged;
            }
            if (newSource != null)
            {
                newSource.CollectionChanged += control.OnDataSourceCollectionChanged;
            }
            // Books then rebuilds from the new source on its next read.
            control.books = null;
        }

        private void OnDataSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            books = null;
        }
    }
}
