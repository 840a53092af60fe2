/*
 * Works out pending migrations from a local list, lists version ids since a given one, and yields
 * operations for upgrading and for recording a version.
 */
using System.Collections.Generic;

namespace Fb2Library.Data.Migrations
{
	public interface IHistoryRepository
	{
		IEnumerable<IMigrationMetadata> GetPendingMigrations(IEnumerable<IMigrationMetadata> localMigrations);

		IEnumerable<long> GetMigrationsSince(long migrationId);

		IEnumerable<MigrationOperation> GetUpgradeOperations();

		MigrationOperation UpdateVersion(long migrationId);
	}
}
