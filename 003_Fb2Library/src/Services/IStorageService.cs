/*
 * Stores a book's content file and its metadata document. It reads each as a stream, tests whether
 * each exists, and inserts, updates or deletes them. Each insert, update and delete comes in a
 * pair, one of which also takes a DbManager so the caller decides which database manager does the
 * work. OpenBook returns editable metadata for a book through a given DbManager.
 */
using System.IO;
using BLToolkit.Data;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;
using VirtualFileSystem;

namespace Fb2Library.Services
{
	public interface IStorageService
	{
		Stream GetBookContent(BookInfo book);
		Stream GetMetadataContent(BookInfo book);

		bool IsBookExists(BookInfo book);
		bool IsMetadataExists(BookInfo book);

		void InsertBook(BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content);
		void InsertBook(DbManager db, BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content);

		void UpdateBook(BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content);
		void UpdateBook(DbManager db, BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content);

		void DeleteBook(BookInfo book);
		void DeleteBook(DbManager db, BookInfo book);

		void InsertMetadata(BookInfo book, IFictionBook bookMetadata, Stream metadataStream);
		void InsertMetadata(DbManager db, BookInfo book, IFictionBook bookMetadata, Stream metadataStream);

		void UpdateMetadata(BookInfo book, IFictionBook bookMetadata, Stream metadataStream);
		void UpdateMetadata(DbManager db, BookInfo book, IFictionBook bookMetadata, Stream metadataStream);
	
		bool IsExternal { get; }

		IEditableBookMetadata OpenBook(DbManager db, BookInfo book);
	}
}
