/*
 * Reads and writes whole books, or just their metadata, between streams and the book object model.
 */
using System.IO;
using Fb2Library.ObjectModel;

namespace Fb2Library.Providers
{
	public interface IBookFormatProvider
	{
		IFictionBook ReadMetadata(Stream stream);

		IFictionBook ReadBook(Stream stream);
		void WriteBook(IFictionBook book, Stream stream);
		bool CanWriteBook(IFictionBook book);

		bool HasEmbeddedMetadata { get; }
	}
}
