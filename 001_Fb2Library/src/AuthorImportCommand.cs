/*
 * Inserts one Author row through a BLToolkit LINQ insert, taking the id and all five name parts
 * from this command's own properties. Execute runs that cached query once and does not use the
 * batch context.
 */
using System;
using BLToolkit.Data;
using Fb2Library.Entities;
using BLToolkit.Data.Linq;
using Fb2Library.Import;

sealed class AuthorImportCommand
    : ImportAuthorCommandBase
{
    private static readonly Func<DbManager, AuthorImportCommand, int> importQuery =
        (db, command) => db.GetTable<Author>().Insert(() => new Author { AuthorId = command.AuthorId, FirstName = command.FirstName, MiddleName = command.MiddleName, LastName = command.LastName, NickName = command.NickName, FullName = command.FullName });

    public override void Execute( DbManager db, BatchImportContext context )
    {
        int affected = importQuery( db, this );
    }
}
