/*
 * Tests what the Database tools page shows. It covers the SQLite and Firebird info view models
 * that report a library's header, page size and file size. It also covers the statistics queries
 * on a Firebird library written through DataAccessBase, and SQLiteBlob's segmented writes into a
 * preallocated blob. View models and DataAccessBase come from MEF composition containers whose
 * imports the test adds by hand in a CompositionBatch. The Firebird tests rely on
 * LibraryDatabaseTests helpers to create, open and drop libraries, and every test removes its
 * uniquely named file in finally.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using EQATEC.Analytics.Monitor;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.DatabaseTools.Models;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Services;
using FirebirdSql.Data.FirebirdClient;
using Xunit;
using DatabaseInfoViewModel = Fb2Library.ViewModels.DatabaseInfoViewModel;
using SQLiteBlob = Fb2Library.Data.SQLiteBlob;
using SQLiteBlobAccess = Fb2Library.Data.SQLiteBlobAccess;

namespace Fb2Library.Tests
{
    public class DatabaseToolsTests
    {
        // The open library as the program's connection provider hands it to the database page.
        private sealed class OpenLibrary : IConnectionProvider
        {
            private readonly string connectionString;
            private readonly string dataProviderName;
            private readonly DataProviderBase dataProvider;

            public OpenLibrary(string connectionString, string dataProviderName, DataProviderBase dataProvider)
            {
                this.connectionString = connectionString;
                this.dataProviderName = dataProviderName;
                this.dataProvider = dataProvider;
            }

            public string ConnectionString { get { return connectionString; } }
            public string DataProviderName { get { return dataProviderName; } }
            public DataProviderBase DataProvider { get { return dataProvider; } }
            public bool IsReadOnly { get { return false; } }
            public bool IsEmbedded { get { return true; } }
            public bool IsUnicode { get { return true; } }
            public System.Collections.Generic.IDictionary<string, string> Parameters { get { return null; } }
            public ISchemaVersion SchemaVersion { get { throw new NotSupportedException(); } }
            public void Reconnect() { throw new NotSupportedException(); }
            public void ClearAllPools() { throw new NotSupportedException(); }
            public AbstractMigrator CreateMigrator() { throw new NotSupportedException(); }
            public IDatabaseAccessProvider CreateAccessProvider() { throw new NotSupportedException(); }
            public IStorageService CreateStorage() { throw new NotSupportedException(); }
            public IImportCommandFactory CreateCommandFactory() { throw new NotSupportedException(); }
            /// <summary>
            /// Both overloads bind the stored data provider, so every query the view model runs
            /// goes through the SQLite provider.
            /// </summary>
            public DbManager CreateDbManager(string connectionString) { return new DbManager(dataProvider, connectionString); }
            public DbManager CreateDbManager(IDbConnection connection) { return new DbManager(dataProvider, connection); }
        }

        /// <summary>
        /// Runs one statement and disposes its command; all schema and row setup here goes through
        /// it.
        /// </summary>
        private static void Execute(SQLiteConnection connection, string sql)
        {
            using (SQLiteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void SQLiteInfoViewModelReportsTheLibrarysHeaderAndSizes()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fbl");
            string connectionString = "Data Source=" + file;
            try
            {
                long pageSize, pageCount;
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    // The header row as the DatabaseInfo entity maps it.
                    Execute(connection, "CREATE TABLE Database (DatabaseId TEXT, DatabaseName TEXT, Version TEXT, NamingPattern TEXT, MountPoint TEXT, " +
                                        "WorkMode INTEGER, Description TEXT, \"LIMIT\" INTEGER, ObjectCount INTEGER, Options INTEGER, Deleted INTEGER, Cover INTEGER)");
                    // A single header row whose values the view model must echo back unchanged.
                    Execute(connection, "INSERT INTO Database VALUES ('5d1c6f1e-0000-4000-8000-000000000001', 'Books', '1.6.3.0', '%a/%t', '/srv/books', 1, NULL, 0, 0, 0, 0, 0)");
                    Execute(connection, "CREATE TABLE BOOK (BOOKID INTEGER PRIMARY KEY, TITLE TEXT)");
                    // 200 rows of 500 characters spread the data over many pages, so the size
                    // comparisons use more than a page or two.
                    for (int i = 0; i < 200; i++)
                        Execute(connection, "INSERT INTO BOOK (TITLE) VALUES ('" + new string('x', 500) + "')");
                    // The expected page size and page count are read on the same connection before
                    // it closes, for comparison with the view model's figures.
                    using (SQLiteCommand command = new SQLiteCommand("PRAGMA page_size", connection))
                        pageSize = (long)command.ExecuteScalar();
                    using (SQLiteCommand command = new SQLiteCommand("PRAGMA page_count", connection))
                        pageCount = (long)command.ExecuteScalar();
                }

                // The page looks its view model up by the library's data provider name.
                using (CompositionContainer container = new CompositionContainer(new TypeCatalog(typeof(FblDatabaseViewModel))))
                {
                    CompositionBatch batch = new CompositionBatch();
                    batch.AddExportedValue<IConnectionProvider>(new OpenLibrary(connectionString, "SQLite", new SqliteDataProvider()));
                    container.Compose(batch);

                    // The contract name matches the provider name given to OpenLibrary; with no
                    // such export the call returns null and the next assertion fails.
                    FblDatabaseViewModel viewModel = (FblDatabaseViewModel)container.GetExportedValueOrDefault<DatabaseInfoViewModel>("SQLite");

                    // DatabaseName is the file name without extension, while FileName carries the
                    // full path.
                    Assert.Equal(Path.GetFileNameWithoutExtension(file), viewModel.DatabaseName);
                    Assert.Equal(file, viewModel.FileName);
                    Assert.Equal("5d1c6f1e-0000-4000-8000-000000000001", viewModel.DatabaseId);
                    Assert.Equal("1.6.3.0", viewModel.SchemaVersion);
                    Assert.Equal("%a/%t", viewModel.NamingPattern);
                    Assert.Equal("/srv/books", viewModel.MountPoint);
                    Assert.Equal(1, viewModel.WorkingMode);
                    Assert.Equal(pageSize, viewModel.PageSize);
                    Assert.Equal(pageCount, viewModel.DatabaseSizeInPages);
                    Assert.Equal(new FileInfo(file).Length, (long)viewModel.DatabaseSizeInPages * viewModel.PageSize);
                    // The size shown counts 30 pages more than the file holds.
                    Assert.Equal((pageCount + 30) * pageSize, viewModel.FileSize);
                    // A new SQLite database stores text as UTF-8 by default, and the view model
                    // reports that name.
                    Assert.Equal("UTF-8", viewModel.DatabaseEncoding);
                    // Only non-emptiness is checked, since the text depends on the SQLite library
                    // loaded.
                    Assert.False(string.IsNullOrEmpty(viewModel.ServerVersion));
                }
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }

        [Fact]
        public void FirebirdInfoViewModelReportsTheServersFiguresForTheLibrary()
        {
            // The file name is appended to the FirebirdData prefix, giving each run its own
            // database.
            string file = LibraryDatabaseTests.FirebirdData + Guid.NewGuid().ToString("N") + ".fdb";
            try
            {
                // A library the program creates, opened as it opens a file.
                CompositionContainer parts = LibraryDatabaseTests.Compose(typeof(LegacyDatabaseFactory), typeof(FirebirdInitialSchema));
                // NewLibrary builds the header with the given id, which the DatabaseId assertion
                // expects back.
                parts.GetExportedValue<LegacyDatabaseFactory>().CreateDatabase(file, LibraryDatabaseTests.NewLibrary("5d1c6f1e-0000-4000-8000-000000000002"));
                IConnectionProvider provider = LibraryDatabaseTests.FirebirdProvider(parts, file);

                // Mono has no WPF, and the view model's importing constructor takes the main
                // window: it is made without it, given the library, and told its imports are in.
                FdpDatabaseViewModel viewModel = (FdpDatabaseViewModel)FormatterServices.GetUninitializedObject(typeof(FdpDatabaseViewModel));
                // The private field is set by reflection because the constructor never ran; if the
                // name "connectionProvider" no longer matched, GetField would return null and
                // SetValue would throw.
                typeof(FdpDatabaseViewModel).GetField("connectionProvider", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, provider);
                // Called by hand, as composition would after filling imports; it must load every
                // figure asserted below.
                viewModel.OnImportsSatisfied();

                int pages, pageSize;
                using (FbConnection connection = new FbConnection(provider.ConnectionString))
                {
                    connection.Open();
                    // The expected page count and page size come straight from the server through
                    // FbDatabaseInfo.
                    pages = new FbDatabaseInfo(connection).GetDatabaseSizeInPages();
                    pageSize = new FbDatabaseInfo(connection).GetPageSize();
                }
                Assert.Equal(Path.GetFileNameWithoutExtension(file), viewModel.DatabaseName);
                // FileName is expected to stay null for the Firebird library, unlike on the SQLite
                // page.
                Assert.Null(viewModel.FileName);
                Assert.Equal("5d1c6f1e-0000-4000-8000-000000000002", viewModel.DatabaseId);
                Assert.Equal("*AA*\\*BN*", viewModel.NamingPattern);
                Assert.Equal("/books", viewModel.MountPoint);
                Assert.Equal(1, viewModel.WorkingMode);
                Assert.Equal("1.2.1", viewModel.SchemaVersion);
                Assert.False(viewModel.IsSchemaUpgradeSupported);
                Assert.Equal(pages, viewModel.DatabaseSizeInPages);
                // Same 30-page surplus as on the SQLite page; pageSize is widened to long so the
                // product is computed in long.
                Assert.Equal((pages + 30) * (long)pageSize, viewModel.FileSize);
                Assert.False(viewModel.IsReadOnly);
                Assert.Equal("12.0", viewModel.ODSVersion);
                // Only a substring of the server's version text is matched, leaving the rest free.
                Assert.Contains("Firebird 3.0", viewModel.ServerVersion);
                Assert.Equal("UTF8", viewModel.DatabaseCharset);
            }
            finally
            {
                // Runs even when an assertion fails, so no library file is left behind.
                LibraryDatabaseTests.DropFirebird(file);
            }
        }

        /// <summary>DataAccessBase as the open Firebird library composes it: the write of the import and of a book's edit.</summary>
        internal static CompositionContainer FirebirdWrite(IConnectionProvider provider)
        {
            var parts = new CompositionContainer(new TypeCatalog(typeof(DataAccessBase), typeof(GroupCatalog), typeof(EventAggregator), typeof(DatabaseSchemaManager)));
            var batch = new CompositionBatch();
            batch.AddExportedValue(provider);
            batch.AddExportedValue<IUserInfoProvider>(new ImportTests.LibraryUser());
            batch.AddExportedValue<IAnalyticsMonitor>(null);
            batch.AddExportedValue<IConfigManager>(null);
            parts.Compose(batch);
            return parts;
        }

        /// <summary>
        /// The Database page's statistics (DatabaseInfoView.UpdateCollectionStatistic's queries, run as it runs them: the
        /// page is WPF) on a library the program creates count the books, authors and series written to it.
        /// </summary>
        [Fact]
        public void FirebirdStatisticsCountTheBooksAuthorsAndSeriesWritten()
        {
            string file = LibraryDatabaseTests.FirebirdData + Guid.NewGuid().ToString("N") + ".fdb";
            try
            {
                CompositionContainer factory = LibraryDatabaseTests.Compose(typeof(LegacyDatabaseFactory), typeof(FirebirdInitialSchema));
                factory.GetExportedValue<LegacyDatabaseFactory>().CreateDatabase(file, LibraryDatabaseTests.NewLibrary(Guid.NewGuid().ToString()));
                IConnectionProvider provider = LibraryDatabaseTests.FirebirdProvider(factory, file);
                // Two books and three distinct author names, with a series only on the first, give
                // the counts 2, 3 and 1 asserted below.
                var books = new[]
                {
                    new ImportTests.Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-1", Sequence = "Lem's novels", Authors = new[] { new ImportTests.Person { First = "Stanisław", Last = "Lem" } } },
                    new ImportTests.Book { Title = "Roadside Picnic", Genre = "sf", DocumentId = "doc-2", Authors = new[] { new ImportTests.Person { First = "Arkady", Last = "Strugatsky" }, new ImportTests.Person { First = "Boris", Last = "Strugatsky" } } }
                };
                DataAccessBase access = FirebirdWrite(provider).GetExportedValue<DataAccessBase>();
                // ImportTests is disposed with the block; its ReadThroughFactory parses each
                // written FB2 file into what UpdateFictionBook stores with every field selected.
                using (var import = new ImportTests())
                using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
                {
                    foreach (ImportTests.Book book in books)
                    {
                        // Each book goes to its own temp FB2 file, is written to the library, and
                        // the file is deleted right after.
                        string path = book.Write(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fb2"));
                        access.UpdateFictionBook(db, new BookInfo(), import.ReadThroughFactory(path), UpdateBookFields.All);
                        File.Delete(path);
                    }
                }

                // A separate DbManager on the provider runs the page's queries after the writing
                // manager is disposed.
                using (DbManager manager = new DbManager(provider.DataProvider, provider.ConnectionString))
                {
                    // The aliases are the names ExecuteObject maps onto BookInfoDataModel; only
                    // the count and the earliest date are asserted.
                    manager.SetCommand("SELECT COUNT(BOOKID) AS BOOKCOUNT, MIN(DATEIN) AS MINDATE, MAX(DATEIN) AS MAXDATE, SUM(FILESIZE) AS TOTALSIZE FROM BOOK");
                    BookInfoDataModel bookInfo = manager.ExecuteObject<BookInfoDataModel>();
                    Assert.Equal(2, bookInfo.BookCount);
                    // A non-default earliest date shows that DATEIN was filled during the write.
                    Assert.NotEqual(default(DateTime), bookInfo.FirstBook);
                    manager.SetCommand("SELECT COUNT(AUTORID) FROM AUTOR");
                    // The two authors sharing a last name differ in first name, so they count
                    // separately: 1 + 2 = 3.
                    Assert.Equal(3, manager.ExecuteScalar<int>());
                    manager.SetCommand("SELECT COUNT(SEQUENCEID) FROM SEQUENCES");
                    // Only the first book names a series, so one row.
                    Assert.Equal(1, manager.ExecuteScalar<int>());
                }
            }
            finally
            {
                LibraryDatabaseTests.DropFirebird(file);
            }
        }

        [Fact]
        public void SQLiteBlobFillsAZeroblobInTheOrderOfTheWrites()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fbl");
            try
            {
                // 70000 bytes exceed two 32768-byte segments, leaving 70000 − 65536 = 4464 bytes
                // for the third write; seed 13 makes the content the same on every run.
                byte[] content = new byte[70000];
                new Random(13).NextBytes(content);
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
                {
                    connection.Open();
                    Execute(connection, "CREATE TABLE BOOK_STORAGE (ID INTEGER PRIMARY KEY, TEXT BLOB)");
                    // zeroblob reserves the full length up front, because SQLite's incremental
                    // blob I/O writes into existing space and cannot grow a blob.
                    Execute(connection, "INSERT INTO BOOK_STORAGE (ID, TEXT) VALUES (7, zeroblob(" + content.Length + "))");

                    // Segments as a Firebird blob stream hands them on: a full buffer, then the rest
                    // from the start of a second buffer, then a part from the middle of a third.
                    using (SQLiteBlob blob = new SQLiteBlob(connection, "BOOK_STORAGE", "TEXT", 7, SQLiteBlobAccess.ReadWrite))
                    {
                        blob.Write(content, 0, 32768);
                        byte[] second = new byte[32768];
                        Buffer.BlockCopy(content, 32768, second, 0, 32768);
                        blob.Write(second, 0, 32768);
                        // The buffer is the full content size with the tail copied in at offset
                        // 100, so the write must honour a nonzero source offset.
                        byte[] third = new byte[content.Length];
                        Buffer.BlockCopy(content, 65536, third, 100, content.Length - 65536);
                        // Writes 4464 bytes from buffer index 100; they must land at blob position
                        // 65536, right after the first two writes.
                        blob.Write(third, 100, content.Length - 65536);
                    }

                    using (SQLiteCommand command = new SQLiteCommand("SELECT TEXT FROM BOOK_STORAGE WHERE ID = 7", connection))
                        Assert.Equal(content, (byte[])command.ExecuteScalar());
                }
            }
            finally
            {
                // Clearing the pools releases the file so File.Delete can remove it.
                SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }
    }
}
