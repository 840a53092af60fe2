// BLToolkit: a working replacement over linq2db. SQL Server through linq2db's SQL Server 2008 provider
// (System.Data.SqlClient); commands pass through CreateCommandObject.
using BLToolkit.Data.Sql.SqlProvider;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.SqlServer;

namespace BLToolkit.Data.DataProvider
{
	public abstract class SqlDataProviderBase : DataProviderBase
	{
		public override string Name
		{
			get { return "Sql"; }
		}

		public override ISqlProvider CreateSqlProvider()
		{
			return new MsSql2008SqlProvider();
		}

		internal override IDataProvider CreateLinqProvider()
		{
			return SqlServerTools.GetDataProvider(SqlServerVersion.v2008, SqlServerProvider.SystemDataSqlClient);
		}
	}
}
