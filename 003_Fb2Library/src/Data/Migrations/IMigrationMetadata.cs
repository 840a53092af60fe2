/*
 * Describes one migration: its version number, whether it is obligatory or initial, and an initial
 * revision.
 */
namespace Fb2Library.Data.Migrations
{
	public interface IMigrationMetadata
	{
		long Version { get; }

		bool IsObligatory { get; }

		bool IsInitial { get; }

		long InitialRevision { get; }
	}
}
