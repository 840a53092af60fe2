/*
 * Gives a database connection's settings and schema version, and creates the migrator, access
 * provider, storage, import command factory and BLToolkit managers that work with it.
 */
using System.Data;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Import;
using Fb2Library.Services;

namespace Fb2Library.Providers
{
	public interface IConnectionProvider
	{
		string ConnectionString { get; }
		string DataProviderName { get; }
		DataProviderBase DataProvider { get; }

		bool IsReadOnly { get; }
		bool IsEmbedded { get; }
		bool IsUnicode { get; }
		System.Collections.Generic.IDictionary<string, string> Parameters { get; }
		ISchemaVersion SchemaVersion { get; }

		void Reconnect();
		void ClearAllPools();

		AbstractMigrator CreateMigrator();
		IDatabaseAccessProvider CreateAccessProvider();
		IStorageService CreateStorage();
		IImportCommandFactory CreateCommandFactory();

		/// <summary>
		/// One overload builds a manager from a connection string and the other from an existing
		/// connection object.
		/// </summary>
		DbManager CreateDbManager(string connectionString);
		DbManager CreateDbManager(IDbConnection connection);
	}
}
