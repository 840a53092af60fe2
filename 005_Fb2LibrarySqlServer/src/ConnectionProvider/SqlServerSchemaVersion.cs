using System;
using System.Globalization;
using Fb2Library.Providers;

namespace Fb2Library.SqlServer.ConnectionProvider
{
    /// <summary>
    /// A SQL Server library is a 2.0 database whose tables come from the "MsSql2008" migrations:
    /// the collection and book storage tables are there from the start (CreateTables fills them
    /// right after the migrations), the statistic tables from migration 2.
    /// </summary>
    internal sealed class SqlServerSchemaVersion : ISchemaVersion
    {
        private readonly Version dbVersion;
        private readonly int version;

        public SqlServerSchemaVersion(Version dbVersion, int version)
        {
            this.dbVersion = dbVersion;
            this.version = version;
        }

        public Version DbVersion
        {
            get { return dbVersion; }
        }

        public string Version
        {
            get { return version.ToString(CultureInfo.InvariantCulture); }
        }

        public bool HasLibraryId
        {
            get { return true; }
        }

        public bool HasMappingTables
        {
            get { return true; }
        }

        public bool HasCollectionInfoTable
        {
            get { return true; }
        }

        public bool HasLastBookIdColumn
        {
            get { return false; }
        }

        public bool HasCollectionTable
        {
            get { return true; }
        }

        public bool HasBookLabelTable
        {
            get { return false; }
        }

        public bool HasBookStorageTable
        {
            get { return true; }
        }

        public bool HasSrcTitleColumn
        {
            get { return false; }
        }

        public bool HasImportHistoryTable
        {
            get { return false; }
        }

        public bool HasStatisticTables
        {
            get { return version >= 2; }
        }
    }
}
