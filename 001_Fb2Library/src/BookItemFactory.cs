/// <summary>
/// Creates a BookImportEntry around whatever node Book holds at the moment CreateEntry is called,
/// so Book has to be set before entries are requested.
/// </summary>
internal sealed class BookItemFactory : ImportEntryBase<BookImportEntry>
{
    private LibraryBookNode _book;

    public LibraryBookNode Book
    {
        get
        {
            return _book;
        }
        set
        {
            _book = value;
        }
    }

    protected override BookImportEntry CreateEntry()
    {
        return new BookImportEntry(Book);
    }
}
