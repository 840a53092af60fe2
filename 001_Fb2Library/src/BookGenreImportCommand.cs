using System;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Data;
using Fb2Library.Entities;
using Fb2Library.Import;

/// <summary>
/// Command for importing book genre.
/// </summary>
internal sealed class BookGenreImportCommand : ImportBookGenreCommandBase {
	private static readonly Func<DbManager, BookGenreImportCommand, int> addBookGenre =
		(db, command) => db.GetTable<BookGenre>().Insert(() => new BookGenre { BookId = command.BookId, GenreId = command.GenreId });

	/// <summary>
	/// Executes the command.
	/// </summary>
	/// <param name="dbManager">The db manager of the library to save update.</param>
	/// <param name="importContext">The import context.</param>
	public override void Execute(DbManager dbManager, BatchImportContext importContext) {
		// The command passes itself, so the genre data to store comes from this instance's
		// members.
		int bookGenreId = addBookGenre(dbManager, this);
	}
}
