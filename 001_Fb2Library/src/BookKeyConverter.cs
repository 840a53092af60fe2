/// <summary>
/// Wraps each BookImportEntry in a new BookDocumentEntry. A null entry yields null rather than an
/// exception, so callers must allow for null results. BookKey is a plain settable string.
/// </summary>
internal sealed class BookKeyConverter : DocumentEntryBase<BookDocumentEntry, BookImportEntry>
{
    private string _bookKey;

    public string BookKey
    {
        get
        {
            return _bookKey;
        }
        set
        {
            _bookKey = value;
        }
    }

    protected override BookDocumentEntry CreateEntry(BookImportEntry entry)
    {
        if (entry == null)
        {
            return null;
        }

        return new BookDocumentEntry(entry);
    }
}
