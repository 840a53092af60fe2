// BLToolkit: a working replacement over linq2db. The SQL-tree elements the project's SQL providers read, each a
// view of a linq2db query element (LinqToDB.Internal.SqlQuery), so a rule's edits change linq2db's statement.
using L = LinqToDB.Internal.SqlQuery;

namespace BLToolkit.Data.Sql
{
	public enum QueryElementType
	{
		SqlField,
		SqlFunction,
		SqlParameter,
		SqlExpression,
		SqlValue,
		SqlTable,
		SqlQuery,
		Column,
		TableSource,
		SetExpression,
		OrderByItem
	}

	public enum SqlTableType
	{
		Table,
		SystemTable,
		Function,
		Expression,
		Cte,
		RawSql,
		MergeSource,
		Values
	}

	public interface IQueryElement
	{
		QueryElementType ElementType { get; }
	}

	public interface ISqlExpression : IQueryElement
	{
	}

	public interface ISqlTableSource : ISqlExpression
	{
	}

	/// <summary>Any linq2db element the rules don't look into; its type is linq2db's, where BLToolkit names it alike.</summary>
	public class SqlElement : ISqlTableSource
	{
		internal readonly L.IQueryElement Element;

		internal SqlElement(L.IQueryElement element)
		{
			this.Element = element;
		}

		public virtual QueryElementType ElementType
		{
			get
			{
				QueryElementType type;
				return System.Enum.TryParse(this.Element.ElementType.ToString(), out type) ? type : QueryElementType.SqlExpression;
			}
		}
	}

	public class SqlField : SqlElement
	{
		private readonly SqlQuery query;

		internal SqlField(SqlQuery query, L.SqlField field) : base(field)
		{
			this.query = query;
		}

		public override QueryElementType ElementType
		{
			get { return QueryElementType.SqlField; }
		}

		/// <summary>The column's name in the database, as the rules compare it.</summary>
		public string Name
		{
			get { return ((L.SqlField)Element).PhysicalName; }
		}

		public ISqlTableSource Table
		{
			get { return (ISqlTableSource)this.query.Wrap(((L.SqlField)Element).Table); }
		}
	}

	public class SqlTable : SqlElement
	{
		internal SqlTable(L.SqlTable table) : base(table)
		{
		}

		public override QueryElementType ElementType
		{
			get { return QueryElementType.SqlTable; }
		}

		/// <summary>The table's name in the database, as the rules compare it.</summary>
		public string Name
		{
			get { return ((L.SqlTable)Element).TableName.Name; }
		}

		public SqlTableType SqlTableType
		{
			get { return (SqlTableType)System.Enum.Parse(typeof(SqlTableType), ((L.SqlTable)Element).SqlTableType.ToString()); }
		}
	}
}
