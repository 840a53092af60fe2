/*
 * Tracks a book download as a queue of items, with the current item, total and remaining size, and
 * an error flag.
 */
using System.Collections.Generic;

namespace Fb2Library.Services
{
	public interface IDownloadToken : ITaskToken
	{
		IList<IDownloadQueueItem> DownloadQueue { get; }
		IDownloadQueueItem CurrentItem { get; }
		long TotalSize { get; }
		long Remaining { get; }

		bool HasError { get; }
	}
}
