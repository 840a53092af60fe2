/*
 * Tests the data layer against real SQLite databases. A DatabaseSession's transactions must keep a
 * committed insert into the COLLECTION table and drop a rolled-back one. DbCommandWrapper must
 * read a scalar and stream rows into Book2 objects, converting SQLite's Int64 values.
 * DataAccessBase.FindOrCreateAuthor must find an author by names or by a synonym row, and create
 * and record one in the transaction only when nothing matches. File-backed tests use a GUID-named
 * temp file deleted in finally.
 */
using System;
using System.Collections.Generic;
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
            // A fresh GUID name keeps repeated or parallel runs from sharing one database file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            try
            {
                // The raw connection that builds the schema is disposed before the session opens
                // its own, so the table already exists when the session writes.
                using (var connection = new SQLiteConnection("Data Source=" + file))
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    // The table is created by hand with the column names the BookCollectionTable
                    // mapping must find, since the session only writes into it.
                    command.CommandText = "CREATE TABLE COLLECTION (COLLECTIONID INTEGER PRIMARY KEY, PARENTID INTEGER, NAME TEXT, TYPE INTEGER, FILTER TEXT, " +
                                          "LFT INTEGER, RGT INTEGER, UID TEXT, LIMITED INTEGER, MAX_LIMIT INTEGER)";
                    command.ExecuteNonQuery();
                }

                using (var session = new DatabaseSession(new SqliteDataProvider(), "Data Source=" + file))
                {
                    using (IDbTransaction transaction = session.BeginTransaction())
                    {
                        // Committed: this row must survive.
                        session.GetTable<BookCollectionTable>().Insert(() => new BookCollectionTable { CollectionId = 1, Name = "Read later", Left = 1, Right = 2, MaxCount = 10, Limit = true });
                        transaction.Commit();
                    }
                    using (IDbTransaction transaction = session.BeginTransaction())
                    {
                        // Rolled back: this row must vanish.
                        session.GetTable<BookCollectionTable>().Insert(() => new BookCollectionTable { CollectionId = 2, ParentId = 1, Name = "Dropped" });
                        transaction.Rollback();
                    }

                    // Single throws if a second row remained, so this one call checks both
                    // transactions.
                    BookCollectionTable saved = session.GetTable<BookCollectionTable>().Single();
                    Assert.Equal("Read later", saved.Name);
                    // ParentId was not set on insert, so it must read back as null rather than 0.
                    Assert.Null(saved.ParentId);
                    // The flag and the limit must read back as inserted, true and 10.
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
                    // Extra is selected but never asserted; the second row's NULL title and 0 flag
                    // check that NULL becomes a null string and 0 becomes false.
                    command.CommandText = "CREATE TABLE Books (BookId INTEGER, BookTitle TEXT, Read INTEGER, Extra TEXT); " +
                                          "INSERT INTO Books VALUES (7, 'First', 1, 'x'); INSERT INTO Books VALUES (9, NULL, 0, 'y')";
                    command.ExecuteNonQuery();
                }

                using (var count = new DbCommandWrapper(connection.CreateCommand()))
                {
                    count.CommandText = "SELECT COUNT(*) FROM Books";
                    // SQLite returns COUNT(*) as Int64; ReadFirstValue<int> must convert it, here
                    // to 2.
                    Assert.Equal(2, count.ReadFirstValue<int>());
                }

                using (var wrapper = new DbCommandWrapper(connection.CreateCommand()))
                {
                    wrapper.CommandText = "SELECT BookId, BookTitle, Read, Extra FROM Books ORDER BY BookId";
                    // ORDER BY BookId fixes the sequence as 7 then 9, so first and second are
                    // known.
                    using (IObjectReader<Fb2Library.Import.Book2> reader = wrapper.OpenReader<Fb2Library.Import.Book2>())
                    {
                        Fb2Library.Import.Book2 first = reader.Read();
                        Fb2Library.Import.Book2 second = reader.Read();
                        // A Read past the last row returns null, which is how a caller detects the
                        // end.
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

        /// <summary>
        /// Author record for FindOrCreateAuthor in which only the three name parts vary; the
        /// remaining members return null or empty lists.
        /// </summary>
        private sealed class AuthorNode : Fb2Library.ObjectModel.IAuthorInfoNode
        {
            public AuthorNode(string firstName, string middleName, string lastName)
            {
                FirstName = firstName;
                MiddleName = middleName;
                LastName = lastName;
                Homepage = new List<string>();
                Email = new List<string>();
            }

            public string Id { get; set; }
            public string FirstName { get; private set; }
            public string MiddleName { get; private set; }
            public string LastName { get; private set; }
            public string NickName { get { return null; } }
            public string DisplayName { get { return null; } }
            public IList<string> Homepage { get; private set; }
            public IList<string> Email { get; private set; }
            public string AuthorInfo { get { return null; } }
        }

        /// <summary>
        /// Collects the authors FindOrCreateAuthor creates, letting the test tell a found author
        /// from a new one; AddedSequences returns null because this test adds no series.
        /// </summary>
        internal sealed class BookWrite : Fb2Library.Import.IDataAccessTransaction
        {
            private readonly List<Fb2Library.Entities.Author> authors = new List<Fb2Library.Entities.Author>();

            public IList<Fb2Library.Entities.Author> AddedAuthors { get { return authors; } }
            public IList<Fb2Library.Entities.SequenceInfo> AddedSequences { get { return null; } }
        }

        [Fact]
        public void AccessProviderFindsAnAuthorByNamesOrSynonymAndCreatesOnlyAnUnknownOne()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            try
            {
                using (var connection = new SQLiteConnection("Data Source=" + file))
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    // The two tables get only the columns the lookup touches; the synonym row
                    // points at author 1 under a different first name with the same last name.
                    command.CommandText = "CREATE TABLE Authors (AuthorId INTEGER PRIMARY KEY, FirstName TEXT, MiddleName TEXT, LastName TEXT, NickName TEXT, EMail TEXT, Homepage TEXT, Info TEXT, FullName TEXT, DisplayName TEXT); " +
                                          "CREATE TABLE AUTOR_SYNONIMS (Id INTEGER PRIMARY KEY, AuthorId INTEGER, FirstName TEXT, MiddleName TEXT, LastName TEXT, NickName TEXT); " +
                                          "INSERT INTO Authors (AuthorId, FirstName, LastName) VALUES (1, 'Lev', 'Tolstoy'); " +
                                          "INSERT INTO AUTOR_SYNONIMS (AuthorId, FirstName, LastName) VALUES (1, 'Leo', 'Tolstoy')";
                    command.ExecuteNonQuery();
                }

                var access = new DataAccessBase();
                var transaction = new BookWrite();
                // The DbManager opens its own connection to the file, which is one reason the
                // finally block clears the pools before deleting.
                using (var db = new BLToolkit.Data.DbManager(new SqliteDataProvider(), "Data Source=" + file))
                {
                    // A middle name the row lacks still matches; a synonym leads to its author.
                    Assert.Equal(1, access.FindOrCreateAuthor(new AuthorNode("Lev", "Nikolayevich", "Tolstoy"), db, transaction).Id);
                    Assert.Equal(1, access.FindOrCreateAuthor(new AuthorNode("Leo", null, "Tolstoy"), db, transaction).Id);
                    Assert.Empty(transaction.AddedAuthors);

                    // No author or synonym matches, so a new row gets the next integer key, 2, and
                    // the same entity is added to the transaction.
                    Fb2Library.Entities.Author created = access.FindOrCreateAuthor(new AuthorNode("Anna", null, "Akhmatova"), db, transaction);
                    Assert.Equal(2, created.Id);
                    Assert.Same(created, transaction.AddedAuthors.Single());
                    // An empty middle name must still find the author created without one; a new
                    // row would have id 3.
                    Assert.Equal(2, access.FindOrCreateAuthor(new AuthorNode("Anna", "", "Akhmatova"), db, transaction).Id);
                }
            }
            finally
            {
                // Clearing the pools closes pooled connections still holding the file, which
                // File.Delete needs.
                SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }
    }
}
