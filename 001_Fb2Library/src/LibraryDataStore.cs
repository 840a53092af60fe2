/*
 * Keeps per-database, per-user reading state as XML files under the local application data folder,
 * along with per-database annotation files and a Lucene full-text directory there. Every path is
 * built the same way: a string-table format is filled with the database id and a user name or book
 * id, sanitized, stripped of leading separators and combined with the local application data
 * folder. Reader positions are loaded once in a background task and cached in a concurrent
 * dictionary that the GetReaderInfoAsync overloads read from. The cached load and the catalog are
 * created lazily under double-checked locks and dropped when a connection-string-changed event
 * arrives, so the next access rebuilds them for the new database.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Annotations.Storage;
using System.Xml;
using System.Xml.Serialization;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Storage;

[Export(typeof (ILibraryDataStore))]
internal sealed partial class LibraryDataStore : ILibraryDataStore, IPartImportsSatisfiedNotification
{
    private IDatabaseInfoProvider databaseInfoProvider;
    private IEventAggregator eventAggregator;
    private IUserInfoProvider userInfoProvider;
    private readonly Object fullTextCatalogLock = new Object();
    private readonly Object loadingTaskLock = new Object();
    /// <summary>
    /// Both lazy fields are volatile so that the unlocked first null check in their getters sees a
    /// value another thread wrote under the lock. OnConnectionStringChanged sets both back to null.
    /// </summary>
    private volatile Lucene.Net.Store.Directory fullTextCatalog;
    private volatile Task<ConcurrentDictionary<Int32, ReaderInfo>> loadingTask;

    #region Imports

    [Import(typeof(IDatabaseInfoProvider))]
    protected IDatabaseInfoProvider DatabaseInfoProvider
    {
        set { databaseInfoProvider = value; }
    }

    [Import(typeof(IEventAggregator))]
    public IEventAggregator EventAggregator
    {
        set { eventAggregator = value; }
    }

    [Import(typeof(IUserInfoProvider))]
    public IUserInfoProvider UserInfoProvider
    {
        set { userInfoProvider = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// MEF calls this only after every import is set, so eventAggregator is already assigned when
    /// the subscription is made.
    /// </summary>
    public void OnImportsSatisfied()
    {
        eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(OnConnectionStringChanged);
    }

    /// <summary>
    /// Reads every top-level file that matches the string-table pattern in the current user's
    /// folder for this database, deserializes each as XmlDataItem and keys the result by BookId.
    /// The file's last write time becomes the ReaderInfo's last access time. A missing folder gives
    /// an empty result, and if two files carry the same BookId the one enumerated later wins.
    /// </summary>
    private IEnumerable<KeyValuePair<Int32, ReaderInfo>> LoadReaderInfos()
    {
        var path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var databaseDirectory = String.Format(StringTable.Get(2004295280), databaseInfoProvider.DatabaseId, userInfoProvider.CurrentUserName);
        databaseDirectory = TextSanitizer.SanitizeText(databaseDirectory, true);
        for (var directorySeparator = Path.DirectorySeparatorChar.ToString(); databaseDirectory.StartsWith(directorySeparator); databaseDirectory = databaseDirectory.Substring(1)) { }
        databaseDirectory = TextSanitizer.CollapseRepeats(databaseDirectory, Path.DirectorySeparatorChar);
        databaseDirectory = Path.Combine(path, databaseDirectory);
        var serializer = new XmlSerializer(typeof (XmlDataItem));
        var result = new Dictionary<Int32, ReaderInfo>();
        if (!Directory.Exists(databaseDirectory))
        {
            return result;
        }

        foreach (var fileName in Directory.EnumerateFiles(databaseDirectory, StringTable.Get(2004295335), SearchOption.TopDirectoryOnly))
        {
            var fi = new FileInfo(fileName);
            if (fi.Exists)
            {
                try
                {
                    using (var reader = XmlReader.Create(fileName))
                    {
                        // As in GetReaderData, a malformed file is skipped and the other files still
                        // load.
                        var item = (XmlDataItem)serializer.Deserialize(reader);
                        result[item.BookId] = new ReaderInfo(fi.LastWriteTimeUtc, item.Position, item.Length);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Resolves with the cached ReaderInfo for the book, or with null when no saved state exists
    /// for it.
    /// </summary>
    public Task<IBookReaderInfo> GetReaderInfoAsync(BookInfo book)
    {
        if (book == null) throw new ArgumentNullException(StringTable.Get(2004197310));

        var taskCompletionSource = new TaskCompletionSource<IBookReaderInfo>();

        // ReSharper disable ImplicitlyCapturedClosure
        Action<Task<ConcurrentDictionary<Int32, ReaderInfo>>> onSuccess = task =>
        // ReSharper restore ImplicitlyCapturedClosure
            {
                // The inner exceptions are unwrapped so that the returned task carries the same
                // exceptions as the load.
                if (task.IsFaulted)
                {
                    taskCompletionSource.SetException(task.Exception.InnerExceptions);
                    return;
                }

                if (task.IsCanceled)
                {
                    taskCompletionSource.SetCanceled();
                    return;
                }

                ReaderInfo readerInfo;
                if (task.Result.TryGetValue(book.BookId, out readerInfo))
                {
                    taskCompletionSource.SetResult(readerInfo);
                }
                else
                {
                    taskCompletionSource.SetResult(null);
                }
            };

        // When the load has already finished, the callback runs synchronously on the caller's
        // thread and the task is returned already complete.
        var ct = LoadingTask;
        if (ct.IsCompleted)
        {
            onSuccess(ct);
        }
        else
        {
            // The continuation runs even if the load faults; the fault is then passed on to the
            // returned task.
            ct.ContinueWith(onSuccess);
        }

        return taskCompletionSource.Task;
    }

    public Task<IBookReaderInfo> GetReaderInfoAsync(Int32 bookId, TaskScheduler scheduler)
    {
        // The continuation runs on the given scheduler, for example a UI scheduler, and yields
        // null for a book with no entry.
        return LoadingTask.ContinueWith(task =>
            {
                ReaderInfo readerInfo;
                return task.Result.TryGetValue(bookId, out readerInfo) ? (IBookReaderInfo)readerInfo : null;
            }, scheduler);
    }

    public Task<IBookReaderInfo> GetReaderInfoAsync(Int32 bookId)
    {
        return GetReaderInfoAsync(bookId, TaskScheduler.Default);
    }

    public Task<IDictionary<Int32, IBookReaderInfo>> GetReaderInfosAsync()
    {
        // Copies the entries into a new Dictionary, so the caller gets a snapshot of the keys. The
        // values are still the same ReaderInfo objects held in the cache.
        return LoadingTask.ContinueWith(task => (IDictionary<Int32, IBookReaderInfo>)task.Result.ToDictionary(x => x.Key, x => (IBookReaderInfo)x.Value));
    }

    /// <summary>
    /// Reads the opaque data blob saved for one book and the given user, who need not be the
    /// current user. Returns null when the file does not exist or cannot be read or deserialized.
    /// </summary>
    public Byte[] GetReaderData(BookInfo book, String userName)
    {
        if (book == null) throw new ArgumentNullException(StringTable.Get(2004197310));

        var path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var fileName = String.Format(StringTable.Get(2004295348), databaseInfoProvider.DatabaseId, userName, book.BookId);
        fileName = TextSanitizer.SanitizeText(fileName, true);
        for (var directorySeparator = Path.DirectorySeparatorChar.ToString(); fileName.StartsWith(directorySeparator); fileName = fileName.Substring(1)) { }
        fileName = TextSanitizer.CollapseRepeats(fileName, Path.DirectorySeparatorChar);
        fileName = Path.Combine(path, fileName);
        var serializer = new XmlSerializer(typeof (XmlDataItem));
        try
        {
            if (File.Exists(fileName))
            {
                using (var reader = XmlReader.Create(fileName))
                {
                    var item = (XmlDataItem)serializer.Deserialize(reader);
                    return item.Data;
                }
            }
        }
        catch (Exception)
        {
        }

        return null;
    }

    /// <summary>
    /// Writes the data blob, with optional position and length, to the same per-book file that
    /// GetReaderData reads, replacing any earlier content. The cached reader infos are not updated.
    /// Directory creation sits outside the try block, so its failures reach the caller, while
    /// serialization failures do not.
    /// </summary>
    public void PutReaderData(BookInfo book, String userName, Byte[] data, Int32? position, Int32? length)
    {
        if (book == null) throw new ArgumentNullException(StringTable.Get(2004197310));
        if (data == null) throw new ArgumentNullException(StringTable.Get(2004288566));

        var path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var fileName = String.Format(StringTable.Get(2004295348), databaseInfoProvider.DatabaseId, userName, book.BookId);
        fileName = TextSanitizer.SanitizeText(fileName, true);
        for (var directorySeparator = Path.DirectorySeparatorChar.ToString(); fileName.StartsWith(directorySeparator); fileName = fileName.Substring(1)) { }
        fileName = TextSanitizer.CollapseRepeats(fileName, Path.DirectorySeparatorChar);
        fileName = Path.Combine(path, fileName);
        if (!Directory.Exists(Path.GetDirectoryName(fileName)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
        }

        var item = new XmlDataItem
            {
                BookId = book.BookId,
                UserName = userName,
                Data = data,
                Position = position,
                Length = length
            };

        var serializer = new XmlSerializer(typeof(XmlDataItem));
        try
        {
            // StreamWriter creates or truncates the file, so the old XML is fully replaced rather
            // than partly overwritten.
            using (var writer = new StreamWriter(fileName))
            {
                serializer.Serialize(writer, item);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Opens or creates the annotation file for the book. Its path depends on the database and the
    /// book but not on the user.
    /// </summary>
    public AnnotationStore GetAnnotationStore(BookInfo book)
    {
        if (book == null) throw new ArgumentNullException(StringTable.Get(2004197310));

        var path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var fileName = String.Format(StringTable.Get(2004295404), databaseInfoProvider.DatabaseId, book.BookId);
        fileName = TextSanitizer.SanitizeText(fileName, true);
        for (var directorySeparator = Path.DirectorySeparatorChar.ToString(); fileName.StartsWith(directorySeparator); fileName = fileName.Substring(1)) { }
        fileName = TextSanitizer.CollapseRepeats(fileName, Path.DirectorySeparatorChar);
        fileName = Path.Combine(path, fileName);
        if (!Directory.Exists(Path.GetDirectoryName(fileName)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
        }

        // FileShare.Read lets others read the file while this stream holds it, but a second writer
        // on the same file fails until this stream is closed. The stream is handed over to the
        // returned store.
        var stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);

        // AutoFlush makes the store write each annotation change to the file as it happens.
        return new XmlStreamAnnotationStore(stream)
            {
                AutoFlush = true
            };
    }

    #endregion

    #region Properties

    /// <summary>
    /// On first access, and again after a connection-string change, opens a Lucene file-system
    /// directory in a per-database folder, creating the folder first if it is missing.
    /// </summary>
    public Lucene.Net.Store.Directory FullTextCatalog
    {
        get
        {
            // The outer check skips the lock once the catalog exists. The inner check stops two
            // threads that both saw null from opening the directory twice.
            if (fullTextCatalog == null)
            {
                lock (fullTextCatalogLock)
                {
                    if (fullTextCatalog == null)
                    {
                        var path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        var databaseDirectory = String.Format(StringTable.Get(2004294950), databaseInfoProvider.DatabaseId);
                        databaseDirectory = TextSanitizer.SanitizeText(databaseDirectory, true);
                        for (var directorySeparator = Path.DirectorySeparatorChar.ToString(); databaseDirectory.StartsWith(directorySeparator); databaseDirectory = databaseDirectory.Substring(1)) { }
                        databaseDirectory = TextSanitizer.CollapseRepeats(databaseDirectory, Path.DirectorySeparatorChar);
                        databaseDirectory = Path.Combine(path, databaseDirectory);
                        if (!Directory.Exists(databaseDirectory))
                        {
                            Directory.CreateDirectory(databaseDirectory);
                        }

                        fullTextCatalog = Lucene.Net.Store.FSDirectory.Open(new DirectoryInfo(databaseDirectory));
                    }
                }
            }

            return fullTextCatalog;
        }
    }

    /// <summary>
    /// Starts the reader-info load only once per database. It is reset only when the connection
    /// string changes, so later file changes are not seen by GetReaderInfoAsync.
    /// </summary>
    private Task<ConcurrentDictionary<Int32, ReaderInfo>> LoadingTask
    {
        get
        {
            if (loadingTask == null)
            {
                lock (loadingTaskLock)
                {
                    if (loadingTask == null)
                    {
                        // The load runs on a thread-pool thread, and every caller until the next
                        // reset shares this one task.
                        loadingTask = Task<ConcurrentDictionary<Int32, ReaderInfo>>.Factory.StartNew(CreateReaderInfos);
                    }
                }
            }

            return loadingTask;
        }
    }

    #endregion

    /// <summary>
    /// Wraps the loaded pairs in the ConcurrentDictionary that every GetReaderInfoAsync overload
    /// reads.
    /// </summary>
    private ConcurrentDictionary<Int32, ReaderInfo> CreateReaderInfos()
    {
        var points = LoadReaderInfos();

        return new ConcurrentDictionary<Int32, ReaderInfo>(points);
    }

    #region Event handlers

    /// <summary>
    /// Clears both cached values under their own locks, so the next access to FullTextCatalog or
    /// LoadingTask builds them from the new DatabaseId. Tasks already handed out keep the old data.
    /// </summary>
    private void OnConnectionStringChanged(EventArgs e)
    {
        lock (fullTextCatalogLock)
        {
            fullTextCatalog = null;
        }

        lock (loadingTaskLock)
        {
            loadingTask = null;
        }
    }

    #endregion

    #region Nested classes

    private sealed partial class ReaderInfo : IBookReaderInfo, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// These hold the values read from one reader-data file. The setters below raise
        /// PropertyChanged only when a value actually changes.
        /// </summary>
        private DateTime lastAccessTime;
        private Int32? position;
        private Int32? length;

        public ReaderInfo(DateTime lastAccessTime, Int32? position, Int32? length)
        {
            this.lastAccessTime = lastAccessTime;
            this.position = position;
            this.length = length;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String propertyName)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate, even if a subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns or sets the LastAccessTime property value.
        /// </summary>
        public DateTime LastAccessTime
        {
            get { return lastAccessTime; }

            set
            {
                if (lastAccessTime != value)
                {
                    lastAccessTime = value;
                    OnPropertyChanged(StringTable.Get(2004295186));
                }
            }
        }

        /// <summary>
        /// Returns or sets the Position property value.
        /// </summary>
        public Int32? Position
        {
            get { return position; }

            set
            {
                // This is a lifted nullable comparison: null against null counts as equal, and
                // null against 5 as different, so setting null twice raises the event once.
                if (position != value)
                {
                    position = value;
                    OnPropertyChanged(StringTable.Get(2004133798));
                }
            }
        }

        /// <summary>
        /// Returns or sets the Length property value.
        /// </summary>
        public Int32? Length
        {
            get { return length; }

            set
            {
                if (length != value)
                {
                    length = value;
                    OnPropertyChanged(StringTable.Get(2004295279));
                }
            }
        }
    }

    #endregion
}
