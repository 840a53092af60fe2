/*
 * Links a book to an author while a batch import runs, by inserting one BookAuthor row that holds
 * the command's BookId and AuthorId.
 */
using System;
using Fb2Library.Converters;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using BLToolkit.DataAccess;
using Fb2Library.Entities;
using Fb2Library.Import;

internal sealed class ImportBookAuthorsCommand : ImportBookAuthorCommandBase
{
    /// <summary>
    /// Built once and shared by every instance; the lambda reads the ids from the command passed
    /// in, so each call inserts that command's own pair.
    /// </summary>
    private static readonly Func<DbManager, ImportBookAuthorsCommand, int> DbFactory =
        (db, command) => db.GetTable<BookAuthor>().Insert(() => new BookAuthor { BookId = command.BookId, AuthorId = command.AuthorId });

    #region Overrides of ImportBookAuthorCommandBase

    public override void Execute(DbManager db, BatchImportContext context)
    {
        DbFactory(db, this);
    }

    #endregion
}
