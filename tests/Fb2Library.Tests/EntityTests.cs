/*
 * Checks which books count as available. It builds two tables in an in-memory SQLite database: one
 * book with a file name, one with only a BOOK_STORAGE row, and one with neither. It then runs the
 * same filter the lists use, FileName or Linq.IsBookExists, and expects books 1 and 2.
 */
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.Entities;
using Xunit;

namespace Fb2Library.Tests
{
    public class EntityTests
    {
        [Fact]
        public void BookIsAvailableWhenItHasAFileNameOrItsContentIsStoredInTheDatabase()
        {
            using (var db = new DbManager(new SqliteDataProvider(), "Data Source=:memory:"))
            {
                db.SetCommand("CREATE TABLE Books (BookId INTEGER PRIMARY KEY, FileName TEXT)").ExecuteNonQuery();
                db.SetCommand("CREATE TABLE BOOK_STORAGE (Id INTEGER PRIMARY KEY, BookId INTEGER, Ext TEXT, Text BLOB)").ExecuteNonQuery();
                // Book 3 has neither a file name nor a storage row, so it is the only one the
                // filter must drop.
                db.SetCommand("INSERT INTO Books (BookId, FileName) VALUES (1, 'a.fb2'), (2, NULL), (3, NULL)").ExecuteNonQuery();
                db.SetCommand("INSERT INTO BOOK_STORAGE (BookId, Ext) VALUES (2, 'FB2')").ExecuteNonQuery();

                // The same condition the author, genre and series lists count their local books by.
                int[] available = db.GetTable<BookInfo>()
                    .Where(b => b.FileName != null || Fb2Library.Entities.Linq.IsBookExists(db, b))
                    .Select(b => b.BookId)
                    .ToArray();

                Assert.Equal(new[] { 1, 2 }, available);
            }
        }
    }
}
