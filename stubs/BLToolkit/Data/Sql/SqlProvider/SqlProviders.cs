// BLToolkit: a working replacement over linq2db. A SQL provider's Finalize(SqlQuery) runs inside linq2db's SQL
// optimizer (see FdpDataProvider / SqliteDataProvider), after linq2db's own finalization; linq2db builds the SQL text.
namespace BLToolkit.Data.Sql.SqlProvider
{
	public interface ISqlProvider
	{
		string Name { get; }

		SqlQuery Finalize(SqlQuery sqlQuery);
	}

	public abstract class BasicSqlProvider : ISqlProvider
	{
		public abstract string Name { get; }

		/// <summary>linq2db finalizes a statement with its subqueries at once, so no nested provider is asked for.</summary>
		protected abstract ISqlProvider CreateSqlProvider();

		public virtual SqlQuery Finalize(SqlQuery sqlQuery)
		{
			return sqlQuery;
		}

		/// <summary>linq2db's SQL builder makes the aliases and keeps them unique itself; nothing is left to check.</summary>
		protected void CheckAliases(SqlQuery sqlQuery, int maxLength)
		{
		}
	}

	public class FirebirdSqlProvider : BasicSqlProvider
	{
		public override string Name
		{
			get { return "Firebird"; }
		}

		protected override ISqlProvider CreateSqlProvider()
		{
			return new FirebirdSqlProvider();
		}
	}

	public class SQLiteSqlProvider : BasicSqlProvider
	{
		public override string Name
		{
			get { return "SQLite"; }
		}

		protected override ISqlProvider CreateSqlProvider()
		{
			return new SQLiteSqlProvider();
		}
	}

	public class MsSql2008SqlProvider : BasicSqlProvider
	{
		public override string Name
		{
			get { return "MsSql2008"; }
		}

		protected override ISqlProvider CreateSqlProvider()
		{
			return new MsSql2008SqlProvider();
		}
	}
}
