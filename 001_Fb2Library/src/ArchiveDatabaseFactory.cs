/*
 * Opens SQLite library files and creates new ones, and is handed its migrations and composition
 * container by MEF through write-only properties, so composition must run before CreateFactory or
 * CreateDatabase uses them. CreateFactory wraps a file path in a pooled connection string builder
 * and passes it, with the migrations and container, to a nested provider factory that builds
 * providers. CreateDatabase deletes any file at the path and builds the schema through a
 * provider's migrator. It then fills in parameter rows, resets counts and loads genre groups from
 * an embedded XML resource in one transaction. The ConnectionSettings overloads are not supported
 * and throw.
 */
#region Using Directives

using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using System.Data;
using System.Data.SQLite;
using System.Collections;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;

using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Entities;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Storage;

#endregion

[Export(typeof(ArchiveDatabaseFactory))]
sealed partial class ArchiveDatabaseFactory : IConnectionFactory
{
    /// <summary>
    /// Set only through the Migrations setter, so it stays null until composition has run, and that
    /// null would be passed on to every provider factory.
    /// </summary>
    IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations;

    /// <summary>
    /// Set only by composition through Container; nested providers use it later to resolve storage,
    /// data access and import services.
    /// </summary>
    CompositionContainer container;

    /// <summary>
    /// Only migration exports published under the "Sqlite" contract name are collected here.
    /// </summary>
    [ImportMany("Sqlite")]
    protected IEnumerable<ExportFactory<Migration, IMigrationMetadata>> Migrations {
        set { migrations = value; }
    }

    [Import(typeof(CompositionContainer))]
    protected CompositionContainer Container {
        set { container = value; }
    }

    #region IConnectionFactory Members

    /// <summary>
    /// The argument is a file path, not a full connection string: it becomes DataSource.
    /// FailIfMissing makes opening a missing file throw instead of creating an empty database,
    /// because creating files is left to CreateDatabase.
    /// </summary>
    public IConnectionProviderFactory CreateFactory(string connectionString)
    {
        if (connectionString == null) {
            throw new ArgumentNullException("connectionString");
        }

        var connectionStringBuilder = new SQLiteConnectionStringBuilder {
            DataSource = connectionString,

            FailIfMissing = true,
            ForeignKeys = true,
            Pooling = true,
            JournalMode = SQLiteJournalModeEnum.Wal,
            BinaryGUID = false,
            Flags = SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.LogModuleException |
                    SQLiteConnectionFlags.UseConnectionPool | SQLiteConnectionFlags.MapIsolationLevels
        };
    
        // Every provider this factory creates reads this same builder object when it is
        // constructed.
        return new SqliteConnectionProviderFactory(container, connectionStringBuilder, migrations);
    }

    /// <summary>
    /// Returns true only for a SqliteConnectionProvider whose data source resolves to the same full
    /// path, compared case-insensitively. For example, "lib.db" with current directory C:\x matches
    /// "C:\X\LIB.DB". Any other provider type gives false.
    /// </summary>
    public bool IsSameConnection(IConnectionProvider provider, string connectionString)
    {
        if (provider == null) {
            throw new ArgumentNullException("provider");
        }
        if (connectionString == null) {
            throw new ArgumentNullException("connectionString");
        }

        var currentProvider = provider as SqliteConnectionProvider;
        if (currentProvider != null) {
            var builder = new SQLiteConnectionStringBuilder(provider.ConnectionString);
            if (String.Equals(Path.GetFullPath(builder.DataSource), Path.GetFullPath(connectionString),
                              StringComparison.InvariantCultureIgnoreCase)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A null or empty DatabaseId throws before anything touches the disk; after that, any existing
    /// file at the path is deleted so the migrations start from nothing.
    /// </summary>
    public void CreateDatabase(string connectionString, ICreateDbOptions options)
    {
        if (connectionString == null) {
            throw new ArgumentNullException("connectionString");
        }
        if (options == null) {
            throw new ArgumentNullException("options");
        }
        if (string.IsNullOrEmpty(options.DatabaseId)) {
            throw new InvalidOperationException();
        }

        if (File.Exists(connectionString)) {
            File.Delete(connectionString);
        }

        // Unlike CreateFactory, this builder lets SQLite create the file and turns pooling off.
        // The page size takes effect because the file is new when it is first written.
        var connectionStringBuilder = new SQLiteConnectionStringBuilder {
            DataSource = connectionString,

            FailIfMissing = false,
            ForeignKeys = true,
            Pooling = false,
            JournalMode = SQLiteJournalModeEnum.Wal,
            BinaryGUID = false,
            PageSize = 4096,
            Flags = SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.LogModuleException |
                    SQLiteConnectionFlags.UseConnectionPool | SQLiteConnectionFlags.MapIsolationLevels
        };

        // The migrator's provider is built on this creation builder, not on the pooled one from
        // CreateFactory.
        var factory = new SqliteConnectionProviderFactory(container, connectionStringBuilder, migrations);
        var provider = factory.CreateProvider();

        //Создание базы данных

        var migrator = provider.CreateMigrator();
        // The seeding steps below expect the Parameter, Jenre, Genre and Author tables to exist
        // once this has run.
        migrator.Upgrade();

        //Запись базовных серийных данных

        var conn = new SQLiteConnection(connectionStringBuilder.ToString());
        // The finally disposes the connection even when a step throws. A failure after Upgrade
        // leaves the new file with its schema but without all of its seed data, and the file is
        // not removed.
        try {
            conn.Open();

            // Five update statements run from a single command text. An update only changes a row
            // that already exists, so a Name with no row inserted by the migrations stores nothing
            // and raises no error.
            const string query1 =
                @"update Parameter set Value = @Production where Name = @NameProduction" +
                @"; update Parameter set Value = @WorkMode where Name = @NameWorkMode" +
                @"; update Parameter set Value = @MountPoint where Name = @NameMountPoint" +
                @"; update Parameter set Value = @NamingPattern where Name = @NameNamingPattern" +
                @"; update Parameter set Value = @DatabaseId where Name = @NameDatabaseId" +
                @" --";

            using (var dbCommand = conn.CreateCommand()) {
                dbCommand.CommandText = query1;
                dbCommand.CommandType = CommandType.Text;

                dbCommand.Parameters.Add("@Production", DbType.String, 15).Value = "SearchAndSortBooks";
                dbCommand.Parameters.Add("@WorkMode", DbType.Int16).Value = options.WorkMode;
                dbCommand.Parameters.Add("@MountPoint", DbType.String, 4096).Value = options.MountPoint;
                dbCommand.Parameters.Add("@NamingPattern", DbType.String, 252).Value = options.NamingPattern;
                dbCommand.Parameters.Add("@DatabaseId", DbType.String, 40).Value = options.DatabaseId;
                // Each @Name parameter gets the bare name, e.g. @NameMountPoint = "MountPoint",
                // which pairs each value with the Parameter row of that Name.
                foreach (string name in new[] { "Production", "WorkMode", "MountPoint", "NamingPattern", "DatabaseId" }) {
                    dbCommand.Parameters.Add("@Name" + name, DbType.String).Value = name;
                }

                dbCommand.ExecuteNonQuery();
            }

            // Zeroes the Count columns, then analyze refreshes SQLite's query planner statistics
            // for the new file.
            const string query2 =
                @"update Jenre set Count = 0" +
                @"; update Genre set Count = 0" +
                @"; update Author set Count = 0" +
                @"; analyze";

            using (var dbCommand = conn.CreateCommand()) {
                dbCommand.CommandText = query2;
                dbCommand.CommandType = CommandType.Text;

                dbCommand.ExecuteNonQuery();
            }

            // If the embedded resource is not found, the stream is null, the catalog stays empty,
            // and both insert loops below write nothing, with no error.
            var dataList = new GroupCatalog();
            using (Stream res = typeof(DefaultMimeTypes).Assembly.
                GetManifestResourceStream(@"Fb2Library.Data.Migrations.data.xml")) {
                if (res != null) {
                    using (XmlReader xmlReader = XmlReader.Create(res)) {
                        dataList.LoadGroups(xmlReader);
                    }
                }
            }

            // Both inserts share one transaction and one commit. An exception before Commit
            // disposes the transaction uncommitted, which rolls back every genre row.
            using (var transaction = conn.BeginTransaction()) {
                // "insert or ignore" skips rows that would break a table constraint, so duplicates
                // in the XML or rows already added by migrations do not stop the load.
                const string query3 = @"insert or ignore into Jenre (Name, FB2Code, FB2Subcode) values (@Name, @FB2Code, @FB2Subcode)";

                using (var dbCommand = conn.CreateCommand()) {
                    dbCommand.CommandText = query3;
                    dbCommand.CommandType = CommandType.Text;

                    dbCommand.Parameters.Add("@Name", DbType.String);
                    dbCommand.Parameters.Add("@FB2Code", DbType.String);
                    dbCommand.Parameters.Add("@FB2Subcode", DbType.String);

                    // The statement is prepared once, and each pass of the loop only rebinds the
                    // three values and runs it again.
                    dbCommand.Prepare();

                    // The catalog's top-level groups become Jenre rows, named by group and
                    // carrying their FB2Code and FB2Subcode values.
                    foreach (SettingGroup jenreRow in dataList.Groups) {
                        ((SQLiteParameter)dbCommand.Parameters["@Name"]).Value = jenreRow.Name;
                        ((SQLiteParameter)dbCommand.Parameters["@FB2Code"]).Value = jenreRow.GetValue("FB2Code");
                        ((SQLiteParameter)dbCommand.Parameters["@FB2Subcode"]).Value = jenreRow.GetValue("FB2Subcode");

                        dbCommand.ExecuteNonQuery();
                    }
                }

                const string query4 = @"insert or ignore into Genre (JenreName, Name, FB2Code, FB2Subcode) values (@JenreName, @Name, @FB2Code, @FB2Subcode)";

                using (var dbCommand = conn.CreateCommand()) {
                    dbCommand.CommandText = query4;
                    dbCommand.CommandType = CommandType.Text;

                    dbCommand.Parameters.Add("@JenreName", DbType.String);
                    dbCommand.Parameters.Add("@Name", DbType.String);
                    dbCommand.Parameters.Add("@FB2Code", DbType.String);
                    dbCommand.Parameters.Add("@FB2Subcode", DbType.String);

                    dbCommand.Prepare();

                    // Enumerating the catalog itself yields groups whose parent Group supplies
                    // JenreName, linking each Genre row to a Jenre row inserted just above.
                    foreach (SettingGroup genreRow in dataList) {
                        ((SQLiteParameter)dbCommand.Parameters["@JenreName"]).Value = genreRow.Group.Name;
                        ((SQLiteParameter)dbCommand.Parameters["@Name"]).Value = genreRow.Name;
                        ((SQLiteParameter)dbCommand.Parameters["@FB2Code"]).Value = genreRow.GetValue("FB2Code");
                        ((SQLiteParameter)dbCommand.Parameters["@FB2Subcode"]).Value = genreRow.GetValue("FB2Subcode");

                        dbCommand.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
            }
        }
        finally {
            conn.Dispose();
        }
    }

    /// <summary>
    /// Only the string-path overloads work; callers passing ConnectionSettings always get
    /// NotSupportedException.
    /// </summary>
    public IConnectionProviderFactory CreateFactory(ConnectionSettings settings)
    {
        throw new NotSupportedException();
    }

    public bool IsSameConnection(IConnectionProvider provider, ConnectionSettings settings)
    {
        throw new NotSupportedException();
    }

    public void CreateDatabase(ConnectionSettings settings, ICreateDbOptions options)
    {
        throw new NotSupportedException();
    }

    #endregion

    private sealed partial class SqliteConnectionProvider : IConnectionProvider
    {
        /// <summary>
        /// The connection string is rendered once from the builder here, so later changes to the
        /// shared builder do not reach providers that already exist.
        /// </summary>
        private readonly string cnn;
        private readonly bool isReadOnly;

        private readonly CompositionContainer container;
        private readonly IConnectionProviderFactory factory;

        private readonly IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations;

        /// <summary>
        /// Storage is built on the first CreateStorage call and the same instance is returned after
        /// that. Lazy's default thread-safe mode builds it only once, even with concurrent callers.
        /// </summary>
        private readonly Lazy<IStorageService> database;

        /// <summary>
        /// Static, so one BLToolkit data provider instance serves every provider and every
        /// DbManager they create.
        /// </summary>
        private static readonly SqliteDataProvider dataProvider = new SqliteDataProvider();

        public SqliteConnectionProvider(CompositionContainer container,
                                        IConnectionProviderFactory factory,
                                        SQLiteConnectionStringBuilder builder,
                                        IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations)
        {
            // The context captures this provider before its fields are assigned. CreateStorage
            // runs only on the first database.Value access, after the constructor has finished.
            var context = new ProviderContext();
            context.Container2 = container;
            context.Provider = this;

            this.cnn = builder.ToString();
            // Neither builder in this file sets ReadOnly, so providers created through it report
            // false.
            this.isReadOnly = builder.ReadOnly;
            this.container = container;
            this.factory = factory;
            this.migrations = migrations;

            this.database = new Lazy<IStorageService>(context.CreateStorage);
        }

        #region IConnectionProvider Members

        public string ConnectionString {
            get { return cnn; }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",        
            Justification = ""), SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public DataProviderBase DataProvider
        {
            get { return dataProvider; }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = ""), SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]                
        public string DataProviderName
        {
            get { return dataProvider.Name; }
        }

        public bool IsReadOnly {
            get { return isReadOnly; }
        }

        public bool IsEmbedded {
            get { return true; }
        }

        public bool IsUnicode {
            get { return true; }
        }

        public System.Collections.Generic.IDictionary<string, string> Parameters {
            // Parsed from ConnectionString again on every access.
            get { return ConnectionParameters.Parse(this.ConnectionString); }
        }

        public IConnectionProviderFactory Factory {
            get { return factory; }
        }

        public void Reconnect()
        {
            throw new NotSupportedException();
        }

        public void ClearAllPools()
        {
            // ClearAllPools is static on SQLiteConnection and clears the pools of every SQLite
            // connection in the process, not only this provider's.
            SQLiteConnection.ClearAllPools();
        }

        /// <summary>
        /// Each call returns a new migrator bound to this provider. It gets a history repository
        /// over this provider, the imported migrations, and a lambda that makes a
        /// CustomMigrationSqlGenerator for each operation it is given.
        /// </summary>
        public AbstractMigrator CreateMigrator()
        {
            var historyRepository = new MigrationHistoryRepository(this);
            return new GenericMigrator<CustomMigrationSqlGenerator>(op => new CustomMigrationSqlGenerator(op), 
                                                                    migrations, historyRepository, this);
        }

        public IDatabaseAccessProvider CreateAccessProvider()
        {
            // Resolved from the composition container on each call.
            return container.GetExportedValue<LibraryDataAccess>();
        }

        public IStorageService CreateStorage()
        {
            return database.Value;
        }

        public ISchemaVersion SchemaVersion
        {
            get
            {
                // Opens its own DbManager on the stored connection string and disposes it before
                // returning.
                using (var db = CreateDbManager(cnn))
                {
                    Version version;
                    // First throws if DatabaseInfo has no rows. An unparsable version string gives
                    // a SchemaVersion of 0.0 without consulting SchemaInfo.
                    if (!Version.TryParse(db.GetTable<DatabaseInfo>().Select(x => x.Version).First(), out version))
                    {
                        return new SchemaVersion(new Version());
                    }
                    // Pairs the database version with the SchemaInfo row whose Prefix matches; for
                    // example "1.2" and a row with Version 5 give SchemaVersion(1.2, "5"). With no
                    // matching row, only the database version is kept.
                    return db.GetTable<SchemaInfo>().Where(x => x.Prefix == MigrationHistoryRepository2.Prefix).Select(x => new SchemaVersion(version, x.Version.ToString())).FirstOrDefault() ?? new SchemaVersion(version);
                }
            }
        }

        public IImportCommandFactory CreateCommandFactory()
        {
            // Providers in this file are created only by
            // SqliteConnectionProviderFactory.CreateProvider, which passes itself, so the cast
            // holds for them.
            return ((SqliteConnectionProviderFactory)factory).CreateCommandFactory();
        }

        public DbManager CreateDbManager(string connectionString)
        {
            return new DbManager(dataProvider, connectionString);
        }

        public DbManager CreateDbManager(IDbConnection connection)
        {
            return new DbManager(dataProvider, connection);
        }

        #endregion

        internal sealed partial class ProviderContext
        {
            /// <summary>
            /// Both fields are assigned by the provider constructor before the lazy storage can
            /// run.
            /// </summary>
            public SqliteConnectionProvider Provider;
            public CompositionContainer Container2;

            /// <summary>
            /// Book files are kept in the library's own database, through this provider.
            /// </summary>
            public IStorageService CreateStorage()
            {
                // The provider and four services resolved from Container2 go to the constructor;
                // SatisfyImportsOnce then fills any remaining imports on the storage object.
                var storage = new DatabaseStorage(Provider, Container2.GetExportedValue<IMimeDatabase>(), Container2.GetExportedValue<IBookFormatFactory>(),
                    Container2.GetExportedValue<IBookMetadataService>(), Container2.GetExportedValue<IBookInfoService>());
                Container2.SatisfyImportsOnce(storage);
                return storage;
            }

            internal sealed partial class ProviderScopeState
            {
                public ProviderContext Owner;
                public DbManager DbManager;
            }
        }
    }

    /// <summary>
    /// Holds the shared container, builder and migrations. Each CreateProvider call returns a new
    /// provider with no caching, but every one of them reads the same builder object.
    /// </summary>
    private sealed class SqliteConnectionProviderFactory : IConnectionProviderFactory
    {
        readonly CompositionContainer container;

        readonly SQLiteConnectionStringBuilder builder;
        readonly IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations;

        public SqliteConnectionProviderFactory(CompositionContainer container, 
                                               SQLiteConnectionStringBuilder builder, 
                                               IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations)
        {
            this.container = container;
            this.builder = builder;
            this.migrations = migrations;
        }

        #region IConnectionProviderFactory Members

        public IConnectionProvider CreateProvider()
        {
            return new SqliteConnectionProvider(container, this, builder, migrations);
        }

        public IImportCommandFactory CreateCommandFactory()
        {
            // The import command factory is resolved from the container on each call; providers
            // reach it through their CreateCommandFactory.
            return container.GetExportedValue<ImportCommandFactory>();
        }

        #endregion
    }
}
