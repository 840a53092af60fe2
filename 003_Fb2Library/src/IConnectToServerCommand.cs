/*
 * A command tied to a server connection, identified by a provider name.
 */
namespace Fb2Library
{
	public interface IConnectToServerCommand
	{
		string ProviderName { get; }
	}
}
