// BLToolkit: a working replacement over linq2db. SqlQuery is a view of a linq2db statement with the clauses the
// project's SQL providers read and edit (ORDER BY items, UPDATE set items, FROM tables).
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using L = LinqToDB.Internal.SqlQuery;

namespace BLToolkit.Data.Sql
{
	public class SqlQuery
	{
		private readonly Dictionary<object, IQueryElement> views = new Dictionary<object, IQueryElement>(new ReferenceComparer());
		internal readonly L.SqlStatement Statement;

		internal SqlQuery(L.SqlStatement statement)
		{
			this.Statement = statement;
		}

		public bool IsSelect
		{
			get { return this.Statement.QueryType == L.QueryType.Select; }
		}

		public bool IsUpdate
		{
			get { return this.Statement.QueryType == L.QueryType.Update; }
		}

		public OrderByClause OrderBy
		{
			get { return new OrderByClause(this, this.Statement.SelectQuery == null ? null : this.Statement.SelectQuery.OrderBy); }
		}

		public UpdateClause Update
		{
			get { return new UpdateClause(this, this.Statement is L.SqlUpdateStatement ? ((L.SqlUpdateStatement)this.Statement).Update : null); }
		}

		public FromClause From
		{
			get { return new FromClause(this, this.Statement.SelectQuery == null ? null : this.Statement.SelectQuery.From); }
		}

		/// <summary>One view per linq2db element, so views of the same element compare equal by reference.</summary>
		internal IQueryElement Wrap(object element)
		{
			if (element == null)
				return null;
			IQueryElement view;
			if (!this.views.TryGetValue(element, out view))
			{
				if (element is L.SqlField)
					view = new SqlField(this, (L.SqlField)element);
				else if (element is L.SqlTable)
					view = new SqlTable((L.SqlTable)element);
				else if (element is L.SqlTableSource)
					view = new TableSource(this, (L.SqlTableSource)element);
				else if (element is L.SqlOrderByItem)
					view = new OrderByItem(this, (L.SqlOrderByItem)element);
				else if (element is L.SqlSetExpression)
					view = new SetExpression(this, (L.SqlSetExpression)element);
				else
					view = new SqlElement((L.IQueryElement)element);
				this.views.Add(element, view);
			}
			return view;
		}

		public class OrderByClause
		{
			private readonly L.SqlOrderByClause clause;

			internal OrderByClause(SqlQuery query, L.SqlOrderByClause clause)
			{
				this.clause = clause;
				Items = new ItemList<OrderByItem>(query, clause == null ? new List<L.SqlOrderByItem>() : clause.Items);
			}

			public bool IsEmpty
			{
				get { return this.clause == null || this.clause.IsEmpty; }
			}

			public ItemList<OrderByItem> Items { get; private set; }
		}

		public class OrderByItem : SqlElement
		{
			private readonly SqlQuery query;

			internal OrderByItem(SqlQuery query, L.SqlOrderByItem item) : base(item)
			{
				this.query = query;
			}

			public ISqlExpression Expression
			{
				get { return (ISqlExpression)this.query.Wrap(((L.SqlOrderByItem)Element).Expression); }
			}
		}

		public class UpdateClause
		{
			private readonly SqlQuery query;
			private readonly L.SqlUpdateClause clause;

			internal UpdateClause(SqlQuery query, L.SqlUpdateClause clause)
			{
				this.query = query;
				this.clause = clause;
				Items = new ItemList<SetExpression>(query, clause == null ? new List<L.SqlSetExpression>() : clause.Items);
			}

			public ItemList<SetExpression> Items { get; private set; }

			public SqlTable Table
			{
				get { return this.clause == null ? null : this.query.Wrap(this.clause.Table) as SqlTable; }
			}
		}

		public class SetExpression : SqlElement
		{
			private readonly SqlQuery query;

			internal SetExpression(SqlQuery query, L.SqlSetExpression item) : base(item)
			{
				this.query = query;
			}

			public ISqlExpression Column
			{
				get { return (ISqlExpression)this.query.Wrap(((L.SqlSetExpression)Element).Column); }
			}
		}

		public class FromClause
		{
			internal FromClause(SqlQuery query, L.SqlFromClause clause)
			{
				Tables = new ItemList<TableSource>(query, clause == null ? new List<L.SqlTableSource>() : clause.Tables);
			}

			public ItemList<TableSource> Tables { get; private set; }
		}

		public class TableSource : SqlElement
		{
			private readonly SqlQuery query;

			internal TableSource(SqlQuery query, L.SqlTableSource source) : base(source)
			{
				this.query = query;
			}

			public override QueryElementType ElementType
			{
				get { return QueryElementType.TableSource; }
			}

			public ISqlTableSource Source
			{
				get { return (ISqlTableSource)this.query.Wrap(((L.SqlTableSource)Element).Source); }
			}
		}

		/// <summary>A clause's items as views; Remove takes the item out of linq2db's list.</summary>
		public class ItemList<T> : IEnumerable<T> where T : class
		{
			private readonly SqlQuery query;
			private readonly IList items;

			internal ItemList(SqlQuery query, IList items)
			{
				this.query = query;
				this.items = items;
			}

			/// <summary>
			/// This stub offers only Count, the indexer, Remove and enumeration. In BLToolkit these
			/// clause lists are a List&lt;T&gt; with Add and Insert.
			/// </summary>
			public int Count
			{
				get { return this.items.Count; }
			}

			public T this[int index]
			{
				get { return (T)this.query.Wrap(this.items[index]); }
			}

			public bool Remove(T item)
			{
				int count = this.items.Count;
				this.items.Remove(((SqlElement)(object)item).Element);
				return this.items.Count != count;
			}

			public IEnumerator<T> GetEnumerator()
			{
				foreach (object item in this.items)
					yield return (T)this.query.Wrap(item);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		private sealed class ReferenceComparer : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(object obj)
			{
				return RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
