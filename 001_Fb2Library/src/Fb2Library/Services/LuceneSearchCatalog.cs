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
using Lucene.Net.Documents;
using Lucene.Net.Index;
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

        private readonly CancellationTokenSource _refreshStatusCancellationTokenSource;

        private CatalogStatus _catalogStatus;

        private DateTime? _lastModified;

        private int? _numberOfItems;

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
            get { return IndexReader.IndexExists(_dataStore.FullTextCatalog); }
        }

        /// <summary>
        /// Gets or sets the status of catalog.
        /// </summary>
        public CatalogStatus CatalogStatus
        {
            get { return _catalogStatus; }

            private set
            {
                // The event is published only when the value actually changes, so setting the same
                // status again is silent.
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
                // Double-checked locking. _indexStatus is volatile, so the unlocked read is cheap,
                // and the locked re-check stops two threads from both running the slow sample.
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
                // Reading this value has to trigger sampling first, because SampleIndexStatus is
                // what fills _lastModified.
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
                // Reading this value has to trigger sampling first, because SampleIndexStatus is
                // what fills _numberOfItems.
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
            _eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(OnConnectionStringChanged);
        }

        /// <summary>
        /// Updates the index status values (slow).
        /// </summary>
        /// <remarks>MUST be called under lock.</remarks>
        [SuppressMessage("Microsoft.MaintainabilityRules", "SA1119:StatementMustNotUseUnnecessaryParenthesis", Justification = "This rule gets broken due to long expressions")]
        private IndexStatus SampleIndexStatus()
        {
            // Status is derived in a fixed order: a missing index gives IndexAbsent, a missing or
            // unparsable timestamp gives RequireUpdate, a bad version or max id gives
            // CorruptedError, and newer database rows give RequireUpdate. Callers must hold
            // _indexSyncRoot because this writes _numberOfItems and _lastModified.
            if (IndexReader.IndexExists(_dataStore.FullTextCatalog))
            {
                Document document = null;

                IndexReader indexReader = IndexReader.Open(_dataStore.FullTextCatalog, true);
                try
                {
                    _numberOfItems = indexReader.NumDocs();
                    // The index holds one metadata document as well as the books, so it is not
                    // counted. For example, 1001 documents report 1000 items, and an empty index
                    // stays at 0.
                    _numberOfItems = (_numberOfItems.GetValueOrDefault() > 0) ? _numberOfItems - 1 : _numberOfItems;

                    // The metadata document is the one whose field "0" holds "0". Only the first
                    // match is read, and an index without one is reported as corrupted below.
                    TermDocs termDocs = indexReader.TermDocs(new Term("0", "0"));
                    try
                    {
                        while (termDocs.Next())
                        {
                            document = indexReader.Document(termDocs.Doc());
                            break;
                        }
                    }
                    finally
                    {
                        termDocs.Close();
                    }
                }
                finally
                {
                    indexReader.Close();
                }

                if (document != null)
                {
                    int version;
                    Field fieldVersion = document.GetField("201");
                    Field fieldLastModified = document.GetField("202");
                    Field fieldMaxId = document.GetField("204");

                    // The timestamp is written with the sortable "s" pattern, so it must be parsed
                    // with the same pattern under the invariant culture. It is checked before the
                    // version, so a missing timestamp asks for an update rather than reporting
                    // corruption.
                    if (fieldLastModified == null || !DateTime.TryParseExact(fieldLastModified.StringValue(), "s", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var timeStamp))
                    {
                        return IndexStatus.RequireUpdate;
                    }

                    _lastModified = timeStamp;

                    // Versions below 5 are treated as corrupted. The metadata writer always stores
                    // 5 in field "201".
                    if (fieldVersion == null || !int.TryParse(fieldVersion.StringValue(), out version) || version < 5)
                    {
                        return IndexStatus.CorruptedError;
                    }

                    if (fieldMaxId == null || !int.TryParse(fieldMaxId.StringValue(), out var indexMaxId))
                    {
                        return IndexStatus.CorruptedError;
                    }

                    using (DbManager dbManager = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString))
                    {
                        if (!_databaseInfoProvider.IsCompatibilityMode)
                        {
                            // Any book with an id above the indexed maximum, or whose insert and
                            // update dates are each either missing or not older than the index
                            // timestamp, makes the index outdated.
                            if (dbManager.GetTable<BookInfo>().Where(b => b.BookId > indexMaxId || ((b.DateInserted == default(DateTime?) || b.DateInserted >= timeStamp) && (b.DateUpdated == default(DateTime?) || b.DateUpdated >= timeStamp))).Select(b => b.BookId).Any())
                            {
                                return IndexStatus.RequireUpdate;
                            }
                        }
                        else
                        {
                            // In compatibility mode the date columns are not consulted, so only
                            // ids newer than the indexed maximum count as changes.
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
            // A pending status refresh is cancelled only once the catalog status has left Unknown.
            if (_catalogStatus != CatalogStatus.Unknown)
            {
                _refreshStatusCancellationTokenSource.Cancel();
            }

            // The setter publishes the change. Setting Unknown makes the next read of IndexStatus,
            // LastModified or NumberOfItems sample the index again against the new database.
            IndexStatus = IndexStatus.Unknown;

            // Reset cached values
            _lastModified = null;
            _numberOfItems = null;
        }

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
                string isbn = book.Isbn;
                // Cyrillic letters and em dashes are normalised to their ASCII forms, and
                // ISAN/ISSN prefixes are stripped. A comma-separated value then yields one
                // untokenised term per entry, and empty entries are dropped.
                isbn = isbn.Replace('Х', 'X');
                isbn = isbn.Replace('—', '-');
                isbn = isbn.Replace("ISAN", string.Empty);

                isbn = isbn.Replace("ISSN", string.Empty);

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
                doc.Add(new Field("200", book.Lang, Field.Store.NO, Field.Index.NOT_ANALYZED));
            }

            // Publisher
            if (!string.IsNullOrEmpty(book.Publisher))
            {
                // Book documents also use field "201" for the publisher. Stored values are read
                // only from the metadata document, which the "0" term selects.
                doc.Add(new Field("201", book.Publisher, Field.Store.NO, Field.Index.ANALYZED));
            }

            // Keywords
            if(!string.IsNullOrEmpty(book.Keywords))
            {
                // Each comma-separated keyword becomes its own exact, untokenised term. Blank
                // entries are skipped.
                foreach(string value in book.Keywords.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    doc.Add(new Field("103", value.Trim(), Field.Store.NO, Field.Index.NOT_ANALYZED));
                }
            }

            // Original book path and file name
            if (!string.IsNullOrEmpty(book.Extension))
            {
                doc.Add(new Field("50", book.Extension, Field.Store.NO, Field.Index.ANALYZED));
            }

            return doc;
        }

        private static string ToString(DateTime value)
        {
            // The "s" pattern gives a sortable, culture-independent text, for example
            // 2020-01-31T14:05:00. SampleIndexStatus parses exactly this format.
            return value.ToString("s");
        }

        private static Document ToDocument(DateTime timeStamp, int maxId)
        {
            Document doc = new Document();
            // The metadata document marks itself with "0"="0" and stores the timestamp, the
            // highest indexed book id and format version 5. SampleIndexStatus reads these three
            // fields back.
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
            IndexReader indexReader = null;
            try
            {
                // Check if search index exists
                if (IndexReader.IndexExists(_dataStore.FullTextCatalog))
                {
                    // The index is opened writable so that the metadata document can be deleted. A
                    // later status check then cannot treat the old index as current while it is
                    // being rebuilt.
                    indexReader = IndexReader.Open(_dataStore.FullTextCatalog, false);
                    Term term = new Term("0");
                    indexReader.DeleteDocuments(term.CreateTerm("0"));
                }
            }
            finally
            {
                if (indexReader != null)
                {
                    indexReader.Close();
                }
            }

            // DateTime.MinValue makes GetData use the full-load query, with no timestamp
            // parameters.
            BuildIndex(DateTime.MinValue);
        }

        [SuppressMessage("Microsoft.MaintainabilityRules", "SA1119:StatementMustNotUseUnnecessaryParenthesis", Justification = "This rule gets broken due to long expressions")]
        private IEnumerable<Book> GetData(FbConnection fbConnection, DateTime previousTimeStamp, DateTime currentTimeStamp)
        {
            using (FbCommand fbCommand = new FbCommand($"SELECT B.BOOKID, B.TITLE, B.KEYWORDS, B.FILENAME || '.' || B.EXT AS EXTENSION, B.ANNOTATION, R.VALUE AS ISBN, X.SERNAME AS BOOKNAME, B.AUTORID, L.LANG, B.TRANSLATEID, B.PUBLISHER FROM BOOK B LEFT OUTER JOIN REFERENCES R ON (R.BOOKID = B.BOOKID AND R.REFID = 2) LEFT OUTER JOIN SERGES S ON (S.BOOKID = B.BOOKID) LEFT OUTER JOIN XSERIES X ON (S.SID = X.SID) LEFT OUTER JOIN LANGUAGES L ON (L.LID = B.LANGID) WHERE B.DELETED = {(_databaseInfoProvider.IsCompatibilityMode ? $"'1'" : "B.DELETED")} AND {(previousTimeStamp == DateTime.MinValue ? "B.DATEUPDATED IS NULL" : $"B.DATEINSERTED > @previousTimeStamp AND B.DATEINSERTED <= @currentTimeStamp UNION SELECT B.BOOKID, B.TITLE, B.KEYWORDS, B.FILENAME || '.' || B.EXT AS EXTENSION, B.ANNOTATION, R.VALUE AS ISBN, X.SERNAME AS BOOKNAME, B.AUTORID, L.LANG, B.TRANSLATEID, B.PUBLISHER FROM BOOK B LEFT OUTER JOIN REFERENCES R ON (R.BOOKID = B.BOOKID AND R.REFID = 2) LEFT OUTER JOIN SERGES S ON (S.BOOKID = B.BOOKID) LEFT OUTER JOIN XSERIES X ON (S.SID = X.SID) LEFT OUTER JOIN LANGUAGES L ON (L.LID = B.LANGID) WHERE B.DELETED = {(_databaseInfoProvider.IsCompatibilityMode ? $"'1'" : "B.DELETED")} AND B.DATEUPDATED > @previousTimeStamp AND B.DATEUPDATED <= @currentTimeStamp")}", fbConnection))
            {
                // Parameters are bound only for incremental loads. The full-load query text has no
                // placeholders.
                if (previousTimeStamp != DateTime.MinValue)
                {
                    fbCommand.Parameters.AddWithValue("@previousTimeStamp", previousTimeStamp);
                    fbCommand.Parameters.AddWithValue("@currentTimeStamp", currentTimeStamp);
                }

                using (FbDataReader fbDataReader = fbCommand.ExecuteReader())
                {
                    // Rows are streamed lazily, so the reader and the command stay open until the
                    // caller finishes or disposes the enumeration.
                    while (fbDataReader.Read())
                    {
                        yield return new Book
                        {
                            LibraryRate = (int?)fbDataReader["LIBRATE"],
                            BookId = (int)fbDataReader["BOOKID"],
                            AuthorId = (int?)fbDataReader["AUTORID"],
                            TranslatorId = (int?)fbDataReader["TRANSLATEID"],
                            BookTitle = (string)fbDataReader["TITLE"],
                            Lang = (string)fbDataReader["LANG"],
                            TimeStamp = currentTimeStamp,
                            Publisher = (string)fbDataReader["PUBLISHER"],
                            Keywords = (string)fbDataReader["KEYWORDS"],
                            Extension = (string)fbDataReader["EXTENSION"],
                            Annotation = (string)fbDataReader["ANNOTATION"],
                            Isbn = fbDataReader["ISBN"] as string,
                            BookName = fbDataReader["BOOKNAME"] as string
                        };
                    }
                }
            }
        }

        private static AuthorCollection LoadAuthors(DbManager dbManager, BackgroundWorker worker)
        {
            AuthorCollection authors = new AuthorCollection();

            // Author synonyms are mapped to the main author id and come after the main rows.
            // Because of the Contains check, the first row seen for each id wins and later
            // duplicates are ignored.
            foreach (Author author in dbManager.GetTable<Author>().Select(x => new Author { Id = x.Id, FirstName = x.FirstName, MiddleName = x.MiddleName, LastName = x.LastName, NickName = x.NickName }).Concat(dbManager.GetTable<AuthorSynonym>().Select(x => new Author { Id = x.AuthorId, FirstName = x.FirstName, MiddleName = x.MiddleName, LastName = x.LastName, NickName = x.NickName })).Select(x => new Author { Id = x.Id, FirstName = x.FirstName, MiddleName = x.MiddleName, LastName = x.LastName, NickName = x.NickName }))
            {
                // On cancellation the partial list is returned rather than an exception being
                // thrown.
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

        private static TranslatorCollection LoadTranslators(DbManager dbManager, BackgroundWorker worker)
        {
            TranslatorCollection translators = new TranslatorCollection();

            foreach (Author translator in dbManager.GetTable<Translator>().Select(x => new Author { Id = x.AuthorId, FirstName = x.FirstName, MiddleName = x.MiddleName, LastName = x.LastName, NickName = x.NickName }))
            {
                if (worker.CancellationPending)
                {
                    break;
                }

                // Duplicate translator ids keep their first entry.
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
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (sender, e) => OnIndexerDoWork(worker, e, timeStamp);

            // The progress task has 100 steps, matching the 0 to 100 percentage the worker
            // reports.
            ITaskToken taskToken = _progressMonitor.BeginTask(Strings.LuceneSearchCatalog_IndexerTaskName, 100, true);

            // Cancelling the task only requests cancellation. The worker has to poll
            // CancellationPending itself.
            taskToken.TaskCanceled += (sender, e) => worker.CancelAsync();

            worker.ProgressChanged += (sender, e) =>
                                      {
                                          if (e.UserState != null)
                                          {
                                              taskToken.CurrentOperation = (string)e.UserState;
                                          }

                                          // The percentage is turned into a ratio, so 50 becomes
                                          // 0.5.
                                          taskToken.CompleteRatio = e.ProgressPercentage / 100.0;
                                      };

            worker.RunWorkerCompleted += (sender, e) =>
                                         {
                                             taskToken.Dispose();
                                             // The backing field is reset directly, without an
                                             // event, so the next read samples the rebuilt index.
                                             // The CatalogStatus change still publishes its own
                                             // event.
                                             _indexStatus = IndexStatus.Unknown;

                                             CatalogStatus = CatalogStatus.Done;
                                         };

            worker.RunWorkerAsync();
        }
    }
}
