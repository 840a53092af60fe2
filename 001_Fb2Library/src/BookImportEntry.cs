/*
 * Wraps one library book node as an import entry whose display title is the book's title; a null
 * book is rejected at construction.
 */
using System;
using Fb2Library.Import;

internal sealed class BookImportEntry : ImportEntry
{
	#region Members

	private readonly LibraryBookNode _book;

	#endregion

	#region Constructors

	public BookImportEntry(LibraryBookNode book)
	{
		if (book == null)
			throw new ArgumentNullException("book");

		_book = book;
	}

	#endregion

	#region Properties

	public LibraryBookNode Book
	{
		get { return _book; }
	}

	public override String DisplayTitle
	{
		get { return _book.BookTitle; }
	}

	#endregion
}
