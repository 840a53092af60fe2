/*
 * Groups several independent pieces of the library UI and import path, which share no state with
 * one another. BookNavigationTarget2 carries either a BookInfo or a file path to a navigation URI.
 * KeyedItemCollection adds change notifications to a keyed collection, and BookInfoImportBase
 * builds a BookInfo record from imported fields. BusyScope2 holds a busy indicator on for the
 * length of a using block. FilterHostBase reports name changes, and CollectionsFolderViewModel
 * keeps its child folders' Parent links in step and offers menu items for creating collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using BLToolkit.Data.Sql;
using Fb2Library;
using Fb2Library.Entities;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.ViewModels;

public sealed class BookNavigationTarget2
    : NavigationTarget
{
    /// <summary>
    /// The first constructor sets only _info and the second sets only _file, leaving the other
    /// field null; the copy constructor takes both from its source.
    /// </summary>
    private readonly BookInfo _info;

    public BookInfo BookInfo
    {
        get
        {
            return _info;
        }
    }

    private readonly string _file;

    public string BookFile
    {
        get
        {
            return _file;
        }
    }

    public BookNavigationTarget2(Uri uri, BookInfo info)
        : base(uri)
    {
        if (info == null)
        {
            throw new ArgumentNullException("info");
        }

        _info = info;
    }

    public BookNavigationTarget2(Uri uri, string file)
        : base(uri)
    {
        if (file == null)
        {
            throw new ArgumentNullException("file");
        }

        _file = file;
    }

    /// <summary>
    /// Keeps whichever of BookInfo or BookFile the source held, but under a new URI.
    /// </summary>
    public BookNavigationTarget2(Uri uri, BookNavigationTarget2 target)
        : base(uri)
    {
        if (target == null)
        {
            throw new ArgumentNullException("target");
        }

        _info = target._info;
        _file = target._file;
    }
}

/// <summary>
/// Derived types still supply GetKeyForItem. Each event is raised after the base change, so
/// handlers see the collection already updated.
/// </summary>
internal abstract class KeyedItemCollection<T0, T1> : KeyedCollection<T0, T1>, INotifyCollectionChanged
{
    public event NotifyCollectionChangedEventHandler CollectionChanged;

    protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (CollectionChanged != null)
            CollectionChanged(this, e);
    }

    /// <summary>
    /// Reset is raised after the items are cleared, so handlers re-read the empty collection.
    /// </summary>
    protected override void ClearItems()
    {
        base.ClearItems();

        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    protected override void InsertItem(int index, T1 item)
    {
        base.InsertItem(index, item);
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
    }

    protected override void RemoveItem(int index)
    {
        // The item is read before the base removal, because afterwards this index holds the next
        // item or is out of range.
        T1 removedItem = this[index];

        base.RemoveItem(index);
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                                                                 removedItem, index));
    }

    protected override void SetItem(int index, T1 item)
    {
        // The old item is captured first so the Replace event can report both the new and the old
        // value.
        T1 originalItem = this[index];
        base.SetItem(index, item);

        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                                                                 item, originalItem, index));
    }

    /// <summary>
    /// The key argument is used as a position, not looked up as a key. For example,
    /// ReplaceItemAt(2, x) replaces the third item and raises Replace.
    /// </summary>
    public void ReplaceItemAt(int key, T1 item)
    {
        SetItem((key), item);
    }
}

internal abstract class BookInfoImportBase : ImportBookInfoCommandBase
{
    /// <summary>
    /// Matches any single whitespace or punctuation character; the lookahead only excludes Latin or
    /// Cyrillic capitals and digits, which those classes never contain anyway.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex _rexSpaces =
                    new System.Text.RegularExpressions.Regex(@"((?![A-ZА-Я0-9])[\s\p{P}])");

    #region Overrides of ImportBookInfoCommandBase

    protected override BookInfo CreateBookInfo()
    {
        var bookInfo = new BookInfo();

        // For example, Title "War" with SubTitle "Part 1" gives "War. Part 1". An empty or null
        // SubTitle leaves just the title.
        var bookTitle = string.IsNullOrEmpty(this.SubTitle)
                       ? this.Title
                       : string.Format("{0}. {1}", this.Title, this.SubTitle);

        bookInfo.BookId = this.Id;
        // Each text field goes through TextSanitizer.Truncate with its own length limit.
        bookInfo.BookTitle = TextSanitizer.Truncate(bookTitle, 252);
        bookInfo.Genrelist = TextSanitizer.Truncate(this.GenreList, 1024);
        bookInfo.AuthorList = TextSanitizer.Truncate(this.AuthorList, 254);
        bookInfo.Lang = TextSanitizer.Truncate(this.Lang, 10);
        bookInfo.SrcLang = TextSanitizer.Truncate(this.SrcLang, 10);
        bookInfo.Version = VersionHelpers.StandardizeVersion(this.Version);
        // Publication details are not taken from the import and are set to empty strings instead
        // of null.
        bookInfo.BookName = string.Empty;
        bookInfo.Publisher = string.Empty;
        bookInfo.City = string.Empty;
        bookInfo.Year = string.Empty;
        bookInfo.Isbn = string.Empty;
        bookInfo.SequenceId = this.SequenceId;
        bookInfo.Sequence = TextSanitizer.Truncate(this.SequenceName, 125);
        bookInfo.SequenceNumber = TextSanitizer.Truncate(this.SequenceNumber, 4);
        bookInfo.Extension = this.FileType;
        bookInfo.FileSize = this.FileSize;
        // The id is built from the already truncated title and author list, with spaces and
        // punctuation removed and letters upper-cased. For example, "War. Part 1" plus "A. B."
        // gives "WARPART1AB". Two books that differ only in punctuation or spacing therefore get
        // the same id.
        bookInfo.SurrogateId = TextSanitizer.Truncate(_rexSpaces.Replace(bookInfo.BookTitle + bookInfo.AuthorList, string.Empty).Trim().
                ToUpperInvariant(), 252);
        bookInfo.FilePath = this.DownloadUrl;
        // Every imported record is credited to user 1 under the fixed name "import-user".
        bookInfo.Userid = 1;
        bookInfo.Username = "import-user";
        bookInfo.DateInserted = this.Created;

        return bookInfo;
    }
    #endregion
}

/// <summary>
/// The constructor sets IsBusy to true and Dispose sets it to false, whatever it was before. A
/// nested scope therefore clears the flag when it ends, even while an outer scope is still open.
/// </summary>
internal sealed class BusyScope2 : IDisposable
{
    private readonly BusyIndicator _element;

    public BusyScope2(BusyIndicator element)
    {
        _element = element;
        element.IsBusy = true;
    }

    public void Dispose()
    {
        _element.IsBusy = false;
    }
}

internal class FilterHostBase : ViewModelBase
{
    private string _name;
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            // PropertyChanged is raised only for a real change, using ordinal string equality.
            if (_name != value)
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
    }
}

public sealed class CollectionsFolderViewModel : TopLayerFolder
{
    public CollectionsFolderViewModel(string key, string title, IEnumerable<AbstractFolderViewModel> folders)
        : base(key, title, folders)
    {
    }

    /// <summary>
    /// Add points each new child's Parent at this folder and Remove clears it. Replace, Move and
    /// Reset leave Parent links as they are.
    /// </summary>
    protected override void OnChildernCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach(AbstractFolderViewModel newItem in e.NewItems)
                {
                    newItem.Parent = this;
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                foreach(AbstractFolderViewModel newItem in e.OldItems)
                {
                    newItem.Parent = null;
                }
                break;
        }
    }

    public override bool IsCollapsible
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// A new menu is built on every read. Each item passes this folder as CommandParameter so the
    /// command knows where to create the new item.
    /// </summary>
    public override System.Windows.Controls.ContextMenu ContextMenu
    {
        get
        {
            var menu = new Fluent.ContextMenu {Focusable = false};

            menu.Items.Add(new Fluent.MenuItem
                               {
                                   Focusable = false, 
                                   Header = Fb2Library.Properties.Strings.CollectionFolder_NewCollection, 
                                   Command = LibraryBrowserCommands.NewCollectionCommand, 
                                   CommandParameter = this
                               });
            menu.Items.Add(new Fluent.MenuItem
                               {
                                   Focusable = false, 
                                   Header = Fb2Library.Properties.Strings.CollectionFolder_NewSmartCollection, 
                                   Command = LibraryBrowserCommands.NewSmartCollectionCommand, 
                                   CommandParameter = this
                               });
            menu.Items.Add(new Fluent.MenuItem
                               {
                                   Focusable = false, 
                                   Header = Fb2Library.Properties.Strings.CollectionFolder_NewCollectionFolder, 
                                   Command = LibraryBrowserCommands.NewCollectionFolderCommand, 
                                   CommandParameter = this
                               });
            return menu;
        }
    }

}
