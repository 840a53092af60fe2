/*
 * Exports, through MEF, a book-list command that hands the selected books to an export service
 * named by a user menu entry. Whether the command can run is decided from the selection, the
 * network status and the entry's application or verb settings. Running it first downloads books
 * missing from storage, then builds an ExportJob and feeds books through a dataflow buffer into an
 * action block. A second path, triggered when the main window is activated, drains pending
 * temp-file results and processes each one on the UI thread inside a nested dispatcher frame.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using EQATEC.Analytics.Monitor;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Models;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;

[Export(typeof(ArchiveScanCommand))]
internal sealed partial class ArchiveScanCommand : LibraryCommand, IPartImportsSatisfiedNotification
{
    /// <summary>
    /// Menu entry used when the command parameter is not a BookSelectionArgs; stays null when the
    /// parameterless constructor is used directly.
    /// </summary>
    private readonly ExportActionElement defaultEntry;
    private Fb2Library.Providers.IServiceProvider provider;
    private IConnectionProvider connectionProvider;
    private IDownloadManager downloadManager;
    private INameCreationService nameCreationService;
    private IFoldersManager foldersManager;
    private CompositionContainer container;
    private IAnalyticsMonitor analyticsMonitor;
    private ITempFileManager tempFileManager;
    private IBookInfoService bookInfoService;
    private IFileSystemManager fileSystemManager;
    private IConfigManager configManager;
    private IProgressMonitor progressMonitor;
    private IMimeDatabase mimeDatabase;
    private RestartService restartService;
    private INetworkStatusProvider networkStatusProvider;
    private Window mainWindow;
    private WindowInteropHelper windowHelper;
    /// <summary>
    /// Pending temp-file results keyed by DownloadItem; because DownloadItem equality compares only
    /// the temp file, one temp file can hold at most one pending result.
    /// </summary>
    private readonly ConcurrentDictionary<DownloadItem, ScanResult> pendingItems;
    /// <summary>
    /// Guards the drain loop in OnMainWindowActivated.
    /// </summary>
    private readonly object syncRoot = new object();

    /// <summary>
    /// Chains to the parameterless constructor so pendingItems is created before the entry is
    /// stored.
    /// </summary>
    public ArchiveScanCommand(ExportActionElement menuEntry)
        : this()
    {
        if (menuEntry == null)
        {
            throw new ArgumentNullException(StringTable.GetString(2004196587));
        }

        this.defaultEntry = menuEntry;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ArchiveScanCommand"/> class.
    /// </summary>
    public ArchiveScanCommand()
        : base("Quick_Search_Command", typeof(Fb2Library.BookListControl))
    {
        this.pendingItems = new ConcurrentDictionary<DownloadItem, ScanResult>();
    }

    /// <summary>
    /// MEF sets these write-only properties before OnImportsSatisfied runs; each one only stores
    /// the injected service in its field.
    /// </summary>
    [Import(typeof(Fb2Library.Providers.IServiceProvider))]
    protected Fb2Library.Providers.IServiceProvider Provider
    {
        set { this.provider = value; }
    }

    [Import(typeof(IConnectionProvider))]
    protected IConnectionProvider ConnectionProvider
    {
        set { this.connectionProvider = value; }
    }

    [Import(typeof(IDownloadManager))]
    protected IDownloadManager DownloadManager
    {
        set { this.downloadManager = value; }
    }

    [Import(typeof(INameCreationService))]
    protected INameCreationService NameCreationService
    {
        set { this.nameCreationService = value; }
    }

    [Import(typeof(IFoldersManager))]
    protected IFoldersManager FoldersManager
    {
        set { this.foldersManager = value; }
    }

    [Import(typeof(CompositionContainer))]
    protected CompositionContainer Container
    {
        set { this.container = value; }
    }

    [Import("MainWindow", typeof(Window))]
    protected Window MainWindow
    {
        set { this.mainWindow = value; }
    }

    [Import(typeof(IAnalyticsMonitor))]
    public IAnalyticsMonitor AnalyticsMonitor
    {
        set { this.analyticsMonitor = value; }
    }

    [Import(typeof(ITempFileManager))]
    protected ITempFileManager TempFileManager
    {
        set { this.tempFileManager = value; }
    }

    [Import(typeof(IBookInfoService))]
    protected IBookInfoService BookInfoService
    {
        set { this.bookInfoService = value; }
    }

    [Import(typeof(IFileSystemManager))]
    protected IFileSystemManager Manager
    {
        set { this.fileSystemManager = value; }
    }

    [Import(typeof(IConfigManager))]
    protected IConfigManager ConfigManager
    {
        set { this.configManager = value; }
    }

    [Import(typeof(IProgressMonitor))]
    protected IProgressMonitor Monitor
    {
        set { this.progressMonitor = value; }
    }

    [Import(typeof(IMimeDatabase))]
    protected IMimeDatabase MimeDatabase
    {
        set { this.mimeDatabase = value; }
    }

    [Import(typeof(RestartService))]
    protected RestartService RestartManager
    {
        set { this.restartService = value; }
    }

    [Import(typeof(INetworkStatusProvider))]
    protected INetworkStatusProvider NetworkStatusProvider
    {
        set { this.networkStatusProvider = value; }
    }

    /// <summary>
    /// Runs after MEF has set every import, so mainWindow is available here.
    /// </summary>
    public void OnImportsSatisfied()
    {
        // The helper's Handle is read later in OnExecute and stored on each ExportJob.
        this.windowHelper = new WindowInteropHelper(this.mainWindow);
        this.mainWindow.Activated += new EventHandler(this.OnMainWindowActivated);
    }

    /// <summary>
    /// Drains pendingItems on each activation of the main window, processing one entry at a time.
    /// </summary>
    private void OnMainWindowActivated(object sender, EventArgs e)
    {
        lock (this.syncRoot)
        {
            while (!this.pendingItems.IsEmpty)
            {
                var entry = new PendingEntry();
                // On an empty key set FirstOrDefault yields default(DownloadItem), whose null temp
                // file and book make it IsEmpty.
                entry.Key = this.pendingItems.Keys.FirstOrDefault();
                if (entry.Key.IsEmpty)
                {
                    continue;
                }

                var holder = new ResultHolder();
                // TryRemove claims the entry so it is processed once; entries whose stored result
                // is the default value are dropped without processing.
                if (this.pendingItems.TryRemove(entry.Key, out holder.Result) && holder.Result != default(ScanResult))
                {
                    var state = new DispatchState();
                    state.Holder = holder;
                    state.Entry = entry;
                    state.Owner = this;
                    // Captured on the UI thread, so both the confirmation step and the completion
                    // callback run there.
                    TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    Task task = this.ProcessTempFile(entry.Key.TempFile, entry.Key.BookInfo, scheduler);
                    // PushFrame blocks here in a nested message loop while the frame keeps
                    // running, so the continuation queued on the same UI scheduler can still
                    // execute; the frame is kept on state, where that continuation can reach it.
                    state.Frame = new DispatcherFrame(true);
                    task.ContinueWith(new Action<Task>(state.OnTaskCompleted), scheduler);
                    Dispatcher.PushFrame(state.Frame);
                }
            }
        }
    }

    /// <summary>
    /// Enables the command only for a non-empty, non-group selection that can be reached under the
    /// current network status and a menu entry that names something to launch.
    /// </summary>
    protected override bool OnCanExecute(object parameter)
    {
        if (this.provider == null || this.provider.Storage == null)
        {
            return false;
        }

        ICollection books;
        ExportActionElement entry;
        // A BookSelectionArgs carries its own menu entry; any other parameter is treated as the
        // book collection and uses defaultEntry.
        if (parameter is BookSelectionArgs)
        {
            var selection = (BookSelectionArgs)parameter;
            books = selection.RecordCollection as ICollection;
            entry = selection.UserMenuEntry;
        }
        else
        {
            books = parameter as ICollection;
            entry = this.defaultEntry;
        }

        if (entry != null && books != null && books.Count > 0)
        {
            // Any group row in the selection disables the command.
            if (books.OfType<BookViewModel>().Any(model => model.IsGroup))
            {
                return false;
            }

            // For a single selection, a BookViewModel that IsNotExists while offline disables the
            // command, and the item must also be a BookInfo.
            if (books.Count == 1)
            {
                BookViewModel model = books.OfType<BookViewModel>().FirstOrDefault();
                if (model != null && model.IsNotExists && this.networkStatusProvider.NetworkStatus == NetworkStatus.Offline)
                {
                    return false;
                }

                BookInfo book = books.OfType<BookInfo>().FirstOrDefault();
                if (book == null)
                {
                    return false;
                }
            }
            else if (this.networkStatusProvider.NetworkStatus == NetworkStatus.Offline)
            {
                // For several books while offline, one missing book is enough to disable the
                // command, e.g. three rows with one IsNotExists gives false.
                if (books.OfType<BookViewModel>().Any(model => model.IsNotExists))
                {
                    return false;
                }
            }

            // Without shell execute an application path is required; with it a verb is required
            // instead.
            if (!entry.UseShellExecute)
            {
                return !string.IsNullOrEmpty(entry.Application);
            }

            return !string.IsNullOrEmpty(entry.Verb);
        }

        return false;
    }

    /// <summary>
    /// Queues a download for every book absent from storage and returns false if the download was
    /// cancelled or failed; true when nothing needed downloading.
    /// </summary>
    private bool EnsureBooksDownloaded(IEnumerable<BookInfo> books)
    {
        IDownloadToken token = null;
        foreach (BookInfo book in books)
        {
            int bookId = book.BookId;
            if (this.provider.Storage.IsBookExists(book))
            {
                continue;
            }

            // Offline, books missing from storage are skipped here without being queued.
            if (this.networkStatusProvider.NetworkStatus == NetworkStatus.Online)
            {
                // A book without a file path has its FilePath and Extension filled from the
                // database row with the same BookId.
                if (book.FilePath == null)
                {
                    using (var db = new DbManager(this.connectionProvider.DataProvider, this.connectionProvider.ConnectionString))
                    {
                        var location = db.GetTable<BookInfo>()
                            .Where(x => x.BookId == bookId)
                            .Select(x => new { x.FilePath, x.Extension })
                            .FirstOrDefault();
                        if (location != null)
                        {
                            book.FilePath = location.FilePath;
                            book.Extension = location.Extension;
                        }
                    }
                }

                // A book still lacking a path after the lookup aborts the whole call with
                // BookNotFoundException.
                if (book.FilePath == null)
                {
                    throw new BookNotFoundException();
                }

                // The first missing book creates the download token; later ones join the same
                // token, so a single dialog tracks the whole batch.
                if (token == null)
                {
                    token = this.downloadManager.Download(book);
                }
                else
                {
                    this.downloadManager.Download(token, book);
                }
            }
        }

        if (token != null)
        {
            var dialog = new DownloadStatusDialog();
            // Composing the dialog through a batch lets MEF satisfy its imports before it is
            // shown.
            var batch = new CompositionBatch();
            batch.AddPart(dialog);
            this.container.Compose(batch);
            dialog.AllowDialogCancellation = true;
            dialog.AutoCloseOnError = true;
            dialog.Owner = this.mainWindow;
            dialog.DownloadToken = token;
            dialog.Show();
            if (token.CancellationPending)
            {
                return false;
            }

            if (token.HasError)
            {
                token.DownloadQueue.First();
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Runs state.Confirm on the given scheduler, then state.Complete on the thread pool; the
    /// returned task completes only after Complete has run.
    /// </summary>
    private Task ProcessTempFile(ITempFile tempFile, BookInfo book, TaskScheduler scheduler)
    {
        var state = new ConfirmationState();
        state.TempFile2 = tempFile;
        state.BookInfo2 = book;
        state.Owner = this;
        // Confirmation settings are read from config and carried on the state object for Confirm
        // to use.
        state.Confirmations = this.configManager.GetConfigSection<ConfirmationsConfigSection>(StringTable.GetString(2004194649));
        return Task<bool>.Factory.StartNew(new Func<bool>(state.Confirm), CancellationToken.None, TaskCreationOptions.None, scheduler)
            .ContinueWith(new Action<Task<bool>>(state.Complete), TaskScheduler.Default);
    }

    /// <summary>
    /// Shows a fixed-text error dialog owned by the main window with a single OK button.
    /// </summary>
    private void ShowError(Exception exception)
    {
        var dialog = new TaskDialog();
        dialog.Title = StringTable.GetString(2004158489);
        dialog.Header = StringTable.GetString(2004206804);
        dialog.Content = StringTable.GetString(2004158533);
        dialog.MaxWidth = 450d;
        dialog.Owner = this.mainWindow;
        dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error);
        dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok));
        dialog.Show();
    }

    /// <summary>
    /// Attaches this thread's input to the foreground window's thread, brings the given window
    /// forward and shows it, then detaches the two threads again.
    /// </summary>
    private static void ActivateWindow(IntPtr handle)
    {
        IntPtr foregroundWindow = NativeMethods.GetForegroundWindow();
        IntPtr currentThread = NativeMethods.GetCurrentThreadId();
        NativeMethods.AttachThreadInput(NativeMethods.GetWindowThreadProcessId(foregroundWindow, IntPtr.Zero), currentThread, 1);
        NativeMethods.SetForegroundWindow(handle);
        NativeMethods.ShowWindow(handle, 5u);
        NativeMethods.AttachThreadInput(NativeMethods.GetWindowThreadProcessId(foregroundWindow, IntPtr.Zero), currentThread, 0);
    }

    /// <summary>
    /// Downloads what is missing, resolves the exporter for the menu entry's Format and starts an
    /// ExportJob over the selected books.
    /// </summary>
    protected override void OnExecute(object parameter)
    {
        IEnumerable<BookInfo> books;
        var context = new ExportContext();
        context.Owner = this;
        // Without storage nothing runs, matching OnCanExecute.
        if (this.provider == null || this.provider.Storage == null)
        {
            return;
        }

        if (parameter is BookSelectionArgs)
        {
            var selection = (BookSelectionArgs)parameter;
            books = selection.RecordCollection;
            context.MenuEntry = selection.UserMenuEntry;
        }
        else
        {
            books = parameter as IEnumerable<BookInfo>;
            context.MenuEntry = this.defaultEntry;
        }

        if (books != null && context.MenuEntry != null)
        {
            var queue = new BookQueueHolder();
            // The books are copied into a queue; OnExecute dequeues only its head, and the rest
            // stay in the queue held by the job.
            queue.Books = new Queue<BookInfo>(books);
            if (queue.Books.Count > 0)
            {
                this.analyticsMonitor.TrackFeature(StringTable.GetString(2004206369));
                // A cancelled or failed download ends the command before any export is set up.
                if (!this.EnsureBooksDownloaded(queue.Books))
                {
                    return;
                }

                try
                {
                    var job = new ExportJob();
                    job.BookQueue = queue;
                    job.Context = context;
                    // GetExport throws ImportCardinalityMismatchException when no export, or more
                    // than one, matches the format name; the catch below rewraps it.
                    Lazy<IExportService> export = this.container.GetExport<IExportService>(context.MenuEntry.Format);
                    job.Exporter = export.Value;
                    job.UiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    job.WindowHandle = this.windowHelper.Handle;
                    job.NamingPattern = null;
                    if (!string.IsNullOrEmpty(context.MenuEntry.NamingPattern))
                    {
                        job.NamingPattern = this.nameCreationService.Parse(context.MenuEntry.NamingPattern);
                    }

                    // The string used as the default output folder also serves as the marker
                    // searched for in the entry's Parameters.
                    job.OutputFolder = StringTable.GetString(2004206721);
                    if (!string.IsNullOrEmpty(context.MenuEntry.Parameters) && context.MenuEntry.Parameters.Contains(StringTable.GetString(2004206721)))
                    {
                        var folderDialog = new VistaFolderBrowserDialog();
                        folderDialog.UseDescriptionForTitle = true;
                        folderDialog.Description = StringTable.GetString(2004206351);
                        folderDialog.ShowNewFolderButton = true;
                        // Closing or cancelling the folder browser ends the command without
                        // exporting.
                        if (folderDialog.ShowDialog(this.mainWindow) != true)
                        {
                            return;
                        }

                        job.OutputFolder = folderDialog.SelectedPath;
                    }

                    // Only multi-book exports get a real progress task, sized to the queue, e.g. 3
                    // books gives BeginTask(description, 3, true); a single book gets a
                    // NullTaskToken.
                    job.ProgressToken = queue.Books.Count > 1
                        ? this.progressMonitor.BeginTask(context.MenuEntry.Description, queue.Books.Count, true)
                        : new NullTaskToken();
                    job.CancellationSource = new CancellationTokenSource();
                    // A cancel from the progress UI is routed to the job, whose cancellation
                    // source also drives the buffer's token.
                    job.ProgressToken.TaskCanceled += new EventHandler<EventArgs>(job.OnTaskCanceled);
                    var options = new DataflowBlockOptions();
                    options.CancellationToken = job.CancellationSource.Token;
                    job.BookBuffer = new BufferBlock<BookInfo>(options);
                    // The action block uses default options, so it handles one book at a time in
                    // arrival order.
                    var exportBlock = new ActionBlock<BookInfo>(new Action<BookInfo>(job.ExportBook));
                    job.BookBuffer.LinkTo(exportBlock);
                    job.BookBuffer.Completion.ContinueWith(new Action<Task>(job.OnBufferCompleted));
                    // Only the queue's first book is posted here.
                    job.BookBuffer.Post(queue.Books.Dequeue());
                }
                catch (ImportCardinalityMismatchException ex)
                {
                    // A missing or ambiguous exporter is surfaced as InvalidProgramException, with
                    // the MEF exception kept as the inner exception.
                    throw new InvalidProgramException(StringTable.GetString(2004206440), ex);
                }
            }
        }
    }

    /// <summary>
    /// Key for pendingItems that pairs a temp file with its book; equality and hashing use only the
    /// temp file.
    /// </summary>
    private struct DownloadItem : IEquatable<DownloadItem>
    {
        private readonly ITempFile tempFile;
        private readonly BookInfo bookInfo;

        public DownloadItem(ITempFile tempFile, BookInfo bookInfo)
        {
            this.tempFile = tempFile;
            this.bookInfo = bookInfo;
        }

        public ITempFile TempFile
        {
            get { return this.tempFile; }
        }

        public BookInfo BookInfo
        {
            get { return this.bookInfo; }
        }

        public bool IsEmpty
        {
            // The default value, with both fields null, counts as empty.
            get { return this.tempFile == null || this.bookInfo == null; }
        }

        public bool Equals(DownloadItem other)
        {
            // Two items with the same temp file are equal even when their books differ.
            return object.Equals(other.tempFile, this.tempFile);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.GetType() != typeof(DownloadItem))
            {
                return false;
            }

            return this.Equals((DownloadItem)obj);
        }

        public override int GetHashCode()
        {
            // Hash matches Equals: derived from the temp file alone, 0 when it is null.
            return this.tempFile != null ? this.tempFile.GetHashCode() : 0;
        }
    }

    private sealed partial class ConfirmationState
    {
        /// <summary>
        /// State shared by the Confirm and Complete delegates created in ProcessTempFile.
        /// </summary>
        public ConfirmationsConfigSection Confirmations;
        public ArchiveScanCommand Owner;
        public ITempFile TempFile2;
        public BookInfo BookInfo2;
    }

    private sealed class PendingEntry
    {
        /// <summary>
        /// Holds the key taken in OnMainWindowActivated so the completion callback can reach it.
        /// </summary>
        public DownloadItem Key;
    }

    private sealed class ExportContext
    {
        /// <summary>
        /// Menu entry chosen in OnExecute, either from the selection or defaultEntry.
        /// </summary>
        public ExportActionElement MenuEntry;
        public ArchiveScanCommand Owner;
    }

    private sealed partial class ExportJob
    {
        /// <summary>
        /// Everything one export run needs, set up in OnExecute before the first book is posted.
        /// </summary>
        public BookQueueHolder BookQueue;
        public ExportContext Context;
        public IExportService Exporter;
        public TaskScheduler UiScheduler;
        public IntPtr WindowHandle;
        public IFileNamePattern NamingPattern;
        public string OutputFolder;
        public ITaskToken ProgressToken;
        public CancellationTokenSource CancellationSource;
        public BufferBlock<BookInfo> BookBuffer;

        internal sealed partial class BookExportContext
        {
            /// <summary>
            /// Nested context objects link each export stage back to the job, queue, menu context
            /// and current book.
            /// </summary>
            public ExportJob Job;
            public BookQueueHolder Queue;
            public ExportContext Context;
            public BookInfo Book;
        }

        internal sealed partial class ExportProcessContext
        {
            public BookExportContext BookContext;
            public ExportJob Job;
            public BookQueueHolder Queue;
            public ExportContext Context;
            public Process Process;
            public ITempFile TempFile3;

            internal sealed class ConversionStepContext
            {
                public ExportProcessContext Stage;
                public BookExportContext Book;
                public ExportJob Job;
                public BookQueueHolder Queue;
                public ExportContext Context;
                public ScanResult Result;
            }

            internal sealed partial class ConversionContext
            {
                public ConversionStepContext Step;
                public ExportProcessContext Stage;
                public BookExportContext Book;
                public ExportJob Job;
                public BookQueueHolder Queue;
                public ExportContext Context;
                public DownloadItem Key;
            }
        }
    }

    private sealed class BookQueueHolder
    {
        /// <summary>
        /// The mutable queue of books still waiting to be exported.
        /// </summary>
        public Queue<BookInfo> Books;
    }

    private sealed class ResultHolder
    {
        /// <summary>
        /// Receives the value removed from pendingItems through TryRemove's out parameter.
        /// </summary>
        public ScanResult Result;
    }

    private sealed partial class DispatchState
    {
        /// <summary>
        /// Carries the entry, its result and the nested frame to OnTaskCompleted.
        /// </summary>
        public ResultHolder Holder;
        public PendingEntry Entry;
        public DispatcherFrame Frame;
        public ArchiveScanCommand Owner;
    }
}
