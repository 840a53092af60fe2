/*
 * Updates a stored book's metadata through a DbManager the caller supplies, for the fields chosen
 * by UpdateBookFields, and reads a book's metadata for a MIME type.
 */
using System.IO;
using BLToolkit.Data;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;
using VirtualFileSystem;

namespace Fb2Library.Services
{
	public interface IBookInfoService
	{
		void UpdateBookMetadata(DbManager db, BookInfo book, IFictionBook bookMetadata, UpdateBookFields updateFields, IFileName filename, Stream content);
		IFictionBook GetBookMetadata(BookInfo book, IMimeType mimeType);
	}
}
