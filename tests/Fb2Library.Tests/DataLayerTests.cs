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
    }
}
