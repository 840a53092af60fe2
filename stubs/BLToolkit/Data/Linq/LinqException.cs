// BLToolkit: a working replacement over linq2db. The exception a server-side-only member throws when it is run on the client.
using System;

namespace BLToolkit.Data.Linq
{
	public class LinqException : LinqToDB.Linq.LinqException
	{
		public LinqException(string message) : base(message)
		{
		}
	}
}
