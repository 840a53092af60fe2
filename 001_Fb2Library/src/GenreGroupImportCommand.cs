/*
 * Inserts one genre group row with Code as its Id and with Russian and English names cut to 30
 * characters; Execute ignores the batch context and runs the shared static insert lambda on the
 * given database.
 */
using System;
using BLToolkit.Data;
using Fb2Library.Entities;
using BLToolkit.Data.Linq;
using Fb2Library.Import;

internal sealed class GenreGroupImportCommand : ImportGenreGroupCommandBase
{
    private static readonly Func<DbManager, GenreGroupImportCommand, int> executeQuery =
        (db, command) => db.GetTable<GenreGroup>().Insert(() => new GenreGroup { Id = command.Code, RuName = command.RuDescription, EnName = command.EnDescription });

    public string RuDescription { get { return TextSanitizer.Truncate(Name, 30); } }
    public string EnDescription { get { return TextSanitizer.Truncate(EnName, 30); } }

    public override void Execute(DbManager db, BatchImportContext context)
    {
        executeQuery.Invoke(db, this);
    }
}
