/*
 * Tests the migration pipeline: a migration records schema operations when Up runs, a generator
 * turns those operations into SQL statements, and a migrator picks pending migrations from
 * exported metadata and a version history. The first test passes one table's recorded operations
 * straight to a custom generator and compares the exact text. The other tests export four
 * migrations that each drop one table. They run them through a migrator that collects T-SQL in a
 * list instead of executing it, then check which versions are pending and the order of drops and
 * version records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Fb2Library.Data.Migrations;
using Xunit;

namespace Fb2Library.Tests
{
    public class MigrationTests
    {
        private sealed class BooksMigration : Migration
        {
            public override void Up()
            {
                CreateTable("books")
                    .WithColumns(Column.Int("book_id").AsPrimaryKey().AutoIncrement(),
                                 Column.Int("series_id"),
                                 Column.String("title", 100).NotNull())
                    .ForeignKey("series_id").References("series").OnDelete(ReferentialAction.Cascade)
                    .Index("title");
            }

            public override void Down()
            {
                DropTable("books");
            }
        }

        [Fact]
        public void SqliteGeneratorWritesTheRecordedTableWithItsKeyForeignKeyAndIndex()
        {
            var migration = new BooksMigration();
            // Up only records operations into Operations, so it must run before the generator
            // reads them; otherwise the generator gets an empty operation list.
            migration.Up();

            List<string> sql = new CustomMigrationSqlGenerator(migration.Operations).Generate()
                .Cast<MigrationSqlStatement>().Select(x => x.Sql).ToList();

            // The sequence of the key column becomes its inline identity text and the foreign key
            // goes inside CREATE TABLE, so only the table and the index remain as statements.
            string nl = Environment.NewLine, sep = StringTable.ejy(2004219196) + nl, type = StringTable.ejy(2004193598);
            // Each column line is indented four spaces and ends with sep; the constraint line has
            // none. The foreign key is named FK_books_series, and because References gave only a
            // table, the referenced column repeats the local column name.
            string table = StringTable.ejy(2004219611) + "books" + StringTable.ejy(2004219191) + nl
                + "    book_id" + type + StringTable.ejy(2004219392) + StringTable.ejy(2004219580) + StringTable.ejy(2004219531) + sep
                + "    series_id" + type + StringTable.ejy(2004219392) + sep
                + "    title" + type + StringTable.ejy(2004216973) + StringTable.ejy(2004193331) + "100" + StringTable.ejy(2004193395)
                + StringTable.ejy(2004219620) + sep
                + "    CONSTRAINT FK_books_series FOREIGN KEY (series_id) REFERENCES series (series_id) ON DELETE CASCADE"
                + StringTable.ejy(2004193395);
            // The expected index name is built as IX_ plus the table and column names joined by
            // underscores.
            string index = StringTable.ejy(2004219206) + StringTable.ejy(2004219226) + "IX_books_title" + StringTable.ejy(2004219311)
                + "books" + StringTable.ejy(2004193331) + "title" + StringTable.ejy(2004193395);
            Assert.Equal(new[] { table, index }, sql);
        }

        private sealed class DropMigration : Migration
        {
            private readonly string table;

            public DropMigration(string table)
            {
                this.table = table;
            }

            public override void Up()
            {
                DropTable(table);
            }

            public override void Down()
            {
            }
        }

        private sealed class VersionHistory : IHistoryRepository
        {
            /// <summary>
            /// Null means no version has been stored yet, as for a new database.
            /// </summary>
            public long? Stored;

            public IEnumerable<IMigrationMetadata> GetPendingMigrations(IEnumerable<IMigrationMetadata> localMigrations)
            {
                // Keeps versions strictly greater than Stored, so Stored 2 keeps 3 and 4 out of 1
                // to 4. Null keeps every migration.
                return localMigrations.Where(x => Stored == null || x.Version > Stored).ToList();
            }

            public IEnumerable<long> GetMigrationsSince(long migrationId)
            {
                return new long[0];
            }

            public IEnumerable<MigrationOperation> GetUpgradeOperations()
            {
                return new MigrationOperation[0];
            }

            public MigrationOperation UpdateVersion(long migrationId)
            {
                // The T-SQL generator turns this operation into a statement containing USING
                // (SELECT 'FBL', n), which the upgrade test looks for.
                return new UpdateVersionOperation(migrationId);
            }
        }

        /// <summary>
        /// Uses the T-SQL generator but collects SQL text in Script instead of running it, so tests
        /// can inspect the exact upgrade order.
        /// </summary>
        private sealed class SqlServerScriptMigrator : AbstractMigrator
        {
            public readonly List<string> Script = new List<string>();

            public SqlServerScriptMigrator(IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations, IHistoryRepository history)
                : base(migrations, history)
            {
            }

            protected override MigrationGenerator CreateGenerator(IEnumerable<MigrationOperation> operations)
            {
                return new Fb2Library.SqlServer.ConnectionProvider.TSqlMigrationGenerator(operations);
            }

            protected override void ExecuteStatements(IEnumerable<MigrationStatement> statements)
            {
                // Cast throws InvalidCastException if any statement is not a
                // MigrationSqlStatement.
                Script.AddRange(statements.Cast<MigrationSqlStatement>().Select(x => x.Sql));
            }
        }

        private static ExportFactory<Migration, IMigrationMetadata> Export(string table, int version, bool isInitial = false, int initialRevision = 0)
        {
            // InitialRevision is set only on initial exports, and every export is tagged
            // MsSql2008.
            var metadata = new MigrationExportAttribute("MsSql2008", version) { IsInitial = isInitial };
            if (isInitial)
                metadata.InitialRevision = initialRevision;
            // The factory yields a fresh DropMigration with a no-op release action.
            return new ExportFactory<Migration, IMigrationMetadata>(
                () => Tuple.Create<Migration, Action>(new DropMigration(table), () => { }), metadata);
        }

        [Fact]
        public void NewDatabaseGetsTheInitialMigrationAndThoseAfterItsRevisionEachFollowedByItsVersion()
        {
            // Versions are deliberately out of order, so the expected order 1, 4 shows that the
            // migrator sorts them.
            var migrations = new[] { Export("four", 4), Export("two", 2), Export("initial", 1, true, 3), Export("three", 3) };
            var migrator = new SqlServerScriptMigrator(migrations, new VersionHistory());

            // With no stored version, initial version 1 is pending and covers revision 3, so 2 and
            // 3 are skipped and only 4 follows.
            Assert.Equal(new long[] { 1, 4 }, migrator.GetPendingMigrations().Select(x => x.Version));
            migrator.Upgrade();

            Assert.Equal(4, migrator.Script.Count);
            Assert.Equal("DROP TABLE initial", migrator.Script[0]);
            // The record after the initial migration stores its revision 3, not its version 1.
            Assert.Contains("USING (SELECT 'FBL', 3) AS Source (Prefix, Version)", migrator.Script[1]);
            Assert.Equal("DROP TABLE four", migrator.Script[2]);
            Assert.Contains("USING (SELECT 'FBL', 4) AS Source (Prefix, Version)", migrator.Script[3]);
        }

        [Fact]
        public void ExistingDatabaseGetsOnlyTheMigrationsAfterItsVersion()
        {
            var migrations = new[] { Export("four", 4), Export("two", 2), Export("initial", 1, true, 3), Export("three", 3) };
            var migrator = new SqlServerScriptMigrator(migrations, new VersionHistory { Stored = 2 });

            // Stored 2 excludes the initial migration and version 2, leaving 3 and 4.
            Assert.Equal(new long[] { 3, 4 }, migrator.GetPendingMigrations().Select(x => x.Version));
        }
    }
}
