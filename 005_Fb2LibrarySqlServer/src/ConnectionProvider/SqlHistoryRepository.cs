using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.Data.Migrations;
using Fb2Library.Entities;
using Fb2Library.Providers;

namespace Fb2Library.SqlServer.ConnectionProvider
{
	/// <summary>
	/// The schema version of a SQL Server library is the SCHEMAINFO row with prefix "FBL"; the
	/// version a migration reaches is written there by TSqlMigrationGenerator.
	/// </summary>
	class SqlHistoryRepository : IHistoryRepository
	{
		private const string Prefix = "FBL";

		private readonly IConnectionProvider connectionProvider;
		private readonly DataProviderBase dataProvider;
		private readonly SqlConnection connection;

		public SqlHistoryRepository(IConnectionProvider connectionProvider)
		{
			if (connectionProvider == null)
			{
				throw new ArgumentNullException("connectionProvider");
			}
			this.connectionProvider = connectionProvider;
		}

		public SqlHistoryRepository(DataProviderBase dataProvider, SqlConnection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			this.dataProvider = dataProvider;
			this.connection = connection;
		}

		private DbManager CreateDbManager()
		{
			return connectionProvider != null ? connectionProvider.CreateDbManager(connectionProvider.ConnectionString) : new DbManager(dataProvider, connection);
		}

		/// <summary>
		/// Null when the database has no version yet: a new database has no SCHEMAINFO table
		/// until the first migration creates it.
		/// </summary>
		private long? GetVersion()
		{
			using (DbManager db = CreateDbManager())
			{
				try
				{
					return db.GetTable<SchemaInfo>().Where(x => x.Prefix == Prefix).Select(x => (long?)x.Version).FirstOrDefault();
				}
				catch (DataException)
				{
					return null;
				}
			}
		}

		public IEnumerable<IMigrationMetadata> GetPendingMigrations(IEnumerable<IMigrationMetadata> localMigrations)
		{
			long? version = GetVersion();
			return version == null ? localMigrations.ToList() : localMigrations.Where(x => x.Version > version.Value).ToList();
		}

		/// <summary>
		/// Only the version reached is kept, so it is the one migration known to be applied after
		/// migrationId.
		/// </summary>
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
