/*
 * Builds the book-list context-menu entry for colour labels, with seven fixed colours and a clear
 * command. Each colour is packed into an int and tied to its own command, and that int is the
 * value stored with labels and compared against each book's LabelColor. Before running their
 * batch, the colour and clear commands both close the enclosing ContextMenu, which is found by
 * walking up the visual tree from the menu item this class last created. Each colour command
 * recomputes its checked state from the selection whenever CanExecute is asked. The whole entry is
 * enabled only when the schema version reports a book-label table.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Models;
using Fb2Library.Providers;
using Fb2Library.ViewModels;

[ExportCommand("BookListControl.ContextMenu", LabelTitle = "", BeginGroup = true, AfterCommand = "RatingMenuCommand")]
[PartCreationPolicy(CreationPolicy.NonShared)]
sealed partial class LabelColorMenu : LibraryCommand, IMenuItemContainerProvider
{
    readonly IDatabaseInfoProvider _DatabaseInfoProvider;
    /// <summary>
    /// The menu item last handed out by CreateItemContainer; CloseContextMenu starts its search for
    /// the ContextMenu here.
    /// </summary>
    LabelBookMenuItem _CommandMenuItem;
    readonly ICommand _ClearCommand;

    sealed class LabelColorItem : CommandViewModel
    {
        Color _Color;
        public Color LabelColor
        {
            get { return _Color; }
            set { _Color = value; }
        }
    }
    readonly ObservableCollection<CommandViewModel> _LabelColors;
    /// <summary>
    /// Packs ARGB into one int. Red (A=255, R=255, G=0, B=0) gives 0xFFFF0000, and because alpha
    /// sits in the top byte the cast yields a negative value, -65536.
    /// </summary>
    static int ColorToColorRef(Color color)
    {
        return (int) ((color.A << 24 | color.R << 16 | color.G << 8 | color.B) & 0xFFFFFFFF);
    }

    [ImportingConstructor]
    public LabelColorMenu( IConnectionProvider cp, IEventAggregator eb, IUserInfoProvider uip, IDatabaseInfoProvider dip )
        : base( "ViewLabelsCommand", typeof( BookListControl ) )
    {
        _LabelColors = new ObservableCollection<CommandViewModel>();
        // The order of this array is the order in which the colour items are added to Items.
        foreach( var labelColor in new[]
            {
                (Color)ColorConverter.ConvertFromString( "Red" ),
                (Color)ColorConverter.ConvertFromString( "Orange" ),
                (Color)ColorConverter.ConvertFromString( "Yellow" ),
                (Color)ColorConverter.ConvertFromString( "Lime" ),
                (Color)ColorConverter.ConvertFromString( "LightBlue" ),
                (Color)ColorConverter.ConvertFromString( "Violet" ),
                (Color)Colors.DarkGray,
            } )
        {
            _LabelColors.Add( new LabelColorItem
                {
                    LabelColor = labelColor,
                    Command = new LabelColorCommand( this, ColorToColorRef( labelColor ), cp, eb, uip ),
                } );
        }
        // A single clear command is shared by the whole menu and is exposed through ClearCommand.
        _ClearCommand = new ClearLabelCommand( this, cp, eb, uip );
        _DatabaseInfoProvider = dip;
    }

    sealed partial class LabelColorCommand : BookBatchCommand, ICheckable
    {
        readonly LabelColorMenu _Owner;
        readonly int _Color;
        readonly IEventAggregator _EventAggregator;
        /// <summary>
        /// Null stands for a mixed selection, in which some books have this colour and others do
        /// not.
        /// </summary>
        bool? _IsChecked;

        public LabelColorCommand( LabelColorMenu owner, int color, IConnectionProvider cp, IEventAggregator eb, IUserInfoProvider uip )
            : base( "ViewLabelsCommand", cp, uip )
        {
            _Owner = owner;
            _Color = color;
            _EventAggregator = eb;
        }

        protected override void OnExecute( object parameter )
        {
            _Owner.CloseContextMenu();

            base.OnExecute( parameter );
        }

        public event EventHandler IsCheckedChanged;

        public bool? IsChecked
        {
            get { return _IsChecked; }
            set
            {
                // The event is raised only on a real change, so repeated CanExecute queries over
                // the same selection stay silent.
                if( _IsChecked != value )
                {
                    _IsChecked = value;
                    OnIsCheckedChanged();
                }
            }
        }

        protected override bool OnCanExecute( object parameter )
        {
            // The checked state is refreshed before the base check, so it stays current even when
            // execution is refused.
            IsChecked = ComputeIsChecked( parameter );
            return base.OnCanExecute( parameter );
        }

        /// <summary>
        /// Checked when every selected row carries this colour, unchecked when none does, and
        /// undetermined for a mixed selection.
        /// </summary>
        bool? ComputeIsChecked( object parameter )
        {
            var books = parameter as ICollection;
            if( books == null )
                return false;
            // For example, two books both labelled in this colour give true, one with it and one
            // without give null, and an empty collection leaves result null, which becomes false.
            // Items that are not BookViewModel are skipped.
            bool? result = null;
            foreach( var book in books.OfType<BookViewModel>() )
            {
                bool hasColor = book.LabelColor == _Color;
                if( result == null )
                    result = hasColor;
                else if( result != hasColor )
                    return null;
            }
            return result ?? false;
        }

        void OnIsCheckedChanged()
        {
            var handler = IsCheckedChanged;
            if( handler != null )
                handler( this, EventArgs.Empty );
        }

        /// <summary>
        /// The book gets the label of this colour, the label row being added the first time the
        /// colour is used; a label the book had before is replaced.
        /// </summary>
        protected override void ProcessBook( DbManager dbManager, BookInfo book )
        {
            // The flag table keys books by a string ID, and formatting it with the invariant
            // culture keeps that text the same under any locale.
            string bookId = book.BookId.ToString( CultureInfo.InvariantCulture );
            // The query is only built here and runs at each FirstOrDefault call, so the same query
            // serves both the lookup and the read-back after the insert.
            IQueryable<int?> label = dbManager.GetTable<BookLabelInfo>().Where( l => l.Color == _Color ).Select( l => (int?)l.BookLabelId );
            int? labelId = label.FirstOrDefault();
            if( labelId == null )
            {
                // The label row has no key for Firebird to return on insert, so it is read back by its colour.
                dbManager.GetTable<BookLabelInfo>().Insert( () => new BookLabelInfo { Color = _Color } );
                labelId = label.FirstOrDefault();
            }
            // Existing flag rows for the book are deleted first, so the insert below leaves the
            // book with this single label.
            dbManager.GetTable<BookLibFlagInfo>().Where( f => f.BookId == bookId ).Delete();
            dbManager.Into( dbManager.GetTable<BookLibFlagInfo>() ).Value( f => f.BookId, bookId ).Value( f => f.BookLabelId, labelId.Value ).Insert();
            // Published for each book, so listeners can refresh that book's row.
            _EventAggregator.GetEvent<BookMarkChanged>().Publish( new BookActionEventArgs( book.BookId, ChangeKind.Update ) );
        }

        internal sealed class LabelColorState
        {
            public LabelColorCommand command;
            public BookInfo bookInfo;
        }
    }

    sealed class ClearLabelCommand : BookBatchCommand
    {
        readonly LabelColorMenu _Owner;
        readonly IEventAggregator _EventAggregator;

        public ClearLabelCommand( LabelColorMenu owner, IConnectionProvider cp, IEventAggregator eb, IUserInfoProvider uip )
            : base( "RemoveLabelCommand", cp, uip )
        {
            _Owner = owner;
            _EventAggregator = eb;
        }
        protected override void OnExecute( object parameter )
        {
            _Owner.CloseContextMenu();

            base.OnExecute( parameter );
        }

        protected override void ProcessBook( DbManager dbManager, BookInfo book )
        {
            string bookId = book.BookId.ToString( CultureInfo.InvariantCulture );
            // Only the book's flag rows are removed; the colour's label row stays and is reused by
            // the next book given that colour.
            dbManager.GetTable<BookLibFlagInfo>().Where( f => f.BookId == bookId ).Delete();
            _EventAggregator.GetEvent<BookMarkChanged>().Publish( new BookActionEventArgs( book.BookId, ChangeKind.Update ) );
        }

        internal sealed class ClearLabelState
        {
            public ClearLabelCommand command;
            public BookInfo bookInfo;
        }
    }

    public MenuItem CreateItemContainer( object dataItem )
    {
        // A new item is made when none exists or when the previous one already has a parent,
        // because a WPF element can sit under only one logical parent.
        if( _CommandMenuItem == null || _CommandMenuItem.Parent != null )
            _CommandMenuItem = new LabelBookMenuItem { DataContext = this };
        return _CommandMenuItem;
    }

    public ObservableCollection<CommandViewModel> Items
    {
        get { return _LabelColors; }
    }

    public ICommand ClearCommand
    {
        get { return _ClearCommand; }
    }

    static ContextMenu FindRoot( MenuItem item )
    {
        // Walks visual parents until a ContextMenu is found, and returns null if the tree ends
        // first.
        DependencyObject p = VisualTreeHelper.GetParent( item );

        while( p != null && !( p is ContextMenu ) )
        {
            p = VisualTreeHelper.GetParent( p );
        }

        return p as ContextMenu;
    }

    void CloseContextMenu()
    {
        if( _CommandMenuItem != null )
        {
            var menu = FindRoot( _CommandMenuItem );
            if( menu != null )
                menu.IsOpen = false;
        }
    }

    protected override bool OnCanExecute( object parameter )
    {
        var schemaVersion = _DatabaseInfoProvider.SchemaVersion;
        // A null schema version keeps the menu disabled.
        return schemaVersion != null ? schemaVersion.HasBookLabelTable : false;
    }
}
