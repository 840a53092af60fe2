using System;
using BLToolkit.Data;
using Fb2Library.Data;
using Fb2Library.Entities;
using Fb2Library.Import;

/// <summary>
/// Command for importing book info.
/// </summary>
internal sealed class BookInfoImportCommand : ImportBookInfoCommandBase {
	private static readonly Func<DbManager, BookInfo, int> addBook;

	public override void Execute(DbManager dbManager, BatchImportContext importContext) {
		// A new BookInfo is built from this command on each call and passed on for storage.
		int bookId = addBook(dbManager, CreateBookInfo());
	}
}
