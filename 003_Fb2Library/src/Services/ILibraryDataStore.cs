/*
 * Stores data for each book: annotations, each user's reader data with position and length, and
 * the Lucene full-text directory. It also loads reader info asynchronously for one book,
 * optionally on a given scheduler, or for all books.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Fb2Library.Entities;
using Lucene.Net.Store;

namespace Fb2Library.Services
{
	public interface ILibraryDataStore
	{
		System.Windows.Annotations.Storage.AnnotationStore GetAnnotationStore(BookInfo bookInfo);

		void PutReaderData(BookInfo bookInfo, string userName, byte[] data, int? readerPosition, int? bookLength);
		byte[] GetReaderData(BookInfo bookInfo, string userName);

		Directory FullTextCatalog { get; }

		Task<IBookReaderInfo> GetReaderInfoAsync(int bookId, TaskScheduler scheduler);
		Task<IBookReaderInfo> GetReaderInfoAsync(int bookId);
		Task<IDictionary<int, IBookReaderInfo>> GetReaderInfosAsync();
	}
}
