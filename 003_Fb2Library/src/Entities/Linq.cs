using System;
using System.Linq;
using System.Linq.Expressions;
using BLToolkit.Data;
using BLToolkit.Data.Linq;

namespace Fb2Library.Entities
{
	/// <summary>
	/// Conditions used inside the library's queries; each is translated to SQL.
	/// </summary>
	public static class Linq
	{
		/// <summary>
		/// True when the book's content is kept in the database.
		/// </summary>
		[MethodExpression("IsBookExistsExpression")]
		public static bool IsBookExists(DbManager db, BookInfo book)
		{
			return IsBookExistsExpression().Compile()(db, book);
		}

		private static Expression<Func<DbManager, BookInfo, bool>> IsBookExistsExpression()
		{
			return (db, book) => db.GetTable<BookStorage>().Any(s => s.BookId == book.BookId);
		}
	}
}
