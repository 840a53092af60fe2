/*
 * Decides which migrations still need to run from a version value read from the database, and
 * builds the SQL operation that records a new version. GetPendingMigrations opens its own
 * DbManager from the connection provider. It returns every migration when the version is empty, is
 * not an integer, or the query throws a DataException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using BLToolkit.Data;

using Fb2Library.Data.Migrations;
using Fb2Library.Providers;

internal sealed partial class MigrationHistoryRepository : IHistoryRepository
{
    private readonly IConnectionProvider connectionProvider;

    public MigrationHistoryRepository(IConnectionProvider connectionProvider)
    {
        if (connectionProvider == null)
            throw new ArgumentNullException(StringTable.ejy(2004194227));

        this.connectionProvider = connectionProvider;
    }

    public IEnumerable<IMigrationMetadata> GetPendingMigrations(IEnumerable<IMigrationMetadata> migrations)
    {
        using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
        {
            try
            {
                db.SetCommand(StringTable.ejy(2004217172));
                string version = db.ExecuteScalar<string>();

                if (string.IsNullOrEmpty(version))
                    return migrations;

                var filter = new VersionFilter();

                // TryParse writes directly into the filter's field, so "20130213" sets
                // SinceVersion to 20130213 before IsPending runs.
                if (!long.TryParse(version, NumberStyles.Integer, CultureInfo.InvariantCulture, out filter.SinceVersion))
                    return migrations;

                // ToList applies the filter once, here, instead of on each enumeration by the
                // caller.
                return migrations.Where(filter.IsPending).ToList();
            }
            catch (DataException)
            {
            }
        }

        return migrations;
    }

    public IEnumerable<MigrationOperation> GetUpgradeOperations()
    {
        return Enumerable.Empty<MigrationOperation>();
    }

    public MigrationOperation UpdateVersion(long version)
    {
        // The version goes into the SQL text through string.Format. The returned operation only
        // holds that text; nothing runs here.
        string sql = string.Format(StringTable.ejy(2004216694), version);
        return new RawSqlOperation(sql);
    }

    private sealed partial class VersionFilter
    {
        public long SinceVersion;
    }
}
