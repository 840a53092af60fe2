/*
 * Fetches information about the latest application version on a given release channel.
 */
namespace Fb2Library.Services
{
	public interface IUpdatesManager
	{
		ApplicationUpdateInfo GetLatestVersionInfo(string releaseChannel);
	}
}
