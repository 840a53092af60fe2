/*
 * Stores each book's file as a byte blob in the Text column of its BookInfo row, with no separate
 * metadata kept in the database. On save, InsertBook builds a file name from the naming pattern
 * and zips the content in memory through the 7-zip library unless its mime type is already an
 * archive. StoreBook then writes the bytes and name into the existing row. UpdateBook follows the
 * same path, and DeleteBook nulls both columns. On read, GetBookContent loads the blob and, when
 * its header or file name shows a ZIP or 7z archive whose type differs from the requested one,
 * extracts the first entry into a new memory stream. The naming pattern is shared state set only
 * when a connection-string change event arrives, so saving needs that event to have fired with a
 * non-empty connection string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using VirtualFileSystem.SevenZip;
using Fb2Library.Services;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Events;
using VirtualFileSystem;

namespace Fb2Library.Storage
{
    /// <summary>
    /// Exported as a single shared instance, so every importer of IDatabaseStorage uses the same
    /// namingPattern.
    /// </summary>
    [Export(typeof(IDatabaseStorage))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DatabaseStorage : AbstractStorage, IDatabaseStorage, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Kept here as well as in the base class because this class's own queries and type checks
        /// use them directly.
        /// </summary>
        private readonly IConnectionProvider connectionProvider;
        private readonly IMimeDatabase mimeDatabase;
        /// <summary>
        /// These three are filled by the MEF property imports below after the constructor runs, so
        /// the constructor cannot use them.
        /// </summary>
        private SevenZipLibrary sevenZipLibrary;
        private IEventAggregator eventAggregator;
        private INameCreationService nameService;
        /// <summary>
        /// Parsed file-name pattern used by InsertBook; it stays null until
        /// OnConnectionStringChanged has run with a non-empty connection string.
        /// </summary>
        private IFileNamePattern namingPattern;

        [ImportingConstructor]
        public DatabaseStorage(IConnectionProvider connectionProvider, IMimeDatabase mimeDatabase,
            IBookFormatFactory formatFactory, IBookMetadataService bookMetadataService, IBookInfoService bookInfoService)
            : base(connectionProvider, mimeDatabase, formatFactory, bookMetadataService, bookInfoService)
        {
            this.connectionProvider = connectionProvider;
            this.mimeDatabase = mimeDatabase;
        }

        [Import(typeof(IEventAggregator))]
        protected IEventAggregator EventAggregator { set { eventAggregator = value; } }

        [Import(typeof(INameCreationService))]
        protected INameCreationService NameCreationService { set { nameService = value; } }

        [Import(typeof(SevenZipLibrary))]
        protected SevenZipLibrary SevenZipLibrary { set { sevenZipLibrary = value; } }

        #region IPartImportsSatisfiedNotification Members

        /// <summary>
        /// Runs once MEF has set the imported properties, the earliest point where eventAggregator
        /// is non-null; the handler then runs on the publishing thread.
        /// </summary>
        public void OnImportsSatisfied()
        {
            eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(ThreadOption.PublisherThread, OnConnectionStringChanged);
        }

        private void OnConnectionStringChanged(EventArgs args)
        {
            // An empty connection string leaves the previous pattern in place.
            if (!string.IsNullOrEmpty(connectionProvider.ConnectionString))
            {
                using (var db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
                {
                    // First fails on an empty DatabaseInfo table; only the first row's
                    // NamingPattern is consulted.
                    DatabaseInfo di = db.GetTable<DatabaseInfo>().First();
                    if (!string.IsNullOrEmpty(di.NamingPattern))
                    {
                        namingPattern = nameService.Parse(di.NamingPattern);
                    }
                    else
                    {
                        // Fallback pattern used when the database defines none or an empty one.
                        namingPattern = nameService.Parse("[*NL* - ]*BN*[ (*SN* - *SI*)][.*ID*]{ }{T}");
                    }
                }
            }
        }

        #endregion

        #region IDatabaseStorage Members
        /// <summary>
        /// Always false for this storage, which keeps book content in the database row itself.
        /// </summary>
        public bool IsExternal
        {
            get { return false; }
        }

        public virtual bool IsBookExists(BookInfo book)
        {
            if (book == null)
            {
                throw new ArgumentNullException("book");
            }
            // Only BookId is projected, so the blob is never read; a row whose Text was nulled by
            // DeleteBook counts as missing.
            using (var db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                return (from b in db.GetTable<BookInfo>()
                        where b.BookId == book.BookId && b.Text != null
                        select new BookInfo() {BookId = b.BookId }).FirstOrDefault() != null;
            }
        }
        #endregion

        /// <summary>
        /// No separate metadata is stored, so this always reports none; InsertMetadata and
        /// UpdateMetadata are no-ops to match.
        /// </summary>
        protected override bool IsMetadataExists(BLToolkit.Data.DbManager db, BookInfo book, IMimeType mimeType)
        {
            return false;
        }

        /// <summary>
        /// The stored file comes out of the book's row and is unpacked when it was zipped on save.
        /// </summary>
        protected override Stream GetBookContent(BLToolkit.Data.DbManager db, BookInfo book, IMimeType mimeType)
        {
            // First throws when no row has this BookId, and a null Text makes the MemoryStream
            // constructor throw.
            var stored = (from b in db.GetTable<BookInfo>()
                          where b.BookId == book.BookId
                          select new { b.Text, b.FileName }).First();
            return GetBookContent(book, new MemoryStream(stored.Text), stored.FileName, mimeType);
        }

        /// <summary>
        /// Returns either the given stream unchanged or a new MemoryStream holding the archive's
        /// first entry, and in the second case contentStream is closed. Example: requesting an fb2
        /// type for a stored "Book.zip" finds the ZIP header, sees the types differ and extracts
        /// entry 0.
        /// </summary>
        protected Stream GetBookContent(BookInfo book, Stream contentStream, string filename, IMimeType mimeType)
        {
            var archiveFormats = MimeUtils.KnownArchiveFormats;
            bool recognizeContent = true;
            // When the caller asks for an archive type, the stored bytes are returned as they are,
            // with no sniffing or extraction.
            if (archiveFormats.Contains(mimeType.Name) || archiveFormats.Contains(mimeType.SubClass))
            {
                recognizeContent = false;
            }
            if (recognizeContent)
            {
                // The file name's extension is the default type guess; the header check below can
                // replace it with .zip, but only for a seekable stream longer than four bytes.
                string ext = Path.GetExtension(filename);
                // Read type of library.
                if (contentStream.Length > 4 && contentStream.CanSeek)
                {
                    long pos = contentStream.Position;
                    byte[] buffer = new byte[4];
                    if (contentStream.Read(buffer, 0, 4) == 4)
                    {
                        // BitConverter reads the bytes in machine order, so on a little-endian
                        // host the bytes 50 4B 03 04 give 0x04034b50.
                        uint head = BitConverter.ToUInt32(buffer, 0);
                        switch (head)
                        {
                            // 50 4B 03 04  ZIP
                            case 0x04034b50: ext = ".zip"; break;
                        }
                    }
                    // Rewinds to the saved position so the header bytes are still there for
                    // whoever reads next.
                    contentStream.Seek(pos, SeekOrigin.Begin);
                }
                if (mimeType.Equals(mimeDatabase.GetFileType(ext)))
                {
                    // Requested mimetype is the same as the real type of the content.
                    return contentStream;
                }
                // Extract first file from the archive
                Guid fileFormat;
                // Only .zip and .7z can be unpacked; any other extension whose type differs from
                // the request throws FileSystemException.
                switch (ext)
                {
                    case ".zip": fileFormat = SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.Zip); break;
                    case ".7z": fileFormat = SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.SevenZip); break;
                    default: throw new FileSystemException();
                }
                IInArchive archive = sevenZipLibrary.CreateInArchive(fileFormat);
                if (archive == null)
                    throw new FileSystemException("This 7-zip library does not support this archive type.");
                try
                {
                    // The wrapper is disposed when the using block ends, but contentStream itself
                    // is closed only in the outer finally.
                    using (InStreamWrapper sequentialInStream = new InStreamWrapper(contentStream))
                    {
                        // 1 << 17 is 131072; it is passed by reference to Open as the scan limit.
                        ulong openScanLimit = 1 << 17;
                        // Any nonzero result from Open is treated as failure.
                        if (archive.Open(sequentialInStream, ref openScanLimit, new ArchiveOpenCallback()) != 0)
                        {
                            throw new FileSystemException(string.Format("Could not open archive file \"{0}\".", filename));
                        }
                        try
                        {
                            PropVariant pv = new PropVariant();
                            // Item 0's size is read only to presize the output buffer; the book is
                            // taken to be the archive's first entry.
                            archive.GetProperty(0, ItemPropId.Size, ref pv);
                            // Do not dispose the memory stream due to returning purpose.
                            MemoryStream outStream = new MemoryStream(pv.intValue);
                            // Extracts only index 0 with test mode off; ArchiveExtractCallback
                            // writes it straight into outStream, which is then rewound for the
                            // caller.
                            archive.Extract(new uint[] { 0 }, 1, 0, new ArchiveExtractCallback(outStream));
                            outStream.Seek(0, SeekOrigin.Begin);
                            return outStream;
                        }
                        finally
                        {
                            // The archive is closed before the wrapper and contentStream go, since
                            // the extracted copy no longer depends on them.
                            archive.Close();
                        }
                    }
                }
                finally
                {
                    contentStream.Close(); // Close original storage stream! Don't need it any more. 
                    // Releases the archive at once.
                    archive.Dispose();
                }
            }
            return contentStream;
        }

        /// <summary>
        /// This class never stores metadata, so asking for it throws NotSupportedException.
        /// </summary>
        protected override Stream GetMetadataContent(BLToolkit.Data.DbManager db, BookInfo book, IMimeType mimeType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the stored name, zips the content when needed and hands the bytes to StoreBook;
        /// the filename and transaction arguments are not used here.
        /// </summary>
        protected override void InsertBook(BLToolkit.Data.DbManager db, System.Transactions.Transaction transaction,
            BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content)
        {
            if (null == content)
            {
                throw new ArgumentNullException("content");
            }
            // Construct a file name.
            IMimeType mimeType = bookMetadata.MimeType;
            if (null == mimeType)
            {
                throw new InvalidOperationException("Can't store a book without mime type information");
            }
            string bookFilename = nameService.CreateFileName(namingPattern, bookMetadata);
            // Depends on namingPattern set by OnConnectionStringChanged; any directory part the
            // pattern produced is dropped so only a bare name is stored.
            bookFilename = Path.GetFileName(bookFilename);
            // Strip extension of created name only
            if (String.Compare(Path.GetExtension(bookFilename), mimeType.DefaultExtension, StringComparison.OrdinalIgnoreCase) == 0)
                bookFilename = Path.GetFileNameWithoutExtension(bookFilename);

            ISet<string> archiveFormats = MimeUtils.KnownArchiveFormats;
            bool compressContent = true;
            // Content whose mime type is itself an archive is stored as given, without another zip
            // layer.
            if (archiveFormats.Contains(mimeType.Name) || archiveFormats.Contains(mimeType.SubClass))
            {
                compressContent = false;
            }
            // Example: a generated "Author - Title.fb2" with default extension ".fb2" is stripped
            // and rebuilt to the same name, while a name ending ".txt" becomes "Author -
            // Title.txt.fb2".
            bookFilename = bookFilename + mimeType.DefaultExtension;
            if (compressContent)
            {
                // Store content inside zip archive
                using (MemoryStream zipStream = new MemoryStream())
                {
                    // The archive writes into zipStream through the wrapper;
                    // UpdateBookArchiveCallback describes the single item, using the inner entry
                    // name and the book's FileDate.
                    IOutArchive archive = sevenZipLibrary.CreateOutArchive(SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.Zip));
                    try
                    {
                        OutStreamWrapper sequentialOutStream = new OutStreamWrapper(zipStream);
                        archive.UpdateItems(sequentialOutStream, 1, new UpdateBookArchiveCallback(content, bookFilename, book.FileDate));
                    }
                    finally
                    {
                        archive.Dispose();
                    }
                    // The stored name keeps the entry's base name but ends in .zip, which is the
                    // extension GetBookContent later sees.
                    bookFilename = Path.GetFileNameWithoutExtension(bookFilename) + ".zip";
                    // Rewound because StoreBook reads from the current position.
                    zipStream.Seek(0, SeekOrigin.Begin);
                    StoreBook(db, book, mimeType, bookFilename, zipStream);
                }
            }
            else
            {
                StoreBook(db, book, mimeType, bookFilename, content);
            }
        }

        /// <summary>
        /// Reads the whole stream into one array sized by its Length and updates Text and FileName
        /// on the existing row; no row is inserted, so a BookId absent from the table changes
        /// nothing.
        /// </summary>
        protected virtual void StoreBook(BLToolkit.Data.DbManager db, BookInfo book, IMimeType mimeType, string bookFilename, Stream stream)
        {
            try
            {
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                db.GetTable<BookInfo>().Where(x => x.BookId == book.BookId)
                    .Update(b => new BookInfo { Text = buffer, FileName = bookFilename }
                );
            }
            catch (DataException ex)
            {
                // Database errors surface as DatabaseException, with the original kept as the
                // inner exception.
                throw new DatabaseException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Replacing content is identical to storing it the first time, since both overwrite the
        /// same two columns.
        /// </summary>
        protected override void UpdateBook(BLToolkit.Data.DbManager db, System.Transactions.Transaction transaction,
            BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content)
        {
            this.InsertBook(db, transaction, book, bookMetadata, filename, content);
        }

        /// <summary>
        /// Keeps the BookInfo row and clears only its file columns, which is exactly what
        /// IsBookExists checks.
        /// </summary>
        protected override void DeleteBook(BLToolkit.Data.DbManager db, System.Transactions.Transaction transaction, BookInfo book)
        {
            try
            {
                db.GetTable<BookInfo>().Where(x => x.BookId == book.BookId)
                    .Set(x => x.Text, (byte[])null).Set(x => x.FileName, (string)null).Update();
            }
            catch (DataException ex)
            {
                throw new DatabaseException(ex.Message, ex);
            }
        }

        protected override void InsertMetadata(BLToolkit.Data.DbManager db, System.Transactions.Transaction transaction, BookInfo book, IFictionBook bookMetadata, Stream metadataStream)
        {
        }

        protected override void UpdateMetadata(BLToolkit.Data.DbManager db, System.Transactions.Transaction transaction,
            BookInfo book, IFictionBook bookMetadata, Stream metadataStream)
        {
        }

        #region Nested classes

        /// <summary>
        /// Progress reports while opening an archive are ignored.
        /// </summary>
        private class ArchiveOpenCallback : IArchiveOpenCallback
        {
            public void SetTotal(IntPtr files, IntPtr bytes)
            {
            }

            public void SetCompleted(IntPtr files, IntPtr bytes)
            {
            }
        }

        /// <summary>
        /// Receives extracted bytes for GetBookContent; progress is reported only when a token was
        /// supplied, which the single-argument constructor never does.
        /// </summary>
        private class ArchiveExtractCallback : IProgress, IArchiveExtractCallback
        {
            private readonly Stream stream;
            private readonly ITaskToken token;
            private UInt64 totalSize;

            public ArchiveExtractCallback(Stream outputStream)
            {
                stream = outputStream;
            }

            public ArchiveExtractCallback(Stream stream, ITaskToken token)
            {
                this.stream = stream;
                this.token = token;
            }

            public void SetTotal(UInt64 total)
            {
                if (token != null)
                {
                    totalSize = total;
                }
            }

            public void SetCompleted(ref UInt64 completeValue)
            {
                if (token != null && totalSize > 0)
                {
                    // Example: 50 of 200 bytes done reports 25; the totalSize check keeps the
                    // division from running with a zero total.
                    token.ReportProgress((int)((double)completeValue / ((double)totalSize) * 100));
                }
            }

            public int GetStream(UInt32 index, out ISequentialOutStream outStream, AskMode askExtractMode)
            {
                // Only extract mode gets a stream; test or skip modes get null, so no bytes are
                // written. Returning 0 signals success.
                outStream = askExtractMode == AskMode.Extract ? new OutStreamWrapper(stream) : null;
                return 0;
            }

            public void PrepareOperation(AskMode askExtractMode)
            { }

            public void SetOperationResult(OperationResult resultEOperationResult)
            { }
        }

        /// <summary>
        /// Describes one new archive entry built from the content stream for InsertBook.
        /// </summary>
        private class UpdateBookArchiveCallback : IProgress, IArchiveUpdateCallback
        {
            private readonly Stream content;
            private readonly string filename;
            private readonly DateTime filedate;
            private readonly bool fullPath;

            public UpdateBookArchiveCallback(Stream content, string filename, IDocumentContainer documentContainer)
            {
                this.content = content;
                this.filename = filename;
                filedate = documentContainer.FileDate ?? DateTime.Now;
            }

            /// <summary>
            /// A null file date falls back to the current time.
            /// </summary>
            public UpdateBookArchiveCallback(Stream content, string filename, DateTime? filedate)
            {
                this.content = content;
                this.filename = filename;
                this.filedate = filedate ?? DateTime.Now;
            }

            /// <summary>
            /// Only this constructor and the two-argument one chained to it can set fullPath; the
            /// others leave it false, so the entry path is cut down to the file name.
            /// </summary>
            public UpdateBookArchiveCallback(Stream content, string filename, bool fullPath)
            {
                this.content = content;
                this.filename = filename;
                filedate = DateTime.Now;
                this.fullPath = fullPath;
            }

            public UpdateBookArchiveCallback(Stream content, string filename)
                : this(content, filename, false)
            { }

            #region IArchiveUpdateCallback Members

            public void SetTotal(UInt64 total)
            {
            }

            public void SetCompleted(ref UInt64 completeValue)
            {
            }

            /// <summary>
            /// The item is entirely new: it gets fresh data and properties, and UInt32.MaxValue as
            /// its index so no existing archive entry backs it.
            /// </summary>
            public void GetUpdateItemInfo(Int32 index, out Int32 newData, out Int32 newProperties, out UInt32 indexInArchive)
            {
                newData = 1; // new content data
                newProperties = 1; // new properties
                indexInArchive = UInt32.MaxValue;
            }

            public void GetProperty(int index, ItemPropId propID, ref PropVariant value)
            {
                switch (propID)
                {
                    case ItemPropId.Path:
                        value.VarType = System.Runtime.InteropServices.VarEnum.VT_BSTR;
                        // Allocates an unmanaged BSTR for the archive library to read.
                        value.pointerValue = Marshal.StringToBSTR(fullPath ? filename : Path.GetFileName(filename));
                        break;
                    case ItemPropId.IsDir:
                    case ItemPropId.IsAnti:
                        value.VarType = System.Runtime.InteropServices.VarEnum.VT_BOOL;
                        value.longValue = 0;
                        break;
                    case ItemPropId.Size:
                        value.VarType = System.Runtime.InteropServices.VarEnum.VT_UI8;
                        // The size comes from content.Length, so the content stream must support
                        // Length.
                        value.longValue = content.Length;
                        break;
                    case ItemPropId.CreationTime:
                        value.VarType = VarEnum.VT_FILETIME;
                        // All three timestamps use the same file date, converted to a Windows
                        // FILETIME.
                        value.longValue = filedate.ToFileTime();
                        break;
                    case ItemPropId.ModificationTime:
                        value.VarType = VarEnum.VT_FILETIME;
                        value.longValue = filedate.ToFileTime();
                        break;
                    case ItemPropId.LastAccessTime:
                        value.VarType = VarEnum.VT_FILETIME;
                        value.longValue = filedate.ToFileTime();
                        break;
                    // Attributes and PackSize are left unset.
                    case ItemPropId.Attributes:
                        break;
                    case ItemPropId.PackSize:
                        break;
                    case ItemPropId.Extension:
                        // Extension is not used for archive property.
                        // The extension is encoded as part of the path property.
                        break;
                }
            }

            public void GetStream(int index, out ISequentialInStream inStream)
            {
                // Each call wraps the same content stream, which is read from its current
                // position.
                inStream = new InStreamWrapper(content);
            }

            public void SetOperationResult(int operationResult)
            {
            }

            #endregion

        }

        #endregion

    }

}
