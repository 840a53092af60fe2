/*
 * Keeps each book's file in that book's database row, as bytes plus a stored file name, using
 * 7-Zip to zip content on the way in and unpack it on the way out. InsertBook and UpdateBook build
 * a name from the naming pattern, which HandleNamingPattern reloads whenever the connection string
 * changes. They zip the stream unless its type is already an archive, then write Text and
 * FileName. GetBookContent reads both back through OpenArchiveContent, and DeleteBook clears them,
 * which IsBookExists then reports as missing. Metadata is not stored: its check returns false, its
 * read throws and its writes do nothing.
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
using Fb2Library.Models;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;
using VirtualFileSystem.SevenZip;

[Export(typeof (SevenZipBookStorage))]
[PartCreationPolicy(CreationPolicy.Shared)]
internal class SevenZipBookStorage : BookStorageBase, IStorageService, IPartImportsSatisfiedNotification
{
	private readonly IConnectionProvider _provider;
	private readonly IMimeDatabase _mimeTypeService;
	private SevenZipLibrary _sevenZipLibrary;
	private IEventAggregator _aggregator;
	private INameCreationService _nameCreationService;
	/// <summary>
	/// Set only by HandleNamingPattern and read by InsertBook; it stays null until a
	/// ConnectionStringChangedEvent is handled.
	/// </summary>
	private IFileNamePattern _fileNamePattern;

	[ImportingConstructor]
	public SevenZipBookStorage(IConnectionProvider provider, IMimeDatabase mimeTypeService,
		IBookFormatFactory factory) : base(provider, mimeTypeService, factory)
	{
		_provider = provider;
		_mimeTypeService = mimeTypeService;
	}

	[Import(typeof (IEventAggregator))]
	protected IEventAggregator EventAggregator
	{
		set { _aggregator = value; }
	}

	[Import(typeof (INameCreationService))]
	protected INameCreationService NameCreationService
	{
		set { _nameCreationService = value; }
	}

	[Import(typeof (SevenZipLibrary))]
	protected SevenZipLibrary SevenZipLibrary
	{
		set { _sevenZipLibrary = value; }
	}

	/// <summary>
	/// MEF calls this after the property imports are set, so _aggregator is available here; the
	/// handler runs on the publishing thread.
	/// </summary>
	public void OnImportsSatisfied()
	{
		_aggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(ThreadOption.PublisherThread, HandleNamingPattern);
	}

	private void HandleNamingPattern(EventArgs args)
	{
		if (string.IsNullOrEmpty(_provider.ConnectionString))
			return;

		using (var manager = new DbManager(_provider.DataProvider, _provider.ConnectionString))
		{
			// First throws if the DatabaseInfo table is empty; an empty NamingPattern falls back
			// to the default pattern.
			var info = manager.GetTable<DatabaseInfo>().First();
			if (!String.IsNullOrEmpty(info.NamingPattern))
			{
				_fileNamePattern = _nameCreationService.Parse(info.NamingPattern);
			}
			else
			{
				_fileNamePattern = _nameCreationService.Parse(StorageUtils.DefaultBookNamingPattern);
			}
		}
	}

	public Boolean IsExternal
	{
		get { return false; }
	}

	public virtual Boolean IsBookExists(BookInfo bookInfo)
	{
		if (bookInfo == null) throw new ArgumentNullException("bookInfo");

		using (var manager = new DbManager(_provider.DataProvider, _provider.ConnectionString))
		{
			// Only the row's Text is tested, so a row emptied by DeleteBook counts as missing.
			return manager.GetTable<BookInfo>()
						  .Where(db => db.BookId == bookInfo.BookId
									&& db.Text != null)
						  .Select(db => new BookInfo {BookId = db.BookId}).FirstOrDefault() != null;
		}
	}

	protected override Boolean IsMetadataExists(DbManager manager, BookInfo info, IMimeType mime)
	{
		return false;
	}

	protected Stream OpenArchiveContent(BookInfo bookInfo, Stream outputStream, String filePath, IMimeType mimeType)
	{
		const String sevenZipExt = VirtualFileSystem.Sevenzip.Tokens.SevenzipExtension;
		const String zipExt = VirtualFileSystem.Zip.Tokens.ZipExtension;

		var extension = Path.GetExtension(filePath);
		
		// For a seekable stream of more than four bytes, the first four are peeked and the
		// position restored, so content starting with the ZIP local-header signature is treated as
		// zip whatever filePath says.
		if (outputStream.Length > 4 && outputStream.CanSeek)
		{
			var pos = outputStream.Position;
			var bs = new Byte[4];
			if (outputStream.Read(bs, 0, 4) == 4)
			{
				var uint32 = BitConverter.ToUInt32(bs, 0);
				if (uint32 == 0x04034B50u)
				{
					extension = zipExt;
				}
			}

			outputStream.Seek(pos, SeekOrigin.Begin);
		}

		// do not decompress raw content
		if (mimeType.Equals(_mimeTypeService.GetFileType(extension)))
		{
			return outputStream;
		}

		// decompress application/zip and application/x-7z-compressed types
		IInArchive archive;
		var ext = extension as String;
		if (ext == zipExt)
		{
			var class7Id = VirtualFileSystem.SevenZip.SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.Zip);
			archive = _sevenZipLibrary.CreateInArchive(class7Id);
		}
		else if (ext == sevenZipExt)
		{
			var class7Id = VirtualFileSystem.SevenZip.SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.SevenZip);
			archive = _sevenZipLibrary.CreateInArchive(class7Id);
		}
		else
		{
			// Extensions other than the zip and 7z tokens cannot be opened and throw.
			throw new FileSystemException();
		}

		if (archive == null)
			throw new FileSystemException("Unable to create archive.");

		try
		{
			try
			{
				using (var inStreamWrapper = new InStreamWrapper(outputStream))
				{
					var test = 131072UL;
					var result = archive.Open(inStreamWrapper, ref test, new ArchiveOpenCallback());

					// now we should check result
					if (result != 0)
					{
						throw new FileSystemException(String.Format("Provided data is not an archive ({0}).", filePath));
					}

					try
					{
						{
							var ms = new MemoryStream();

							// Only the first entry, index 0, is extracted into the memory stream,
							// which is rewound so the caller reads from its start.
							archive.Extract(new UInt32[] { 0 }, 1, 0, new StreamExtractCallback(ms));

							ms.Seek(0, SeekOrigin.Begin);

							// The returned stream is separate from outputStream; on the way out
							// the archive is closed, outputStream closed and the archive disposed,
							// in that order.
							return ms;
						}
					}
					finally
					{
						archive.Close();
					}
				}
			}
			finally
			{
				outputStream.Close();
			}
		}
		finally
		{
			archive.Dispose();
		}
	}

	/// <summary>
	/// The stored file comes out of the book's row and is unpacked when it was zipped on save.
	/// </summary>
	protected override Stream GetBookContent(DbManager manager, BookInfo info, IMimeType mime)
	{
		var stored = manager.GetTable<BookInfo>()
			.Where(db => db.BookId == info.BookId)
			.Select(db => new {db.Text, db.FileName}).First();
		return OpenArchiveContent(info, new MemoryStream(stored.Text), stored.FileName, mime);
	}

	protected override Stream GetMetadataContent(DbManager manager, BookInfo info, IMimeType mime)
	{
		throw new NotSupportedException();
	}

	protected override void InsertBook(DbManager manager, Transaction transaction, BookInfo info,
		IFictionBook book, IFileName fileName, Stream stream)
	{
		if (stream == null)
			throw new ArgumentNullException("stream");

		var container = book.MimeType;

		if (Equals(container, null))
			throw new InvalidOperationException("Book mime type is not defined.");

		// Example: a pattern giving "Authors/Title.fb2" with DefaultExtension ".fb2" becomes
		// "Title", then "Title.fb2" as the entry name, and after zipping the stored name is
		// "Title" plus the zip extension token.
		var name = _nameCreationService.CreateFileName(_fileNamePattern, book);

		// remove redundant naming and extension
		name = Path.GetFileName(name);
		if (String.Compare(Path.GetExtension(name), container.DefaultExtension, StringComparison.OrdinalIgnoreCase) == 0)
		{
			name = Path.GetFileNameWithoutExtension(name);
		}

		var knownFormats = MimeUtils.KnownArchiveFormats;
		var doCompress = true;
		// backward fb2.zip
		if (knownFormats.Contains(container.Name)
			|| knownFormats.Contains(container.SubClass))
		{
			// Content whose type name or subclass is a known archive format is stored as given, so
			// it is not zipped again.
			doCompress = false;
		}
		using (var buffer = new MemoryStream())
		{
			name += container.DefaultExtension;

			// compress to zip container
			if (doCompress)
			{
				var archive = _sevenZipLibrary.CreateOutArchive(VirtualFileSystem.SevenZip.SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.Zip));
				try
				{
					var outStream = new OutStreamWrapper(buffer);
					// The new zip holds one entry, named as built above and dated with the book's
					// FileDate.
					archive.UpdateItems(outStream, 1, new SevenZipUpdateCallback(stream, name, info.FileDate));
				}
				finally
				{
					archive.Dispose();
				}

				name = Path.GetFileNameWithoutExtension(name) + VirtualFileSystem.Zip.Tokens.ZipExtension;
			}
			else
			{
				stream.CopyTo(buffer);
			}

			// write to storage
			buffer.Capacity = (Int32)buffer.Length;
			var bytes = buffer.GetBuffer();
			UpdateBookData(manager, info, container, name, bytes);
		}
	}

	protected virtual void UpdateBookData(DbManager manager, BookInfo bookInfo,
		IMimeType mimeType, String name, byte[] bytes)
	{
		try
		{
			manager.GetTable<BookInfo>()
				.Where(db => db.BookId == bookInfo.BookId)
				.Update(db => new BookInfo {Text = bytes, FileName = name});
		}
		catch (DataException e)
		{
			// Database errors are rethrown as DatabaseException with the original as inner
			// exception.
			throw new DatabaseException(e.Message, e);
		}
	}

	protected override void UpdateBook(DbManager manager, Transaction transaction, BookInfo info,
		IFictionBook book, IFileName fileName, Stream stream)
	{
		// An update rewrites the row's file exactly as an insert does.
		InsertBook(manager, transaction, info, book, fileName, stream);
	}

	protected override void DeleteBook(DbManager manager, Transaction transaction, BookInfo info)
	{
		try
		{
			// The row itself stays; only the stored file and its name are cleared.
			manager.GetTable<BookInfo>()
				.Where(db => db.BookId == info.BookId)
				.Set(db => db.Text, null as Byte[])
				.Set(db => db.FileName, null as String)
				.Update();
		}
		catch (DataException e)
		{
			throw new DatabaseException(e.Message, e);
		}
	}

	protected override void InsertMetadata(DbManager manager, Transaction transaction, BookInfo info,
		IFictionBook book, Stream stream)
	{
	}

	protected override void UpdateMetadata(DbManager manager, Transaction transaction, BookInfo info,
		IFictionBook book, Stream stream)
	{
	}
}
