/*
 * Holds an online or offline status, with calls that switch between the two.
 */
namespace Fb2Library.Providers
{
	public enum NetworkStatus { Online, Offline }

	public interface INetworkStatusProvider
	{
		NetworkStatus NetworkStatus { get; }

		void GoOnline();
		void GoOffline();
	}
}
