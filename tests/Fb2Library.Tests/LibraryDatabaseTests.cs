/*
 * Integration tests that create, open, migrate and fill library databases through MEF-composed
 * factories, against a Firebird server on the loopback address and against local SQLite files. The
 * internal static helpers build a container holding only the factory and migration types a test
 * names, create a library from options, and get the connection provider the way the program does;
 * other test classes reuse them. Each Firebird test drops its database in a finally block, so a
 * failed run leaves no file on the server. The remaining tests cover the error raised for an
 * unknown file, create-option rules and the XML form of connection settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Configuration;
using System.Threading.Tasks;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Entities;
using Microsoft.CSharp.RuntimeBinder;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data.SQLite;
using EQATEC.Analytics.Monitor;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Providers;
using Fb2Library.BookFormats;
using Fb2Library.EventBroker;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Services;
using VirtualFileSystem.impl;
using VirtualFileSystem.Provider.Local;
using Xunit;

namespace Fb2Library.Tests
{
    /// <summary>
    /// Library databases through the factory MainWindow.OpenFile picks for a file: LegacyDatabaseFactory for a
    /// Firebird file (and for any extension it doesn't know), ArchiveDatabaseFactory for .db/.sqlite. App.config
    /// sends Firebird files to the server on 127.0.0.1.
    /// </summary>
    public class LibraryDatabaseTests
    {
        /// <summary>
        /// Directory on the server's side of the connection. The database path is handed to the
        /// Firebird server, so it must be a path the server can write, not a client path.
        /// </summary>
        internal const string FirebirdData = "/var/lib/firebird/3.0/data/";

        /// <summary>A configuration with no database entries: every section comes new.</summary>
        private sealed class EmptyConfigManager : IConfigManager
        {
            /// <summary>
            /// Every requested section is a freshly constructed default instance, so a factory sees
            /// default settings and nothing is read from disk.
            /// </summary>
            public T GetConfigSection<T>(string sectionName) where T : ConfigurationSection, new() { return new T(); }
            /// <summary>
            /// Kept consistent with GetConfigSection: no section is reported as stored.
            /// </summary>
            public bool IsSectionExists<T>(string sectionName) where T : ConfigurationSection { return false; }
            public void SaveChanges() { }
            /// <summary>
            /// A call to this member or either of the next two fails the test with
            /// NotSupportedException instead of returning invented settings.
            /// </summary>
            public ParallelOptions CreateTaskParallelOptions(int minThreadCount) { throw new NotSupportedException(); }
            public IDatabaseConfigSection GetDatabaseConfigSection() { throw new NotSupportedException(); }
            public IGeneralConfigSection GetGeneralConfigSection() { throw new NotSupportedException(); }
        }

        /// <summary>As App composes them: the factories with the migrations exported under their provider names.</summary>
        internal static CompositionContainer Compose(params Type[] parts)
        {
            // TypeCatalog puts exactly the given types in the catalog. A test therefore decides
            // which migrations a factory can find, as the older and current programs do in the
            // migration test.
            var container = new CompositionContainer(new TypeCatalog(parts));
            // The container exports itself, so a part that imports CompositionContainer receives
            // this same container.
            container.ComposeExportedValue(container);
            // Satisfies IConfigManager imports with the empty manager above.
            container.ComposeExportedValue<IConfigManager>(new EmptyConfigManager());
            return container;
        }

        internal static void DropFirebird(string file)
        {
            // Pooled connections the test left open would keep the database attached on the server
            // and make the drop fail, so the pools are emptied first.
            FbConnection.ClearAllPools();
            // Connects to the loopback server with its administrator account and deletes the
            // database file named by the server-side path.
            FbConnection.DropDatabase(new FbConnectionStringBuilder { DataSource = "127.0.0.1", Database = file, UserID = "SYSDBA", Password = "masterkey" }.ToString());
        }

        /// <summary>The provider the program gets when it opens the file: ProviderFactory.CreateProvider.</summary>
        internal static IConnectionProvider FirebirdProvider(CompositionContainer container, string file)
        {
            // Goes from the composed LegacyDatabaseFactory to a per-file provider factory and then
            // to the provider. The provider's connection string already carries the charset found
            // for the file, which the first test checks.
            return container.GetExportedValue<LegacyDatabaseFactory>().CreateFactory(file).CreateProvider();
        }

        internal static FdpCreateDbOptions NewLibrary(string databaseId)
        {
            // Options for a new Firebird library. The first test reads DatabaseId and WorkMode (1)
            // back from the created database.
            return new FdpCreateDbOptions { DatabaseId = databaseId, WorkMode = 1, MountPoint = "/books", NamingPattern = "*AA*\\*BN*" };
        }

        [Fact]
        public void FirebirdLibraryIsCreatedAndOpensWithItsInfoAndUsers()
        {
            // A fresh GUID in the "N" form (32 hex digits, no dashes) keeps each run's file
            // distinct from any earlier or concurrent run.
            string file = FirebirdData + "fb2library-test-" + Guid.NewGuid().ToString("N") + ".fdb";
            string databaseId = Guid.NewGuid().ToString();
            try
            {
                // Both Firebird migrations are in the catalog, so the created library is at the
                // newest schema these types describe.
                CompositionContainer container = Compose(typeof(LegacyDatabaseFactory), typeof(FirebirdInitialSchema), typeof(DefaultCollectionMigration));
                container.GetExportedValue<LegacyDatabaseFactory>().CreateDatabase(file, NewLibrary(databaseId));

                // Opened as MainWindow.OpenFile opens a file: the charset probe reads the library's UTF8.
                IConnectionProvider provider = FirebirdProvider(container, file);
                // Parses the provider's connection string back into a builder to read the Charset
                // it settled on.
                Assert.Equal("UTF8", new FbConnectionStringBuilder(provider.ConnectionString).Charset);

                // What MainWindow.Reconnect reads once the library is open.
                var schemaManager = new DatabaseSchemaManager();
                // A second container holding only what the schema manager imports. The analytics
                // monitor and config manager are exported as null, so those imports are satisfied
                // without either service.
                var parts = new CompositionContainer();
                parts.ComposeExportedValue(provider);
                parts.ComposeExportedValue<IAnalyticsMonitor>(null);
                parts.ComposeExportedValue<IConfigManager>(null);
                // Fills schemaManager's imports. This must come before LoadDatabaseInfo, which
                // reads through the imported provider.
                parts.ComposeParts(schemaManager);
                schemaManager.LoadDatabaseInfo();
                Assert.Equal(databaseId, schemaManager.DatabaseId);
                Assert.Equal(1, schemaManager.WorkMode);
                // The schema version recorded at creation comes back as DbVersion.
                Assert.Equal(new Version(1, 2, 1), schemaManager.SchemaVersion.DbVersion);
                // Agrees with the UTF8 charset the provider reported above.
                Assert.True(schemaManager.IsUnicode);

                // The user row MainWindow.AuthenticateUser looks up by name before it compares the password.
                using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
                {
                    // The owner MainWindow.GuessUserInfo logs on at open: the library's, with no password.
                    UserInfo owner = db.GetTable<UserInfo>().First(ui => ui.IsOwner);
                    // The owner row written at creation is not password-protected.
                    Assert.False(owner.HasPassword);

                    // Name and password go in as parameters; HasPassword and IsOwner are literal 1
                    // in the statement.
                    db.SetCommand("INSERT INTO USERS (UserName, UserPass, HasPassword, IsOwner) VALUES (@name, @pass, 1, 1)",
                        db.Parameter("@name", "reader"), db.Parameter("@pass", "secret")).ExecuteNonQuery();
                    // FirstOrDefault yields null if the insert did not land, and the next assert
                    // then fails on the null.
                    UserInfo user = db.GetTable<UserInfo>().FirstOrDefault(ui => ui.UserName == "reader");
                    Assert.True(user.HasPassword);
                    Assert.Equal("secret", user.UserPass);
                }
            }
            finally
            {
                // Runs whether the test passed or threw, so the server keeps no test database.
                DropFirebird(file);
            }
        }

        [Fact]
        public void CreateOptionsKeepAnOlderSchemaThatSwitchesToTheLocalCollection()
        {
            // Starts with an online collection so the switch made by the SchemaVersion setter can
            // be seen.
            var options = new FdpCreateDbOptions { Collection = new Fb2Library.ViewModels.BookCollection { CollectionType = Fb2Library.ViewModels.CollectionType.Online } };
            // Assigned after Collection, so the setter acts on the collection already present.
            options.SchemaVersion = FdpCreateDbOptions.SchemaVersion40Legacy;

            // Assert.Same checks reference identity: the options now hold the LocalCollection
            // singleton itself, not a copy.
            Assert.Same(Fb2Library.ViewModels.BookCollection.LocalCollection, options.Collection);
            Assert.Equal(FdpCreateDbOptions.SchemaVersion40Legacy, options.SchemaVersion);
            // The legacy schema turns Unicode off as well.
            Assert.False(options.IsUnicode);
        }

        [Fact]
        public void FirebirdLibraryOneMigrationBehindTakesItAndRecordsIt()
        {
            string file = FirebirdData + "fb2library-test-" + Guid.NewGuid().ToString("N") + ".fdb";
            try
            {
                // A program that knows only the first Firebird migration creates the library and upgrades it.
                CompositionContainer older = Compose(typeof(LegacyDatabaseFactory), typeof(FirebirdInitialSchema));
                // The older container lacks DefaultCollectionMigration, so this library is created
                // and upgraded only as far as FirebirdInitialSchema reaches.
                older.GetExportedValue<LegacyDatabaseFactory>().CreateDatabase(file, NewLibrary(Guid.NewGuid().ToString()));
                // Upgrade applies every migration the older container knows, leaving the history
                // at the first migration.
                FirebirdProvider(older, file).CreateMigrator().Upgrade();

                // The current program finds the one migration the library is behind, runs it and records it.
                IConnectionProvider provider = FirebirdProvider(Compose(typeof(LegacyDatabaseFactory), typeof(FirebirdInitialSchema), typeof(DefaultCollectionMigration)), file);
                // A migrator from the current container, which also knows
                // DefaultCollectionMigration.
                AbstractMigrator migrator = provider.CreateMigrator();
                // Exactly one version is pending: the one migration the older program did not
                // have.
                Assert.Equal(new[] { 20130213L }, migrator.GetPendingMigrations().Select(m => m.Version));
                migrator.Upgrade();

                // A new migrator finds nothing pending, so the history was written to the database
                // rather than kept in the first migrator's memory.
                Assert.Empty(provider.CreateMigrator().GetPendingMigrations());
                // The SchemaInfo row under MigrationHistoryRepository2's prefix holds the version
                // of the last migration applied.
                using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
                    Assert.Equal(20130213, db.GetTable<SchemaInfo>().Single(x => x.Prefix == MigrationHistoryRepository2.Prefix).Version);
            }
            finally
            {
                DropFirebird(file);
            }
        }

        [Fact]
        public void FirebirdLibraryTakesANewBookWithItsAuthorLink()
        {
            string file = FirebirdData + "fb2library-test-" + Guid.NewGuid().ToString("N") + ".fdb";
            // Write saves the generated FB2 document to the temp path and returns that path.
            string path = new ImportTests.Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-2", Sequence = "Lem's novels", SequenceNumber = 4, Authors = new[] { new ImportTests.Person { First = "Stanisław", Last = "Lem" } } }
                .Write(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fb2"));
            // Created before try so that finally can close it.
            var manager = new DefaultFileSystemManager();
            try
            {
                CompositionContainer container = Compose(typeof(LegacyDatabaseFactory), typeof(FirebirdInitialSchema), typeof(DefaultCollectionMigration));
                container.GetExportedValue<LegacyDatabaseFactory>().CreateDatabase(file, NewLibrary(Guid.NewGuid().ToString()));
                IConnectionProvider provider = FirebirdProvider(container, file);

                // The document as the import reads it, through the book format factory.
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // The parts that recognise a file's type and read its metadata, composed apart
                // from the database container.
                var formats = new CompositionContainer(new TypeCatalog(typeof(MimeDatabase), typeof(BookFormatFactory), typeof(FictionBookMetadataService)));
                // The manager is initialised before any provider is added.
                manager.init();
                // Registers the "file" scheme, so ResolveFile below resolves a plain path on the
                // local disk.
                manager.addProvider("file", new DefaultLocalFileProvider());
                IMimeType mimeType = formats.GetExportedValue<IMimeDatabase>().GetFileType(path);
                // The metadata is read from the resolved file under the MIME type found for its
                // path.
                IFictionBook document = formats.GetExportedValue<IBookFormatFactory>().ReadMetadata(manager.ResolveFile(path), mimeType);

                // The write-side parts over this provider, built by the shared helper in
                // DatabaseToolsTests.
                CompositionContainer parts = DatabaseToolsTests.FirebirdWrite(provider);
                // Starts with no id. UpdateFictionBook fills BookId, which the queries below
                // filter on.
                var book = new BookInfo();
                // The write gets its own connection, disposed before the checks open another.
                using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
                    parts.GetExportedValue<DataAccessBase>().UpdateFictionBook(db, book, document, UpdateBookFields.All);

                using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
                {
                    // The whole row, as the pages read it (its Date and Year are names Firebird reserves).
                    BookInfo row = db.GetTable<BookInfo>().Where(x => x.BookId == book.BookId).Single();
                    Assert.Equal("Solaris", row.BookTitle);
                    Assert.Equal(3, row.Userid);
                    // Single throws if the write created the author twice or not at all.
                    int lem = db.GetTable<Author>().Where(x => x.LastName == "Lem").Select(x => x.Id).Single();
                    // The book has exactly one author link, and it points at that author's row.
                    Assert.Equal(new[] { lem }, db.GetTable<BookAuthor>().Where(x => x.BookId == book.BookId).Select(x => x.AuthorId).ToArray());
                    // The series it names is created; the series page reads whole rows.
                    Assert.Equal(new[] { "Lem's novels" }, db.GetTable<Fb2Library.Entities.SequenceInfo>().ToList().Select(x => x.SequenceName));
                }
            }
            finally
            {
                manager.close();
                File.Delete(path);
                DropFirebird(file);
            }
        }

        /// <summary>
        /// A collection file indexed into a Firebird library with the commands its provider hands out: the genre
        /// catalog, the authors and the book with its author, genre and series links.
        /// </summary>
        [Fact]
        public void FirebirdLibraryIndexesACollectionFileWithItsGenreAndSeriesLinks()
        {
            // The same unique-name scheme as the other Firebird tests, under the server's data
            // directory.
            string file = FirebirdData + "fb2library-test-" + Guid.NewGuid().ToString("N") + ".fdb";
            try
            {
                // GenericCommandFactory is added to the catalog next to the factory and both
                // migrations.
                CompositionContainer container = Compose(typeof(LegacyDatabaseFactory), typeof(FirebirdInitialSchema), typeof(DefaultCollectionMigration), typeof(GenericCommandFactory));
                container.GetExportedValue<LegacyDatabaseFactory>().CreateDatabase(file, NewLibrary(Guid.NewGuid().ToString()));
                IConnectionProvider provider = FirebirdProvider(container, file);
                // Rows refer to one another by id: the book's author link names author 5 and book
                // 100. The genre link names the genre by its code "sf", not by its id 10, and the
                // series link carries part number 3.
                var reader = new XmlTextReader(new StringReader("<FictionBook version='20240101'>" +
                    "<genre-group id='1' name='Фантастика' en-name='Science fiction' code='sf_all'/>" +
                    "<genre id='10' group-id='1' code='sf' desc='Научная фантастика' en-desc='Science fiction'/>" +
                    "<author id='5' first-name='Аркадий' last-name='Стругацкий' full-name='Стругацкий Аркадий'/>" +
                    "<sequence id='7' name='Мир Полудня'/>" +
                    "<book id='100' title='Пикник на обочине' lang='ru' file-type='fb2' file-size='1234'/>" +
                    "<book-author author-id='5' book-id='100'/><book-genre book-id='100' genre-id='sf'/>" +
                    "<book-sequence sequence-id='7' book-id='100' part-number='3'/>" +
                    "</FictionBook>"));
                // Moves the reader onto the FictionBook root element before the importer starts
                // reading.
                reader.MoveToContent();
                var importer = new FictionBookImporter(reader, provider.CreateCommandFactory(), "library-1");
                // All commands run inside one transaction. If a command throws, the transaction is
                // disposed without Commit and none of the rows are kept.
                using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
                using (IDbTransaction transaction = db.BeginTransaction())
                {
                    // Commands run in the order the importer yields them, each given the
                    // importer's shared Context.
                    foreach (AbstractImportCommand command in importer.EnumerateCommands())
                        command.Execute(db, importer.Context);
                    transaction.Commit();
                }

                using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
                {
                    // The group is found by its code "sf_all", not by its id attribute "1".
                    Assert.Equal("Фантастика", db.GetTable<GenreGroup>().Single(x => x.Id == "sf_all").RuName);
                    // The genre points to its group through the group's code.
                    Assert.Equal("sf_all", db.GetTable<GenreInfo>().Single(x => x.GenreCode == "sf").ParentCode);
                    // The author keeps the id 5 from the file rather than getting a new one.
                    Assert.Equal("Стругацкий Аркадий", db.GetTable<Author>().Where(x => x.AuthorId == 5).Select(x => x.FullName).Single());
                    Assert.Equal("Пикник на обочине", db.GetTable<BookInfo>().Where(x => x.BookId == 100).Select(x => x.BookTitle).Single());
                    Assert.Equal(new[] { 5 }, db.GetTable<BookAuthor>().Where(x => x.BookId == 100).Select(x => x.AuthorId).ToArray());
                    Assert.Equal(new[] { "sf" }, db.GetTable<BookGenre>().Where(x => x.BookId == 100).Select(x => x.GenreId).ToArray());
                    BookSequence link = db.GetTable<BookSequence>().Single(x => x.BookId == 100);
                    Assert.Equal(7, link.SequenceId);
                    // The part number comes back as the string "3".
                    Assert.Equal("3", link.SequenceNumber);
                }
            }
            finally
            {
                DropFirebird(file);
            }
        }

        [Fact]
        public void FileOfAnUnknownKindIsRefusedWithTheProgramsDatabaseError()
        {
            // MainWindow.OpenFile sends an extension it doesn't know to LegacyDatabaseFactory.
            string file = Path.GetTempFileName();
            // Plain text, so the file is not a database of any kind.
            File.WriteAllText(file, "not a library");
            try
            {
                // Creating the per-file factory does not open the file; the failure appears only
                // at CreateProvider.
                IConnectionProviderFactory factory = Compose(typeof(LegacyDatabaseFactory)).GetExportedValue<LegacyDatabaseFactory>().CreateFactory(file);
                var error = Assert.Throws<DatabaseException>(() => factory.CreateProvider());
                // The Firebird client's own exception is kept as the inner exception of the
                // program's DatabaseException.
                Assert.IsType<FbException>(error.InnerException);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SqliteLibraryStopsAtTheHiddenMethodNameOfItsFirstMigration()
        {
            // The .db extension sends the file to ArchiveDatabaseFactory.
            string file = Path.Combine(Path.GetTempPath(), "fb2library-test-" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                // The SQLite migrations are composed together with the archive factory.
                ArchiveDatabaseFactory factory = Compose(typeof(ArchiveDatabaseFactory), typeof(InitialSchemaMigration), typeof(CreateTablesMigration),
                    typeof(SqliteSeriesSchema), typeof(ColumnsMigration)).GetExportedValue<ArchiveDatabaseFactory>();

                // The generator writes a column's default value through a dynamic call whose method name is a hidden
                // string, so the first migration's statements can't be written: the new file is left with no table.
                var error = Assert.Throws<RuntimeBinderException>(() => factory.CreateDatabase(file, new FblCreateDbOptions { DatabaseId = Guid.NewGuid().ToString() }));
                // The binder's message names the member that the string table returns for this
                // key.
                Assert.Contains(StringTable.ejy(2004219592), error.Message);
                // Reopens the file the failed creation left behind.
                using (var conn = new SQLiteConnection("Data Source=" + file))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
                        // SQLite returns COUNT(*) as a 64-bit integer, so the expected value is
                        // 0L.
                        Assert.Equal(0L, cmd.ExecuteScalar());
                    }
                }
            }
            finally
            {
                // Releases pooled handles on the file so File.Delete can remove it.
                SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }

        [Fact]
        public void ConnectionSettingsFileKeepsThePasswordProtected()
        {
            var serializer = new XmlSerializer(typeof(ConnectionSettings));
            var writer = new StringWriter();
            // Only the plain-text password is set; serialization decides what is actually written.
            serializer.Serialize(writer, new ConnectionSettings { ServerName = "127.0.0.1", Database = "library.fdb", Username = "SYSDBA", PlainTextPassword = "masterkey" });

            // The serialized XML does not contain the plain-text password.
            Assert.DoesNotContain("masterkey", writer.ToString());
            // A round trip through the same serializer gives back both the server name and the
            // plain-text password.
            var settings = (ConnectionSettings)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal("127.0.0.1", settings.ServerName);
            Assert.Equal("masterkey", settings.PlainTextPassword);
            // The deserialized settings report that they carry credentials.
            Assert.True(settings.HasCredentials);

            settings.Password = Convert.ToBase64String(new byte[32]);
            // Once the stored Password is assigned, the plain-text value reads null.
            Assert.Null(settings.PlainTextPassword);
        }
    }
}
