using System;
using System.Collections.Generic;
using System.Linq;

using BLToolkit.Data;

using Fb2Library.Data.Migrations;
using Fb2Library.Entities;
using Fb2Library.Providers;

/// <summary>
/// Migration history of a Firebird library: the version it has reached is its SCHEMAINFO row.
/// </summary>
internal sealed class MigrationHistoryRepository2 : IHistoryRepository
{
    /// <summary>
    /// The SCHEMAINFO prefix the program's migrations are recorded under.
    /// </summary>
    internal const string Prefix = "FBL";

    private readonly IConnectionProvider connectionProvider;

    public MigrationHistoryRepository2(IConnectionProvider connectionProvider)
    {
        if (connectionProvider == null)
            throw new ArgumentNullException("connectionProvider");

        this.connectionProvider = connectionProvider;
    }

    private long? GetVersion()
    {
        using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
        {
            return db.GetTable<SchemaInfo>().Where(x => x.Prefix == Prefix).Select(x => (long?)x.Version).FirstOrDefault();
        }
    }

    /// <summary>
    /// With no row recorded, every migration is pending.
    /// </summary>
    public IEnumerable<IMigrationMetadata> GetPendingMigrations(IEnumerable<IMigrationMetadata> localMigrations)
    {
        long? version = GetVersion();
        return version == null ? localMigrations.ToList() : localMigrations.Where(x => x.Version > version.Value).ToList();
    }

    public IEnumerable<long> GetMigrationsSince(long migrationId)
    {
        long? version = GetVersion();
        return version != null && version.Value > migrationId ? new[] { version.Value } : new long[0];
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
