using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.Data.Migrations;
using Fb2Library.Providers;

namespace Fb2Library.SqlServer.ConnectionProvider
{
    /// <summary>
    /// The version a SQL Server library has reached is its SCHEMAINFO row with prefix 'FBL'; the
    /// generator writes it with the UpdateVersionOperation this repository hands out.
    /// </summary>
    internal sealed class SqlHistoryRepository : IHistoryRepository
    {
        private const string sqlSelectVersion = "SELECT Version FROM SCHEMAINFO WHERE Prefix = @prefix";

        private readonly Func<DbManager> createDbManager;

        public SqlHistoryRepository(IConnectionProvider connectionProvider)
        {
            if (connectionProvider == null)
                throw new ArgumentNullException("connectionProvider");

            createDbManager = () => connectionProvider.CreateDbManager(connectionProvider.ConnectionString);
        }

        public SqlHistoryRepository(DataProviderBase dataProvider, IDbConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            createDbManager = () => new DbManager(dataProvider, connection);
        }

        /// <summary>
        /// A database without SCHEMAINFO or without its row has every migration pending.
        /// </summary>
        private long? GetVersion()
        {
            using (DbManager db = createDbManager())
            {
                try
                {
                    return db.SetCommand(sqlSelectVersion, db.Parameter("@prefix", "FBL")).ExecuteScalar<long?>();
                }
                catch (System.Data.DataException)
                {
                    return null;
                }
            }
        }

        public IEnumerable<IMigrationMetadata> GetPendingMigrations(IEnumerable<IMigrationMetadata> localMigrations)
        {
            long? version = GetVersion();
            return version == null ? localMigrations : localMigrations.Where(x => x.Version > version.Value).ToList();
        }

        public IEnumerable<long> GetMigrationsSince(long migrationId)
        {
            long? version = GetVersion();
            return version > migrationId ? new[] { version.Value } : new long[0];
        }

        public IEnumerable<MigrationOperation> GetUpgradeOperations()
        {
            return Enumerable.Empty<MigrationOperation>();
        }

        public MigrationOperation UpdateVersion(long migrationId)
        {
            return new UpdateVersionOperation(migrationId);
        }
    }
}
