// BLToolkit: a working replacement over linq2db. Firebird through linq2db's Firebird provider (2.5 dialect) and
// FirebirdSql.Data.FirebirdClient; the SQL provider's Finalize runs after linq2db's own Firebird finalization.
using BLToolkit.Data.Sql;
using BLToolkit.Data.Sql.SqlProvider;
using LinqToDB;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.Firebird;
using LinqToDB.Internal.DataProvider.Firebird;
using LinqToDB.Internal.SqlProvider;
using LinqToDB.Internal.SqlQuery;
using LinqToDB.Mapping;

namespace BLToolkit.Data.DataProvider
{
	public class FdpDataProvider : DataProviderBase
	{
		public override string Name
		{
			get { return "Fdp"; }
		}

		public override ISqlProvider CreateSqlProvider()
		{
			return new FirebirdSqlProvider();
		}

		internal override IDataProvider CreateLinqProvider()
		{
			return new LinqProvider(CreateSqlProvider());
		}

		/// <summary>Identifiers go out unquoted, as BLToolkit wrote them, so Firebird folds their case.</summary>
		internal override DataOptions Configure(DataOptions options)
		{
			return options.WithOptions<FirebirdOptions>(o => new FirebirdOptions(o.BulkCopyType, FirebirdIdentifierQuoteMode.None, o.IsLiteralEncodingSupported));
		}

		private sealed class LinqProvider : FirebirdDataProvider
		{
			private readonly ISqlOptimizer optimizer;

			public LinqProvider(ISqlProvider sqlProvider) : base(ProviderName.Firebird25, FirebirdVersion.v25)
			{
				this.optimizer = new Optimizer(SqlProviderFlags, sqlProvider);
			}

			public override ISqlOptimizer GetSqlOptimizer(DataOptions dataOptions)
			{
				return this.optimizer;
			}
		}

		private sealed class Optimizer : FirebirdSqlOptimizer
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
