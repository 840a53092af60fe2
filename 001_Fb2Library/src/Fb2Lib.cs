/*
 * Builds database settings from a file name and folder, and maps books to views, filling in a
 * missing book from the mapper's own id and title.
 */
using Fb2Library.Import;

internal sealed class DatabaseSettingsBuilder : Builder<DatabaseSettings> {
	public string FileName { get; set; }
	public string LibraryFolder { get; set; }

	protected override DatabaseSettings CreateTarget() {
		return new DatabaseSettings(DatabaseId, FileName, LibraryFolder);
	}
}

internal sealed class BookViewMapper : DocumentEntryBase<BookView, Book2> {
	public int OriginalBookId { get; set; }
	public string BookTitle { get; set; }

	protected override BookView CreateEntry(Book2 book) {
		if (book == null) {
			book = new Book2();
			book.BookId = OriginalBookId;
			book.BookTitle = BookTitle;
		}

		var result = new BookView(book);
		// Set even when a book was passed in, whatever that book's own id is.
		result.OriginalBookId = OriginalBookId;
		return result;
	}
}
