/*
 * One entry in a download queue: its URI, status, size, remaining amount, and network error code
 * and text.
 */
using System.Net;

namespace Fb2Library.Services
{
	public interface IDownloadQueueItem : ITaskToken
	{
		WebExceptionStatus ErrorCode { get; }
		string ErrorText { get; }

		DownloadQueueItemStatus DownloadStatus { get; }
		System.Uri Uri { get; }

		long Size { get; }
		long Remaining { get; }
	}
}
