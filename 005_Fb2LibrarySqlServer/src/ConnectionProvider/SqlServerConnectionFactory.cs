/*
 * Plugs a SQL Server back end into the library through MEF. For an .mdf path or for server
 * connection settings it fills a SqlConnectionStringBuilder and wraps it in a provider factory;
 * each provider from that factory hands out BLToolkit DbManager instances, migrators, storage
 * services and command factories. When the LocalDB API can be found, file-based connections go
 * through a LocalDB instance, whose current pipe is checked again each time a provider builds a
 * DbManager from a string; otherwise a SQL Server user instance is requested. CreateDatabase first
 * removes whatever occupies the target file or database name, issues CREATE DATABASE, then
 * reconnects to the new database and runs CreateTables, which applies migrations and seeds the
 * first rows. IsSameConnection compares a provider's connection string with a file name or with
 * settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;

using BLToolkit.Data;
using BLToolkit.Data.Linq;
using BLToolkit.Data.DataProvider;

using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Import;
using Fb2Library.Services;
using Fb2Library.Providers;
using Fb2Library.Entities;
using Fb2Library.SqlServer.Config;

namespace Fb2Library.SqlServer.ConnectionProvider
{
    /// <summary>
    /// The key "MsSql2008" in the export attribute is the same key the constructor uses to import
    /// migrations. The attribute also ties the .mdf extension and the settings and create-options
    /// types to this factory.
    /// </summary>
    [Localizable(false)]
    [Export(typeof(SqlServerConnectionFactory))]
    [ExportConnectionFactory("MsSql2008", 
                             Extensions = new string[] { ".mdf" },
                             ConnectionSettings = typeof(SqlServerConnectionSettings),
                             CreateDbOptions = typeof(CreateSqlServerDbOptions))]
    class SqlServerConnectionFactory : IConnectionFactory
    {
        #region SqlServerConnectionProvider
        // Holds one fixed connection string and one SqlServerDataProvider. Values that need a
        // round trip to the database, namely the storage service and the schema version, are
        // computed on first use and then cached for the provider's lifetime. Changes made in the
        // database after that first read are not seen by this provider.
        private class SqlServerConnectionProvider : IConnectionProvider
        {
            private readonly CompositionContainer container;
            /// <summary>
            /// Passed unchanged to every migrator that CreateMigrator builds.
            /// </summary>
            private readonly IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations;
            /// <summary>
            /// Kept live, unlike connectionString; IsEmbedded reads AttachDBFilename from this
            /// object on every call.
            /// </summary>
            private readonly SqlConnectionStringBuilder builder;
            private readonly DataProviderBase provider;
            private readonly string connectionString;

            private readonly Lazy<IStorageService> storageFactory;
            private readonly Lazy<ISchemaVersion> schemaVersion;

            public SqlServerConnectionProvider(CompositionContainer container,
                                               IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations,
                                               SqlConnectionStringBuilder builder,
                                               SqlServerModuleConfigSection configSection)
            {
                this.container = container;
                this.migrations = migrations;
                this.builder = builder;
                // Snapshot taken once here. Later edits to the builder change IsEmbedded but not
                // ConnectionString or the string the lazy loaders connect with.
                this.connectionString = builder.ToString();
                this.provider = new SqlServerDataProvider(configSection);

                // Lazy<T> built this way runs the loader at most once, even with concurrent
                // callers. An exception thrown by the loader is cached and rethrown on every later
                // access. The loader opens its own DbManager with the snapshot string rather than
                // calling CreateDbManager, so the LocalDB pipe check in the subclass is not
                // applied here.
                this.storageFactory = new Lazy<IStorageService>(() =>
                {
                    using (var manager = new DbManager(provider, connectionString))
                    {
                        // Projects only WorkMode into a new DatabaseInfo, so no other column is
                        // needed to pick the storage.
                        var query = from i in manager.GetTable<DatabaseInfo>()
                                    select new DatabaseInfo { WorkMode = i.WorkMode };
                        // An empty table gives null here and falls through to the null return
                        // below, so no exception is thrown for a missing row.
                        var info = query.FirstOrDefault();
                        if (info != null)
                        {
                            // WorkMode 0 selects the in-database storage, 1 the file-system
                            // storage and 2 the external storage, each resolved from the
                            // container. Any other value, or no row at all, makes CreateStorage
                            // return null.
                            switch (info.WorkMode)
                            {
                                case 0:
                                    return container.GetExportedValue<SqlServerDatabaseStorage>();
                                case 1:
                                    return container.GetExportedValue<IFileSystemStorage>();
                                case 2:
                                    return container.GetExportedValue<IExternalStorage>();
                                default:
                                {
                                    return null;
                                }
                            }
                        }
                    }
                    return null;
                });

                // Unlike the storage loader, First() throws when the table has no rows. Because
                // Lazy caches exceptions, every later SchemaVersion read then throws as well.
                this.schemaVersion = new Lazy<ISchemaVersion>(() =>
                {
                    using (var manager = new DbManager(provider, connectionString))
                    {
                        var file = manager.GetTable<DatabaseInfo>().First();
                        if (!string.IsNullOrEmpty(file.Version))
                        {
                            Version version;
                            if (Version.TryParse(file.Version, out version))
                            {
                                // Pairs the parsed version with the Version of the first
                                // SchemaInfo row whose Prefix is "FBL". With no such row the
                                // result is null.
                                return (from x in manager.GetTable<SchemaInfo>()
                                        where x.Prefix == "FBL"
                                        select new SqlServerSchemaVersion(version, x.Version)).FirstOrDefault();
                            }
                        }
                    }
                    return null;
                });
            }

            public string ConnectionString
            {
                [Pure]
                get { return connectionString; }
            }

            public string DataProviderName
            {
                [Pure]
                get { return provider.Name; }
            }

            public DataProviderBase DataProvider
            {
                get { return provider; }
            }
   
            public bool IsReadOnly
            {
                [Pure]
                get { return false; }
            }

            /// <summary>
            /// True exactly when the connection string attaches a file, which is the case for
            /// factories made by CreateFactory(string) and not for those made from server settings.
            /// </summary>
            public bool IsEmbedded
            {
                [Pure]
                get { return !string.IsNullOrEmpty(builder.AttachDBFilename); }
            }

            public bool IsUnicode
            {
                [Pure]
                get { return true; }
            }

            /// <summary>
            /// Parses the connection string again on every access instead of caching the result.
            /// </summary>
            public System.Collections.Generic.IDictionary<string, string> Parameters
            {
                get { return ConnectionParameters.Parse(this.ConnectionString); }
            }

            public ISchemaVersion SchemaVersion
            {
                [Pure]
                get { return schemaVersion.Value; }
            }

            /// <summary>
            /// Callers needing a fresh connection must build a new provider through the factory.
            /// </summary>
            public void Reconnect()
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// SqlConnection.ClearAllPools empties every SqlClient pool in the process, not only
            /// the pool for this connection string.
            /// </summary>
            public void ClearAllPools()
            {
                SqlConnection.ClearAllPools();
            }

            /// <summary>
            /// A new history repository and migrator are made on every call, both bound to this
            /// provider.
            /// </summary>
            public AbstractMigrator CreateMigrator()
            {
                var historyRepository = new SqlHistoryRepository(this);
                return new SqlServerMigrator(this, migrations, historyRepository);
            }

            public IDatabaseAccessProvider CreateAccessProvider()
            {
                // Resolved from the container on every call; whether the same instance comes back
                // depends on how that part is exported.
                return container.GetExportedValue<IStandardDataAccessProvider>();
            }

            public IStorageService CreateStorage()
            {
                return storageFactory.Value;
            }

            public IImportCommandFactory CreateCommandFactory()
            {
                return container.GetExportedValue<SqlServerCommandFactory>();
            }

            /// <summary>
            /// Explicit interface member forwarding to the protected virtual method, so callers
            /// using IConnectionProvider get the LocalDB override when the provider is a
            /// LocalDbConnectionProvider.
            /// </summary>
            DbManager IConnectionProvider.CreateDbManager(string connectionString)
            {
                return CreateDbManager(connectionString);
            }

            protected virtual DbManager CreateDbManager(string connectionString)
            {
                return new DbManager(provider, connectionString);
            }

            /// <summary>
            /// Not virtual, so a DbManager built over an existing connection skips the LocalDB
            /// instance check.
            /// </summary>
            public DbManager CreateDbManager(IDbConnection connection)
            {
                return new DbManager(provider, connection);
            }
        }
        #endregion

        #region LocalDbConnectionProvider
        // Checks before each DbManager created from a string that the LocalDB instance is running
        // and that the data source matches the instance's current named pipe. Where they differ,
        // the connection string is rewritten instead of being used as stored.
        private sealed class LocalDbConnectionProvider : SqlServerConnectionProvider
        {
            private readonly string instanceName;
            private readonly SqlLocalDbApi localDb;

            public LocalDbConnectionProvider(string libraryName,
                                             string instanceName,
                                             CompositionContainer container,
                                             IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations,
                                             SqlConnectionStringBuilder builder,
                                             SqlServerModuleConfigSection configSection)
                : base(container, migrations, builder, configSection)
            {
                this.instanceName = instanceName;
                // libraryName is the path to the LocalDB API library that CreateConnectionFactory
                // found. This provider opens its own API object because the one used there is
                // disposed when that method returns.
                this.localDb = new SqlLocalDbApi(libraryName);
            }

            /// <summary>
            /// Four outcomes are possible. No instance info throws. A running instance whose pipe
            /// equals DataSource by ordinal comparison uses the string unchanged. A running
            /// instance with another pipe, e.g. stored pipe A but current pipe B, gets DataSource
            /// replaced by B. A stopped instance is started and DataSource becomes the value
            /// StartIntance returns.
            /// </summary>
            protected override DbManager CreateDbManager(string connectionString)
            {
                // Works on a fresh builder parsed from the argument, so the provider's own builder
                // and snapshot string stay unchanged.
                var builder = new SqlConnectionStringBuilder(connectionString);

                var info = localDb.GetInstanceInfo(instanceName);
                if (info == null)
                {
                    throw new InvalidOperationException("Can't get localdb instance info.");
                }

                if (info.IsRunning)
                {
                    if (string.Compare(info.NamedPipe, builder.DataSource, StringComparison.Ordinal) == 0)
                    {
                        return base.CreateDbManager(connectionString);
                    }

                    builder.DataSource = info.NamedPipe;
                }
                else
                {
                    builder.DataSource = this.localDb.StartIntance(instanceName);
                }

                return base.CreateDbManager(builder.ToString());
            }
        }
        #endregion

        #region SqlServerConnectionProviderFactory
        // Holds the settings needed to build providers. Every CreateProvider call makes a new
        // provider, so the lazily cached storage and schema version are never shared between
        // providers, while the builder object itself is shared by all of them.
        private class SqlServerConnectionProviderFactory : IConnectionProviderFactory
        {
            private readonly CompositionContainer container;
            private readonly IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations;
            private readonly SqlConnectionStringBuilder builder;
            private readonly SqlServerModuleConfigSection configSection;
            private readonly string connectionString;
            public SqlServerConnectionProviderFactory(CompositionContainer container,
                                                      IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations,
                                                      SqlConnectionStringBuilder builder,
                                                      SqlServerModuleConfigSection configSection)
            {
                this.container = container;
                this.migrations = migrations;
                this.builder = builder;
                this.configSection = configSection;
                // Snapshot taken after CreateConnectionFactory has set DataSource or UserInstance;
                // CreateDatabase opens its connections with this string.
                this.connectionString = builder.ToString();
            }

            /// <summary>
            /// Explicit interface member forwarding to the protected virtual method, which lets the
            /// LocalDB subclass substitute its own provider type.
            /// </summary>
            IConnectionProvider IConnectionProviderFactory.CreateProvider()
            {
                return CreateProvider();
            }

            protected virtual IConnectionProvider CreateProvider()
            {
                return new SqlServerConnectionProvider(container, migrations, builder, configSection);
            }

            /// <summary>
            /// Container, Migrations and Builder exist so the subclass can pass the base fields,
            /// which are private, on to its provider.
            /// </summary>
            protected CompositionContainer Container
            {
                [Pure]
                get { return container; }
            }

            protected IEnumerable<ExportFactory<Migration, IMigrationMetadata>> Migrations
            {
                [Pure]
                get { return migrations; }
            }

            protected SqlConnectionStringBuilder Builder
            {
                [Pure]
                get { return builder; }
            }

            public string ConnectionString
            {
                [Pure]
                get { return connectionString; }
            }
        }
        #endregion

        #region LocalDbProviderFactory
        // Builds LocalDbConnectionProvider instances for one LocalDB instance found through the
        // API library at libraryName.
        private sealed class LocalDbConnectionProviderFactory : SqlServerConnectionProviderFactory
        {
            private readonly string libraryName;
            private readonly string instanceName;
            /// <summary>
            /// Kept here as well because the base class field is private and has no accessor.
            /// </summary>
            private readonly SqlServerModuleConfigSection configSection;

            public LocalDbConnectionProviderFactory(string libraryName,
                                                    string instanceName,
                                                    CompositionContainer container,
                                                    IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations,
                                                    SqlConnectionStringBuilder builder, 
                                                    SqlServerModuleConfigSection configSection)
                : base(container, migrations, builder, configSection)
            {
                this.libraryName = libraryName;
                this.instanceName = instanceName;
                this.configSection = configSection;
            }

            protected override IConnectionProvider CreateProvider()
            {
                return new LocalDbConnectionProvider(libraryName,
                                                     instanceName,
                                                     Container,
                                                     Migrations,
                                                     Builder,
                                                     configSection);
            }
        }
        #endregion

        private readonly CompositionContainer container;
        private readonly IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations;
        private readonly IGenreTable defaultTable;
        private readonly IConfigManager configManager;
        // Read once in the constructor; every timeout used below comes from this section.
        private SqlServerModuleConfigSection configSection;

        // MEF constructor: migrations are imported under the "MsSql2008" key and the genre table
        // under "Default"; both are later used by CreateTables.
        [ImportingConstructor]
        public SqlServerConnectionFactory(CompositionContainer container,
                                          [ImportMany("MsSql2008")]IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations,
                                          [Import("Default")]IGenreTable defaultTable,
                                          IConfigManager configManager)
        {
            this.container = container;
            this.migrations = migrations;
            this.defaultTable = defaultTable;
            this.configManager = configManager;

            configSection = configManager.GetConfigSection<SqlServerModuleConfigSection>("SqlServerModule");
        }

        // Fills in DataSource on the given builder and chooses the factory type. The LocalDB
        // instances "MSSQLLocalDB" and "v11.0" are tried in that order, and the first one found is
        // used. Failing both, the first instance listed by the API is used. A stopped instance is
        // started, and its returned pipe becomes the data source. Without the API library, or with
        // no usable instance, a user instance is requested instead.
        private SqlServerConnectionProviderFactory CreateConnectionFactory(SqlConnectionStringBuilder builder)
        {
            string path;
            if (SqlLocalDbApi.TryGetLocalDbApiPath(null, out path))
            {
                using (var localAPI = new SqlLocalDbApi(path))
                {
                    foreach (var instanceName in new[] { "MSSQLLocalDB", "v11.0" })
                    {
                        SqlLocalDbInstanceInfo instance;
                        if (localAPI.TryGetInstanceInfo(instanceName, out instance))
                        {
                            if (!instance.IsRunning)
                            {
                                // StartIntance returns the value that is stored as the data
                                // source; for a running instance the NamedPipe of its info is used
                                // instead.
                                builder.DataSource = localAPI.StartIntance(instanceName);
                            }
                            else
                            {
                                builder.DataSource = instance.NamedPipe;
                            }

                            return new LocalDbConnectionProviderFactory(path, instanceName, container, migrations, builder, configSection);
                        }
                    }

                    // Fallback for machines where neither preferred instance exists. An empty or
                    // missing first name skips straight to the user-instance branch below.
                    var first = localAPI.GetInstances().FirstOrDefault();
                    if (!string.IsNullOrEmpty(first))
                    {
                        var instance = localAPI.GetInstanceInfo(first);
                        if (instance != null)
                        {
                            if (!instance.IsRunning)
                            {
                                builder.DataSource = localAPI.StartIntance(first);
                            }
                            else
                            {
                                builder.DataSource = instance.NamedPipe;
                            }

                            return new LocalDbConnectionProviderFactory(path, first, container, migrations, builder, configSection);
                        }
                    }
                }
            }

            // Reached when no LocalDB instance was chosen; DataSource stays whatever the caller
            // set, which is unset for both callers in this class.
            builder.UserInstance = true;
            return new SqlServerConnectionProviderFactory(container, migrations, builder, configSection);
        }

        // Only null is rejected; an empty string is passed on to AttachDBFilename. The connection
        // uses Windows authentication, pooling and a fixed 120-second connect timeout, sets no
        // Initial Catalog and takes its data source from CreateConnectionFactory.
        public IConnectionProviderFactory CreateFactory(string filename)
        {
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            var builder = new SqlConnectionStringBuilder();
            builder.AttachDBFilename = filename;
            builder.IntegratedSecurity = true;
            builder.Pooling = true;
            builder.ConnectTimeout = 120;
            return CreateConnectionFactory(builder);
        }

        // Builds a server connection from settings and never goes through LocalDB. The settings
        // type is checked before the cast, so another ConnectionSettings subtype fails with
        // ArgumentException rather than InvalidCastException.
        public IConnectionProviderFactory CreateFactory(ConnectionSettings connectionSettings)
        {
            if (connectionSettings == null)
            {
                throw new ArgumentNullException("connectionSettings");
            }

            if (!(connectionSettings is SqlServerConnectionSettings))
            {
                throw new ArgumentException("", "connectionSettings");
            }

            var settings = (SqlServerConnectionSettings)connectionSettings;
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = connectionSettings.ServerName;
            builder.InitialCatalog = connectionSettings.Database;
            builder.Pooling = true;
            // A negative configured timeout is clamped to 0, which SqlClient treats as waiting
            // without limit.
            builder.ConnectTimeout = Math.Max(0, configSection.ConnectionTimeout);
            if (settings.IntegratedSecurity)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                // Username and password are used only when integrated security is off; with it on,
                // any stored credentials are ignored.
                builder.UserID = settings.Username;
                builder.Password = settings.PlainTextPassword;
            }
            return new SqlServerConnectionProviderFactory(container, migrations, builder, configSection);
        }

        // The is-check also matches the LocalDB subclass. The provider must attach a file, and
        // both paths are made absolute and compared ignoring case; e.g. "books.mdf" with current
        // directory C:\lib matches "C:\LIB\BOOKS.MDF". A provider built from server settings has
        // no attached file and gives false.
        public bool IsSameConnection(IConnectionProvider provider, string filename)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            if (provider is SqlServerConnectionProvider)
            {
                var builder = new SqlConnectionStringBuilder(provider.ConnectionString);
                if (!string.IsNullOrEmpty(builder.AttachDBFilename) &&
                    string.Equals(Path.GetFullPath(builder.AttachDBFilename), Path.GetFullPath(filename), StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // Server, database, integrated-security flag and user name must all match, ignoring case
        // for the strings; the password is not compared. Settings of another subtype, or any other
        // provider type, give false.
        public bool IsSameConnection(IConnectionProvider provider, ConnectionSettings connectionSettings)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            if (connectionSettings == null)
            {
                throw new ArgumentNullException("connectionSettings");
            }

            if (provider is SqlServerConnectionProvider)
            {
                var settings = connectionSettings as SqlServerConnectionSettings;
                if (settings == null)
                    return false;
                var builder = new SqlConnectionStringBuilder(provider.ConnectionString);
                if (string.Compare(settings.ServerName, builder.DataSource, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return false;
                }
                if (string.Compare(settings.Database, builder.InitialCatalog, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return false;
                }
                if (settings.IntegratedSecurity != builder.IntegratedSecurity)
                {
                    return false;
                }
                // A null Username counts as "", which equals the UserID of a builder with no user
                // set, so settings without a user name match a connection that uses integrated
                // security.
                if (string.Compare(settings.Username ?? "", builder.UserID, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        // Opens the target file through the factory's connection string and refuses to go on for
        // system or distributor databases. It then records the database's physical files, switches
        // to master, detaches every database whose data file is exactly this path and finally
        // deletes the recorded files from disk. The files are deleted only after detaching, since
        // an attached database's files are held by the server.
        private void DropDatabaseFile(string connectionString, string filename)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            builder.AttachDBFilename = filename;
            List<string> files = null;
            using (var connection = new SqlConnection(builder.ToString()))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // Yields 1 for the four system databases and the is_distributor flag for any
                    // other current database; Convert.ToBoolean turns that bit into a bool.
                    command.CommandText = @"SELECT CAST(case when name in ('master','model','msdb','tempdb') then 1 else is_distributor end AS bit) FROM SYS.databases WHERE name = DB_NAME()";
                    command.CommandType = CommandType.Text;
                    command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                    var isSystem = command.ExecuteScalar();
                    if (Convert.ToBoolean(isSystem))
                    {
                        throw new InvalidOperationException("Cannot drop a system database.");
                    }
                }

                using (var manager = new DbManager(new SqlServerDataProvider(configSection), connection))
                {
                    manager.SetCommand(@"SELECT physical_name FROM sys.database_files");
                    // Read before switching to master, because sys.database_files lists the files
                    // of the current database. The list covers both the data file and the log
                    // file, so both are deleted at the end.
                    files = manager.ExecuteScalarList<string>();

                    connection.ChangeDatabase("master");
                    const string detach = @"SELECT sys.databases.name FROM sys.master_files 
                          INNER JOIN sys.databases ON sys.databases.database_id = sys.master_files.database_id
                          WHERE physical_name = @filename AND type_desc = 'ROWS'";
                    manager.SetCommand(detach,
                                       manager.Parameter("@filename", filename));
                    var list = manager.ExecuteScalarList<string>();
                    foreach (var item in list)
                    {
                        // The second argument of sp_detach_db is @skipchecks; 'true' skips the
                        // statistics update before detaching.
                        manager.SetCommand("EXEC sp_detach_db @dbname, 'true';",
                                           manager.Parameter("@dbname", item));
                        manager.ExecuteNonQuery();
                    }
                }
            }
            // Deleting only existing files means a log file already gone does not stop the method.
            if (files != null)
            {
                foreach (var item in files)
                {
                    var file = new FileInfo(item);
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                }
            }
        }

        // Used when the target .mdf does not exist but a database with its name may still be
        // registered. A name with no row in sys.databases makes the first query return null, which
        // Convert.ToBoolean reads as false, so the method goes on to the file check.
        private void DetachDatabaseIfExist(string connectionString, string databaseName)
        {
            const string template = "EXEC sp_detach_db @database, 'true';";
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = @"SELECT CAST(case when name in ('master','model','msdb','tempdb') then 1 else is_distributor end AS bit) FROM SYS.databases WHERE name = @database";
                    command.CommandType = CommandType.Text;
                    command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                    // The parameter length is set explicitly for each command.
                    command.Parameters.Add("@database", SqlDbType.NVarChar, 30).Value = databaseName;
                    var isSystem = command.ExecuteScalar();
                    if (Convert.ToBoolean(isSystem))
                    {
                        throw new InvalidOperationException("Cannot detach a system database.");
                    }
                }

                using (var command = connection.CreateCommand())
                {
                    // Only the first ROWS file is checked. A null or DBNull path means no such
                    // database is registered, and stops the method here without detaching anything.
                    const string commandText = @"SELECT physical_name FROM sys.master_files 
                          INNER JOIN sys.databases ON sys.databases.database_id = sys.master_files.database_id
                          WHERE sys.databases.name = @database AND type_desc = 'ROWS'";
                    command.CommandText = commandText;
                    command.CommandType = CommandType.Text;
                    command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                    command.Parameters.Add("@database", SqlDbType.NVarChar, 30).Value = databaseName;
                    var value = command.ExecuteScalar();
                    if (value == null || value == DBNull.Value)
                    {
                        return;
                    }
                }

                // Detach runs whenever the database is registered, also when its .mdf was deleted,
                // so the CREATE that follows does not fail on a duplicate name.
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = template;
                    command.CommandType = CommandType.Text;
                    command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                    command.Parameters.Add("@database", SqlDbType.NVarChar, 128).Value = databaseName;
                    command.ExecuteNonQuery();
                }
            }
        }

        // Order matters here. Migrations run first so the tables exist before the FILESTREAM
        // changes and the seed inserts. In FILESTREAM mode a filegroup and a file at StorageFolder
        // are added, then BOOK_STORAGE.TEXT is dropped and added again as a FILESTREAM column,
        // which discards any values the column held. The remaining steps seed one version row, an
        // owner user, a root collection, and the genre groups and genres.
        private void CreateTables(SqlConnection connection, ICreateDbOptions options)
        {
            var historyRepository = new SqlHistoryRepository(new SqlServerDataProvider(configSection), connection);
            AbstractMigrator migrator = new SqlServerMigrator(connection, migrations, historyRepository, configSection);
            migrator.Upgrade();

            var sqlOptions = (CreateSqlServerDbOptions)options;
            if (sqlOptions.BlobStorageMode == BlobStorageMode.FileStream)
            {
                string name;
                using (var command = connection.CreateCommand())
                {
                    // The current database name is needed because ALTER DATABASE takes an explicit
                    // name, and this connection may have been opened through AttachDBFilename
                    // without a known name.
                    command.CommandText = "SELECT db_name()";
                    command.CommandType = CommandType.Text;
                    command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                    name = Convert.ToString(command.ExecuteScalar());
                }

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = string.Format("ALTER DATABASE [{0}] ADD FILEGROUP StorageGroup CONTAINS FILESTREAM; ALTER DATABASE [{0}] ADD FILE (NAME = Storage, FILENAME = '{1}') TO FILEGROUP StorageGroup;", EscapeIdentifier(name), EscapeLiteral(sqlOptions.StorageFolder));
                    command.CommandType = CommandType.Text;
                    command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                    command.ExecuteNonQuery();
                }

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "ALTER TABLE BOOK_STORAGE DROP COLUMN [TEXT]";
                    command.CommandType = CommandType.Text;
                    command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                    command.ExecuteNonQuery();
                }

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "ALTER TABLE BOOK_STORAGE ADD [TEXT] VARBINARY(MAX) FILESTREAM NULL";
                    command.CommandType = CommandType.Text;
                    command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                    command.ExecuteNonQuery();
                }
            }

            const string sqlInsertIntoVERINFO = @"INSERT INTO VERINFO VALUES (@version, @mode, @mountpoint, @pattern, @id)";
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sqlInsertIntoVERINFO;
                command.CommandType = CommandType.Text;
                command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                // The version string is fixed; mode, mount point, naming pattern and database id
                // come from the options.
                command.Parameters.Add("@version", SqlDbType.NVarChar, 15).Value = "2.0.0.0";
                command.Parameters.Add("@mode", SqlDbType.SmallInt).Value = options.WorkMode;
                command.Parameters.Add("@mountpoint", SqlDbType.NVarChar, 4096).Value = options.MountPoint;
                command.Parameters.Add("@pattern", SqlDbType.NVarChar, 252).Value = options.NamingPattern;
                command.Parameters.Add("@id", SqlDbType.NVarChar, 40).Value = options.DatabaseId;
                command.ExecuteNonQuery();
            }

            // Seeds a user named owner with the owner and edit flags set to 1 and an empty
            // password.
            const string sqlInsertIntoUSERS = @"INSERT INTO USERS (USERNAME, OWNER, PASS, CANEDIT) VALUES ('owner', 1, '', 1)";
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sqlInsertIntoUSERS;
                command.CommandType = CommandType.Text;
                command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                command.ExecuteNonQuery();
            }

            // Seeds a single root collection with type -1 and LFT/RGT values 1 and 2.
            const string sqlInsertIntoCOLLECTION = @"INSERT INTO COLLECTION (NAME, TYPE, LFT, RGT) VALUES ('root', -1, 1, 2)";
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sqlInsertIntoCOLLECTION;
                command.CommandType = CommandType.Text;
                command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                command.ExecuteNonQuery();
            }

            // Both genre loops run in one transaction, so a failing row leaves neither groups nor
            // genres behind. Each command is prepared once and then run per row with new parameter
            // values; Prepare requires the explicit sizes given for the NVarChar parameters.
            using (var trans = connection.BeginTransaction())
            {
                const string sqlInsertIntoGRGENRE = @"INSERT INTO GRGENRE (GRGENREID, NAME, ENGNAME) VALUES (@genreid, @runame, @enname)";
                using (var command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText = sqlInsertIntoGRGENRE;
                    command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                    command.Transaction = trans;
                    command.Parameters.Add("@genreid", SqlDbType.NVarChar, 30);
                    command.Parameters.Add("@runame", SqlDbType.NVarChar, 30);
                    command.Parameters.Add("@enname", SqlDbType.NVarChar, 30);
                    command.Prepare();

                    // Groups are inserted first, before the genres that carry their group name in
                    // GRGENREID.
                    foreach (var group in defaultTable.Groups)
                    {
                        command.Parameters["@genreid"].Value = group.Name;
                        // Descriptions are stored for the "ru" and "en" keys only.
                        command.Parameters["@runame"].Value = group.GetDescription("ru");
                        command.Parameters["@enname"].Value = group.GetDescription("en");
                        command.ExecuteNonQuery();
                    }
                }

                const string sqlInsertIntoGENRE = @"INSERT INTO GENRE (GRGENREID, GENREID, RUSNAME, ENGNAME) VALUES (@groupid, @genreid, @runame, @enname)";
                using (var command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText = sqlInsertIntoGENRE;
                    command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                    command.Transaction = trans;
                    command.Parameters.Add("@groupid", SqlDbType.NVarChar, 30);
                    command.Parameters.Add("@genreid", SqlDbType.NVarChar, 25);
                    command.Parameters.Add("@runame", SqlDbType.NVarChar, 51);
                    command.Parameters.Add("@enname", SqlDbType.NVarChar, 50);
                    command.Prepare();

                    foreach (var genreInfo in defaultTable)
                    {
                        command.Parameters["@groupid"].Value = genreInfo.Group.Name;
                        command.Parameters["@genreid"].Value = genreInfo.Name;
                        command.Parameters["@runame"].Value = genreInfo.GetDescription("ru");
                        command.Parameters["@enname"].Value = genreInfo.GetDescription("en");
                        command.ExecuteNonQuery();
                    }
                }

                trans.Commit();
            }
        }

        // Pooling is off so that closed connections actually end their sessions before databases
        // are detached or files are deleted. The first connection has no Initial Catalog or
        // attached file, so CREATE DATABASE runs in the login's default database. An existing file
        // is dropped together with every database using it; otherwise only a database registered
        // under the file's base name is detached.
        public void CreateDatabase(string filename, ICreateDbOptions options)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException("", "filename");
            }

            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            var builder = new SqlConnectionStringBuilder();
            builder.IntegratedSecurity = true;
            builder.Pooling = false;
            builder.ConnectTimeout = 120;
            var factory = CreateConnectionFactory(builder);
            var file = new FileInfo(filename);
            if (file.Exists)
            {
                DropDatabaseFile(factory.ConnectionString, filename);
            }
            else
            {
                DetachDatabaseIfExist(factory.ConnectionString, Path.GetFileNameWithoutExtension(file.Name));
            }
            try
            {
                using (var connection = new SqlConnection(factory.ConnectionString))
                {
                    connection.Open();

                    // For C:\lib\books.mdf this becomes database [books] with data file
                    // 'C:\lib\books.mdf' and log file 'C:\lib\books_Log.ldf', so the log always
                    // sits next to the data file.
                    var commandText = "CREATE DATABASE [{0}] ON PRIMARY (NAME = [{0}], FILENAME = '{1}') LOG ON "
                                    + "(NAME = [{0}_Log], FILENAME = '{2}_Log.ldf');";
                    commandText = string.Format(commandText,
                                                EscapeIdentifier(Path.GetFileNameWithoutExtension(file.Name)),
                                                EscapeLiteral(file.FullName),
                                                EscapeLiteral(Path.Combine(file.DirectoryName, Path.GetFileNameWithoutExtension(file.Name))));
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = commandText;
                        command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                        command.ExecuteNonQuery();
                    }
                }

                // Reconnects with the new file attached so that CreateTables runs inside the new
                // database rather than in the default one.
                builder = new SqlConnectionStringBuilder(factory.ConnectionString);
                builder.AttachDBFilename = filename;
                using (var connection = new SqlConnection(builder.ToString()))
                {
                    connection.Open();
                    CreateTables(connection, options);
                }
            }
            catch(SqlException)
            {
                throw;
            }
        }

        // Connects to the server without a catalog and tries USE on the target database. Only SQL
        // error 911 leads to CREATE DATABASE; any other failure of USE is rethrown. An existing
        // database is therefore reused, and CreateTables then runs against it as well.
        public void CreateDatabase(ConnectionSettings connectionSettings, ICreateDbOptions options)
        {
            if (connectionSettings == null)
            {
                throw new ArgumentNullException("connectionSettings");
            }

            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            if (!(connectionSettings is SqlServerConnectionSettings))
            {
                throw new ArgumentException("", "connectionSettings");
            }

            var settings = (SqlServerConnectionSettings)connectionSettings;
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = connectionSettings.ServerName;
            builder.Pooling = false;
            // Pooling is off here too, and a negative configured timeout becomes 0.
            builder.ConnectTimeout = Math.Max(configSection.ConnectionTimeout, 0);
            if (settings.IntegratedSecurity)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = settings.Username;
                builder.Password = settings.PlainTextPassword;
            }

            using (var connection = new SqlConnection(builder.ToString()))
            {
                connection.Open();
                var commandText = string.Format("USE [{0}];", EscapeIdentifier(settings.Database));
                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = commandText;
                        command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                        command.ExecuteNonQuery();
                    }
                }
                catch (SqlException ex)
                {
                    if (ex.Number != 911)
                    {
                        throw;
                    }

                    using (var command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = string.Format("CREATE DATABASE [{0}];", EscapeIdentifier(settings.Database));
                        command.CommandTimeout = Math.Max(configSection.CommandTimeout, 0);
                        command.ExecuteNonQuery();
                    }
                }
            }

            // The same builder is reused with the catalog added, so the credentials stay identical
            // for the second connection.
            builder.InitialCatalog = settings.Database;
            using (var connection = new SqlConnection(builder.ToString()))
            {
                connection.Open();
                CreateTables(connection, options);
            }
        }

        // Doubles each ']' so the value can sit inside [...] brackets; "my]db" becomes "my]]db".
        // Null passes through and string.Format renders it as empty.
        private static string EscapeIdentifier(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        // Doubles each single quote for use inside a '...' literal; "O'Brien" becomes "O''Brien".
        // Null passes through and becomes empty in string.Format.
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
