using System.IO;
using Fb2Library.Data;

namespace Fb2Library.Providers
{
	public interface IConnectionFactoryProvider
	{
		IConnectionFactory GetConnectionFactory(string providerName);
		/// <summary>
		/// GetConnectionFactory has three overloads: by provider name, by connection settings, or
		/// by a database file.
		/// </summary>
		IConnectionFactory GetConnectionFactory(ConnectionSettings connectionSettings);
		IConnectionFactory GetConnectionFactory(FileInfo fileInfo);

		void OpenDatabaseFile(IConnectionFactory connectionFactory, string filename);
		/// <summary>
		/// OpenDatabaseConnection takes both the connection settings and a filename, while
		/// OpenDatabaseFile takes only the filename.
		/// </summary>
		void OpenDatabaseConnection(IConnectionFactory connectionFactory, ConnectionSettings connectionSettings, string filename);
	}
}
