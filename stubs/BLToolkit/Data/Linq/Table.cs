// BLToolkit: a working replacement over linq2db. Table<T> is linq2db's table of T under BLToolkit's name: every
// member hands on to it, so queries and the Linq extensions run on linq2db.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Internal.Async;
using LinqToDB.Internal.Linq;

namespace BLToolkit.Data.Linq
{
	public class Table<T> : ITable<T> where T : notnull
	{
		private readonly ITable<T> table;

		internal Table(ITable<T> table)
		{
			this.table = table;
		}

		public string ServerName { get { return this.table.ServerName; } }
		public string DatabaseName { get { return this.table.DatabaseName; } }
		public string SchemaName { get { return this.table.SchemaName; } }
		public string TableName { get { return this.table.TableName; } }
		public TableOptions TableOptions { get { return this.table.TableOptions; } }
		public string TableID { get { return this.table.TableID; } }
		public Expression Expression { get { return this.table.Expression; } }
		public IDataContext DataContext { get { return this.table.DataContext; } }
		public QueryDebugView DebugView { get { return this.table.DebugView; } }
		public Type ElementType { get { return this.table.ElementType; } }
		public IQueryProvider Provider { get { return this.table.Provider; } }

		public IReadOnlyList<QuerySql> GetSqlQueries(SqlGenerationOptions options)
		{
			return this.table.GetSqlQueries(options);
		}

		public IQueryable CreateQuery(Expression expression)
		{
			return this.table.CreateQuery(expression);
		}

		public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
		{
			return this.table.CreateQuery<TElement>(expression);
		}

		public object Execute(Expression expression)
		{
			return ((IQueryProvider)this.table).Execute(expression);
		}

		public TResult Execute<TResult>(Expression expression)
		{
			return ((IQueryProvider)this.table).Execute<TResult>(expression);
		}

		public Task<IAsyncEnumerable<TResult>> ExecuteAsyncEnumerable<TResult>(Expression expression, CancellationToken cancellationToken)
		{
			return this.table.ExecuteAsyncEnumerable<TResult>(expression, cancellationToken);
		}

		public Task<TResult> ExecuteAsync<TResult>(Expression expression, CancellationToken cancellationToken)
		{
			return this.table.ExecuteAsync<TResult>(expression, cancellationToken);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this.table.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
