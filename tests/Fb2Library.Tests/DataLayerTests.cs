using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using BLToolkit.Data.DataProvider;
using BLToolkit.Data.Linq;
using Xunit;

namespace Fb2Library.Tests
{
    public class DataLayerTests
    {
        [Fact]
        public void SessionKeepsCommittedCollectionAndDropsRolledBackOne()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            try
            {
                using (var connection = new SQLiteConnection("Data Source=" + file))
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    command.CommandText = "CREATE TABLE COLLECTION (COLLECTIONID INTEGER PRIMARY KEY, PARENTID INTEGER, NAME TEXT, TYPE INTEGER, FILTER TEXT, " +
                                          "LFT INTEGER, RGT INTEGER, UID TEXT, LIMITED INTEGER, MAX_LIMIT INTEGER)";
                    command.ExecuteNonQuery();
                }

                using (var session = new DatabaseSession(new SqliteDataProvider(), "Data Source=" + file))
                {
                    using (IDbTransaction transaction = session.BeginTransaction())
                    {
                        session.GetTable<BookCollectionTable>().Insert(() => new BookCollectionTable { CollectionId = 1, Name = "Read later", Left = 1, Right = 2, MaxCount = 10, Limit = true });
                        transaction.Commit();
                    }
                    using (IDbTransaction transaction = session.BeginTransaction())
                    {
                        session.GetTable<BookCollectionTable>().Insert(() => new BookCollectionTable { CollectionId = 2, ParentId = 1, Name = "Dropped" });
                        transaction.Rollback();
                    }

                    BookCollectionTable saved = session.GetTable<BookCollectionTable>().Single();
                    Assert.Equal("Read later", saved.Name);
                    Assert.Null(saved.ParentId);
                    Assert.True(saved.Limit);
                    Assert.Equal(10, saved.MaxCount);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CommandWrapperReadsAnotherLibrarysBooksThroughTheConvertersOfTheirColumnTypes()
        {
            // As LibraryImportStrategy reads a MyHomeLib database: the count, then Book2 entries streamed by column
            // name. SQLite hands integers out as Int64, so each value goes through the (Int64, target) converter.
            using (var connection = new SQLiteConnection("Data Source=:memory:"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "CREATE TABLE Books (BookId INTEGER, BookTitle TEXT, Read INTEGER, Extra TEXT); " +
                                          "INSERT INTO Books VALUES (7, 'First', 1, 'x'); INSERT INTO Books VALUES (9, NULL, 0, 'y')";
                    command.ExecuteNonQuery();
                }

                using (var count = new DbCommandWrapper(connection.CreateCommand()))
                {
                    count.CommandText = "SELECT COUNT(*) FROM Books";
                    Assert.Equal(2, count.ReadFirstValue<int>());
                }

                using (var wrapper = new DbCommandWrapper(connection.CreateCommand()))
                {
                    wrapper.CommandText = "SELECT BookId, BookTitle, Read, Extra FROM Books ORDER BY BookId";
                    using (IObjectReader<Fb2Library.Import.Book2> reader = wrapper.OpenReader<Fb2Library.Import.Book2>())
                    {
                        Fb2Library.Import.Book2 first = reader.Read();
                        Fb2Library.Import.Book2 second = reader.Read();
                        Assert.Null(reader.Read());

                        Assert.Equal(7, first.BookId);
                        Assert.Equal("First", first.BookTitle);
                        Assert.True(first.Read);
                        Assert.Equal(9, second.BookId);
                        Assert.Null(second.BookTitle);
                        Assert.False(second.Read);
                    }
                }
            }
        }
    }
}
