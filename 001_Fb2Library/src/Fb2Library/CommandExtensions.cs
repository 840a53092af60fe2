/*
 * Extension methods that create a parameter through the given command, set its name and DbType,
 * add it to the collection and return it, so the caller can then set its Value.
 */
using System.Data;

namespace Fb2Library {
	public static class CommandExtensions {
		
		[System.ComponentModel.Localizable(false)]
		public static IDbDataParameter Add(
				this IDataParameterCollection collection, IDbCommand command, string name, DbType type) {
			IDbDataParameter p = command.CreateParameter();
			p.ParameterName = name;
			p.DbType = type;
			collection.Add(p);
			return p;
		}

		[System.ComponentModel.Localizable(false)]
		public static IDbDataParameter Add(
				this IDataParameterCollection collection, IDbCommand command, string name, DbType type, int size) {
			IDbDataParameter p = command.CreateParameter();
			p.ParameterName = name;
			p.DbType = type;
			// Only this overload sets Size. The other leaves it at whatever the provider's new
			// parameter starts with.
			p.Size = size;
			collection.Add(p);
			return p;
		}

	}
}
