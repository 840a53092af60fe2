/*
 * Migration step 2 for "MsSql2008" adds book-count tables for authors, genres and sequences. Each
 * table is keyed by its parent id and its rows are cascade-deleted with the parent row. Triggers
 * on the three link tables keep the counts current: deletions subtract, and insertions add or
 * create a row. After the triggers exist, one INSERT per table loads the counts of existing links.
 * Down drops the three tables and then the triggers.
 */
namespace Fb2Library.SqlServer.ConnectionProvider.Migrations {
    using Fb2Library.Data.Migrations;

    [MigrationExport("MsSql2008", 2)]
    internal class AddStatTablesMigration : Migration {
        /// <summary>
        /// Sends raw SQL through ExecuteSqlOperation, which throws on null or empty text.
        /// </summary>
        private void Execute(string sql) {
            this.AddOperation(new ExecuteSqlOperation(sql));
        }

        public override void Up() {
            // BOOK_COUNT is NOT NULL with default 0, so the trigger arithmetic never works on null
            // counts.
            this.CreateTable("AUTOR_STATS")
                .WithColumns(
                    Column.Int("AUTORID").AsPrimaryKey(),
                    Column.Int("BOOK_COUNT").NotNull().DefaultValue(0)
                )
                .ForeignKey("AUTORID").References("AUTOR").OnDelete(ReferentialAction.Cascade);

            this.CreateTable("GENRE_STATS")
                .WithColumns(
                    Column.String("GENREID", length: 25).AsPrimaryKey(),
                    Column.Int("BOOK_COUNT").NotNull().DefaultValue(0)
                )
                .ForeignKey("GENREID").References("GENRE").OnDelete(ReferentialAction.Cascade);

            this.CreateTable("SEQUENCE_STATS")
                .WithColumns(
                    Column.Int("SEQUENCEID").AsPrimaryKey(),
                    Column.Int("BOOK_COUNT").NotNull().DefaultValue(0)
                )
                .ForeignKey("SEQUENCEID").References("SEQUENCES").OnDelete(ReferentialAction.Cascade);

            // Example: inserting two BOOK_AUTOR rows for author 7 with no stats row makes the
            // MERGE insert (7, 2). Deleting one of them later makes the UPDATE subtract 1, leaving
            // (7, 1). Deleted links whose author has no stats row are dropped by the inner join. A
            // count of 0 leaves the row in place.
            this.Execute(@"
                CREATE TRIGGER UPDATE_AUTOR_STATS ON dbo.BOOK_AUTOR
                AFTER INSERT, DELETE
                AS 
                BEGIN
	                UPDATE b SET BOOK_COUNT = BOOK_COUNT - d.CNT FROM AUTOR_STATS b
	                INNER JOIN (SELECT AUTORID, COUNT(*) AS CNT FROM Deleted GROUP BY AUTORID) AS d ON d.AUTORID = b.AUTORID;

	                MERGE AUTOR_STATS AS Target
	                USING (SELECT AUTORID, COUNT(*) AS BOOK_COUNT FROM Inserted GROUP BY AUTORID) AS Source (AUTORID, BOOK_COUNT)
	                ON (Target.AUTORID = Source.AUTORID) 
	                WHEN MATCHED THEN UPDATE SET Target.BOOK_COUNT = Target.BOOK_COUNT + Source.BOOK_COUNT
	                WHEN NOT MATCHED THEN INSERT (AUTORID, BOOK_COUNT) VALUES (source.AUTORID, source.BOOK_COUNT);
                END");

            // Same pattern as the author trigger, keyed by the string GENREID.
            this.Execute(@"
                CREATE TRIGGER UPDATE_GENRE_STATS ON dbo.BOOK_GENRE
                AFTER INSERT, DELETE
                AS 
                BEGIN
	                UPDATE b SET BOOK_COUNT = BOOK_COUNT - d.CNT FROM GENRE_STATS b
	                INNER JOIN (SELECT GENREID, COUNT(*) AS CNT FROM Deleted GROUP BY GENREID) AS d ON d.GENREID = b.GENREID;

	                MERGE GENRE_STATS AS Target
	                USING (SELECT GENREID, COUNT(*) AS BOOK_COUNT FROM Inserted GROUP BY GENREID) AS Source (GENREID, BOOK_COUNT)
	                ON (Target.GENREID = Source.GENREID) 
	                WHEN MATCHED THEN UPDATE SET Target.BOOK_COUNT = Target.BOOK_COUNT + Source.BOOK_COUNT
	                WHEN NOT MATCHED THEN INSERT (GENREID, BOOK_COUNT) VALUES (source.GENREID, source.BOOK_COUNT);
                END");

            // Same pattern again, for BOOK_SEQUENCE rows and SEQUENCE_STATS.
            this.Execute(@"
                CREATE TRIGGER UPDATE_SEQUENCE_STATS ON dbo.BOOK_SEQUENCE
                AFTER INSERT, DELETE
                AS 
                BEGIN
	                UPDATE b SET BOOK_COUNT = BOOK_COUNT - d.CNT FROM SEQUENCE_STATS b
	                INNER JOIN (SELECT SEQUENCEID, COUNT(*) AS CNT FROM Deleted GROUP BY SEQUENCEID) AS d ON d.SEQUENCEID = b.SEQUENCEID;

	                MERGE SEQUENCE_STATS AS Target
	                USING (SELECT SEQUENCEID, COUNT(*) AS BOOK_COUNT FROM Inserted GROUP BY SEQUENCEID) AS Source (SEQUENCEID, BOOK_COUNT)
	                ON (Target.SEQUENCEID = Source.SEQUENCEID) 
	                WHEN MATCHED THEN UPDATE SET Target.BOOK_COUNT = Target.BOOK_COUNT + Source.BOOK_COUNT
	                WHEN NOT MATCHED THEN INSERT (SEQUENCEID, BOOK_COUNT) VALUES (source.SEQUENCEID, source.BOOK_COUNT);
                END");

            // Обновление статистики после добавления новых таблиц (может занять много времени).
            this.Execute("INSERT INTO AUTOR_STATS SELECT AUTORID, COUNT(BOOKID) AS BOOK_COUNT FROM BOOK_AUTOR GROUP BY AUTORID");
            // Each statement inserts one row per distinct id found in the link table, with its
            // number of links as the count.
            this.Execute("INSERT INTO GENRE_STATS SELECT GENREID, COUNT(BOOKID) AS BOOK_COUNT FROM BOOK_GENRE GROUP BY GENREID");
            this.Execute("INSERT INTO SEQUENCE_STATS SELECT SEQUENCEID, COUNT(BOOKID) AS BOOK_COUNT FROM BOOK_SEQUENCE GROUP BY SEQUENCEID");
        }

        public override void Down() {
            // The triggers are on the link tables, so the stats tables can be dropped first; the
            // triggers are removed right after.
            this.DropTable("AUTOR_STATS");
            this.DropTable("GENRE_STATS");
            this.DropTable("SEQUENCE_STATS");

            this.Execute("DROP TRIGGER UPDATE_AUTOR_STATS");
            this.Execute("DROP TRIGGER UPDATE_GENRE_STATS");
            this.Execute("DROP TRIGGER UPDATE_SEQUENCE_STATS");
        }
    }
}
