/*
 * Starts book downloads, either returning a new token or filling one the caller supplies, cancels
 * a download by its token, and finds the online library handler for a URI.
 */
using Fb2Library.Entities;

namespace Fb2Library.Services
{
	public interface IDownloadManager
	{
		IDownloadToken Download(BookInfo bookInfo);
		IDownloadToken Download(IDownloadToken token, BookInfo bookInfo);
		void BeginDownload(IDownloadToken token);
		
		IDownloadToken BeginDownload(BookInfo bookInfo);
		void CancelDownload(IDownloadToken downloadToken);
		
		IOnlineLibrary GetLibraryHandler(System.Uri uri);
	}
}
