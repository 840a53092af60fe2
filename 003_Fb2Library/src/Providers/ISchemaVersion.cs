/*
 * Describes a library database schema by its version, as a Version and as a string, and by flags
 * telling which tables and columns that schema contains.
 */
using System;

namespace Fb2Library.Providers
{
	public interface ISchemaVersion
	{
		Version DbVersion { get; }
		string Version { get; }

		bool HasLibraryId { get; }
		bool HasMappingTables { get; }
		bool HasCollectionInfoTable { get; }
		bool HasLastBookIdColumn { get; }
		bool HasCollectionTable { get; }
		bool HasBookLabelTable { get; }
		bool HasBookStorageTable { get; }
		bool HasSrcTitleColumn { get; }
		bool HasImportHistoryTable { get; }
		bool HasStatisticTables { get; }
	}
}
