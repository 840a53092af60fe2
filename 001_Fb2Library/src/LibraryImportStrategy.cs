/*
 * Imports books from a library site's SQLite database. EnumerateEntries turns book rows into
 * import entries. CreateScope opens the same database to read the download host and the library
 * kind, and builds a bulk cache of book rows with their authors when enough entries are checked.
 * GetMetadata and GetBriefInfo both go through GetFictionBook. It takes a book from that cache or
 * queries it by id, adds series, cleans the annotation, finds the book file on disk, inside an
 * archive or in a folder named from its MD5 sum, merges metadata read from the file and builds a
 * download URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Fb2Library;
using Fb2Library.BookFormats;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;

// Импорт из базы данных сайта-библиотеки.
[Export(typeof(LibraryImportStrategy))]
[PartCreationPolicy(CreationPolicy.NonShared)]
[ImportStrategyExport("MyRuLibState")]
internal sealed partial class LibraryImportStrategy : IImportStrategy
{
	/// <summary>
	/// These are filled only through the imported setter properties below and stay null until the
	/// composition container sets them, so GetFictionBook and GetBriefInfo need a composed
	/// instance.
	/// </summary>
	private IFileSystemManager fileSystemProvider;
	private IMimeDatabase mimeDatabase;
	private IBookFormatFactory bookFormatFactory;

	/// <summary>
	/// Write-only property that the composition container injects; it only stores the value in the
	/// field used by the file lookup code.
	/// </summary>
	[Import(typeof(IFileSystemManager))]
	protected IFileSystemManager Manager
	{
		set { this.fileSystemProvider = value; }
	}

	[Import(typeof(IMimeDatabase))]
	protected IMimeDatabase MimeDatabase
	{
		set { this.mimeDatabase = value; }
	}

	[Import(typeof(IBookFormatFactory))]
	protected IBookFormatFactory FormatFactory
	{
		set { this.bookFormatFactory = value; }
	}

	// Получить список файлов для обработки.
	public IEnumerable<ImportEntry> EnumerateEntries(ImportSourceBase source, ITaskToken token)
	{
		// Only DatabaseSettings sources are accepted; a null source or any other type gives
		// ArgumentException.
		DatabaseSettings importSource = source as DatabaseSettings;

		if (importSource == null)
			throw new ArgumentException(Resources.SourceMustBeAssignable);

		using (SQLiteConnection connection = new SQLiteConnection(importSource.ConnectionString))
		{
			connection.Open();

			// The book count is read first only to presize the entry list; rows from the next
			// query are added whether or not they match it.
			string sqlText = Resources.BooksCount;

			int bookCount;

			using (DbCommandWrapper dbManager = new DbCommandWrapper(connection.CreateCommand()))
			{
				dbManager.CommandType = CommandType.Text;
				dbManager.CommandText = sqlText;
				bookCount = dbManager.ReadFirstValue<int>();
			}

			sqlText = Resources.ImportBooks;

			using (DbCommandWrapper dbManager = new DbCommandWrapper(connection.CreateCommand()))
			{
				dbManager.CommandType = CommandType.Text;
				dbManager.CommandText = sqlText;

				List<ImportEntry> entries = new List<ImportEntry>(bookCount);

				using (IObjectReader<Book2> reader = dbManager.OpenReader<Book2>())
				{
					ImportEntry entry;

					while ((entry = reader.Read()) != null)
					{
						// On cancellation the loop stops and the entries read so far are still
						// returned, not discarded.
						if (token.CancellationPending)
							break;

						entry.Status = ImportStatus.ReadyToProcess;
						// The checked flag preset here is what CreateScope later counts to decide
						// whether to build the bulk cache.
						entry.IsChecked = importSource.SelectFoundFiles;

						entries.Add(entry);
					}
				}

				return entries;
			}
		}
	}

	// Получить дополнительную информацию об источнике.
	public IImportScope CreateScope(ImportSourceBase source, IEnumerable<ImportEntry> entries)
	{
		DatabaseSettings importSource = source as DatabaseSettings;

		if (importSource == null)
			throw new ArgumentException(Resources.SourceMustBeAssignable);

		// The scope keeps the settings so GetFictionBook can reach ConnectionString and
		// LibraryFolder later.
		ImportScope scope = new ImportScope(importSource);

		using (SQLiteConnection connection = new SQLiteConnection(importSource.ConnectionString))
		{
			connection.Open();

			#region Получить хост для скачивания книг.

			using (DbCommandWrapper dbManager = new DbCommandWrapper(connection.CreateCommand()))
			{
				dbManager.CommandType = CommandType.Text;
				dbManager.CommandText = Resources.SiteGetFileHost;
				// A null or empty host means books must be found locally: GetMetadata then throws
				// for a missing file, and no FileUrl is built.
				scope.DownloadHost = dbManager.ReadFirstValue<string>();
			}

			#endregion

			#region Получить тип подгружаемой библиотеки.

			using (DbCommandWrapper dbManager = new DbCommandWrapper(connection.CreateCommand()))
			{
				dbManager.CommandType = CommandType.Text;
				dbManager.CommandText = Resources.LibraryByName;
				string libraryName = dbManager.ReadFirstValue<string>();

				if (string.IsNullOrEmpty(libraryName) == false)
				{
					// Matching is case-sensitive; an unknown name, or no name, leaves LibraryType
					// at the default LibraryKind value.
					switch (libraryName)
					{
						case "royalLib":

							scope.LibraryType = LibraryKind.RoyalLib;
							break;

						case "flibusta":

							scope.LibraryType = LibraryKind.Flibusta;
							break;

						case "bigLib":

							scope.LibraryType = LibraryKind.Hoard;
							break;

						case "måyouLib":

							scope.LibraryType = LibraryKind.Huntinya;
							break;
					}
				}
			}

			#endregion

			// With no entries, or 150000 or more, no cache is built and GetFictionBook queries
			// every book by id.
			int entryCount = entries.Count();

			if ((entryCount > 0) && (entryCount < 150000))
			{
				// Example: 20000 entries with 2000 checked gives 0.1, which is at least 0.09, so
				// the bulk queries run; 1000 checked gives 0.05 and they are skipped.
				double ratio = (double)entries.Count(x => x.IsChecked == true) / entryCount;

				// Используем массивную выборку, если количество выбранных записей для обработки
				// составляет не менее 9% от общего количества книг.
				if (ratio >= 0.09)
				{
					scope.BooksCache = new BookCollection2();
					// All authors are loaded into a collection keyed by AuthorId, so each book row
					// can look up its author without another query.
					AuthorCollection authors = new AuthorCollection();

					using (DbCommandWrapper dbManager = new DbCommandWrapper(connection.CreateCommand()))
					{
						dbManager.CommandType = CommandType.Text;
						dbManager.CommandText = Resources.ImportAuthors;
						dbManager.FillCollection<AuthorData>(authors);
					}

					using (DbCommandWrapper dbManager = new DbCommandWrapper(connection.CreateCommand()))
					{
						dbManager.CommandType = CommandType.Text;
						dbManager.CommandText = Resources.ImportFilenames;

						using (IObjectReader<BookTable> reader = dbManager.OpenReader<BookTable>())
						{
							BookTable entry;

							while ((entry = reader.Read()) != null)
							{
								// The author id is taken before entry may be replaced by the
								// cached instance, so the current row's author is the one added.
								int authorId = entry.AuthorId;

								// Rows repeating a book Id are merged: the first instance stays in
								// the cache and later rows only add their author to it.
								if (scope.BooksCache.Contains(entry.Id))
									entry = scope.BooksCache[entry.Id];
								else
									scope.BooksCache.Add(entry);

								// Author ids not in the author table are skipped silently.
								if (authors.Contains(authorId))
									entry.Authors.Add(authors[authorId]);
							}
						}
					}
				}
			}
		}

		return scope;
	}

	// Начать работу с книгой.
	public Fb2DocumentEntry CreateDocumentEntry(IImportScope scope, ImportEntry entry)
	{
		// Entries that are not Book2 give null, which callers must handle.
		Book2 book = entry as Book2;

		if (book == null)
			return null;

		return new BookView(book);
	}

	// Чтение данных из документа.
	public IFictionBook GetMetadata(IImportScope scope, ImportEntry entry)
	{
		Book2 book = entry as Book2;

		if (book == null)
			return null;

		ImportScope myruScope = scope as ImportScope;

		if (myruScope == null)
			throw new ArgumentException(Resources.ScopeMustBeAssignable);

		IFictionBook fictionBook = GetFictionBook(myruScope, book.BookId);

		// Проверить наличие файла книги.
		IDocumentContainer container = fictionBook as IDocumentContainer;

		// When a download host exists, a book without a local file is accepted, because
		// GetFictionBook gives it a FileUrl instead.
		if (string.IsNullOrEmpty(myruScope.DownloadHost))
		{
			if (container.FileObject == null)
				throw new FileNotFoundException("Файл книги не найден.", container.FileName);
		}

		return fictionBook;
	}

	// Получить краткое описание книги.
	public BriefBookInfo GetBriefInfo(ImportSourceBase source, Fb2DocumentEntry document)
	{
		DatabaseSettings importSource = source as DatabaseSettings;

		if (importSource == null)
			throw new ArgumentException(Resources.SourceMustBeAssignable);

		BookView importDoc = document as BookView;

		if (importDoc == null)
			return null;

		// A fresh scope has no cache and no host, so the book is always queried by id and no
		// download URL is built.
		ImportScope docScope = new ImportScope(importSource);
		IFictionBook book = GetFictionBook(docScope, importDoc.OriginalBookId);

		if (book != null)
		{
			// Закрыть файл.
			IDocumentContainer container = book as IDocumentContainer;

			// GetFictionBook leaves the found file and its file system open; only metadata is
			// needed here, so both are closed before returning.
			if ((container != null) && (container.FileObject != null))
			{
				container.FileObject.Close();
				fileSystemProvider.CloseFileSystem(container.FileObject.FileSystem);
			}

			return new BriefBookInfo(book);
		}

		return null;
	}

	// Получить объект книги.
	private IFictionBook GetFictionBook(ImportScope myruScope, int bookId)
	{
		BookTable bookEntry;

		using (SQLiteConnection connection = new SQLiteConnection(myruScope.ConnectionString))
		{
			connection.Open();

			// Получить идентификатор файла книги.
			if ((myruScope.BooksCache == null) || (myruScope.BooksCache.Contains(bookId) == false))
			{
				using (DbCommandWrapper dbManager = new DbCommandWrapper(connection.CreateCommand()))
				{
					dbManager.CommandType = CommandType.Text;
					dbManager.CommandText = Resources.ImportBookById;
					dbManager.Parameters.Add(new SQLiteParameter("BookId", bookId));

					List<BookTable> books = dbManager.ReadEntities<BookTable>();

					// The first returned row becomes the book entry; with no rows it is null and
					// the method returns null.
					bookEntry = MetadataExtensions.FirstOrDefault(books);

					if (bookEntry != null)
					{
						using (SQLiteCommand command = connection.CreateCommand())
						{
							command.CommandType = CommandType.Text;
							command.CommandText = Resources.ImportAuthorById;
							command.Parameters.Add("AuthorId", DbType.Int32);
							// The author command is prepared once and only its AuthorId value
							// changes for each returned row.
							command.Prepare();

							using (DbCommandWrapper manager = new DbCommandWrapper(command))
							{
								foreach (BookTable book in books)
								{
									// Every returned row, the first one included, adds the author
									// found for its AuthorId to the first row's Authors.
									command.Parameters["AuthorId"].Value = book.AuthorId;
									AuthorData author = manager.ReadFirstEntity<AuthorData>();

									bookEntry.Authors.Add(author);
								}
							}
						}
					}
				}
			}
			else
				// Took book from cache.
				bookEntry = myruScope.BooksCache[bookId];

			if (bookEntry != null)
			{
				// Получить список серий книги.
				using (DbCommandWrapper dbManager = new DbCommandWrapper(connection.CreateCommand()))
				{
					dbManager.CommandType = CommandType.Text;
					dbManager.CommandText = Resources.ImportBookSequences;
					dbManager.Parameters.Add(new SQLiteParameter("BookId", bookEntry.Id));
					// Series are read by book Id on both the cached and the queried path.
					dbManager.FillCollection<SequenceInfo>(bookEntry.Sequences);
				}

				// Обработать аннотацию книги.
				if (string.IsNullOrEmpty(bookEntry.Description) == false)
				{
					// The HTML annotation is reduced to plain text, with line-break tags turned
					// into line breaks, then trimmed.
					string fixedText = HtmlTextExtractor.ExtractText(bookEntry.Description, true, true);
					fixedText = HtmlTextExtractor.ConvertLineBreakTags(fixedText);
					fixedText = fixedText.Trim();
					bookEntry.Description = fixedText;
				}

				// Получить файл, относящийся к книге.
				IFileObject fictionBookFile = GetFictionBookFile(myruScope, bookEntry);

				if (fictionBookFile != null)
				{
					// LastModifiedTime is passed to the DateTime constructor, which takes it as a
					// tick count.
					bookEntry.FileDate = new DateTime(fictionBookFile.Content.LastModifiedTime);
					bookEntry.FileObject = fictionBookFile;

					IMimeType bookMimeType = mimeDatabase.GetFileType(fictionBookFile.Name.Extension);

					// Прочитать информацию из файла книги.
					if ((bookMimeType != null) && bookFormatFactory.CanReadMetadata(fictionBookFile, bookMimeType))
					{
						IFictionBook fictionBook = bookFormatFactory.ReadMetadata(fictionBookFile, bookMimeType);

						#region Переносим в библиотеку информацию о книге, которая могла бы пригодится для вывода в библиотеку.

						// The database annotation wins; the file's annotation only fills an empty
						// description.
						if ((string.IsNullOrEmpty(bookEntry.Description)) && (fictionBook.TitleInfo.Annotation != null))
						{
							bookEntry.Description = fictionBook.TitleInfo.Annotation.Annotation;
						}

						// <title-info>
						((BookTitleInfo)bookEntry.TitleInfo).Date = fictionBook.TitleInfo.Date;
						((BookTitleInfo)bookEntry.TitleInfo).Keywords = fictionBook.TitleInfo.Keywords;
						((BookTitleInfo)bookEntry.TitleInfo).SourceLang = fictionBook.TitleInfo.SourceLang;

						foreach (var translator in fictionBook.TitleInfo.Translators)
						{
							bookEntry.TitleInfo.Translators.Add(translator);
						}

						// <document-info>
						bookEntry.DocumentInfo = fictionBook.DocumentInfo;

						// <src-title-info>
						bookEntry.SrcTitleInfo = fictionBook.SrcTitleInfo;

						// <publish-info>
						bookEntry.PublishInfo = fictionBook.PublishInfo;

						// <coverpage>
						bookEntry.CoverpageImage = fictionBook.CoverpageImage;

						// <custom-info>
						foreach (var info in fictionBook.CustomInfo)
						{
							bookEntry.CustomInfo.Add(info);
						}
						#endregion
					}
				}

				// Сформировать URL файла книги для дальнейшего скачивания
				if (string.IsNullOrEmpty(myruScope.DownloadHost) == false)
				{
					// Library kinds one and two build the URL from the book Id. Hoard uses the MD5
					// sum and gets no URL without it. Any other kind gets no URL.
					switch (myruScope.LibraryType)
					{
						case LibraryKind.RoyalLib:
						case LibraryKind.Flibusta:

							bookEntry.FileUrl = string.Format("http://{0}/b/{1}/download", myruScope.DownloadHost, bookEntry.Id);

							break;
						case LibraryKind.Hoard:

							if (string.IsNullOrEmpty(bookEntry.Md5Sum) == false)
							{
								bookEntry.FileUrl = string.Format("http://{0}/book/download/{1}", myruScope.DownloadHost, bookEntry.Md5Sum);
							}

							break;
					}
				}

				// When a file was found, FileName becomes its resolved URI; otherwise the database
				// value stays.
				if (fictionBookFile != null)
				{
					bookEntry.FileName = fictionBookFile.Name.URI;
				}

				if (string.IsNullOrEmpty(bookEntry.FileType) == false)
				{
					// MimeType comes from the database FileType, separately from the extension
					// lookup used to read the file.
					bookEntry.MimeType = mimeDatabase.GetFileType(bookEntry.FileType);
				}
			}
		}

		return bookEntry;
	}

	// Получить файл для доступа к книге.
	// Если файл не найден, то возвращается null,
	// если файл книги - архив, он будет распакован.
	private IFileObject GetFictionBookFile(ImportScope scope, BookTable book)
	{
		// An empty FileName returns null at once, with no archive or folder lookup.
		if (string.IsNullOrEmpty(book.FileName) == false)
		{
			// Книга лежит внутри архива.
			if (string.IsNullOrEmpty(book.ArchiveFileName) == false)
			{
				string archiveFileName = book.ArchiveFileName;

				if (Path.IsPathRooted(archiveFileName) == false)
				{
					// Relative archive paths are resolved against the library folder; rooted paths
					// are used as they stand.
					archiveFileName = Path.GetFullPath(Path.Combine(scope.LibraryFolder, archiveFileName));
				}

				IFileObject archiveFile = fileSystemProvider.ResolveFile(archiveFileName);

				if (archiveFile.Exists && fileSystemProvider.CanCreateFileSystem(archiveFile))
				{
					// The archive is opened as a file system; when the book is found it is
					// returned with that file system still open, and the caller must close it.
					archiveFile = fileSystemProvider.CreateFileSystem(archiveFile);

					IFileObject bookFile = archiveFile.ResolveFile(book.FileName);

					if (bookFile.Exists)
						return bookFile;

					archiveFile.Close();
					fileSystemProvider.CloseFileSystem(archiveFile.FileSystem);
				}
			}
			else
			{
				// Пробуем открыть файл напрямую.

				string fileName = book.FileName;

				if (Path.IsPathRooted(fileName) == false)
				{
					fileName = Path.GetFullPath(Path.Combine(scope.LibraryFolder, fileName));
				}

				IFileObject bookFile = fileSystemProvider.ResolveFile(fileName);

				if (bookFile.Exists)
					return bookFile;

				// The resolved file and its file system are closed even though the file does not
				// exist, before the folder fallback is tried.
				bookFile.Close();
				fileSystemProvider.CloseFileSystem(bookFile.FileSystem);

				// Может быть файла уже нету и книга распаковалась в папку с её кодом?
				if (string.IsNullOrEmpty(book.Md5Sum) == false)
				{
					string folderName = scope.LibraryFolder;
					string md5Sum = book.Md5Sum;

					// Example: sum ab12cd34ef gives folder LibraryFolder/ab/12/cd and leaves 34ef,
					// so the path tried is LibraryFolder/ab/12/cd/34ef_files. A sum shorter than
					// six characters makes Substring throw.
					for (int index = 0; index < 3; index++)
					{
						folderName = Path.Combine(folderName, md5Sum.Substring(0, 2));
						md5Sum = md5Sum.Remove(0, 2);
					}

					md5Sum = Path.Combine(folderName, md5Sum + "_files");

					IFileObject bookFolder = fileSystemProvider.ResolveFile(md5Sum);

					// Если папка есть, то открываем её как файловую систему и ищем файл внутри.
					if (bookFolder.Exists && fileSystemProvider.CanCreateFileSystem(bookFolder))
					{
						IFileObject folderFileSystem = fileSystemProvider.CreateFileSystem(bookFolder);
						// The first child found is returned and the folder file system stays open
						// for the caller; an empty folder gives null.
						IFileObject[] files = folderFileSystem.FindFiles(Selectors.SelectChildren);

						// В папке должен быть только один файл.
						return MetadataExtensions.FirstOrDefault(files);
					}

					bookFolder.Close();
					fileSystemProvider.CloseFileSystem(bookFolder.FileSystem);
				}
			}
		}

		return null;
	}

	public ImportLogSerializer CreateOptions()
	{
		return new ImportSettingsSerializer(this);
	}

	/// <summary>
	/// Keyed by AuthorId; adding a second item with the same key throws, as KeyedCollection does
	/// for duplicate keys.
	/// </summary>
	private sealed class AuthorCollection : KeyedCollection<int, AuthorData>
	{
		protected override int GetKeyForItem(AuthorData item)
		{
			return item.AuthorId;
		}
	}

	/// <summary>
	/// Keyed by book Id; CreateScope checks Contains before Add so duplicate rows merge instead of
	/// throwing.
	/// </summary>
	private sealed class BookCollection2 : KeyedCollection<int, BookTable>
	{
		protected override int GetKeyForItem(BookTable item)
		{
			return item.Id;
		}
	}

	// Область импорта с данными источника.
	private sealed class ImportScope : IDisposable, IImportScope
	{
		private readonly DatabaseSettings source;
		private BookCollection2 bookCache;
		private string downloadHost;
		private LibraryKind libraryType;

		public ImportScope(DatabaseSettings source)
		{
			if (source == null) throw new ArgumentNullException("source");

			this.source = source;
		}

		public string ConnectionString
		{
			get { return source.ConnectionString; }
		}

		public string LibraryFolder
		{
			get { return source.LibraryFolder; }
		}

		public BookCollection2 BooksCache
		{
			get { return bookCache; }
			set { bookCache = value; }
		}

		public string DownloadHost
		{
			get { return downloadHost; }
			set { downloadHost = value; }
		}

		public LibraryKind LibraryType
		{
			get { return libraryType; }
			set { libraryType = value; }
		}

		/// <summary>
		/// Dispose only drops the cache reference so the cached rows can be collected; there are no
		/// other resources to release.
		/// </summary>
		public void Dispose()
		{
			BooksCache = null;
		}
	}
}
