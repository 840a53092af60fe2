/*
 * Works with one online library: it builds web requests, parses responses, resolves a book's URI
 * and mirrors, and may override the book format.
 */
using System.Net;

namespace Fb2Library.Services
{
	public interface IOnlineLibrary
	{
		WebRequest CreateWebRequest(System.Uri uri);

		bool ParseResponse(WebResponse response);

		System.Uri GetBookUri(System.Uri uri);
		System.Uri[] GetBookMirrors(System.Uri uri);

		IMimeType OverrideBookFormat(IMimeType mimeType);
	}
}
