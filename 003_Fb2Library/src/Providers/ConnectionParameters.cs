using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Fb2Library.Providers
{
	/// <summary>
	/// The parameters of a connection, as its connection string names them; keys compare without case.
	/// </summary>
	public static class ConnectionParameters
	{
		public static IDictionary<string, string> Parse(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
			Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string key in builder.Keys)
				parameters[key] = Convert.ToString(builder[key]);
			return parameters;
		}
	}
}
