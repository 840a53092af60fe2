// BLToolkit: a working replacement over linq2db. The Sql members the project calls inside queries; linq2db
// translates each into SQL (CharIndex through its own LinqToDB.Sql.CharIndex).
using System;
using System.Linq.Expressions;
using LinqToDB;

namespace BLToolkit.Data.Linq
{
	public static class Sql
	{
		[LinqToDB.Sql.Property("CURRENT_TIMESTAMP", ServerSideOnly = true, CanBeNull = false)]
		public static DateTime CurrentTimestamp
		{
			get { return LinqToDB.Sql.CurrentTimestamp; }
		}

		[ExpressionMethod(nameof(CharIndexExpression))]
		public static int? CharIndex(string value, string str)
		{
			return LinqToDB.Sql.CharIndex(value, str);
		}

		private static Expression<Func<string, string, int?>> CharIndexExpression()
		{
			return (value, str) => LinqToDB.Sql.CharIndex(value, str);
		}
	}
}
