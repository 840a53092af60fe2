/*
 * Wraps a book import entry for the import view, exposing its book record and using the book's
 * title as the display title.
 */
using Fb2Library.Import;

internal sealed class BookDocumentEntry : Fb2DocumentEntry
{
	private readonly BookImportEntry _entry;

	public BookDocumentEntry(BookImportEntry entry)
		: base(entry)
	{
		_entry = entry;
	}

	/// <summary>
	/// Возвращает запись о книге.
	/// </summary>
	public LibraryBookNode Book
	{
		get { return _entry.Book; }
	}

	public override string DisplayTitle
	{
		get { return _entry.Book.BookTitle; }
	}
}
