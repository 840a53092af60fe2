using System.Collections.Generic;
using System.Globalization;

using BLToolkit.Data;

using Fb2Library.Data.Migrations;

internal sealed partial class MigrationHistoryRepository
{
    /// <summary>
    /// The database keeps only the version it has reached, so the one migration known to be
    /// applied after migrationId is that version, when it is later.
    /// </summary>
    public IEnumerable<long> GetMigrationsSince(long migrationId)
    {
        using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
        {
            db.SetCommand(StringTable.ejy(2004217172));
            string version = db.ExecuteScalar<string>();

            long current;
            if (long.TryParse(version, NumberStyles.Integer, CultureInfo.InvariantCulture, out current) && current > migrationId)
                return new[] { current };
        }

        return new long[0];
    }

    private sealed partial class VersionFilter
    {
        /// <summary>
        /// A migration is pending when its version is after the stored one.
        /// </summary>
        public bool IsPending(IMigrationMetadata migration)
        {
            return migration.Version > SinceVersion;
        }
    }
}
