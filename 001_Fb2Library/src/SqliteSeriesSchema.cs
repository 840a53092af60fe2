/*
 * SQLite migration, marked obligatory, that adds a BINARY table of per-book content. Up creates it
 * with one row per book and content type, deleted with its BOOK row by cascade. It then queues an
 * action that sets user_version to 0, clears every BOOK Flags value and empties FTS_BOOK_PID. Down
 * queues an action copying body fields into FTS_BODY and then drops the table.
 */
using BLToolkit.Data;
using Fb2Library.Data.Migrations;
using System;

[MigrationExport("Sqlite", 3, IsObligatory = true)]
internal sealed class SqliteSeriesSchema : Migration
{
    /// <summary>
    /// Each action lambda is built on first use and cached in these statics, so later instances
    /// reuse the same delegate.
    /// </summary>
    private static Action<DbManager> IndexCacheInitProc = null;
    private static Action<DbManager> FtsCacheInitProc = null;

    public override void Up()
    {
        CreateTable("BINARY")
            .WithColumns(
                Column.Int("_id").AsPrimaryKey().AutoIncrement(),
                Column.Int("BookId").NotNull(),
                Column.String("ContentType").NotNull(),
                Column.Binary("Content").NotNull()
            )
            .ForeignKey("BookId")
                .References("BOOK")
                .OnDelete(ReferentialAction.Cascade)
            .Unique("BookId", "ContentType");

        AddOperation(new ActionOperation(IndexCacheInitProc ??
            (IndexCacheInitProc = o =>
            {
                o.SetCommand("begin; pragma user_version = 0; end;")
                    .ExecuteNonQuery();

                o.SetCommand("update BOOK set Flags = 0")
                    .ExecuteNonQuery();

                o.SetCommand("delete from FTS_BOOK_PID")
                    .ExecuteNonQuery();
            })));
    }

    public override void Down()
    {
        AddOperation(new ActionOperation(FtsCacheInitProc ??
            (FtsCacheInitProc = o =>
            {
                o.SetCommand("INSERT INTO FTS_BODY (docid, data) SELECT B.pid, BINARY(H.value) FROM FTS_BOOK_PID B INNER JOIN BOOK_FIELD H ON B.pid = H.book AND H.type = 'body'")
                    .ExecuteNonQuery();
            })));

        DropTable("BINARY");
    }
}
