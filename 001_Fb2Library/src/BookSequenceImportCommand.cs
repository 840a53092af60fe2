using System;
using System.Globalization;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Import;

/// <summary>
/// Command for putting a book into a series under its number.
/// </summary>
internal sealed class BookSequenceImportCommand : ImportBookSequenceCommandBase {
	private static readonly Func<DbManager, BookSequenceImportCommand, int> addBookSequence =
		(db, command) => db.GetTable<BookSequence>().Insert(() => new BookSequence { BookId = command.BookId, SequenceId = command.SequenceId, SequenceNumber = command.SequenceNumber.ToString(CultureInfo.InvariantCulture) });

	public override void Execute(DbManager dbManager, BatchImportContext importContext) {
		// The number is stored as plain text, not zero-padded.
		int bookSequenceId = addBookSequence(dbManager, this);
	}
}
