/*
 * Lists the statuses a queued download item can report, from waiting to downloaded or error.
 */
namespace Fb2Library.Services
{
	public enum DownloadQueueItemStatus
	{
		Waiting, Stopped, Paused, Canceled, Downloading, Downloaded, Error
	}
}
