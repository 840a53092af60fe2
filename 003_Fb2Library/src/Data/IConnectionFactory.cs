/*
 * Creates provider factories and databases, and checks whether an open provider matches a target.
 * Each operation comes in two forms, one taking a plain file name and one taking
 * ConnectionSettings.
 */
using Fb2Library.Providers;

namespace Fb2Library.Data
{
	public interface IConnectionFactory
	{
		IConnectionProviderFactory CreateFactory(string filename);

		IConnectionProviderFactory CreateFactory(ConnectionSettings connectionSettings);

		bool IsSameConnection(IConnectionProvider provider, string filename);

		bool IsSameConnection(IConnectionProvider provider, ConnectionSettings connectionSettings);

		void CreateDatabase(string filename, ICreateDbOptions options);

		void CreateDatabase(ConnectionSettings connectionSettings, ICreateDbOptions options);
	}
}
