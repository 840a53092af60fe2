/*
 * Carries which books changed and how; both constructors store the ids as a list, so handlers read
 * one id or many the same way.
 */
using System;
using System.Collections.Generic;

internal sealed class BookActionEventArgs : EventArgs
{
    private readonly IList<int> _books;
    private readonly ChangeKind _action;

    public BookActionEventArgs(int bookId, ChangeKind action)
    {
        _books = new[] { bookId };
        _action = action;
    }

    public BookActionEventArgs(ICollection<int> books, ChangeKind action)
    {
        if (books == null)
        {
            throw new ArgumentNullException("books");
        }

        // The ids are copied and wrapped read-only, so later edits to the caller's collection
        // don't reach handlers.
        var lst = new List<int>(books.Count);
        lst.AddRange(books);

        _books = lst.AsReadOnly();
        _action = action;
    }

    public IList<int> Books
    {
        get { return _books; }
    }

    public ChangeKind Action
    {
        get { return _action; }
    }
}
