/*
 * Inserts one genre row linking GenreCode to its parent group code, with the Russian description
 * cut to 51 characters and the English one to 50; Execute runs the static insert lambda on the
 * given database and ignores the context.
 */
using System;
using BLToolkit.Data;
using Fb2Library.Entities;
using BLToolkit.Data.Linq;
using Fb2Library.Import;

internal sealed class GenreImportCommand : ImportGenreCommandBase
{
    private static readonly Func<DbManager, GenreImportCommand, int> executeQuery =
        (db, command) => db.GetTable<GenreInfo>().Insert(() => new GenreInfo { GenreCode = command.GenreCode, ParentCode = command.GenreGroupCode, RuDescription = command.RuDescription, EnDescription = command.EnDescription });

    public string RuDescription { get { return TextSanitizer.Truncate(Desc, 51); } }
    public string EnDescription { get { return TextSanitizer.Truncate(EnDesc, 50); } }

    public override void Execute(DbManager db, BatchImportContext context)
    {
        executeQuery.Invoke(db, this);
    }
}
