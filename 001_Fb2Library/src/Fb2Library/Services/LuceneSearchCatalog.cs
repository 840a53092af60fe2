using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using BLToolkit.Data;
using Fb2Library.Config;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Properties;
using Fb2Library.Providers;
using FirebirdSql.Data.FirebirdClient;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Util;
using Field = Lucene.Net.Documents.Field;

namespace Fb2Library.Services
{
    [Export(typeof(ISearchCatalogManager))]
    [Export(typeof(LuceneSearchCatalog))]
    [SuppressMessage("Microsoft.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Version data item is used frequently")]
    internal sealed partial class LuceneSearchCatalog : ISearchCatalogManager, IPartImportsSatisfiedNotification
    {
        private IConnectionProvider _connectionProvider;

        private IEventAggregator _eventAggregator;

        private ILibraryDataStore _dataStore;

        private IProgressMonitor _progressMonitor;

        private IDatabaseInfoProvider _databaseInfoProvider;

        private IConfigManager _configManager;

        /// <summary>
        /// Cancelled when the connection string changes after the catalog status has left Unknown.
        /// </summary>
        private readonly CancellationTokenSource _refreshStatusCancellationTokenSource;

        /// <summary>
        /// Changed only through the CatalogStatus setter; a crawl state while indexing runs, Done
        /// when the worker finishes.
        /// </summary>
        private CatalogStatus _catalogStatus;

        /// <summary>
        /// Filled as a side effect of SampleIndexStatus and set back to null when the connection
        /// string changes.
        /// </summary>
        private DateTime? _lastModified;

        /// <summary>
        /// Live document count minus the metadata document, filled by SampleIndexStatus; null until
        /// sampled or after a connection string change.
        /// </summary>
        private int? _numberOfItems;

        /// <summary>
        /// Unknown means not yet sampled; the getters below then sample it once under
        /// _indexSyncRoot. Volatile so the unlocked first check sees values written by the worker's
        /// completion handler and by other threads.
        /// </summary>
        private volatile IndexStatus _indexStatus;

        private readonly object _indexSyncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="LuceneSearchCatalog"/> class.
        /// </summary>
        public LuceneSearchCatalog()
        {
            _refreshStatusCancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Sets an <see cref="IEventAggregator"/> object for this <see cref="LuceneSearchCatalog"/>.
        /// </summary>
        [Import(typeof(IEventAggregator))]
        protected IEventAggregator EventAggregator
        {
            set { _eventAggregator = value; }
        }

        /// <summary>
        /// Sets an <see cref="ILibraryDataStore"/> object for this <see cref="LuceneSearchCatalog"/>.
        /// </summary>
        [Import(typeof(ILibraryDataStore))]
        protected ILibraryDataStore DataStore
        {
            set { _dataStore = value; }
        }

        /// <summary>
        /// Sets an <see cref="IConnectionProvider"/> object for this <see cref="LuceneSearchCatalog"/>.
        /// </summary>
        [Import(typeof(IConnectionProvider))]
        public IConnectionProvider ConnectionProvider
        {
            set { _connectionProvider = value; }
        }

        /// <summary>
        /// Sets an <see cref="IProgressMonitor"/> object for this <see cref="LuceneSearchCatalog"/>.
        /// </summary>
        [Import(typeof(IProgressMonitor))]
        protected IProgressMonitor ProgressMonitor
        {
            set { _progressMonitor = value; }
        }

        /// <summary>
        /// Sets an <see cref="IDatabaseInfoProvider"/> object for this <see cref="LuceneSearchCatalog" />.
        /// </summary>
        [Import(typeof(IDatabaseInfoProvider))]
        protected IDatabaseInfoProvider DatabaseInfoProvider
        {
            set { _databaseInfoProvider = value; }
        }

        /// <summary>
        /// Sets an <see cref="IConfigManager"/> object for this <see cref="LuceneSearchCatalog" />.
        /// </summary>
        [Import(typeof(IConfigManager))]
        protected IConfigManager ConfigManager
        {
            set { _configManager = value; }
        }

        /// <summary>
        /// Gets <c>true</c> when catalog exists and <c>false</c> otherwise.
        /// </summary>
        public bool Exists
        {
            // Asks the index directory on every call; no cached status is used.
            get { return DirectoryReader.IndexExists(_dataStore.FullTextCatalog); }
        }

        /// <summary>
        /// Gets or sets the status of catalog.
        /// </summary>
        public CatalogStatus CatalogStatus
        {
            get { return _catalogStatus; }

            private set
            {
                // Publishes only on a real change, so setting the same status twice raises one
                // event.
                if (_catalogStatus != value)
                {
                    _catalogStatus = value;

                    _eventAggregator.GetEvent<SearchCatalogStatusChangedEvent>().Publish(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets an indexing status.
        /// </summary>
        public IndexStatus IndexStatus
        {
            get
            {
                // Double-checked: the unlocked test skips the lock once a status is known, and the
                // second test under the lock keeps two threads from sampling at the same time.
                if (_indexStatus == IndexStatus.Unknown)
                {
                    lock (_indexSyncRoot)
                    {
                        if (_indexStatus == IndexStatus.Unknown)
                        {
                            _indexStatus = SampleIndexStatus();
                        }
                    }
                }

                return _indexStatus;
            }

            private set
            {
                // Unlike CatalogStatus, publishes on every set, even when the value is unchanged.
                _indexStatus = value;

                _eventAggregator.GetEvent<SearchIndexStatusChangedEvent>().Publish(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets date and time when index was last modified.
        /// </summary>
        public DateTime? LastModified
        {
            get
            {
                // This value is only filled by sampling, so the getter samples when the status is
                // Unknown; once the status is known it returns the cached value without opening
                // the index.
                if (_indexStatus == IndexStatus.Unknown)
                {
                    lock (_indexSyncRoot)
                    {
                        if (_indexStatus == IndexStatus.Unknown)
                        {
                            _indexStatus = SampleIndexStatus();
                        }
                    }
                }

                return _lastModified;
            }
        }

        /// <summary>
        /// Gets number of items in the index.
        /// </summary>
        public int? NumberOfItems
        {
            get
            {
                // Same sampling as LastModified, since the item count is also a side effect of
                // SampleIndexStatus.
                if (_indexStatus == IndexStatus.Unknown)
                {
                    lock (_indexSyncRoot)
                    {
                        if (_indexStatus == IndexStatus.Unknown)
                        {
                            _indexStatus = SampleIndexStatus();
                        }
                    }
                }

                return _numberOfItems;
            }
        }

        public void OnImportsSatisfied()
        {
            // MEF calls this after all imports are set, so the event aggregator is present for the
            // subscription.
            _eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(OnConnectionStringChanged);
        }

        /// <summary>
        /// Updates the index status values (slow).
        /// </summary>
        /// <remarks>MUST be called under lock.</remarks>
        [SuppressMessage("Microsoft.MaintainabilityRules", "SA1119:StatementMustNotUseUnnecessaryParenthesis", Justification = "This rule gets broken due to long expressions")]
        private IndexStatus SampleIndexStatus()
        {
            // No index gives IndexAbsent. An index with no metadata document, a version below 5,
            // or an unreadable highest id gives CorruptedError. A missing or unreadable time
            // stamp, or newer books in the database, gives RequireUpdate. Otherwise the result is
            // UpToDate.
            if (DirectoryReader.IndexExists(_dataStore.FullTextCatalog))
            {
                Document document = null;

                IndexReader indexReader = DirectoryReader.Open(_dataStore.FullTextCatalog);
                try
                {
                    _numberOfItems = indexReader.NumDocs;
                    // One live document is the metadata record, so it is not counted: 101 live
                    // documents give 100 items, while 0 stays 0.
                    _numberOfItems = (_numberOfItems.GetValueOrDefault() > 0) ? _numberOfItems - 1 : _numberOfItems;

                    // Finds the first live document with the term "0":"0", which only the metadata
                    // document carries; GetTermDocsEnum gives null when no document has the term,
                    // and the loop is then skipped.
                    DocsEnum termDocs = MultiFields.GetTermDocsEnum(indexReader, MultiFields.GetLiveDocs(indexReader), "0", new BytesRef("0"));
                    while (termDocs != null && termDocs.NextDoc() != DocIdSetIterator.NO_MORE_DOCS)
                    {
                        document = indexReader.Document(termDocs.DocID);
                        break;
                    }
                }
                finally
                {
                    // The reader is closed before the database is queried, so the index is not
                    // held open during that slower check.
                    indexReader.Dispose();
                }

                if (document != null)
                {
                    int version;
                    IIndexableField fieldVersion = document.GetField("201");
                    IIndexableField fieldLastModified = document.GetField("202");
                    IIndexableField fieldMaxId = document.GetField("204");

                    // The stored time stamp uses the sortable "s" pattern written by
                    // ToString(DateTime) and is read as local time. It is checked first, so a
                    // missing one gives RequireUpdate even when the version is also bad, and
                    // _lastModified then keeps its old value.
                    if (fieldLastModified == null || !DateTime.TryParseExact(fieldLastModified.GetStringValue(), "s", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var timeStamp))
                    {
                        return IndexStatus.RequireUpdate;
                    }

                    _lastModified = timeStamp;

                    if (fieldVersion == null || !int.TryParse(fieldVersion.GetStringValue(), out version) || version < 5)
                    {
                        return IndexStatus.CorruptedError;
                    }

                    if (fieldMaxId == null || !int.TryParse(fieldMaxId.GetStringValue(), out var indexMaxId))
                    {
                        return IndexStatus.CorruptedError;
                    }

                    // Example: with indexMaxId 500, any book with id 501 or higher makes the index
                    // outdated. In compatibility mode only ids are compared, so a book with a
                    // changed row but an id of 500 or lower leaves the status UpToDate.
                    using (DbManager dbManager = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString))
                    {
                        if (!_databaseInfoProvider.IsCompatibilityMode)
                        {
                            // Any book with an id above the indexed maximum, or inserted or
                            // updated at or after the index timestamp, makes the index outdated.
                            if (dbManager.GetTable<BookInfo>().Where(b => b.BookId > indexMaxId || b.DateInserted >= timeStamp || b.DateUpdated >= timeStamp).Select(b => b.BookId).Any())
                            {
                                return IndexStatus.RequireUpdate;
                            }
                        }
                        else
                        {
                            if (dbManager.GetTable<BookInfo>().Where(b => b.BookId > indexMaxId).Select(b => b.BookId).Any())
                            {
                                return IndexStatus.RequireUpdate;
                            }
                        }
                    }

                    return IndexStatus.UpToDate;
                }

                return IndexStatus.CorruptedError;
            }

            return IndexStatus.IndexAbsent;
        }

        private void OnConnectionStringChanged(EventArgs args)
        {
            // Cancels the refresh token only once some catalog status has been set; cancelling an
            // already cancelled source has no further effect.
            if (_catalogStatus != CatalogStatus.Unknown)
            {
                _refreshStatusCancellationTokenSource.Cancel();
            }

            // Goes through the setter so the change is published, and the next status read samples
            // afresh.
            IndexStatus = IndexStatus.Unknown;

            // Reset cached values
            _lastModified = null;
            _numberOfItems = null;
        }

        /// <summary>
        /// Analyzed fields are split into words by the StandardAnalyzer; not-analyzed ones are kept
        /// as one exact term. Only field "1", the id, is stored, so a hit gives back its id and no
        /// other book data. The id is not analyzed, so UpdateDocument can match it with an exact
        /// Term.
        /// </summary>
        private static Document ToDocument(Book book)
        {
            Document doc = new Document();

            // Identifier
            doc.Add(new Field("1", book.BookId.ToString(CultureInfo.InvariantCulture), Field.Store.YES, Field.Index.NOT_ANALYZED));

            // Title
            doc.Add(new Field("2", book.BookTitle ?? string.Empty, Field.Store.NO, Field.Index.ANALYZED));

            // ISBN
            if (!string.IsNullOrEmpty(book.Isbn))
            {
                // The Cyrillic 'Х' becomes Latin 'X', the em dash becomes '-', and the markers
                // "ISAN" and "ISSN" are removed, so for example "5-17-Х" is indexed as "5-17-X".
                string isbn = book.Isbn;
                isbn = isbn.Replace('Х', 'X');
                isbn = isbn.Replace('—', '-');
                isbn = isbn.Replace("ISAN", string.Empty);

                isbn = isbn.Replace("ISSN", string.Empty);

                // Each comma-separated number becomes its own exact term after trimming: "5-17-1,
                // 5-18-2" gives "5-17-1" and "5-18-2". Empty pieces, such as those from ",,", are
                // dropped.
                foreach (string part in isbn.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    doc.Add(new Field("ISSN", part.Trim(), Field.Store.NO, Field.Index.NOT_ANALYZED));
                }
            }

            // Book name/series
            if (!string.IsNullOrEmpty(book.BookName))
            {
                doc.Add(new Field("83", book.BookName, Field.Store.NO, Field.Index.ANALYZED));
            }

            // Annotation (aka description)
            if (!string.IsNullOrEmpty(book.Annotation))
            {
                doc.Add(new Field("100", book.Annotation, Field.Store.NO, Field.Index.ANALYZED));
            }

            // Authors
            foreach (Author author in book.Authors)
            {
                // One field instance per author, all under the same name "101"; a null display
                // name is indexed as empty text.
                doc.Add(new Field("101", author.DisplayName ?? string.Empty, Field.Store.NO, Field.Index.ANALYZED));
            }

            // Translators
            foreach (Author translator in book.Translators)
            {
                doc.Add(new Field("102", translator.DisplayName ?? string.Empty, Field.Store.NO, Field.Index.ANALYZED));
            }

            // Language
            if (!string.IsNullOrEmpty(book.Lang))
            {
                // Not analyzed, so the language can only be matched as an exact term.
                doc.Add(new Field("200", book.Lang, Field.Store.NO, Field.Index.NOT_ANALYZED));
            }

            // Publisher
            if (!string.IsNullOrEmpty(book.Publisher))
            {
                doc.Add(new Field("201", book.Publisher, Field.Store.NO, Field.Index.ANALYZED));
            }

            // Keywords
            if(!string.IsNullOrEmpty(book.Keywords))
            {
                // Split on commas like the ISBN, so each trimmed keyword is matched only as a
                // whole term.
                foreach(string value in book.Keywords.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    doc.Add(new Field("103", value.Trim(), Field.Store.NO, Field.Index.NOT_ANALYZED));
                }
            }

            // Original book path and file name
            if (!string.IsNullOrEmpty(book.Extension))
            {
                // Holds the file name and extension joined by GetData; analyzed so parts of the
                // name can be found.
                doc.Add(new Field("50", book.Extension, Field.Store.NO, Field.Index.ANALYZED));
            }

            return doc;
        }

        /// <summary>
        /// The "s" format is culture-invariant and has no fractional seconds; SampleIndexStatus
        /// parses it back with the same pattern.
        /// </summary>
        private static string ToString(DateTime value)
        {
            return value.ToString("s");
        }

        /// <summary>
        /// The field "0"="0" marks the metadata document so it can be found, deleted and kept out
        /// of search. Fields "202", "204" and "201" hold the time stamp, the highest indexed book
        /// id and format version 5, all stored for SampleIndexStatus.
        /// </summary>
        private static Document ToDocument(DateTime timeStamp, int maxId)
        {
            Document doc = new Document();
            doc.Add(new Field("0", "0", Field.Store.YES, Field.Index.NOT_ANALYZED));
            doc.Add(new Field("202", ToString(timeStamp), Field.Store.YES, Field.Index.NOT_ANALYZED));
            doc.Add(new Field("204", maxId.ToString(CultureInfo.InvariantCulture), Field.Store.YES, Field.Index.NOT_ANALYZED));
            doc.Add(new Field("201", 5.ToString(CultureInfo.InvariantCulture), Field.Store.YES, Field.Index.NOT_ANALYZED));
            return doc;
        }

        /// <summary>
        /// Rebuilds a search index from scratch.
        /// </summary>
        public void Reindex()
        {
            IndexWriter indexWriter = null;
            try
            {
                // Check if search index exists
                if (DirectoryReader.IndexExists(_dataStore.FullTextCatalog))
                {
                    // The index is opened for writing so that the metadata document can be deleted. A
                    // later status check then cannot treat the old index as current while it is
                    // being rebuilt.
                    indexWriter = new IndexWriter(_dataStore.FullTextCatalog, new IndexWriterConfig(LuceneVersion.LUCENE_48, CreateAnalyzer()));
                    indexWriter.DeleteDocuments(new Term("0", "0"));
                }
            }
            finally
            {
                if (indexWriter != null)
                {
                    indexWriter.Dispose();
                }
            }

            // Returns as soon as the worker starts. The full crawl opens the index in CREATE mode,
            // so old book documents are dropped as well.
            BuildIndex(DateTime.MinValue);
        }

        /// <summary>
        /// Streams book rows lazily: the command and reader stay open until the caller finishes or
        /// leaves its foreach, so fbConnection must be open and stay open for the whole
        /// enumeration.
        /// </summary>
        [SuppressMessage("Microsoft.MaintainabilityRules", "SA1119:StatementMustNotUseUnnecessaryParenthesis", Justification = "This rule gets broken due to long expressions")]
        private IEnumerable<Book> GetData(FbConnection fbConnection, DateTime previousTimeStamp, DateTime currentTimeStamp)
        {
            // With DateTime.MinValue the filter is "1 = 1" and every book row is read. Otherwise
            // two selects joined by UNION take books inserted, or updated, after previousTimeStamp
            // and up to and including currentTimeStamp, and UNION drops the rows the two share.
            // The deleted test compares with '0' in compatibility mode; otherwise it compares the
            // column with itself, which in SQL passes every non-null value. A book with several
            // series rows comes out once per row.
            using (FbCommand fbCommand = new FbCommand($"SELECT B.BOOKID, B.LIBRATE, B.TITLE, B.KEYWORDS, B.FILENAME || '.' || B.EXT AS EXTENSION, B.ANNOTATION, R.VALUE AS ISBN, X.SERNAME AS BOOKNAME, B.AUTORID, L.LANG, B.TRANSLATEID, B.PUBLISHER FROM BOOK B LEFT OUTER JOIN REFERENCES R ON (R.BOOKID = B.BOOKID AND R.REFID = 2) LEFT OUTER JOIN SERGES S ON (S.BOOKID = B.BOOKID) LEFT OUTER JOIN XSERIES X ON (S.SID = X.SID) LEFT OUTER JOIN LANGUAGES L ON (L.LID = B.LANGID) WHERE B.DELETED = {(_databaseInfoProvider.IsCompatibilityMode ? $"'0'" : "B.DELETED")} AND {(previousTimeStamp == DateTime.MinValue ? "1 = 1" : $"B.DATEINSERTED > @previousTimeStamp AND B.DATEINSERTED <= @currentTimeStamp UNION SELECT B.BOOKID, B.LIBRATE, B.TITLE, B.KEYWORDS, B.FILENAME || '.' || B.EXT AS EXTENSION, B.ANNOTATION, R.VALUE AS ISBN, X.SERNAME AS BOOKNAME, B.AUTORID, L.LANG, B.TRANSLATEID, B.PUBLISHER FROM BOOK B LEFT OUTER JOIN REFERENCES R ON (R.BOOKID = B.BOOKID AND R.REFID = 2) LEFT OUTER JOIN SERGES S ON (S.BOOKID = B.BOOKID) LEFT OUTER JOIN XSERIES X ON (S.SID = X.SID) LEFT OUTER JOIN LANGUAGES L ON (L.LID = B.LANGID) WHERE B.DELETED = {(_databaseInfoProvider.IsCompatibilityMode ? $"'0'" : "B.DELETED")} AND B.DATEUPDATED > @previousTimeStamp AND B.DATEUPDATED <= @currentTimeStamp")}", fbConnection))
            {
                // Parameters are added only for the incremental query, the only one that names
                // them.
                if (previousTimeStamp != DateTime.MinValue)
                {
                    fbCommand.Parameters.AddWithValue("@previousTimeStamp", previousTimeStamp);
                    fbCommand.Parameters.AddWithValue("@currentTimeStamp", currentTimeStamp);
                }

                using (FbDataReader fbDataReader = fbCommand.ExecuteReader())
                {
                    while (fbDataReader.Read())
                    {
                        // Nullable columns are read with as, so DBNull becomes null; BOOKID and
                        // TITLE are cast and must not be null.
                        yield return new Book
                        {
                            LibraryRate = fbDataReader["LIBRATE"] as int?,
                            BookId = (int)fbDataReader["BOOKID"],
                            AuthorId = fbDataReader["AUTORID"] as int?,
                            TranslatorId = fbDataReader["TRANSLATEID"] as int?,
                            BookTitle = (string)fbDataReader["TITLE"],
                            Lang = fbDataReader["LANG"] as string,
                            TimeStamp = currentTimeStamp,
                            Publisher = fbDataReader["PUBLISHER"] as string,
                            Keywords = fbDataReader["KEYWORDS"] as string,
                            Extension = fbDataReader["EXTENSION"] as string,
                            Annotation = fbDataReader["ANNOTATION"] as string,
                            Isbn = fbDataReader["ISBN"] as string,
                            BookName = fbDataReader["BOOKNAME"] as string
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Reads all authors followed by all author synonyms, each synonym under its AuthorId, and
        /// keeps only the first row read for each id. On cancellation it stops early and returns
        /// what it has so far.
        /// </summary>
        private static AuthorCollection LoadAuthors(DbManager dbManager, BackgroundWorker worker)
        {
            AuthorCollection authors = new AuthorCollection();

            foreach (Author author in dbManager.GetTable<Author>().Select(x => new Author { Id = x.Id, FirstName = x.FirstName, MiddleName = x.MiddleName, LastName = x.LastName, NickName = x.NickName }).Concat(dbManager.GetTable<AuthorSynonym>().Select(x => new Author { Id = x.AuthorId, FirstName = x.FirstName, MiddleName = x.MiddleName, LastName = x.LastName, NickName = x.NickName })).Select(x => new Author { Id = x.Id, FirstName = x.FirstName, MiddleName = x.MiddleName, LastName = x.LastName, NickName = x.NickName }))
            {
                if (worker.CancellationPending)
                {
                    break;
                }

                if (!authors.Contains(author.Id))
                {
                    authors.Add(author);
                }
            }

            return authors;
        }

        /// <summary>
        /// Same pattern for translators: one entry per AuthorId, first row read wins, and a partial
        /// result on cancellation.
        /// </summary>
        private static TranslatorCollection LoadTranslators(DbManager dbManager, BackgroundWorker worker)
        {
            TranslatorCollection translators = new TranslatorCollection();

            foreach (Author translator in dbManager.GetTable<Translator>().Select(x => new Author { Id = x.AuthorId, FirstName = x.FirstName, MiddleName = x.MiddleName, LastName = x.LastName, NickName = x.NickName }))
            {
                if (worker.CancellationPending)
                {
                    break;
                }

                if (!translators.Contains(translator.Id))
                {
                    translators.Add(translator);
                }
            }

            return translators;
        }

        /// <summary>
        /// Builds a search index.
        /// </summary>
        /// <param name="timeStamp">An existing search index time stamp.</param>
        [SuppressMessage("Microsoft.MaintainabilityRules", "SA1119:StatementMustNotUseUnnecessaryParenthesis", Justification = "This rule gets broken due to long expressions")]
        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Reviewed. Suppression is OK here.")]
        private void BuildIndex(DateTime timeStamp)
        {
            // The work runs off the calling thread through the BackgroundWorker; the progress task
            // spans 100 units and can be cancelled, which sets CancellationPending for the
            // indexing loop.
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (sender, e) => OnIndexerDoWork(worker, e, timeStamp);

            ITaskToken taskToken = _progressMonitor.BeginTask(Strings.LuceneSearchCatalog_IndexerTaskName, 100, true);

            taskToken.TaskCanceled += (sender, e) => worker.CancelAsync();

            // Each book reports 0 percent with its title, so only CurrentOperation changes; the
            // final report of 100 sets CompleteRatio to 1.0.
            worker.ProgressChanged += (sender, e) =>
                                      {
                                          if (e.UserState != null)
                                          {
                                              taskToken.CurrentOperation = (string)e.UserState;
                                          }

                                          taskToken.CompleteRatio = e.ProgressPercentage / 100.0;
                                      };

            // Runs after success, failure and cancellation alike. The field is reset directly,
            // without an event, so the next status read samples the rebuilt index; setting
            // CatalogStatus to Done then publishes its change.
            worker.RunWorkerCompleted += (sender, e) =>
                                         {
                                             taskToken.Dispose();
                                             _indexStatus = IndexStatus.Unknown;

                                             CatalogStatus = CatalogStatus.Done;
                                         };

            worker.RunWorkerAsync();
        }

        private static Analyzer CreateAnalyzer()
        {
            return new StandardAnalyzer(LuceneVersion.LUCENE_48);
        }

        /// <summary>
        /// Indexes the books changed since <paramref name="timeStamp"/> (all of them for
        /// DateTime.MinValue) and writes a new metadata document.
        /// </summary>
        private void OnIndexerDoWork(BackgroundWorker worker, DoWorkEventArgs e, DateTime timeStamp)
        {
            // Set on the worker thread, so the status event is published from that thread.
            CatalogStatus = timeStamp == DateTime.MinValue ? CatalogStatus.FullCrawl : CatalogStatus.IncrementalCrawl;
            // Taken before any rows are read. It is the upper bound of the incremental window and
            // the time stamp saved in the metadata, so changes made afterwards fall in the next
            // window.
            DateTime currentTimeStamp = DateTime.Now;
            AuthorCollection authors;
            TranslatorCollection translators;
            using (DbManager dbManager = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString))
            {
                authors = LoadAuthors(dbManager, worker);
                translators = LoadTranslators(dbManager, worker);
            }

            // A full crawl (DateTime.MinValue) creates a new index over the old one; an
            // incremental crawl appends to it.
            IndexWriterConfig config = new IndexWriterConfig(LuceneVersion.LUCENE_48, CreateAnalyzer()) { OpenMode = timeStamp == DateTime.MinValue ? OpenMode.CREATE : OpenMode.CREATE_OR_APPEND };
            IndexWriterHandle handle = new IndexWriterHandle(new IndexWriter(_dataStore.FullTextCatalog, config));
            try
            {
                int maxId = 0;
                using (FbConnection fbConnection = new FbConnection(_connectionProvider.ConnectionString))
                {
                    fbConnection.Open();
                    foreach (Book book in GetData(fbConnection, timeStamp, currentTimeStamp))
                    {
                        // Cancellation rolls back the changes made through this writer and skips
                        // writing the metadata document.
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            handle.Writer.Rollback();
                            return;
                        }

                        // Lookups by id; a book whose author or translator id is not in the loaded
                        // collections is indexed without one.
                        if (book.AuthorId.HasValue && authors.Contains(book.AuthorId.Value))
                        {
                            book.Authors.Add(authors[book.AuthorId.Value]);
                        }

                        if (book.TranslatorId.HasValue && translators.Contains(book.TranslatorId.Value))
                        {
                            book.Translators.Add(translators[book.TranslatorId.Value]);
                        }

                        // A book that is indexed already is replaced, so an update leaves one document.
                        handle.Writer.UpdateDocument(new Term("1", book.BookId.ToString(CultureInfo.InvariantCulture)), ToDocument(book));
                        handle.documentCount++;
                        // Tracks the highest id indexed in this run; with no rows it stays 0, and
                        // that 0 is what the metadata then records.
                        maxId = Math.Max(maxId, book.BookId);
                        worker.ReportProgress(0, book.BookTitle);
                    }
                }

                // The old metadata document is replaced and never duplicated. This happens only
                // after all books are written, so a run that throws before this point leaves the
                // old metadata document as it was.
                handle.Writer.DeleteDocuments(new Term("0", "0"));
                handle.Writer.AddDocument(ToDocument(currentTimeStamp, maxId));
                worker.ReportProgress(100);
            }
            finally
            {
                // Disposing the writer commits the added documents and the metadata and releases
                // the index lock.
                handle.Writer.Dispose();
            }
        }

        /// <summary>
        /// Runs the quick search: the words of <paramref name="searchText"/> against the analyzed
        /// book fields. Gives the ids of at most <paramref name="maxItems"/> books, best match first.
        /// </summary>
        public IList<int> Search(string searchText, int maxItems)
        {
            // Empty when no index exists.
            List<int> result = new List<int>();
            if (!DirectoryReader.IndexExists(_dataStore.FullTextCatalog))
            {
                return result;
            }

            using (IndexReader indexReader = DirectoryReader.Open(_dataStore.FullTextCatalog))
            {
                IndexSearcher searcher = new IndexSearcher(indexReader);
                // Searches only the analyzed fields; the ISBN, language and keyword terms are not
                // among them. Escape makes query syntax characters in the text literal, while the
                // words are still matched separately in any listed field.
                MultiFieldQueryParser parser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, new[] { "2", "83", "100", "101", "102", "201", "50" }, CreateAnalyzer());

                // The metadata document shares field "201" with the publisher, so it is kept out.
                BooleanQuery query = new BooleanQuery { { parser.Parse(QueryParserBase.Escape(searchText)), Occur.MUST }, { new TermQuery(new Term("0", "0")), Occur.MUST_NOT } };
                // At most maxItems hits, highest score first.
                foreach (ScoreDoc scoreDoc in searcher.Search(query, maxItems).ScoreDocs)
                {
                    // A new visitor for each hit, since it collects loaded fields in its own
                    // Document and stops once field "1" is in.
                    ContentFieldSelector selector = new ContentFieldSelector();
                    searcher.Doc(scoreDoc.Doc, selector);
                    // Every book document stores its id in field "1", which is parsed back to an
                    // int here.
                    result.Add(int.Parse(selector.Document.Get("1"), CultureInfo.InvariantCulture));
                }
            }

            return result;
        }
    }
}
