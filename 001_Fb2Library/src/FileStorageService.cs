/*
 * Keeps book files outside the database, in local files or entries inside 7-Zip archives, and
 * stores only each book's path in the BookInfo FileName column. Most operations take the path from
 * the BookInfo object, or from the database row with the same BookId when it is empty. They try it
 * as given and then combined with mountPoint, a field kept up to date by event subscriptions.
 * Writes and deletes go through a WorkQueueEnlistment enlisted in the ambient Transaction, so file
 * changes are applied on commit, and rollback removes temporary files. Every resolved IFileObject
 * must be closed together with its file system, either directly or when a returned NotifyingStream
 * is disposed.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Transactions;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library;
using Fb2Library.BookFormats;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;
using VirtualFileSystem.Provider.Local;
using VirtualFileSystem.SevenZip;

[PartCreationPolicy(CreationPolicy.Shared)]
[Export(typeof(FileStorageService))]
[Export(typeof(IExternalStorage))]
internal sealed class FileStorageService : BookStorageBase, IExternalStorage, IPartImportsSatisfiedNotification
{
	private readonly IConnectionProvider connectionProvider;
	private readonly IMimeDatabase mimeDatabase;
	private readonly IBookFormatFactory bookFormatFactory;
	private IFileSystemManager manager;
	private IEventAggregator eventAggregator;
	private IDatabaseInfoProvider dbInfoProvider;
	private SevenZipLibrary sevenZipLibrary;

	/// <summary>
	/// Root folder used to resolve relative stored paths; it stays null until one of the events
	/// subscribed in OnImportsSatisfied fires, and while it is null or empty no second lookup is
	/// tried.
	/// </summary>
	private string mountPoint;

	[ImportingConstructor]
	public FileStorageService(IConnectionProvider connectionProvider, IMimeDatabase mimeDatabase,
		IBookFormatFactory bookFormatFactory)
		: base(connectionProvider, mimeDatabase, bookFormatFactory)
	{
		this.connectionProvider = connectionProvider;
		this.mimeDatabase = mimeDatabase;
		this.bookFormatFactory = bookFormatFactory;
	}

	[Import(typeof(IFileSystemManager))]
	protected IFileSystemManager Manager
	{
		set { manager = value; }
	}

	[Import(typeof(IEventAggregator))]
	protected IEventAggregator EventAggregator
	{
		set { eventAggregator = value; }
	}

	[Import(typeof(IDatabaseInfoProvider))]
	protected IDatabaseInfoProvider DatabaseInfoProvider
	{
		set { dbInfoProvider = value; }
	}

	[Import(typeof(SevenZipLibrary))]
	protected SevenZipLibrary SevenZipLibrary
	{
		set { sevenZipLibrary = value; }
	}

	/// <summary>
	/// Runs after MEF has set the imported properties, so eventAggregator and dbInfoProvider are
	/// available here; the handlers run on the publisher's thread.
	/// </summary>
	public void OnImportsSatisfied()
	{
		eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(ThreadOption.PublisherThread, args => mountPoint = dbInfoProvider.MountPoint);
		eventAggregator.GetEvent<ConfigurationChangedEvent>().Subscribe(ThreadOption.PublisherThread, args =>
		                                                                                               	{
		                                                                                               		switch (args.PropertyName)
		                                                                                               		{
		                                                                                               			// Only this configuration property affects
		                                                                                               			// mountPoint; other property names are ignored.
		                                                                                               			case "LocalMountPoint":
		                                                                                               				mountPoint = dbInfoProvider.MountPoint;
		                                                                                               				break;

		                                                                                               		}
		                                                                                               	});
	}

	public bool IsExternal
	{
		get { return true; }
	}

	/// <summary>
	/// Only records where the book lives: the FileName column of the row with this BookId is set to
	/// the file's URI, and the stream is not copied. A DataException is rethrown as
	/// DatabaseException with the original as inner exception.
	/// </summary>
	protected override void InsertBook(DbManager dbManager, Transaction transaction, BookInfo bookInfo, IFictionBook book,
	                                       IFileName fileName, Stream stream)
	{
		if (fileName == null)
			throw new ArgumentNullException("fileName");

		try
		{
			dbManager.GetTable<BookInfo>().
				Where(obj => obj.BookId == bookInfo.BookId).
				Set(obj => obj.FileName, fileName.URI).
				Update();
		}
		catch (DataException exception)
		{
			throw new DatabaseException(exception.Message, exception);
		}
	}

	protected override void UpdateBook(DbManager dbManager, Transaction transaction, BookInfo bookInfo,
	                                  IFictionBook book, IFileName fileName, Stream stream)
	{
		// A new file name re-points the row to that file; without one, the content at the already
		// stored path is overwritten from the stream.
		if (fileName != null)
			InsertBook(dbManager, transaction, bookInfo, book, fileName, stream);
		else
			StoreBook(dbManager, transaction, bookInfo, stream);
	}

	/// <summary>
	/// Returns false when the path does not exist, leaving the caller to retry with mountPoint. A
	/// plain local file or a whole local archive is scheduled for deletion on commit; nothing is
	/// deleted immediately.
	/// </summary>
	private bool DeleteBookFile(Transaction transaction, String path)
	{
		IFileObject file = manager.ResolveFile(path);
		if (!file.Exists)
		{
			file.Close();
			manager.CloseFileSystem(file.FileSystem);
			return false;
		}

		// Only files on the local provider are deleted.
		if (file.Type == FileType.File && file is LocalFile)
		{
			WorkQueueEnlistment resourceManager = new WorkQueueEnlistment();
			transaction.EnlistVolatile(resourceManager, EnlistmentOptions.None);
			resourceManager.Enlist(new DeleteSourceFileAction(file));

		}
		else if (file is SevenZipFileObject)
		{
			// For an entry inside an archive, ParentLayer is the archive file itself, and it must
			// be a local file.
			IFileObject parent = file.FileSystem.ParentLayer;
			if (parent.Type != FileType.File || !(parent is LocalFile))
			{
				file.Close();
				manager.CloseFileSystem(file.FileSystem);
				throw new InvalidOperationException(String.Format(Resources.C_BOOK_FILE_NOT_FOUND, path));
			}
			else
			{
				IFileObject nfile = manager.ResolveFile(file.Name.RootURI);
				// The archive is removed as a whole, so it must contain at most one top-level
				// child; otherwise other entries would be lost with it.
				if (nfile == null || nfile.Children.Length > 1)
				{
					file.Close();
					manager.CloseFileSystem(file.FileSystem);
					throw new InvalidOperationException(String.Format(Resources.C_BOOK_FILE_NOT_FOUND, path));
				}
				// The archive file system is closed before the delete is enlisted, so no open
				// handle remains on the archive when the commit deletes it.
				SevenZipFileSystem sevenZipFileSystem = (SevenZipFileSystem) file.FileSystem;
				file.Close();
				manager.CloseFileSystem(sevenZipFileSystem);

				// удалить исходных архив
				WorkQueueEnlistment resourceManager = new WorkQueueEnlistment();
				transaction.EnlistVolatile(resourceManager, EnlistmentOptions.None);
				resourceManager.Enlist(new DeleteSourceFileAction(parent));
			}

		}
		return true;
	}

	protected override void DeleteBook(DbManager dbManager, Transaction transaction, BookInfo bookInfo)
	{
		// Example: FileName "a/b.fb2" with mountPoint "D:\\lib" is tried first as "a/b.fb2" and
		// then as "D:\\lib\\a/b.fb2".
		string resultPath = bookInfo.FileName;
		if (String.IsNullOrEmpty(resultPath))
		{
			resultPath =
				dbManager.GetTable<BookInfo>().Where(obj => obj.BookId == bookInfo.BookId).Select(obj => obj.FileName).FirstOrDefault();
		}
		if (String.IsNullOrEmpty(resultPath))
			throw new BookNotFoundException();

		if (!DeleteBookFile(transaction, resultPath))
		{
			// не менее корректно было бы проверить наличие объекта по абсолютному (считаем что таблице храняться только относительные) пути
			if (!String.IsNullOrEmpty(mountPoint) && !DeleteBookFile(transaction, Path.Combine(mountPoint, resultPath)))
				throw new BookNotFoundException(resultPath);
		}
	}

	private void StoreBook(DbManager dbManager, Transaction transaction, BookInfo bookInfo,
	                       Stream stream)
	{
		// Same path lookup as DeleteBook, but a missing stored path raises
		// InvalidOperationException rather than BookNotFoundException.
		string resultPath = bookInfo.FileName;
		if (String.IsNullOrEmpty(resultPath))
		{
			resultPath =
				dbManager.GetTable<BookInfo>().Where(obj => obj.BookId == bookInfo.BookId).Select(obj => obj.FileName).FirstOrDefault();
		}
		if (String.IsNullOrEmpty(resultPath))
			throw new InvalidOperationException();

		if (!StoreBook(transaction, resultPath, stream))
		{
			// не менее корректно было бы проверить наличие объекта по абсолютному (считаем что таблице храняться только относительные) пути
			if (String.IsNullOrEmpty(mountPoint) || !StoreBook(transaction, Path.Combine(mountPoint, resultPath), stream))
				throw new BookNotFoundException(resultPath);
		}
	}

	/// <summary>
	/// The new content is written to a randomly named file in the target's folder right away.
	/// Replacing the target is deferred to commit: the original is deleted and the temporary file
	/// moved over it. On rollback only the temporary file is deleted, so the original stays
	/// untouched.
	/// </summary>
	private void StoreBook(Transaction transaction, IFileObject fileObject, Stream stream)
	{
		WorkQueueEnlistment resourceManager = new WorkQueueEnlistment();
		transaction.EnlistVolatile(resourceManager, EnlistmentOptions.None);

		IFileObject parent = fileObject.Parent;

		// сформируем имя временного файла
		IFileObject tempFileObject = parent.ResolveFile(Path.GetRandomFileName());

		// сохраним контент во временный файл
		using (Stream contentStream = tempFileObject.Content.getOutputStream())
		{
			stream.CopyTo(contentStream);
		}

		//удаляем исходник
		resourceManager.Enlist(new DeleteSourceFileAction(fileObject));

		// Переименовываем временный файл в целевой
		resourceManager.Enlist(new MoveFileAction(tempFileObject, fileObject));

		// при откате удаляем временный файл
		resourceManager.Enlist(new DeleteFileAction(tempFileObject));
	}

	/// <summary>
	/// Returns false only when the path does not exist. A local file is replaced through the
	/// temporary-file scheme above. An entry inside a single-entry local archive is rewritten in
	/// place through the 7-Zip update interface, immediately rather than on commit.
	/// </summary>
	private bool StoreBook(Transaction transaction, String path, Stream stream)
	{
		IFileObject file = manager.ResolveFile(path);
		if (!file.Exists)
		{
			file.Close();
			manager.CloseFileSystem(file.FileSystem);
			return false;
		}

		if (file.Type == FileType.File && file is LocalFile)
		{
			StoreBook(transaction, file, stream);
		}
		else if (file is SevenZipFileObject)
		{
			IFileObject parent = file.FileSystem.ParentLayer;
			if (parent.Type != FileType.File || !(parent is LocalFile))
			{
				file.Close();
				manager.CloseFileSystem(file.FileSystem);
				throw new InvalidOperationException(String.Format(Resources.C_BOOK_FILE_NOT_FOUND, path));
			}

			IFileObject nfile = manager.ResolveFile(file.Name.RootURI);
			if (nfile == null || nfile.Children.Length > 1)
			{
				file.Close();
				manager.CloseFileSystem(file.FileSystem);
				throw new InvalidOperationException(String.Format(Resources.C_BOOK_FILE_NOT_FOUND, path));
			}
			SevenZipFileSystem sevenZipFileSystem = (SevenZipFileSystem) file.FileSystem;
			file.Close();
			manager.CloseFileSystem(sevenZipFileSystem);

			// в архив произведем обновление данных
			FileInfo archiveFileInfo = ((LocalFile) parent).getLocalFile();
			// The archive is opened read-write while still allowing other readers, and the stream
			// wrapper writes the updated archive back into the same file.
			using (Stream archiveStream = archiveFileInfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
			{
				IOutArchive outArchive = sevenZipLibrary.CreateOutArchive(sevenZipFileSystem.FormatId);
				if (outArchive == null)
					throw new FileSystemException(Resources.C_CAN_NOT_GET_INTERFACE_IO_ARCHIVE);
				try
				{
					// The entry name is its full decoded path when Depth is above 2 and its bare
					// name otherwise, with leading slashes removed; for example "/dir/book.fb2"
					// becomes "dir/book.fb2".
					String fileName = file.Name.Depth > 2 ? file.Name.PathDecoded : file.Name.BaseName;
					while (fileName.StartsWith("/"))
						fileName = fileName.Remove(0, 1);

					OutStreamWrapper archiveOutStreamWrapper = new OutStreamWrapper(archiveStream);
					// One item is passed, and the callback supplies the new content under
					// fileName.
					outArchive.UpdateItems(archiveOutStreamWrapper, 1, new SevenZipUpdateCallback(stream, fileName, true));
				}
				finally
				{
					// The archive is released here even when UpdateItems throws.
					outArchive.Dispose();
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Unlike the protected overrides, this public check has no DbManager passed in, so it opens
	/// and disposes its own connection when the path must be read from the database.
	/// </summary>
	public Boolean IsBookExists(BookInfo bookInfo)
	{
		if (bookInfo == null)
			throw new ArgumentNullException("bookInfo");

		string path = bookInfo.FileName;

		if (String.IsNullOrEmpty(path))
		{
			using (DbManager dbManager = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
			{
				path = dbManager.GetTable<BookInfo>().Where(obj => obj.BookId == bookInfo.BookId).Select(obj => obj.FileName).FirstOrDefault();
			}
		}

		// No stored path means no book, reported as false rather than as an exception.
		if (String.IsNullOrEmpty(path))
			return false;

		if (FileExists(path))
			return true;

		// не менее корректно было бы проверить наличие объекта по относительному (считаем что таблице храняться только относительные) пути
		return !String.IsNullOrEmpty(mountPoint) && FileExists(Path.Combine(mountPoint, path));
	}

	/// <summary>
	/// Any FileSystemException while resolving counts as "not found"; the finally block closes the
	/// file and its file system whether it exists or not.
	/// </summary>
	private bool FileExists(String path)
	{
		try
		{
			IFileObject file = manager.ResolveFile(path);
			try
			{
				if (file.Exists)
					return true;
			}
			finally
			{
				file.Close();
				manager.CloseFileSystem(file.FileSystem);
			}
		}
		catch (FileSystemException)
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// The caller must dispose the returned stream, because that is what closes the underlying file
	/// and file system.
	/// </summary>
	protected override Stream GetBookContent(DbManager dbManager, BookInfo bookInfo, IMimeType mimeType)
	{
		string resultPath = bookInfo.FileName;
		if (String.IsNullOrEmpty(resultPath))
		{
			resultPath =
				dbManager.GetTable<BookInfo>().Where(obj => obj.BookId == bookInfo.BookId).Select(obj => obj.FileName).FirstOrDefault();
		}
		if (String.IsNullOrEmpty(resultPath))
			throw new BookNotFoundException();

		return StoreBook(resultPath);
	}

	/// <summary>
	/// Despite its name this only opens the book for reading. Disposing the wrapper closes the file
	/// and its file system, so they stay open exactly as long as the stream.
	/// </summary>
	private Stream StoreBook(string path)
	{
		IFileObject file = ResolveFilePath(path);
		NotifyingStream result = new NotifyingStream(file.Content.InputStream);
		result.Disposed += (sender, args) =>
		                   	{
		                   		file.Close();
		                   		manager.CloseFileSystem(file.FileSystem);
		                   	};
		return result;
	}

	/// <summary>
	/// The caller owns the returned file and must close it and its file system. When the first path
	/// does not exist, that resolved object is closed before the mountPoint retry.
	/// </summary>
	private IFileObject ResolveFilePath(string path)
	{
		IFileObject file = manager.ResolveFile(path);

		if (!file.Exists)
		{
			file.Close();
			manager.CloseFileSystem(file.FileSystem);
			if (!String.IsNullOrEmpty(mountPoint))
			{
				file = manager.ResolveFile(Path.Combine(mountPoint, path));
				// не найдено вообще
				if (!file.Exists)
					throw new BookNotFoundException(path);
			}
			else
				throw new BookNotFoundException(path);
		}
		return file;
	}

	/// <summary>
	/// Book content is written through UpdateBook, so this override intentionally does nothing.
	/// </summary>
	protected override void InsertMetadata(DbManager dbManager, Transaction transaction, BookInfo bookInfo, IFictionBook book,
	                                   Stream stream)
	{
	}

	/// <summary>
	/// Writes the metadata stream to the metadata file that the format factory finds for the book
	/// file and MIME type, using the same replace-on-commit path as book content. When the factory
	/// returns null, nothing is written.
	/// </summary>
	protected override void UpdateMetadata(DbManager dbManager, Transaction transaction, BookInfo bookInfo, IFictionBook book,
	                                       Stream stream)
	{
		IMimeType mimeType = book.MimeType;
		if (mimeType == null)
			throw new InvalidOperationException(Resources.C_MISSED_MIMETYPE);

		// дополним поле FileName в случае неведения
		if (String.IsNullOrEmpty(bookInfo.FileName))
		{
			bookInfo.FileName =
				dbManager.GetTable<BookInfo>().Where(obj => obj.BookId == bookInfo.BookId).Select(obj => obj.FileName).FirstOrDefault();
		}

		if (String.IsNullOrEmpty(bookInfo.FileName))
			throw new BookNotFoundException();

		IFileObject bookFile = ResolveFilePath(bookInfo.FileName);
		try
		{
			// сохраним метаданные
			IFileObject metadataFile = bookFormatFactory.GetMetadata(bookFile, mimeType);
			if (metadataFile != null)
			{
				String path = metadataFile.Name.URI;
				StoreBook(transaction, path, stream);
			}
		}
		finally
		{
			bookFile.Close();
			manager.CloseFileSystem(bookFile.FileSystem);
		}
	}

	/// <summary>
	/// Returns false when no path is stored or the factory finds no metadata file. A path that is
	/// stored but cannot be resolved still throws BookNotFoundException from ResolveFilePath.
	/// </summary>
	protected override bool IsMetadataExists(DbManager dbManager, BookInfo bookInfo, IMimeType mimeType)
	{
		// дополним поле FileName в случае неведения
		if (String.IsNullOrEmpty(bookInfo.FileName))
		{
			bookInfo.FileName =
				dbManager.GetTable<BookInfo>().Where(obj => obj.BookId == bookInfo.BookId).Select(obj => obj.FileName).FirstOrDefault();
		}

		if (!String.IsNullOrEmpty(bookInfo.FileName))
		{
			IFileObject bookFile = ResolveFilePath(bookInfo.FileName);
			try
			{
				IFileObject metadataFile = bookFormatFactory.GetMetadata(bookFile, mimeType);
				if (metadataFile != null && metadataFile.Exists)
					return true;
			}
			finally
			{
				bookFile.Close();
				manager.CloseFileSystem(bookFile.FileSystem);
			}
		}
		return false;
	}

	/// <summary>
	/// Throws MissedMetadataException when no metadata file exists. On success the returned stream
	/// owns the metadata file and closes it when disposed.
	/// </summary>
	protected override Stream GetMetadataContent(DbManager dbManager, BookInfo bookInfo, IMimeType mimeType)
	{
		// дополним поле FileName в случае неведения
		if (String.IsNullOrEmpty(bookInfo.FileName))
		{
			bookInfo.FileName =
				dbManager.GetTable<BookInfo>().Where(obj => obj.BookId == bookInfo.BookId).Select(obj => obj.FileName).FirstOrDefault();
		}

		IFileObject bookFile = ResolveFilePath(bookInfo.FileName);
		IFileObject metadataFile = null;
		NotifyingStream result;
		try
		{
			metadataFile = bookFormatFactory.GetMetadata(bookFile, mimeType);
			if (metadataFile != null && metadataFile.Exists)
			{
				result = new NotifyingStream(metadataFile.Content.InputStream);
				result.Disposed += (sender, args) =>
				                   	{
				                   		metadataFile.Close();
				                   		manager.CloseFileSystem(metadataFile.FileSystem);
				                   	};
			}
			else
				throw new MissedMetadataException();
		}
		finally
		{
			bookFile.Close();
			// When the metadata file lives in the book's own file system, for example both inside
			// one archive, that file system is left open; the returned stream closes it on
			// dispose.
			if (metadataFile == null || metadataFile.FileSystem != bookFile.FileSystem)
				manager.CloseFileSystem(bookFile.FileSystem);
		}
		return result;
	}

	/// <summary>
	/// Has an effect only on rollback: it removes the temporary file that StoreBook wrote before
	/// the transaction finished.
	/// </summary>
	private sealed class DeleteFileAction : FileTransactionAction
	{
		private readonly IFileObject file;

		public DeleteFileAction(IFileObject file)
		{
			this.file = file;
		}

		public void BeginTransaction()
		{
		}

		public void Commit()
		{
		}

		public void Rollback()
		{
			if (file.Exists)
				file.Delete();
		}
	}

	/// <summary>
	/// On commit, deletes any existing target and then moves the source onto it, so the move works
	/// even if the original has not been removed yet.
	/// </summary>
	private sealed class MoveFileAction : FileTransactionAction
	{
		private readonly IFileObject source;
		private readonly IFileObject target;

		public MoveFileAction(IFileObject source, IFileObject target)
		{
			this.source = source;
			this.target = target;
		}

		public void BeginTransaction()
		{
		}

		public void Commit()
		{
			if (target.Exists)
				target.Delete();
			source.MoveTo(target);
		}

		public void Rollback()
		{
		}
	}

	/// <summary>
	/// Deletes the file on commit only if it still exists; rollback leaves it in place.
	/// </summary>
	private sealed class DeleteSourceFileAction : FileTransactionAction
	{
		private readonly IFileObject file;

		public DeleteSourceFileAction(IFileObject file)
		{
			this.file = file;
		}

		public void BeginTransaction()
		{
		}

		public void Commit()
		{
			if (file.Exists)
				file.Delete();
		}

		public void Rollback()
		{
		}
	}
}
