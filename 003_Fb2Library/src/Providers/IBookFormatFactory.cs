/*
 * Declares a factory, keyed by file and MIME type, that checks for and reads a file's book
 * metadata or returns the provider for that type.
 */
using Fb2Library.ObjectModel;
using Fb2Library.Services;
using VirtualFileSystem;

namespace Fb2Library.Providers
{
	public interface IBookFormatFactory
	{
		bool CanReadMetadata(IFileObject file, IMimeType mimeType);
		IFictionBook ReadMetadata(IFileObject file, IMimeType mimeType);
		IFileObject GetMetadata(IFileObject file, IMimeType mimeType);

		IBookFormatProvider GetFormatProvider(IMimeType mimeType);
	}
}
