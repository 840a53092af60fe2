using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using BLToolkit.Data;
using Fb2Library;
using Fb2Library.Entities;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;

/// <summary>
/// Runs one import and keeps its process log: the strategy finds the entries of the source, and
/// each checked entry is processed into a document entry whose status tells what became of it.
/// A book is added to the library unless the library holds it already (by its document id, or by
/// its title and file size), in which case it is logged as a duplicate of that book; from the log
/// a duplicate can be added as a new book or replace the library's book.
/// </summary>
internal sealed class ImportRunner
{
	private readonly IImportStrategy strategy;
	private readonly ImportSourceBase source;
	private readonly ObservableCollection<ImportEntry> entries = new ObservableCollection<ImportEntry>();
	private readonly ObservableCollection<Fb2DocumentEntry> documents = new ObservableCollection<Fb2DocumentEntry>();
	private IConnectionProvider connectionProvider;
	private IBookInfoService bookInfoService;
	private IFileSystemManager fileSystemManager;
	private IDatabaseInfoProvider databaseInfoProvider;

	private enum ProcessMode
	{
		Check,
		CreateNew,
		Replace
	}

	public ImportRunner(IImportStrategy strategy, ImportSourceBase source)
	{
		this.strategy = strategy;
		this.source = source;
	}

	[Import(typeof(IConnectionProvider))]
	public IConnectionProvider ConnectionProvider
	{
		set { connectionProvider = value; }
	}

	[Import(typeof(IBookInfoService))]
	public IBookInfoService BookInfoService
	{
		set { bookInfoService = value; }
	}

	[Import(typeof(IFileSystemManager))]
	public IFileSystemManager FileSystemManager
	{
		set { fileSystemManager = value; }
	}

	[Import(typeof(IDatabaseInfoProvider))]
	public IDatabaseInfoProvider DatabaseInfoProvider
	{
		set { databaseInfoProvider = value; }
	}

	/// <summary>
	/// The schema of the library the import writes to.
	/// </summary>
	public SchemaVersion SchemaVersion
	{
		get { return databaseInfoProvider.SchemaVersion; }
	}

	public IImportStrategy Strategy
	{
		get { return strategy; }
	}

	public ImportSourceBase Source
	{
		get { return source; }
	}

	public ObservableCollection<ImportEntry> Entries
	{
		get { return entries; }
	}

	public ObservableCollection<Fb2DocumentEntry> Documents
	{
		get { return documents; }
	}

	/// <summary>
	/// Takes over the entries and documents of a reopened log.
	/// </summary>
	public void Load(ImportLogSerializer serializer)
	{
		foreach (ImportEntry entry in serializer.ImportEntries)
			entries.Add(entry);
		foreach (Fb2DocumentEntry document in serializer.DocumentEntries)
			documents.Add(document);
	}

	public void Scan(ITaskToken token)
	{
		foreach (ImportEntry entry in strategy.EnumerateEntries(source, token))
			entries.Add(entry);
	}

	/// <summary>
	/// Processes the checked entries that wait to be processed.
	/// </summary>
	public void Process(ITaskToken token)
	{
		Process(entries.Where(x => x.IsChecked && x.Status == ImportStatus.ReadyToProcess).ToList(), ProcessMode.Check, token);
	}

	/// <summary>
	/// Processes the entries of these documents again, as if they were new.
	/// </summary>
	public void Reprocess(IEnumerable<Fb2DocumentEntry> selected, ITaskToken token)
	{
		Process(Detach(selected), ProcessMode.Check, token);
	}

	/// <summary>
	/// Adds the books of these documents as new books, duplicates or not.
	/// </summary>
	public void CreateNewItems(IEnumerable<Fb2DocumentEntry> selected, ITaskToken token)
	{
		Process(Detach(selected), ProcessMode.CreateNew, token);
	}

	/// <summary>
	/// Writes the books of these duplicates over the library books they duplicate.
	/// </summary>
	public void ReplaceItems(IEnumerable<Fb2DocumentEntry> selected, ITaskToken token)
	{
		List<Fb2DocumentEntry> duplicates = selected.Where(x => x.BookId.HasValue).ToList();
		var bookIds = new Dictionary<ImportEntry, int>();
		foreach (Fb2DocumentEntry document in duplicates)
			bookIds[document.Entry] = document.BookId.Value;
		Process(Detach(duplicates), ProcessMode.Replace, token, bookIds);
	}

	/// <summary>
	/// Takes the documents (and their entries) off the log.
	/// </summary>
	public void RemoveFromList(IEnumerable<Fb2DocumentEntry> selected)
	{
		foreach (Fb2DocumentEntry document in selected.ToList())
		{
			documents.Remove(document);
			entries.Remove(document.Entry);
		}
	}

	/// <summary>
	/// Deletes the source files of the documents and takes them off the log.
	/// </summary>
	public void DeleteSourceFiles(IEnumerable<Fb2DocumentEntry> selected)
	{
		List<Fb2DocumentEntry> deleted = selected.ToList();
		foreach (Fb2DocumentEntry document in deleted)
		{
			IFileObject file = fileSystemManager.ResolveFile(document.FileName);
			try
			{
				file.Delete();
			}
			finally
			{
				file.Close();
				fileSystemManager.CloseFileSystem(file.FileSystem);
			}
		}
		RemoveFromList(deleted);
	}

	/// <summary>
	/// The library book a document was added as or duplicates, in brief (none when it has no book
	/// or the library no longer holds it).
	/// </summary>
	public BriefBookInfo GetLibraryBookInfo(Fb2DocumentEntry document)
	{
		if (!document.BookId.HasValue)
			return null;
		int bookId = document.BookId.Value;
		using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
		{
			// Only the columns the brief info reads, as FindDuplicate reads them.
			BookRecord record = db.GetTable<BookInfo>().Where(x => x.BookId == bookId)
				.Select(x => new BookRecord { BookId = x.BookId, BookTitle = x.BookTitle, SequenceId = x.SequenceId, Sequence = x.Sequence, SequenceNumber = x.SequenceNumber, Id = x.Id, Version = x.Version, FileName = x.FileName, FilePath = x.FilePath, FileSize = x.FileSize, FileDate = x.FileDate, Extension = x.Extension })
				.FirstOrDefault();
			return record != null ? new BriefBookInfo(db, record) : null;
		}
	}

	public void SaveLog(string path)
	{
		ImportLogSerializer serializer = strategy.CreateOptions();
		using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
			serializer.WriteDocument(writer, source, entries, documents);
	}

	public void ClearLog()
	{
		documents.Clear();
		entries.Clear();
	}

	private List<ImportEntry> Detach(IEnumerable<Fb2DocumentEntry> selected)
	{
		var result = new List<ImportEntry>();
		foreach (Fb2DocumentEntry document in selected.ToList())
		{
			documents.Remove(document);
			document.Entry.Status = ImportStatus.ReadyToProcess;
			result.Add(document.Entry);
		}
		return result;
	}

	private void Process(IList<ImportEntry> selected, ProcessMode mode, ITaskToken token, IDictionary<ImportEntry, int> bookIds = null)
	{
		using (IImportScope scope = strategy.CreateScope(source, selected))
		using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
		{
			foreach (ImportEntry entry in selected)
			{
				if (token.CancellationPending)
					break;
				Fb2DocumentEntry document = strategy.CreateDocumentEntry(scope, entry);
				if (document == null)
					continue;
				int bookId = 0;
				if (bookIds != null)
					bookIds.TryGetValue(entry, out bookId);
				document.Status = ProcessEntry(db, scope, entry, document, mode, bookId);
				documents.Add(document);
				token.Step(1);
			}
		}
	}

	private ImportStatus ProcessEntry(DbManager db, IImportScope scope, ImportEntry entry, Fb2DocumentEntry document, ProcessMode mode, int bookId)
	{
		IFictionBook book;
		try
		{
			book = strategy.GetMetadata(scope, entry);
		}
		catch (MissedMetadataException)
		{
			return ImportStatus.NeedDescription;
		}
		catch (InvalidFictionBookFormatException e)
		{
			document.ErrorText = e.Message;
			return ImportStatus.ParsingError;
		}
		catch (XmlException e)
		{
			document.ErrorText = e.Message;
			return ImportStatus.ParsingError;
		}
		catch (FileSystemException e)
		{
			document.ErrorText = e.Message;
			return ImportStatus.ArchiveError;
		}
		catch (IOException e)
		{
			document.ErrorText = e.Message;
			return ImportStatus.ArchiveError;
		}

		IDocumentContainer container = book as IDocumentContainer;
		try
		{
			if (container != null)
			{
				document.FileName = container.FileName;
				document.FileDate = container.FileDate;
				document.FileSize = container.FileSize;
			}
			if (mode == ProcessMode.Check && !source.DontCheckForDuplicate)
			{
				BookInfo existing;
				ImportStatus status = FindDuplicate(db, book, document.FileSize, out existing);
				if (existing != null)
				{
					document.BookId = existing.BookId;
					return status;
				}
			}
			BookInfo bookInfo = mode == ProcessMode.Replace ? new BookInfo(bookId) : new BookInfo();
			if (container != null && container.FileObject != null)
			{
				using (Stream content = container.FileObject.Content.InputStream)
					bookInfoService.UpdateBookMetadata(db, bookInfo, book, UpdateBookFields.All, container.FileObject.Name, content);
			}
			else
			{
				bookInfoService.UpdateBookMetadata(db, bookInfo, book, UpdateBookFields.All, null, null);
			}
			document.BookId = bookInfo.BookId;
			return mode == ProcessMode.Replace ? ImportStatus.Updated : ImportStatus.Added;
		}
		catch (DbException e)
		{
			document.ErrorText = e.Message;
			return ImportStatus.DatabaseError;
		}
		catch (System.Data.DataException e)
		{
			document.ErrorText = e.Message;
			return ImportStatus.DatabaseError;
		}
		finally
		{
			if (container != null && container.FileObject != null)
			{
				container.FileObject.Close();
				fileSystemManager.CloseFileSystem(container.FileObject.FileSystem);
			}
		}
	}

	/// <summary>
	/// The library book with the document's id (the same document: older, newer, the same version,
	/// or the same version under another title), else the one with its title and file size (the
	/// same book: under another id when both have ids).
	/// </summary>
	private static ImportStatus FindDuplicate(DbManager db, IFictionBook book, long fileSize, out BookInfo existing)
	{
		string documentId = book.DocumentInfo != null ? book.DocumentInfo.Id : null;
		string title = book.TitleInfo != null ? book.TitleInfo.BookTitle : null;
		existing = null;
		// Only the columns the check reads (a whole Books row can't be read on every server).
		IQueryable<BookInfo> books = db.GetTable<BookInfo>().Select(x => new BookInfo { BookId = x.BookId, BookTitle = x.BookTitle, Id = x.Id, Version = x.Version, FileSize = x.FileSize });
		if (!string.IsNullOrEmpty(documentId))
		{
			existing = books.FirstOrDefault(x => x.Id == documentId);
			if (existing != null)
			{
				float? version = book.DocumentInfo.Version;
				float parsed;
				float? existingVersion = float.TryParse(existing.Version, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : (float?)null;
				if (version > existingVersion)
					return ImportStatus.DuplicateNewer;
				if (version < existingVersion)
					return ImportStatus.DuplicateOlder;
				return existing.BookTitle == title ? ImportStatus.Duplicate : ImportStatus.DuplicateTitleDiffer;
			}
		}
		existing = books.FirstOrDefault(x => x.BookTitle == title && x.FileSize == fileSize);
		if (existing != null && !string.IsNullOrEmpty(documentId) && !string.IsNullOrEmpty(existing.Id))
			return ImportStatus.DuplicateIDsDiffer;
		return ImportStatus.Duplicate;
	}
}
