/*
 * Drives the SQL Server module through MEF composition: its migrator and T-SQL generator, its
 * connection factory and providers, the lookup of its database-info view model, the wiring of
 * library import, and XML persistence of its connection settings. RecordingMigrator keeps the
 * statements it is given instead of executing them, and Version1History reports a library at
 * version 1, so only the later migrations are generated. ComposeModule puts the module's parts
 * beside the program parts they import and a ModuleConfig with fixed timeouts; ComposeFactory and
 * most connection tests start from it, while the import-wiring test builds a wider catalog of its
 * own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.SqlServer.Config;
using Fb2Library.SqlServer.ConnectionProvider;
using Fb2Library.SqlServer.ConnectionProvider.Migrations;
using Xunit;

namespace Fb2Library.Tests
{
    public class SqlServerTests
    {
        #region Migrations

        /// <summary>
        /// The migrator as the factory builds it; the statements it would run are kept instead.
        /// </summary>
        private sealed class RecordingMigrator : SqlServerMigrator
        {
            /// <summary>
            /// Filled in the order the migrator hands statements over, which the index-based
            /// assertions in the upgrade test rely on.
            /// </summary>
            public readonly List<string> Sql = new List<string>();

            public RecordingMigrator(IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations, IHistoryRepository history)
                : base(new SqlConnection(), migrations, history, new SqlServerModuleConfigSection())
            {
            }

            protected override void ExecuteStatements(IEnumerable<MigrationStatement> statements)
            {
                Sql.AddRange(statements.Cast<MigrationSqlStatement>().Select(x => x.Sql));
            }
        }

        /// <summary>
        /// A library that has reached version 1; the version the migrator records is written by the
        /// generator, as SqlHistoryRepository hands it out.
        /// </summary>
        private sealed class Version1History : IHistoryRepository
        {
            public IEnumerable<IMigrationMetadata> GetPendingMigrations(IEnumerable<IMigrationMetadata> localMigrations)
            {
                // Only migrations numbered above 1 are pending, so version 2 and version 3 run and
                // version 1 is skipped.
                return localMigrations.Where(x => x.Version > 1).ToList();
            }

            public IEnumerable<long> GetMigrationsSince(long migrationId)
            {
                return new long[0];
            }

            /// <summary>
            /// No extra upgrade operations, so the pending migrations and their version writes are
            /// the only statements.
            /// </summary>
            public IEnumerable<MigrationOperation> GetUpgradeOperations()
            {
                return Enumerable.Empty<MigrationOperation>();
            }

            public MigrationOperation UpdateVersion(long migrationId)
            {
                // The version write goes out as an operation for the generator, which renders it
                // as the MERGE that Upsert builds.
                return new UpdateVersionOperation(migrationId);
            }
        }

        private sealed class MigrationsHolder
        {
            /// <summary>
            /// The contract name is the one the SQL Server provider reports as its
            /// DataProviderName.
            /// </summary>
            [ImportMany("MsSql2008")]
            public IEnumerable<ExportFactory<Migration, IMigrationMetadata>> Migrations { get; set; }
        }

        // The module's migrations as the factory imports them (its assembly holds WPF types that
        // Mono can't load, so the catalog names the migration types).
        private static IEnumerable<ExportFactory<Migration, IMigrationMetadata>> ComposeMigrations()
        {
            // Only the two named migration types are in the catalog, so composition yields an
            // export factory with metadata for each of them.
            var container = new CompositionContainer(new TypeCatalog(typeof(AddStatTablesMigration), typeof(AddUpdatedBooksIndex)));
            var holder = new MigrationsHolder();
            container.ComposeParts(holder);
            return holder.Migrations;
        }

        private static string Lines(params string[] lines)
        {
            // Joined with Environment.NewLine so the expected text matches the generator's line
            // breaks on the running platform.
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Upsert(2) puts 2 into the single USING row; matching on the prefix updates an existing
        /// row and inserts one when none is there, so the statement works on an empty SCHEMAINFO
        /// too.
        /// </summary>
        private static string Upsert(int version)
        {
            return Lines("MERGE SCHEMAINFO AS Target",
                         "USING (SELECT 'FBL', " + version + ") AS Source (Prefix, Version)",
                         "ON (target.Prefix = source.Prefix)",
                         "WHEN MATCHED THEN UPDATE SET Version = source.Version",
                         "WHEN NOT MATCHED THEN INSERT (Prefix, Version) VALUES (source.Prefix, source.Version);",
                         "");
        }

        [Fact]
        public void MigratorWritesTheStatTablesTriggersBackfillAndIndexOfMigrations2And3WithTheirVersions()
        {
            var migrator = new RecordingMigrator(ComposeMigrations(), new Version1History());
            migrator.Upgrade();

            List<string> sql = migrator.Sql;
            // The 15 statements are 12 from the stats migration at indexes 0 to 11 (tables, keys,
            // triggers, backfill), the version-2 upsert at 12, the index at 13 and the version-3
            // upsert at 14.
            Assert.Equal(15, sql.Count);
            Assert.Equal(Lines("CREATE TABLE AUTOR_STATS (",
                               "    [AUTORID] int PRIMARY KEY,",
                               "    [BOOK_COUNT] int NOT NULL DEFAULT 0",
                               ")"), sql[0]);
            Assert.Equal("ALTER TABLE AUTOR_STATS ADD CONSTRAINT [FK_AUTOR_STATS_AUTOR] FOREIGN KEY ([AUTORID]) REFERENCES AUTOR ([AUTORID]) ON DELETE CASCADE", sql[1]);
            Assert.Equal(Lines("CREATE TABLE GENRE_STATS (",
                               "    [GENREID] nvarchar(25) PRIMARY KEY,",
                               "    [BOOK_COUNT] int NOT NULL DEFAULT 0",
                               ")"), sql[2]);
            // Going by indexes 0 to 2 and 5, each stats table is created and then given its
            // foreign key before the next table starts, so the sequence key sits at index 5.
            Assert.Equal("ALTER TABLE SEQUENCE_STATS ADD CONSTRAINT [FK_SEQUENCE_STATS_SEQUENCES] FOREIGN KEY ([SEQUENCEID]) REFERENCES SEQUENCES ([SEQUENCEID]) ON DELETE CASCADE", sql[5]);
            // The triggers and the backfill go out as the migration wrote them.
            Assert.StartsWith("CREATE TRIGGER UPDATE_AUTOR_STATS ON dbo.BOOK_AUTOR", sql[6].Trim());
            Assert.Equal("INSERT INTO SEQUENCE_STATS SELECT SEQUENCEID, COUNT(BOOKID) AS BOOK_COUNT FROM BOOK_SEQUENCE GROUP BY SEQUENCEID", sql[11]);
            Assert.Equal(Upsert(2), sql[12]);
            Assert.Equal("CREATE INDEX [IX_BOOK_UPDATEDBOOKS] ON BOOK([BOOKID], [DATEIN], [DATEUPDATED])", sql[13]);
            Assert.Equal(Upsert(3), sql[14]);
        }

        private sealed class BookStorageMigration : Migration
        {
            public override void Up()
            {
                // Up only records operations in Operations; nothing runs until a generator turns
                // them into SQL.
                CreateTable("BOOK_STORAGE")
                    .WithColumns(Column.Int("ID").AsPrimaryKey().AutoIncrement(),
                                 Column.String("EXT", 10),
                                 Column.Int("BOOKID").NotNull());
                CreateUniqueIndex("IX_BOOK_STORAGE").On("BOOK_STORAGE").WithColumns(IndexedColumn("BOOKID"), IndexedColumn("EXT"));
            }

            /// <summary>
            /// Left empty because only Up is generated here.
            /// </summary>
            public override void Down()
            {
            }
        }

        [Fact]
        public void GeneratorTurnsTheKeysSequenceIntoIdentityAndFiltersUniqueIndexesToNonNullRows()
        {
            var migration = new BookStorageMigration();
            // Up must run before the generator is built, since the generator is handed Operations
            // as they stand.
            migration.Up();

            // The generator is used directly, with no migrator or history, so no version upsert
            // follows the two statements.
            List<string> sql = new TSqlMigrationGenerator(migration.Operations).Generate()
                .Cast<MigrationSqlStatement>().Select(x => x.Sql).ToList();

            // AutoIncrement becomes IDENTITY, a column without NotNull gets no null clause, and
            // the unique index is filtered on every one of its columns, so rows with NULL in
            // either column are left out of the uniqueness check.
            Assert.Equal(new[]
            {
                Lines("CREATE TABLE BOOK_STORAGE (",
                      "    [ID] int PRIMARY KEY IDENTITY,",
                      "    [EXT] nvarchar(10),",
                      "    [BOOKID] int NOT NULL",
                      ")"),
                "CREATE UNIQUE INDEX [IX_BOOK_STORAGE] ON BOOK_STORAGE([BOOKID], [EXT]) WHERE ([BOOKID] IS NOT NULL AND [EXT] IS NOT NULL)"
            }, sql);
        }

        #endregion

        #region Connection factory

        private sealed class ModuleConfig : IConfigManager
        {
            /// <summary>
            /// The two timeouts differ so the factory test can tell where each lands: 7 in the
            /// connection string, 45 on every command.
            /// </summary>
            public readonly SqlServerModuleConfigSection Section = new SqlServerModuleConfigSection { ConnectionTimeout = 7, CommandTimeout = 45 };

            public T GetConfigSection<T>(string sectionName) where T : ConfigurationSection, new()
            {
                // Any request for a section other than the module's fails the test at once.
                Assert.Equal("SqlServerModule", sectionName);
                // The cast goes through ConfigurationSection because T is generic; it only
                // succeeds when T is SqlServerModuleConfigSection or one of its base types.
                return (T)(ConfigurationSection)Section;
            }

            public bool IsSectionExists<T>(string sectionName) where T : ConfigurationSection
            {
                return sectionName == "SqlServerModule";
            }

            public void SaveChanges()
            {
            }

            public ParallelOptions CreateTaskParallelOptions(int minThreadCount)
            {
                // The remaining members throw, so any use the module makes of them fails the test
                // instead of being passed over.
                throw new NotSupportedException();
            }

            public IDatabaseConfigSection GetDatabaseConfigSection()
            {
                throw new NotSupportedException();
            }

            public IGeneralConfigSection GetGeneralConfigSection()
            {
                throw new NotSupportedException();
            }
        }

        // Composed as App composes the module's exports once its assembly is in App's catalog: the
        // module's parts beside the program's parts that export what they import (the factory's
        // migrations, the default genre table, the configuration).
        private static CompositionContainer ComposeModule()
        {
            // The first catalog holds the module's parts and the second the program part they
            // need; the module's imports are expected to be met by the second catalog and the
            // values added below.
            var catalog = new AggregateCatalog(
                new TypeCatalog(typeof(SqlServerConnectionFactory), typeof(SqlServerDatabaseInfoViewModel), typeof(AddStatTablesMigration), typeof(AddUpdatedBooksIndex)),
                new TypeCatalog(typeof(DefaultGenreTable)));
            var container = new CompositionContainer(catalog);
            // The container exports itself for parts that import a CompositionContainer.
            container.ComposeExportedValue(container);
            container.ComposeExportedValue<IConfigManager>(new ModuleConfig());
            return container;
        }

        private static IConnectionFactory ComposeFactory()
        {
            return ComposeModule().GetExportedValue<SqlServerConnectionFactory>();
        }

        private static SqlServerConnectionSettings Settings(string database, string username)
        {
            // A null user name selects Windows login with no password; any name selects SQL login
            // with a fixed test password.
            return new SqlServerConnectionSettings
            {
                ServerName = @"127.0.0.1\SQLEXPRESS",
                Database = database,
                IntegratedSecurity = username == null,
                Username = username,
                PlainTextPassword = username == null ? null : "secret"
            };
        }

        [Fact]
        public void FactoryConnectsByServerAndDatabaseWithSqlOrWindowsLoginAndTheConfiguredTimeouts()
        {
            IConnectionFactory factory = ComposeFactory();

            IConnectionProvider sqlLogin = factory.CreateFactory(Settings("Books", "reader")).CreateProvider();
            // Parsing the provider's string with the builder lets each field be checked on its
            // own, whatever the order of keys.
            var builder = new SqlConnectionStringBuilder(sqlLogin.ConnectionString);
            Assert.Equal(@"127.0.0.1\SQLEXPRESS", builder.DataSource);
            Assert.Equal("Books", builder.InitialCatalog);
            Assert.False(builder.IntegratedSecurity);
            Assert.Equal("reader", builder.UserID);
            Assert.Equal("secret", builder.Password);
            Assert.Equal(7, builder.ConnectTimeout);
            Assert.True(builder.Pooling);
            Assert.False(sqlLogin.IsEmbedded);
            // The provider's name matches the contract under which the migrations are imported.
            Assert.Equal("MsSql2008", sqlLogin.DataProviderName);
            // Every command the provider makes waits as long as the configuration says.
            Assert.Equal(45, sqlLogin.DataProvider.CreateCommandObject(new SqlConnection()).CommandTimeout);

            IConnectionProvider windowsLogin = factory.CreateFactory(Settings("Books", null)).CreateProvider();
            builder = new SqlConnectionStringBuilder(windowsLogin.ConnectionString);
            Assert.True(builder.IntegratedSecurity);
            // Under Windows login the builder reads back empty strings, meaning no user or
            // password keys were written.
            Assert.Equal("", builder.UserID);
            Assert.Equal("", builder.Password);
        }

        [Fact]
        public void DatabaseToolsPageFindsTheSqlServerViewModelUnderTheProvidersName()
        {
            CompositionContainer container = ComposeModule();
            IConnectionProvider provider = container.GetExportedValue<SqlServerConnectionFactory>().CreateFactory(Settings("Books", null)).CreateProvider();
            // The provider is added as an export after it is made, so parts importing
            // IConnectionProvider can be met.
            container.ComposeExportedValue(provider);

            // The page asks for 003's view model under the open provider's name, as 002's
            // DatabaseInfoView does; the view model itself reads the database when it is made.
            Assert.Single(container.GetExports<Fb2Library.ViewModels.DatabaseInfoViewModel>(provider.DataProviderName));
        }

        [Fact]
        public void ModulesImportsAreMetByTheProgramsExportsAndItsLibraryImportsThroughTheGenericCommands()
        {
            // The module's book store beside the program's parts it imports; the program's window
            // exports the open library, the service provider and the 7-Zip library (WPF, so given here).
            var catalog = new AggregateCatalog(
                new TypeCatalog(typeof(SqlServerConnectionFactory), typeof(SqlServerCommandFactory), typeof(SqlServerDatabaseStorage), typeof(SqlServerDatabaseInfoViewModel), typeof(AddStatTablesMigration), typeof(AddUpdatedBooksIndex)),
                new TypeCatalog(typeof(DefaultGenreTable), typeof(GenericCommandFactory), typeof(MimeDatabase), typeof(Fb2Library.BookFormats.BookFormatFactory), typeof(Fb2Library.BookFormats.FictionBookMetadataService),
                    typeof(BookInfoService), typeof(FileNameCreationService), typeof(Fb2Library.EventBroker.EventAggregator), typeof(DataAccessBase), typeof(GroupCatalog),
                    typeof(BookFileStorage), typeof(FileStorageService)));
            var container = new CompositionContainer(catalog);
            container.ComposeExportedValue(container);
            container.ComposeExportedValue<IConfigManager>(new ModuleConfig());
            IConnectionProvider provider = container.GetExportedValue<SqlServerConnectionFactory>().CreateFactory(Settings("Books", null)).CreateProvider();
            container.ComposeExportedValue(provider);
            // Null exports satisfy these imports without real objects, since nothing here calls
            // them.
            container.ComposeExportedValue<Fb2Library.Providers.IServiceProvider>(null);
            container.ComposeExportedValue<VirtualFileSystem.SevenZip.SevenZipLibrary>(null);
            container.ComposeExportedValue<VirtualFileSystem.IFileSystemManager>(new VirtualFileSystem.impl.DefaultFileSystemManager());
            container.ComposeExportedValue<IUserInfoProvider>(new ImportTests.LibraryUser());
            container.ComposeExportedValue<IDatabaseInfoProvider>(new ImportTests.OpenLibrary(""));

            // Only the module's own parts, the first catalog, are checked: each import must find
            // exactly one export unless it takes zero or more, so a zero-or-one import with none
            // also fails, and the message names the part, contract and count.
            foreach (ComposablePartDefinition part in catalog.Catalogs.First().Parts)
            {
                foreach (ImportDefinition import in part.ImportDefinitions)
                {
                    int count = container.GetExports(import).Count();
                    Assert.True(import.Cardinality == ImportCardinality.ZeroOrMore || count == 1, part + " imports " + import.ContractName + ": " + count + " exports");
                }
            }

            // A SQL Server library's import runs the program's generic commands.
            IImportCommandFactory commands = provider.CreateCommandFactory();
            Assert.IsType<BookInfoImportCommand>(commands.CreateImportBookCommand());
            Assert.IsType<AuthorImportCommand>(commands.CreateAddAuthorCommand());
            // The second argument, 3, comes back as the command's Progress.
            Assert.Equal(3, commands.CreateReportProgressCommand(10, 3).Progress);
            // ... and writes books through the program's standard access provider.
            Assert.IsType<DataAccessBase>(provider.CreateAccessProvider());
            // The stores the library's work mode picks besides its own blobs (0): book files the program names
            // under the mount point (1), and the collection's own files where they lie (2).
            Assert.IsType<BookFileStorage>(container.GetExportedValue<IFileSystemStorage>());
            // The book-file store keeps files the program names itself and is not external; the
            // file storage service is.
            Assert.False(container.GetExportedValue<IFileSystemStorage>().IsExternal);
            Assert.IsType<FileStorageService>(container.GetExportedValue<IExternalStorage>());
            Assert.True(container.GetExportedValue<IExternalStorage>().IsExternal);
        }

        [Fact]
        public void MdfFileWithoutLocalDbOpensThroughAUserInstanceAndIsTheSameFileByFullPath()
        {
            IConnectionFactory factory = ComposeFactory();
            // The file is never created; only the connection string and path comparison are
            // checked.
            string file = Path.Combine(Path.GetTempPath(), "books.mdf");

            // No LocalDB API is registered here, so the file is attached to a user instance.
            IConnectionProvider provider = factory.CreateFactory(file).CreateProvider();
            var builder = new SqlConnectionStringBuilder(provider.ConnectionString);
            Assert.True(builder.UserInstance);
            Assert.True(builder.IntegratedSecurity);
            // The path is attached exactly as given, and the provider counts as embedded.
            Assert.Equal(file, builder.AttachDBFilename);
            Assert.True(provider.IsEmbedded);

            // A path with a "." segment and a different letter case still counts as the same file,
            // so the comparison works on full paths without regard to case; another name does not
            // match.
            Assert.True(factory.IsSameConnection(provider, Path.Combine(Path.GetTempPath(), ".", "BOOKS.mdf")));
            Assert.False(factory.IsSameConnection(provider, Path.Combine(Path.GetTempPath(), "other.mdf")));
        }

        [Fact]
        public void FactoryRefusesAnotherKindsSettings()
        {
            // Settings of the base ConnectionSettings type are refused with ArgumentException
            // instead of being read as SQL Server settings.
            Assert.Throws<ArgumentException>(() => ComposeFactory().CreateFactory(new ConnectionSettings { ServerName = "127.0.0.1", Database = "Books" }));
        }

        [Fact]
        public void SameConnectionIsTheSameServerDatabaseAndLoginWhateverThePasswordOrCase()
        {
            IConnectionFactory factory = ComposeFactory();
            IConnectionProvider provider = factory.CreateFactory(Settings("Books", "reader")).CreateProvider();

            // The database and login differ only in case and the password differs outright, yet
            // the connection counts as the same.
            SqlServerConnectionSettings same = Settings("BOOKS", "Reader");
            same.PlainTextPassword = "other";
            Assert.True(factory.IsSameConnection(provider, same));
            // A different database, a different login, or a switch from SQL to Windows login each
            // make a different connection.
            Assert.False(factory.IsSameConnection(provider, Settings("Archive", "reader")));
            Assert.False(factory.IsSameConnection(provider, Settings("Books", "writer")));
            Assert.False(factory.IsSameConnection(provider, Settings("Books", null)));
            // A provider opened by server and database is never the same as an .mdf file.
            Assert.False(factory.IsSameConnection(provider, "Books.mdf"));
        }

        #endregion

        #region Settings

        private static SqlServerConnectionSettings RoundTrip(SqlServerConnectionSettings settings)
        {
            // The settings are written to XML and read back in memory, so what survives is only
            // what the serializer keeps.
            var serializer = new XmlSerializer(typeof(SqlServerConnectionSettings));
            var writer = new StringWriter();
            serializer.Serialize(writer, settings);
            return (SqlServerConnectionSettings)serializer.Deserialize(new StringReader(writer.ToString()));
        }

        [Fact]
        public void SettingsComeBackFromXmlWithTheirLoginKind()
        {
            SqlServerConnectionSettings settings = Settings("Books", "reader");
            // With RememberPassword set, the plain-text password is expected to come back from XML
            // unchanged.
            settings.RememberPassword = true;

            SqlServerConnectionSettings read = RoundTrip(settings);
            Assert.Equal(@"127.0.0.1\SQLEXPRESS", read.ServerName);
            Assert.Equal("Books", read.Database);
            Assert.Equal("reader", read.Username);
            Assert.False(read.IntegratedSecurity);
            Assert.True(read.RememberPassword);
            Assert.Equal("secret", read.PlainTextPassword);
            Assert.True(read.HasCredentials);

            // Windows login needs no user name or password to have its credentials.
            read = RoundTrip(Settings("Books", null));
            Assert.True(read.IntegratedSecurity);
            // HasCredentials is true for Windows login even though no user name or password is
            // stored.
            Assert.True(read.HasCredentials);
        }

        #endregion
    }
}
