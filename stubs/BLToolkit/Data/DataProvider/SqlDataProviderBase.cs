// BLToolkit: a working replacement over linq2db. SQL Server through linq2db's SQL Server 2008 provider
// (System.Data.SqlClient); the SQL provider's Finalize runs after linq2db's own finalization, and commands pass
// through CreateCommandObject.
using BLToolkit.Data.Sql;
using BLToolkit.Data.Sql.SqlProvider;
using LinqToDB;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.SqlServer;
using LinqToDB.Internal.DataProvider.SqlServer;
using LinqToDB.Internal.SqlProvider;
using LinqToDB.Internal.SqlQuery;
using LinqToDB.Mapping;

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
			return new LinqProvider(CreateSqlProvider());
		}

		private sealed class LinqProvider : SqlServerDataProvider
		{
			private readonly ISqlOptimizer optimizer;

			public LinqProvider(ISqlProvider sqlProvider) : base(ProviderName.SqlServer2008, SqlServerVersion.v2008, SqlServerProvider.SystemDataSqlClient)
			{
				this.optimizer = new Optimizer(SqlProviderFlags, sqlProvider);
			}

			public override ISqlOptimizer GetSqlOptimizer(DataOptions dataOptions)
			{
				return this.optimizer;
			}
		}

		private sealed class Optimizer : SqlServer2008SqlOptimizer
		{
			private readonly ISqlProvider sqlProvider;

			public Optimizer(SqlProviderFlags flags, ISqlProvider sqlProvider) : base(flags)
			{
				this.sqlProvider = sqlProvider;
			}

			public override SqlStatement Finalize(MappingSchema mappingSchema, SqlStatement statement, DataOptions dataOptions)
			{
				return this.sqlProvider.Finalize(new SqlQuery(base.Finalize(mappingSchema, statement, dataOptions))).Statement;
			}
		}
	}
}
