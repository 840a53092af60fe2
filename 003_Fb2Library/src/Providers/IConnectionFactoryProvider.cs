/*
 * Finds a connection factory by provider name and opens a database file through it.
 */
using Fb2Library.Data;

namespace Fb2Library.Providers
{
	public interface IConnectionFactoryProvider
	{
		IConnectionFactory GetConnectionFactory(string providerName);

		void OpenDatabaseFile(IConnectionFactory connectionFactory, string filename);
	}
}
