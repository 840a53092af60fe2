using System.Linq.Expressions;

namespace System.Linq.Dynamic
{
	public static class DynamicQueryable
	{
		/// <summary>
		/// Filters by a condition written as text; values are reached in the text as @0, @1, ...
		/// </summary>
		public static IQueryable<T> Where<T>(this IQueryable<T> source, string predicate, params object[] values)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			LambdaExpression lambda = DynamicExpression.ParseLambda(source.ElementType, typeof(bool), predicate, values);
			return source.Provider.CreateQuery<T>(Expression.Call(typeof(Queryable), "Where", new Type[] { source.ElementType }, source.Expression, Expression.Quote(lambda)));
		}
	}
}
