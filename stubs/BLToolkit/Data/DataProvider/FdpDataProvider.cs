// BLToolkit: a working replacement over linq2db. Firebird through linq2db's Firebird provider (2.5 dialect) and
// FirebirdSql.Data.FirebirdClient; the SQL provider's Finalize runs after linq2db's own Firebird finalization.
using System.Text;
using BLToolkit.Data.Sql;
using BLToolkit.Data.Sql.SqlProvider;
using LinqToDB;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.Firebird;
using LinqToDB.Internal.DataProvider;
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

		/// <summary>
		/// Identifiers go out unquoted, as BLToolkit wrote them, so Firebird folds their case; a name Firebird
		/// reserves goes out quoted in upper case (see SqlBuilder).
		/// </summary>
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

			public override ISqlBuilder CreateSqlBuilder(MappingSchema mappingSchema, DataOptions dataOptions)
			{
				return new SqlBuilder(this, mappingSchema, dataOptions, this.optimizer, SqlProviderFlags);
			}
		}

		/// <summary>
		/// A table or column name that Firebird reserves (a book's Date or Year) is quoted, in upper case, so it
		/// names the same column as an unquoted name would.
		/// </summary>
		private sealed class SqlBuilder : FirebirdSqlBuilder
		{
			public SqlBuilder(IDataProvider provider, MappingSchema mappingSchema, DataOptions dataOptions, ISqlOptimizer optimizer, SqlProviderFlags flags)
				: base(provider, mappingSchema, dataOptions, optimizer, flags)
			{
			}

			private SqlBuilder(BasicSqlBuilder parent) : base(parent)
			{
			}

			protected override ISqlBuilder CreateSqlBuilder()
			{
				return new SqlBuilder(this);
			}

			public override StringBuilder Convert(StringBuilder sb, string value, ConvertType convertType)
			{
				if ((convertType == ConvertType.NameToQueryField || convertType == ConvertType.NameToQueryTable) && ReservedWords.IsReserved(value, ProviderName.Firebird))
					return sb.Append('"').Append(value.ToUpperInvariant()).Append('"');
				return base.Convert(sb, value, convertType);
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
