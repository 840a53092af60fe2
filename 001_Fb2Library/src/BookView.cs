/*
 * Wraps a Book2 as a document entry, showing its book title and exposing its book id for reading
 * and writing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Fb2Library.Entities;
using Fb2Library.Import;

internal sealed class BookView : Fb2DocumentEntry
{
    private readonly Book2 bookInfo;

    public BookView(Book2 book) : base(book)
    {
        this.bookInfo = book;
    }

    public Int32 OriginalBookId
    {
        get { return bookInfo.BookId; }
        // Sets the id on the wrapped Book2 itself; this view stores no copy.
        set { this.bookInfo.BookId = value; }
    }

    public override string DisplayTitle
    {
        get { return bookInfo.BookTitle; }
    }
}
