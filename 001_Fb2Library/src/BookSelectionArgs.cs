using System.Collections.Generic;
using Fb2Library.Entities;

/// <summary>
/// The books a command acts on, with the menu entry it acts by.
/// </summary>
internal sealed class BookSelectionArgs
{
    public BookSelectionArgs(ExportActionElement userMenuEntry, IEnumerable<BookInfo> recordCollection)
    {
        this.userMenuEntry = userMenuEntry;
        this.recordCollection = recordCollection;
    }

    public ExportActionElement UserMenuEntry
    {
        get
        {
            return this.userMenuEntry;
        }
    }

    public IEnumerable<BookInfo> RecordCollection
    {
        get
        {
            return this.recordCollection;
        }
    }

    private readonly ExportActionElement userMenuEntry;

    private readonly IEnumerable<BookInfo> recordCollection;
}
