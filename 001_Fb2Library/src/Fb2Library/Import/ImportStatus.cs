namespace Fb2Library.Import
{
    /// <summary>
    /// What became of an import entry: waiting, added or updated, a duplicate of a library book
    /// (the same document, an older or newer version of it, the same book under other ids, or the
    /// same id under another title), or why it failed.
    /// </summary>
    public enum ImportStatus
    {
        ReadyToProcess,
        Added,
        Updated,
        Duplicate,
        DuplicateOlder,
        DuplicateIDsDiffer,
        DuplicateTitleDiffer,
        DuplicateNewer,
        ParsingError,
        ArchiveError,
        DatabaseError,
        NeedDescription,
        FilteredOut
    }
}
