using System;
using BLToolkit.Data;
using Fb2Library.Import;

sealed class AuthorImportCommand
    : ImportAuthorCommandBase
{
    private static readonly Func<DbManager, AuthorImportCommand, int> importQuery;

    /// <summary>
    /// Runs the import query for this author step. The count of affected rows is not used.
    /// </summary>
    public override void Execute( DbManager db, BatchImportContext context )
    {
        int affected = importQuery( db, this );
    }
}
