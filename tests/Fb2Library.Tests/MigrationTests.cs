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
            migration.Up();

            List<string> sql = new CustomMigrationSqlGenerator(migration.Operations).Generate()
                .Cast<MigrationSqlStatement>().Select(x => x.Sql).ToList();

            // The sequence of the key column becomes its inline identity text and the foreign key
            // goes inside CREATE TABLE, so only the table and the index remain as statements.
            string nl = Environment.NewLine, sep = StringTable.ejy(2004219196) + nl, type = StringTable.ejy(2004193598);
            string table = StringTable.ejy(2004219611) + "books" + StringTable.ejy(2004219191) + nl
                + "    book_id" + type + StringTable.ejy(2004219392) + StringTable.ejy(2004219580) + StringTable.ejy(2004219531) + sep
                + "    series_id" + type + StringTable.ejy(2004219392) + sep
                + "    title" + type + StringTable.ejy(2004216973) + StringTable.ejy(2004193331) + "100" + StringTable.ejy(2004193395)
                + StringTable.ejy(2004219620) + sep
                + "    CONSTRAINT FK_books_series FOREIGN KEY (series_id) REFERENCES series (series_id) ON DELETE CASCADE"
                + StringTable.ejy(2004193395);
            string index = StringTable.ejy(2004219206) + StringTable.ejy(2004219226) + "IX_books_title" + StringTable.ejy(2004219311)
                + "books" + StringTable.ejy(2004193331) + "title" + StringTable.ejy(2004193395);
            Assert.Equal(new[] { table, index }, sql);
        }
    }
}
