/*
 * Inserts one book-info row into the library database when an import batch runs this command,
 * copying the fields of the record that CreateBookInfo builds.
 */
using System;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Data;
using Fb2Library.Entities;
using Fb2Library.Import;

/// <summary>
/// Command for importing book info.
/// </summary>
internal sealed class BookInfoImportCommand : ImportBookInfoCommandBase {
	/// <summary>
	/// Built once and shared by all instances; only the columns listed here are copied, so a
	/// property added to BookInfo is not stored unless added here too.
	/// </summary>
	private static readonly Func<DbManager, BookInfo, int> addBook =
		(db, book) => db.GetTable<BookInfo>().Insert(() => new BookInfo
		{
			BookId = book.BookId, BookTitle = book.BookTitle, Genrelist = book.Genrelist, AuthorList = book.AuthorList, Lang = book.Lang, SrcLang = book.SrcLang,
			Version = book.Version, SequenceId = book.SequenceId, Sequence = book.Sequence, SequenceNumber = book.SequenceNumber, Extension = book.Extension,
			FileSize = book.FileSize, FilePath = book.FilePath, DateInserted = book.DateInserted
		});

	public override void Execute(DbManager dbManager, BatchImportContext importContext) {
		// The insert runs on the caller's dbManager.
		int bookId = addBook(dbManager, CreateBookInfo());
	}
}
