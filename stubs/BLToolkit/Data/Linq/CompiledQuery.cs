// BLToolkit: a working replacement over linq2db. A compiled query here is the lambda compiled to a delegate:
// its LINQ parts go to linq2db on each call, and linq2db caches their SQL itself.
using System;
using System.Linq.Expressions;

namespace BLToolkit.Data.Linq
{
	public static class CompiledQuery
	{
		public static Func<TDc, T1, TResult> Compile<TDc, T1, TResult>(Expression<Func<TDc, T1, TResult>> query)
		{
			return query.Compile();
		}

		public static Func<TDc, T1, T2, TResult> Compile<TDc, T1, T2, TResult>(Expression<Func<TDc, T1, T2, TResult>> query)
		{
			return query.Compile();
		}

		public static Func<TDc, T1, T2, T3, TResult> Compile<TDc, T1, T2, T3, TResult>(Expression<Func<TDc, T1, T2, T3, TResult>> query)
		{
			return query.Compile();
		}
	}
}
