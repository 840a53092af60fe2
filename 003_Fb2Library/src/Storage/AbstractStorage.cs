/*
 * Provides the shared database plumbing for book storage backends, while subclasses do the actual
 * persistence through the protected abstract members. Most public operations come in pairs. The
 * overload without a DbManager opens one from the connection provider, enlists it in any ambient
 * transaction and forwards to the DbManager overload. That overload validates its arguments and,
 * when no ambient transaction exists, wraps the abstract call in a new ReadUncommitted
 * TransactionScope. OpenBook resolves a book's extension to a mime type, parses the book or its
 * stored metadata, and returns an editable adapter. On SaveChanges the adapter writes back through
 * this class's UpdateBook or UpdateMetadata on the same DbManager.
 */
using System;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Xml;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;

namespace Fb2Library.Storage
{
    /// <summary>
    /// Subclasses implement the six write and read hooks. This class supplies connection creation,
    /// transaction scoping, extension-to-mime resolution and the choice of editing adapter.
    /// </summary>
    public abstract class AbstractStorage
    {
        /// <summary>
        /// Used only by the overloads that take no DbManager, to create one from its connection
        /// string for the length of a single call.
        /// </summary>
        private readonly IConnectionProvider connectionProvider;
        /// <summary>
        /// Maps a stored file extension to an IMimeType. A null result makes every read path throw
        /// InvalidOperationException.
        /// </summary>
        private readonly IMimeDatabase mimeDatabase;
        /// <summary>
        /// Consulted only in OpenBook, to find a provider that can parse and rewrite the book's own
        /// content.
        /// </summary>
        private readonly IBookFormatFactory formatFactory;
        /// <summary>
        /// Handed to every adapter so it can read and serialize metadata XML. The bookInfoService
        /// field is used only when a book has neither a format provider nor stored metadata.
        /// </summary>
        protected IBookMetadataService bookMetadataService;
        protected IBookInfoService bookInfoService;

        protected AbstractStorage(IConnectionProvider connectionProvider, IMimeDatabase mimeDatabase, IBookFormatFactory formatFactory, IBookMetadataService bookMetadataService, IBookInfoService bookInfoService)
        {
            this.connectionProvider = connectionProvider;
            this.mimeDatabase = mimeDatabase;
            this.formatFactory = formatFactory;
            this.bookMetadataService = bookMetadataService;
            this.bookInfoService = bookInfoService;
        }

        /// <summary>
        /// Creates a DbManager that lives only for this call and is disposed when the call returns,
        /// so the work must complete inside it.
        /// </summary>
        public void UpdateBook(BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content)
        {
            using (var db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                // Joins the caller's ambient transaction if there is one; otherwise the overload
                // below starts its own transaction.
                if (Transaction.Current != null)  db.EnlistTransaction(Transaction.Current);
                UpdateBook(db, book, bookMetadata, filename, content);
            }
        }

        /// <summary>
        /// Requires db, book and bookMetadata to be non-null. Filename and content are passed
        /// through unchecked, and the adapters pass a null filename.
        /// </summary>
        public void UpdateBook(DbManager db, BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content)
        {
            if (db == null) throw new ArgumentNullException("db");
            if (book == null) throw new ArgumentNullException("book");
            if (bookMetadata == null) throw new ArgumentNullException("bookMetadata");
            // With no ambient transaction, the work runs in a new ReadUncommitted scope. Complete
            // is reached only if the abstract call returns normally, so an exception disposes the
            // scope uncompleted and rolls the work back.
            if (Transaction.Current == null)
            {
                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, 
                    new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }))
                {
                    // The DbManager is supplied by the caller rather than created inside this
                    // scope, so it is enlisted explicitly for its commands to run in the new
                    // transaction.
                    db.EnlistTransaction(Transaction.Current);

                    // Transaction.Current is now the scope's transaction and is passed to the
                    // subclass hook.
                    UpdateBook(db, Transaction.Current, book, bookMetadata, filename, content);
                    scope.Complete();
                }
            }
            else
            {
                // Runs inside the caller's transaction; commit or rollback is left to whoever owns
                // that scope.
                UpdateBook(db, Transaction.Current, book, bookMetadata, filename, content);
            }
        }

        /// <summary>
        /// Each hook receives a DbManager already enlisted in the transaction it is given.
        /// </summary>
        protected abstract void InsertBook(DbManager db, Transaction transaction, BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content);
        protected abstract void UpdateBook(DbManager db, Transaction transaction, BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content);
        protected abstract void DeleteBook(DbManager db, Transaction transaction, BookInfo book);

        /// <summary>
        /// Same pattern as UpdateBook: a DbManager scoped to this call, enlisted only when an
        /// ambient transaction exists.
        /// </summary>
        public void InsertBook(BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content)
        {
            using (var db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                if (Transaction.Current != null) db.EnlistTransaction(Transaction.Current);
                InsertBook(db, book, bookMetadata, filename, content);
            }
        }

        /// <summary>
        /// Same checks and transaction handling as the UpdateBook overload; only the abstract hook
        /// differs.
        /// </summary>
        public void InsertBook(DbManager db, BookInfo book, IFictionBook bookMetadata, IFileName filename, Stream content)
        {
            if (db == null) throw new ArgumentNullException("db");
            if (book == null) throw new ArgumentNullException("book");
            if (bookMetadata == null) throw new ArgumentNullException("bookMetadata");
            if (Transaction.Current == null)
            {
                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew,
                    new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }))
                {
                    db.EnlistTransaction(Transaction.Current);

                    InsertBook(db, Transaction.Current, book, bookMetadata, filename, content);
                    scope.Complete();
                }
            }
            else
            {
                InsertBook(db, Transaction.Current, book, bookMetadata, filename, content);
            }
        }

        /// <summary>
        /// Needs only the BookInfo; no metadata or content is involved.
        /// </summary>
        public void DeleteBook(BookInfo book)
        {
            using (var db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                if (Transaction.Current != null) db.EnlistTransaction(Transaction.Current);
                DeleteBook(db, book);
            }
        }

        /// <summary>
        /// Checks only db and book, then applies the same scope-or-ambient rule as the insert and
        /// update overloads.
        /// </summary>
        public void DeleteBook(DbManager db, BookInfo book)
        {
            if (db == null) throw new ArgumentNullException("db");
            if (book == null) throw new ArgumentNullException("book");
            if (Transaction.Current == null)
            {
                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew,
                    new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }))
                {
                    db.EnlistTransaction(Transaction.Current);

                    DeleteBook(db, Transaction.Current, book);
                    scope.Complete();
                }
            }
            else
            {
                DeleteBook(db, Transaction.Current, book);
            }
        }

        /// <summary>
        /// Per-call DbManager wrapper around the metadata insert.
        /// </summary>
        public void InsertMetadata(BookInfo book, IFictionBook bookMetadata, Stream metadataStream)
        {
            using (var db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                if (Transaction.Current != null) db.EnlistTransaction(Transaction.Current);
                InsertMetadata(db, book, bookMetadata, metadataStream);
            }
        }

        /// <summary>
        /// Here bookMetadata is not null-checked, unlike the book overloads, but metadataStream
        /// must be non-null.
        /// </summary>
        public void InsertMetadata(DbManager db, BookInfo book, IFictionBook bookMetadata, Stream metadataStream)
        {
            if (db == null) throw new ArgumentNullException("db");
            if (book == null) throw new ArgumentNullException("book");
            if (metadataStream == null) throw new ArgumentNullException("metadataStream");

            if (Transaction.Current == null)
            {
                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }))
                {
                    db.EnlistTransaction(Transaction.Current);

                    InsertMetadata(db, Transaction.Current, book, bookMetadata, metadataStream);
                    scope.Complete();
                }
            }
            else
            {
                InsertMetadata(db, Transaction.Current, book, bookMetadata, metadataStream);
            }
        }
        public void UpdateMetadata(BookInfo book, IFictionBook bookMetadata, Stream metadataStream)
        {
            using (var db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                if (Transaction.Current != null) db.EnlistTransaction(Transaction.Current);
                UpdateMetadata(db, book, bookMetadata, metadataStream);
            }
        }

        /// <summary>
        /// Called by the adapters' UpdateMetadata with their stored DbManager, so an adapter save
        /// gets its own transaction unless one is already ambient.
        /// </summary>
        public void UpdateMetadata(DbManager db, BookInfo book, IFictionBook bookMetadata, Stream metadataStream)
        {
            if (db == null) throw new ArgumentNullException("db");
            if (book == null) throw new ArgumentNullException("book");
            if (metadataStream == null) throw new ArgumentNullException("metadataStream");

            if (Transaction.Current == null)
            {
                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }))
                {
                    db.EnlistTransaction(Transaction.Current);

                    UpdateMetadata(db, Transaction.Current, book, bookMetadata, metadataStream);
                    scope.Complete();
                }
            }
            else
            {
                UpdateMetadata(db, Transaction.Current, book, bookMetadata, metadataStream);
            }
        }

        /// <summary>
        /// The stream holds serialized metadata XML; the adapters rewind it to position 0 before
        /// handing it over.
        /// </summary>
        protected abstract void InsertMetadata(DbManager db, Transaction transaction, BookInfo book, IFictionBook bookMetadata, Stream metadataStream);
        protected abstract void UpdateMetadata(DbManager db, Transaction transaction, BookInfo book, IFictionBook bookMetadata, Stream metadataStream);

        /// <summary>
        /// The returned adapter keeps a reference to db and uses it again in SaveChanges, so the
        /// caller must keep that DbManager alive until saving is done.
        /// </summary>
        public IEditableBookMetadata OpenBook(DbManager db, BookInfo book)
        {
            if (db == null) throw new ArgumentNullException("db");
            if (book == null) throw new ArgumentNullException("book");

            // When the extension is missing it is read from the BookInfo table by BookId and
            // stored back on the caller's object, so later calls with the same instance skip the
            // query.
            if (string.IsNullOrEmpty(book.Extension))
                book.Extension = db.GetTable<BookInfo>()
                                   .Where(b => b.BookId == book.BookId)
                                   .Select(b => b.Extension)
                                   .FirstOrDefault();
            var mimeType = mimeDatabase.GetFileType(book.Extension);
            // Without a mime type neither a format provider nor a metadata reader can be chosen,
            // so the method stops here.
            if (mimeType == null)
                throw new InvalidOperationException("Can't open a book without mime type information");
            
            // A null provider means the format cannot be parsed, and the method falls through to
            // the stored-metadata path below.
            var bookFormatProvider = formatFactory.GetFormatProvider(mimeType);

            if (bookFormatProvider != null)
            {
                // Read book and metadata (both have XML structure, so need only 1 request)
                using (var bookContent = GetBookContent(db, book, mimeType))
                {
                    // The content stream is disposed when this block ends, so the adapter holds
                    // only the parsed metadata and not the stream.
                    var bookMetadata = bookFormatProvider.ReadBook(bookContent);
                    // For FictionBook XML the metadata is part of the book itself, so its adapter
                    // rewrites only the book. Other parsed formats get an adapter that also saves
                    // the metadata separately.
                    if (mimeType.Equals(mimeDatabase.GetMimeType("application/x-fictionbook+xml")))
                    {
                        return new Fb2EditableAdapter(db, book, bookMetadata, this, bookFormatProvider, bookMetadataService);
                    }
                    return new EditableAdapter(db, book, bookMetadata, this, bookFormatProvider, bookMetadataService);
                }
            }
            
            // Both branches below return an ExternalMetadataAdapter, so saving never rewrites the
            // book content for such formats.
            if (IsMetadataExists(db, book, mimeType))
            {
                // If metadata exists in storage use it
                using (var metadataContent = GetMetadataContent(db, book, mimeType))
                using (var reader = new XmlTextReader(metadataContent))
                {
                    // The mime type is passed along so the metadata service can interpret the XML
                    // according to the book's format.
                    var metadata = bookMetadataService.Read(reader, mimeType);
                    return new ExternalMetadataAdapter(db, book, metadata, this, bookMetadataService);
                }
            }
            else
            {
                // Otherwise create new based on book content
                var metadata = bookInfoService.GetBookMetadata(book, mimeType);
                // Metadata derived from the BookInfo record and mime type is wrapped the same way,
                // so it is written to storage through UpdateMetadata when SaveChanges is called.
                return new ExternalMetadataAdapter(db, book, metadata, this, bookMetadataService);
            }
        }

        /// <summary>
        /// Opens its own DbManager and resolves the mime type the same way OpenBook does before
        /// asking the subclass. It throws ArgumentNullException for a null book and
        /// InvalidOperationException when the extension has no mime type.
        /// </summary>
        public bool IsMetadataExists(BookInfo book)
        {
            if (book == null) throw new ArgumentNullException("book");
            
            using (var db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                if (Transaction.Current != null) db.EnlistTransaction(Transaction.Current);

                if (string.IsNullOrEmpty(book.Extension))
                    book.Extension = db.GetTable<BookInfo>()
                                       .Where(b => b.BookId == book.BookId)
                                       .Select(b => b.Extension)
                                       .FirstOrDefault();
                var mimeType = mimeDatabase.GetFileType(book.Extension);
                if (mimeType == null)
                    throw new InvalidOperationException("Can't open a book without mime type information");
                return IsMetadataExists(db, book, mimeType);
            }
        }

        /// <summary>
        /// The stream comes from the subclass and is returned after the DbManager created here has
        /// been disposed.
        /// </summary>
        public Stream GetBookContent(BookInfo book)
        {
            if (book == null) throw new ArgumentNullException("book");
            
            using (var db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                if (Transaction.Current != null) db.EnlistTransaction(Transaction.Current);
                
                if (string.IsNullOrEmpty(book.Extension))
                    book.Extension = db.GetTable<BookInfo>()
                                       .Where(b => b.BookId == book.BookId)
                                       .Select(b => b.Extension)
                                       .FirstOrDefault();
                var mimeType = mimeDatabase.GetFileType(book.Extension);
                if (mimeType == null)
                    throw new InvalidOperationException("Can't open a book without mime type information");
                return GetBookContent(db, book, mimeType);
            }
        }

        /// <summary>
        /// Mirrors GetBookContent but returns the stored metadata stream for the resolved mime
        /// type.
        /// </summary>
        public Stream GetMetadataContent(BookInfo book)
        {
            if (book == null) throw new ArgumentNullException("book");

            using (var db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                if (Transaction.Current != null) db.EnlistTransaction(Transaction.Current);
                
                if (string.IsNullOrEmpty(book.Extension))
                    book.Extension = db.GetTable<BookInfo>()
                                       .Where(b => b.BookId == book.BookId)
                                       .Select(b => b.Extension)
                                       .FirstOrDefault();
                var mimeType = mimeDatabase.GetFileType(book.Extension);
                if (mimeType == null)
                    throw new InvalidOperationException("Can't open a book without mime type information");
                
                return GetMetadataContent(db, book, mimeType);
            }
        }

        /// <summary>
        /// Read hooks get the already resolved mime type, so subclasses need not repeat the
        /// extension lookup.
        /// </summary>
        protected abstract bool IsMetadataExists(DbManager db, BookInfo book, IMimeType mimeType);
        protected abstract Stream GetBookContent(DbManager db, BookInfo book, IMimeType mimeType);
        protected abstract Stream GetMetadataContent(DbManager db, BookInfo book, IMimeType mimeType);
        
        #region Nested type: AbstractEditableAdapter

        /// <summary>
        /// Wraps the parsed IFictionBook and forwards every property and cover-image call to it, so
        /// edits collect in memory until SaveChanges persists them through the owning storage.
        /// </summary>
        private abstract class AbstractEditableAdapter : IEditableBookMetadata
        {
            protected readonly DbManager db;
            protected readonly BookInfo bookInfo;
            protected readonly IFictionBook bookMetadata;
            protected readonly AbstractStorage storageService;
            protected readonly IBookMetadataService bookMetadataService;

            protected AbstractEditableAdapter(DbManager db, BookInfo bookInfo, IFictionBook fictionBook, AbstractStorage storageService, IBookMetadataService bookMetadataService)
            {
                this.db = db;
                this.bookInfo = bookInfo;
                this.bookMetadata = fictionBook;
                this.storageService = storageService;
                this.bookMetadataService = bookMetadataService;
            }

            #region IEditableBookMetadata Members

            /// <summary>
            /// Setters replace the node on the wrapped object directly; nothing reaches storage
            /// until SaveChanges.
            /// </summary>
            public IDocumentInfoNode DocumentInfo
            {
                get { return bookMetadata.DocumentInfo; }
                set { bookMetadata.DocumentInfo = value; }
            }

            public ITitleInfoNode TitleInfo
            {
                get { return bookMetadata.TitleInfo; }
                set { bookMetadata.TitleInfo = value; }
            }

            public ITitleInfoNode SrcTitleInfo
            {
                get { return bookMetadata.SrcTitleInfo; }
                set { bookMetadata.SrcTitleInfo = value; }
            }

            public IPublishInfoNode PublishInfo
            {
                get { return bookMetadata.PublishInfo; }
                set { bookMetadata.PublishInfo = value; }
            }

            /// <summary>
            /// Returns the wrapped list itself, so callers edit custom info in place rather than
            /// through a setter.
            /// </summary>
            public System.Collections.Generic.IList<ICustomInfoNode> CustomInfo
            {
                get { return bookMetadata.CustomInfo; }
            }

            #endregion

            #region IFictionBook Members

            public object BookId
            {
                get { return bookMetadata.BookId; }
            }

            public byte[] CoverpageImage
            {
                get { return bookMetadata.CoverpageImage; }
            }

            /// <summary>
            /// Only changes the in-memory metadata; the image is stored only when a later
            /// SaveChanges writes the book or its metadata.
            /// </summary>
            public void SetCoverpageImage(byte[] content, string contentType, string fileName)
            {
                bookMetadata.SetCoverpageImage(content, contentType, fileName);
            }

            public void ClearCoverpageImage()
            {
                bookMetadata.ClearCoverpageImage();
            }

            public IMimeType MimeType
            {
                get { return bookMetadata.MimeType; }
            }

            #endregion

            /// <summary>
            /// Each subclass decides whether saving rewrites the book content, the external
            /// metadata, or both.
            /// </summary>
            public abstract void SaveChanges();

            /// <summary>
            /// Serializes the current metadata as indented UTF-8 XML with a declaration into
            /// memory, then stores it through the storage's transaction-wrapping UpdateMetadata
            /// using this adapter's DbManager.
            /// </summary>
            protected void UpdateMetadata()
            {
                using (var ms = new MemoryStream())
                {
                    var writerSettings = new XmlWriterSettings();
                    writerSettings.Encoding = System.Text.Encoding.UTF8;
                    writerSettings.Indent = true;
                    writerSettings.IndentChars = "  ";
                    writerSettings.OmitXmlDeclaration = false;
                    // OmitDuplicates removes duplicate namespace declarations that the metadata
                    // writer might otherwise emit on nested elements.
                    writerSettings.NamespaceHandling = NamespaceHandling.OmitDuplicates;
                    // Disposing the writer flushes its buffered output into ms, which must happen
                    // before the stream is rewound and read.
                    using (var writer = XmlWriter.Create(ms, writerSettings))
                    {
                        bookMetadataService.Write(bookMetadata, writer);
                    }
                    // Rewinds so the storage reads the XML from its first byte rather than from
                    // the end left by the writer.
                    ms.Seek(0, SeekOrigin.Begin);
                    storageService.UpdateMetadata(db, bookInfo, bookMetadata, ms);
                }
            }
        }

        #endregion

        #region Nested type: Fb2EditableAdapter

        /// <summary>
        /// Used only for FictionBook XML, where the metadata lives inside the book.
        /// </summary>
        private class Fb2EditableAdapter : AbstractEditableAdapter
        {
            private readonly IBookFormatProvider formatProvider;

            public Fb2EditableAdapter(DbManager db, BookInfo bookInfo, IFictionBook fictionBook, AbstractStorage storageService, IBookFormatProvider formatProvider, IBookMetadataService bookMetadataService)
                : base(db, bookInfo, fictionBook, storageService, bookMetadataService)
            {
                this.formatProvider = formatProvider;
            }

            /// <summary>
            /// When the provider reports it cannot write this book, SaveChanges returns and
            /// persists nothing.
            /// </summary>
            public override void SaveChanges()
            {
                // Update book content (and metadata as well)
                if (formatProvider.CanWriteBook(bookMetadata))
                {
                    using (var ms = new MemoryStream())
                    {
                        formatProvider.WriteBook(bookMetadata, ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        // Passes a null filename; only the content stream and metadata are
                        // supplied to the update.
                        storageService.UpdateBook(db, bookInfo, bookMetadata, null, ms);
                    }
                }
            }
        }

        #endregion

        #region Nested type: EditableAdapter

        /// <summary>
        /// Used for parsed formats other than FictionBook. The book and its external metadata are
        /// stored through two separate storage calls.
        /// </summary>
        private class EditableAdapter : AbstractEditableAdapter
        {
            private readonly IBookFormatProvider formatProvider;

            public EditableAdapter(DbManager db, BookInfo bookInfo, IFictionBook fictionBook, AbstractStorage storageService, IBookFormatProvider formatProvider, IBookMetadataService bookMetadataService) 
                : base(db, bookInfo, fictionBook, storageService, bookMetadataService)
            {
                this.formatProvider = formatProvider;
            }

            /// <summary>
            /// Without an ambient transaction, the book update and the metadata update each run in
            /// their own scope. Wrapping SaveChanges in a caller's TransactionScope makes them one
            /// unit.
            /// </summary>
            public override void SaveChanges()
            {
                // Update book content if possible
                if (formatProvider.CanWriteBook(bookMetadata))
                {
                    using (var ms = new MemoryStream())
                    {
                        formatProvider.WriteBook(bookMetadata, ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        // Content is written only when the provider can write the book, but the
                        // metadata update below runs in either case.
                        storageService.UpdateBook(db, bookInfo, bookMetadata, null, ms);
                    }
                }

                // Update external metadata
                UpdateMetadata();
            }
        }

        #endregion

        #region Nested type: ExternalMetadataAdapter

        /// <summary>
        /// Used whenever no format provider exists, so only the metadata record is ever written.
        /// </summary>
        private class ExternalMetadataAdapter : AbstractEditableAdapter
        {
            public ExternalMetadataAdapter(DbManager db, BookInfo bookInfo, IFictionBook fictionBook, AbstractStorage storageService, IBookMetadataService bookMetadataService) : base(db, bookInfo, fictionBook, storageService, bookMetadataService)
            {
            }

            public override void SaveChanges()
            {
                // Just update external metadata
                UpdateMetadata();
            }
        }
        #endregion
    }
}
