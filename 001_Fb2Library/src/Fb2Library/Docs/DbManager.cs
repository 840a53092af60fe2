using System;
using System.Data;

namespace Fb2Library.Docs
{
	/// <summary>
	/// Reads a book's document parts straight from the library's book table over an open connection.
	/// </summary>
	internal sealed class DbManager
	{
		public static readonly DbManager DefaultManager = new DbManager();

		/// <summary>
		/// The book's cover image; null when the book has none or there is no such book.
		/// </summary>
		public byte[] GetBookCoverpage(int bookId, IDbConnection connection)
		{
			if (connection.State != ConnectionState.Open)
			{
				connection.Open();
			}
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT Coverpage FROM Books WHERE BookId = @bookId";
				IDbDataParameter parameter = command.CreateParameter();
				parameter.ParameterName = "@bookId";
				parameter.DbType = DbType.Int32;
				parameter.Value = bookId;
				command.Parameters.Add(parameter);
				object value = command.ExecuteScalar();
				return value == null || value == DBNull.Value ? null : (byte[])value;
			}
		}
	}
}
