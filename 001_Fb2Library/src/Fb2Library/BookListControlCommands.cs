/*
 * Holds the book list's command objects as static fields, so every part of the program that refers
 * to an action reaches the same instance. One routed command, owned by BookListControl, stays
 * internal. The rest are CompositeCommand instances grouped by rating, info pane, viewing mode,
 * sorting, context menu and selection. Some fields carry MEF export attributes: the viewing-mode
 * commands are tagged with the pages they apply to, and the context-menu commands name their
 * neighbours, so menu order can be built from those names.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Fb2Library.Commands;

namespace Fb2Library
{
    #region Commands declaration

    /// <summary>
    /// Being static, its field initialisers run once, before the class is first used; being
    /// internal, it is visible only inside this assembly.
    /// </summary>
    static internal class BookListControlCommands
    {
        #region Internal commands

        // Not visible to extensions or end user
        public static RoutedCommand CopyBookTitleCommand = new RoutedCommand(@"CopyBookTitleCommand", typeof(BookListControl));

        #endregion

        #region Rating manipulation commands

        /// <summary>
        /// The six rating commands carry no export attributes, unlike the viewing-mode and
        /// context-menu commands further down.
        /// </summary>
        public static CompositeCommand SetOneStarRatingCommand = new CompositeCommand();

        public static CompositeCommand SetTwoStarRatingCommand = new CompositeCommand();

        public static CompositeCommand SetThreeStarRatingCommand = new CompositeCommand();

        public static CompositeCommand SetFourStarRatingCommand = new CompositeCommand();

        public static CompositeCommand SetFiveStarRatingCommand = new CompositeCommand();

        public static CompositeCommand ClearRatingCommand = new CompositeCommand();

        #endregion

        #region "Info panel" related commands

        /// <summary>
        /// Each info pane placement (right, bottom or hidden) is its own command rather than one
        /// command taking a parameter.
        /// </summary>
        public static CompositeCommand LayoutInfoPaneRightCommand = new CompositeCommand();

        public static CompositeCommand LayoutInfoPaneBottomCommand = new CompositeCommand();

        public static CompositeCommand HideInfoPaneCommand = new CompositeCommand();

        #endregion

        #region Viewing control commands

        /// <summary>
        /// IsMultiple = true makes MEF gather the five PageUri values under one key as an array.
        /// The export is therefore tagged with all five pages: authors, genres, series, search and
        /// library browser.
        /// </summary>
        [ExportMetadata("PageUri", "/BooksByAuthors.xaml", IsMultiple = true), ExportMetadata("PageUri", "/BooksByGenres.xaml", IsMultiple = true), ExportMetadata("PageUri", "/BooksBySeries.xaml", IsMultiple = true), ExportMetadata("PageUri", "/SearchView.xaml", IsMultiple = true), ExportMetadata("PageUri", "/LibraryBrowser.xaml", IsMultiple = true)]
        [ExportSwitchLayoutCommand(LabelTitle = "Grid", SmallImage = "/Images/Views/gridview.png")]
        public static CompositeCommand SetGridViewViewingModeCommand = new CompositeCommand();

        /// <summary>
        /// This field has the same page list as the grid mode. A page that should offer view
        /// switching needs its PageUri added to all five viewing-mode fields.
        /// </summary>
        [ExportMetadata("PageUri", "/BooksByAuthors.xaml", IsMultiple = true), ExportMetadata("PageUri", "/BooksByGenres.xaml", IsMultiple = true), ExportMetadata("PageUri", "/BooksBySeries.xaml", IsMultiple = true), ExportMetadata("PageUri", "/SearchView.xaml", IsMultiple = true), ExportMetadata("PageUri", "/LibraryBrowser.xaml", IsMultiple = true)]
        [ExportSwitchLayoutCommand(LabelTitle = "TreeView", SmallImage = "/Images/Views/treeview.png")]
        public static CompositeCommand SetTreeViewViewingModeCommand = new CompositeCommand();

        [ExportMetadata("PageUri", "/BooksByAuthors.xaml", IsMultiple = true), ExportMetadata("PageUri", "/BooksByGenres.xaml", IsMultiple = true), ExportMetadata("PageUri", "/BooksBySeries.xaml", IsMultiple = true), ExportMetadata("PageUri", "/SearchView.xaml", IsMultiple = true), ExportMetadata("PageUri", "/LibraryBrowser.xaml", IsMultiple = true)]
        [ExportSwitchLayoutCommand(LabelTitle = "TileView", SmallImage = "/Images/Views/tileview.png")]
        public static CompositeCommand SetTileViewViewingModeCommand = new CompositeCommand();

        [ExportMetadata("PageUri", "/BooksByAuthors.xaml", IsMultiple = true), ExportMetadata("PageUri", "/BooksByGenres.xaml", IsMultiple = true), ExportMetadata("PageUri", "/BooksBySeries.xaml", IsMultiple = true), ExportMetadata("PageUri", "/SearchView.xaml", IsMultiple = true), ExportMetadata("PageUri", "/LibraryBrowser.xaml", IsMultiple = true)]
        [ExportSwitchLayoutCommand(LabelTitle = "CompactView", SmallImage = "/Images/Views/compactview.png")]
        public static CompositeCommand SetCompactViewViewingModeCommand = new CompositeCommand();

        /// <summary>
        /// LabelTitle and SmallImage are plain strings, so a renamed image file or a mistyped path
        /// is not caught at compile time.
        /// </summary>
        [ExportMetadata("PageUri", "/BooksByAuthors.xaml", IsMultiple = true), ExportMetadata("PageUri", "/BooksByGenres.xaml", IsMultiple = true), ExportMetadata("PageUri", "/BooksBySeries.xaml", IsMultiple = true), ExportMetadata("PageUri", "/SearchView.xaml", IsMultiple = true), ExportMetadata("PageUri", "/LibraryBrowser.xaml", IsMultiple = true)]
        [ExportSwitchLayoutCommand(LabelTitle = "ShelfView", SmallImage = "/Images/Views/shelfview.png")]
        public static CompositeCommand SetBookShelfViewingModeCommand = new CompositeCommand();

        #endregion

        #region Sorting mode commands

        /// <summary>
        /// Four sort keys plus a separate ascending and descending pair mean the key and the
        /// direction are chosen by different commands.
        /// </summary>
        public static CompositeCommand SetBookTitleSortingModeCommand = new CompositeCommand();

        public static CompositeCommand SetAuthorsSortingModeCommand = new CompositeCommand();

        public static CompositeCommand SetGenresSortingModeCommand = new CompositeCommand();

        public static CompositeCommand SetSequenceSortingModeCommand = new CompositeCommand();

        public static CompositeCommand SortAscendingCommand = new CompositeCommand();

        public static CompositeCommand SortDescendingCommand = new CompositeCommand();

        #endregion

        #region Context menu related

        /// <summary>
        /// Menu order is described by name. This entry sits after ReadBookCommand and before
        /// SaveToDiskCommand, which in turn names DownloadBookCommand as its AfterCommand. The
        /// AfterCommand chain continues through SaveToDisk, RemoveBook, ToggleMarkAsRead,
        /// ToggleMarkToRead and ToggleMarkAsFaorite.
        /// </summary>
        [ExportCommand("BookListControl.ContextMenu", AfterCommand = "ReadBookCommand", BeforeCommand = "SaveToDiskCommand", Name = "DownloadBookCommand")]
        public static CompositeCommand DownloadBookCommand = new CompositeCommand();

        /// <summary>
        /// AfterCommand and BeforeCommand refer to the Name strings, not the field names. Changing
        /// a Name must therefore be mirrored in every entry that points at it.
        /// </summary>
        [ExportCommand("BookListControl.ContextMenu", BeforeCommand = "MarkBookAsReadCommand", AfterCommand = "DownloadBookCommand", Name = "SaveToDiskCommand")]
        public static CompositeCommand SaveToDiskCommand = new CompositeCommand();

        /// <summary>
        /// BeginGroup = true starts a new group here, setting removal apart from the download and
        /// save entries; ToggleMarkAsReadCommand starts another.
        /// </summary>
        [ExportCommand("BookListControl.ContextMenu", BeforeCommand = "MarkBookAsReadCommand", AfterCommand = "SaveToDiskCommand", BeginGroup = true, Name = "RemoveBookCommand",  SmallImageSource = "/Images/cross.png")]
        public static CompositeCommand RemoveBookCommand = new CompositeCommand();

        /// <summary>
        /// IsCheckable is set on this entry and the two after it, so each of the three toggles is
        /// declared as a checkable item.
        /// </summary>
        [ExportCommand("BookListControl.ContextMenu", AfterCommand = "RemoveBookCommand", BeginGroup = true, IsCheckable = true, Name = "ToggleMarkAsReadCommand",  SmallImageSource = "/Images/tick.png")]
        public static CompositeCommand ToggleMarkAsReadCommand = new CompositeCommand();

        [ExportCommand("BookListControl.ContextMenu", AfterCommand = "ToggleMarkAsReadCommand", IsCheckable = true, Name = "ToggleMarkToReadCommand", SmallImageSource = "/Images/alarm-clock.png")]
        public static CompositeCommand ToggleMarkToReadCommand = new CompositeCommand();

        [ExportCommand("BookListControl.ContextMenu", AfterCommand = "ToggleMarkToReadCommand", IsCheckable = true, Name = "ToggleMarkAsFaoriteCommand", SmallImageSource = "/Images/heart.png")]
        public static CompositeCommand ToggleMarkAsFaoriteCommand = new CompositeCommand();
        
        #endregion

        #region Grid Specific endregion

        /// <summary>
        /// The three selection commands have no export metadata; the region groups them as specific
        /// to the grid.
        /// </summary>
        public static CompositeCommand SelectAllCommand = new CompositeCommand();

        public static CompositeCommand SelectNoneCommand = new CompositeCommand();

        public static CompositeCommand InvertSelectionCommand = new CompositeCommand();
     
        #endregion
    }

    #endregion
}
