// BLToolkit: a working replacement over linq2db. A database error from a DbManager command or query: DbManager
// rethrows the provider's exception wrapped in it.
using System;

namespace BLToolkit.Data
{
	public class DataException : System.Data.DataException
	{
		public DataException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
