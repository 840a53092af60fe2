// BLToolkit: a working replacement over linq2db. SQLite through linq2db's SQLite provider (System.Data.SQLite);
// the SQL provider's Finalize runs after linq2db's own SQLite finalization.
using BLToolkit.Data.Sql;
using BLToolkit.Data.Sql.SqlProvider;
using LinqToDB;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.SQLite;
using LinqToDB.Internal.DataProvider.SQLite;
using LinqToDB.Internal.SqlProvider;
using LinqToDB.Internal.SqlQuery;
using LinqToDB.Mapping;

namespace BLToolkit.Data.DataProvider
{
	public class SqliteDataProvider : DataProviderBase
	{
		public override string Name
		{
			get { return "SQLite"; }
		}

		public override ISqlProvider CreateSqlProvider()
		{
			return new SQLiteSqlProvider();
		}

		internal override IDataProvider CreateLinqProvider()
		{
			return new LinqProvider(CreateSqlProvider());
		}

		private sealed class LinqProvider : SQLiteDataProvider
		{
			private readonly ISqlOptimizer optimizer;

			public LinqProvider(ISqlProvider sqlProvider) : base(ProviderName.SQLiteClassic, SQLiteProvider.System)
			{
				this.optimizer = new Optimizer(SqlProviderFlags, sqlProvider);
			}

			public override ISqlOptimizer GetSqlOptimizer(DataOptions dataOptions)
			{
				return this.optimizer;
			}
		}

		private sealed class Optimizer : SQLiteSqlOptimizer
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
