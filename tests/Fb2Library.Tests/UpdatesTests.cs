/*
 * Runs the updates check and the download manager against a loopback HTTP server. LocalServer
 * answers each connection with what its callback returns and records each request line; since
 * Compose points the network section's HTTP proxy at that server, the updates manager's feed
 * request reaches it carrying an absolute address. Compose builds the updates manager, network
 * status provider and event aggregator over SectionsConfigManager, and the tests start a check by
 * publishing ApplicationReadyEvent, then wait on blocking collections with timeouts.
 * ComposeDownloads builds the download manager with its library and book-format parts over the
 * window exports, and the last test also composes a SQLite-backed store so a downloaded book ends
 * up in a library database.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Fb2Library.BookFormats;
using Fb2Library.Config;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Storage;
using VirtualFileSystem;
using VirtualFileSystem.SevenZip;
using VirtualFileSystem.impl;
using Xunit;

namespace Fb2Library.Tests
{
    public class UpdatesTests
    {
        // The sections as the program keeps them; ConfigManager itself waits for its resources.
        [Export(typeof(IConfigManager))]
        private sealed class SectionsConfigManager : IConfigManager
        {
            /// <summary>
            /// A section is made with new T on first request and kept, so every later request for
            /// the same name returns the object a test already configured; asking for a name under
            /// a different section type makes the cast throw.
            /// </summary>
            private readonly Dictionary<string, ConfigurationSection> sections = new Dictionary<string, ConfigurationSection>();

            public T GetConfigSection<T>(string sectionName) where T : ConfigurationSection, new()
            {
                // The lock covers concurrent first requests from composed parts; IsSectionExists
                // reads the dictionary without it.
                lock (sections)
                {
                    ConfigurationSection section;
                    if (!sections.TryGetValue(sectionName, out section))
                        sections[sectionName] = section = new T();
                    return (T)section;
                }
            }

            public bool IsSectionExists<T>(string sectionName) where T : ConfigurationSection { return sections.ContainsKey(sectionName); }
            public void SaveChanges() { }
            public ParallelOptions CreateTaskParallelOptions(int minThreadCount) { return new ParallelOptions(); }
            public IDatabaseConfigSection GetDatabaseConfigSection() { throw new NotSupportedException(); }
            public IGeneralConfigSection GetGeneralConfigSection() { throw new NotSupportedException(); }
        }

        // A small HTTP server (or proxy: it answers whatever request line reaches it) on 127.0.0.1.
        internal sealed class LocalServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free loopback port, which Port reads from the started
            /// listener.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Func<string, Tuple<int, byte[]>> answer;
            /// <summary>
            /// Each line is added only after its response is written, so a TryTake with a timeout
            /// waits for a finished exchange.
            /// </summary>
            public readonly BlockingCollection<string> Requests = new BlockingCollection<string>();

            public LocalServer(Func<string, Tuple<int, byte[]>> answer)
            {
                this.answer = answer;
                listener.Start();
                // A background thread, so a listener blocked in accept does not keep the test
                // process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            /// <summary>
            /// Handles one connection at a time: reads the request line, reads headers up to the
            /// blank line, drops any body, writes the status and body, and closes the connection.
            /// </summary>
            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = listener.AcceptTcpClient())
                        using (NetworkStream stream = client.GetStream())
                        {
                            var reader = new StreamReader(stream, Encoding.ASCII);
                            string requestLine = reader.ReadLine();
                            int contentLength = 0;
                            for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                                    contentLength = int.Parse(line.Substring(15).Trim());
                            if (contentLength > 0)
                                reader.Read(new char[contentLength], 0, contentLength);
                            Tuple<int, byte[]> response = answer(requestLine);
                            // The reason phrase is a fixed "X", the length comes from the body,
                            // and Connection: close keeps the client from reusing the connection.
                            byte[] head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0} X\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n", response.Item1, response.Item2.Length));
                            stream.Write(head, 0, head.Length);
                            stream.Write(response.Item2, 0, response.Item2.Length);
                            Requests.Add(requestLine);
                        }
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }

            public void Dispose() { listener.Stop(); }
        }

        /// <summary>
        /// The tests build the versions they offer relative to the version of the assembly that
        /// holds UpdatesManager.
        /// </summary>
        private static Version CurrentVersion { get { return typeof(UpdatesManager).Assembly.GetName().Version; } }

        private static byte[] Feed(Version version)
        {
            // The offered entry's platform follows the bitness of the running process, x64 or x86.
            string platform = Environment.Is64BitProcess ? "x64" : "x86";
            // One channel with one item, whose download link carries the version and platform as
            // attributes in the fb namespace.
            return Encoding.UTF8.GetBytes(
                "<rss version=\"2.0\" xmlns:a10=\"http://www.w3.org/2005/Atom\" xmlns:fb=\"http://fb2library.com/rss\"><channel><title>updates</title><link>http://127.0.0.1/</link><description>d</description>" +
                "<item><title>Fb2Library " + version + "</title><link>http://127.0.0.1/notes</link><description>d</description>" +
                "<a10:link rel=\"download\" type=\"application/octet-stream\" length=\"10\" href=\"http://127.0.0.1/setup.exe\" fb:version=\"" + version + "\" fb:platform=\"" + platform + "\" />" +
                "</item></channel></rss>");
        }

        // The parts App composes for the check: the updates manager, the network status, the events.
        private static CompositionContainer Compose(int proxyPort, Action<UpdatesConfigSection, NetworkConfigSection> configure)
        {
            var configManager = new SectionsConfigManager();
            NetworkConfigSection network = configManager.GetConfigSection<NetworkConfigSection>(NetworkConfigSection.Name);
            // Every request the updates manager makes goes through the local server as a proxy, so
            // the request line holds the full feed address.
            network.HttpProxy.Mode = ProxyServerSettings.ConnectThrough;
            network.HttpProxy.ProxyServer = "127.0.0.1";
            network.HttpProxy.Port = proxyPort;
            // The callback edits the sections before any part is composed, so the parts see the
            // test's settings from the start.
            configure(configManager.GetConfigSection<UpdatesConfigSection>("updates"), network);
            var container = new CompositionContainer(new TypeCatalog(typeof(UpdatesManager), typeof(NetworkStatusProvider), typeof(EventAggregator)));
            // SectionsConfigManager carries its own Export attribute, so adding it as a part makes
            // it the container's IConfigManager.
            container.ComposeParts(configManager);
            // The updates manager is created here, during Compose, rather than at its first use
            // later in the test.
            container.GetExportedValue<IUpdatesManager>();
            return container;
        }

        private static BlockingCollection<Version> WatchUpdates(CompositionContainer container)
        {
            var versions = new BlockingCollection<Version>();
            // The handler adds each announced version to a blocking collection that the test waits
            // on.
            container.GetExportedValue<IEventAggregator>().GetEvent<ApplicationUpdateAvailableEvent>()
                .Subscribe(ThreadOption.PublisherThread, true, e => versions.Add(e.Version));
            return versions;
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void StartCheckRaisesUpdateAvailableOnlyForNewerVersion(int build, bool raised)
        {
            // A build one higher is newer and should be announced; the same build should not be.
            Version offered = new Version(CurrentVersion.Major, CurrentVersion.Minor, CurrentVersion.Build + build, 0);
            using (var server = new LocalServer(request => Tuple.Create(200, Feed(offered))))
            using (CompositionContainer container = Compose(server.Port, (updates, network) => { }))
            {
                BlockingCollection<Version> versions = WatchUpdates(container);
                container.GetExportedValue<IEventAggregator>().GetEvent<ApplicationReadyEvent>().Publish(EventArgs.Empty);

                string request;
                Assert.True(server.Requests.TryTake(out request, 10000));
                // The request line must begin with the absolute feed address and a space, the form
                // sent to a proxy.
                Assert.StartsWith("GET http://updates.example/updates ", request);
                Version version;
                // When no announcement is expected the wait is cut to one second, so the passing
                // case does not sit out the full ten.
                Assert.Equal(raised, versions.TryTake(out version, raised ? 10000 : 1000));
                if (raised)
                    Assert.Equal(offered, version);
            }
        }

        [Fact]
        public void StartingInStoredOfflineModeChecksNothing()
        {
            // A whole major version ahead would be announced if any check ran.
            using (var server = new LocalServer(request => Tuple.Create(200, Feed(new Version(CurrentVersion.Major + 1, 0)))))
            using (CompositionContainer container = Compose(server.Port, (updates, network) => network.WorkingMode = NetworkStatus.Offline))
            {
                // The stored Offline mode is already in effect once the parts are composed, before
                // any event is published.
                Assert.Equal(NetworkStatus.Offline, container.GetExportedValue<INetworkStatusProvider>().NetworkStatus);
                container.GetExportedValue<IEventAggregator>().GetEvent<ApplicationReadyEvent>().Publish(EventArgs.Empty);

                string request;
                // Two seconds with no request at all shows that startup made no check.
                Assert.False(server.Requests.TryTake(out request, 2000));
            }
        }

        [Fact]
        public void GoingOfflineStopsTheScheduledCheckAndOnlineResumesIt()
        {
            Version offered = new Version(CurrentVersion.Major + 1, 0);
            using (var server = new LocalServer(request => Tuple.Create(200, Feed(offered))))
            using (CompositionContainer container = Compose(server.Port, (updates, network) =>
            {
                updates.CheckMode = UpdatesCheckMode.Interval;
                updates.CheckFrequency = 1;
                // The last check was an hour ago but for five seconds: the next one is due then.
                updates.LastChecked = DateTime.UtcNow.AddHours(-1).AddSeconds(5);
            }))
            {
                BlockingCollection<Version> versions = WatchUpdates(container);
                var provider = container.GetExportedValue<INetworkStatusProvider>();
                var events = container.GetExportedValue<IEventAggregator>();
                events.GetEvent<ApplicationReadyEvent>().Publish(EventArgs.Empty);
                // Half a second lets the startup handling run; the check is still about four and a
                // half seconds from due when the provider goes offline.
                Thread.Sleep(500);
                provider.GoOffline();

                string request;
                // Seven seconds spans the due time, so no request while offline means the
                // scheduled check was stopped rather than only delayed.
                Assert.False(server.Requests.TryTake(out request, 7000));

                provider.GoOnline();
                // Going online again is expected to run the overdue check and announce the offered
                // version.
                Assert.True(server.Requests.TryTake(out request, 10000));
                Version version;
                Assert.True(versions.TryTake(out version, 10000));
                Assert.Equal(offered, version);
            }
        }

        // The options page's check now: an entry whose version isn't one is passed over, the newer release beside it
        // is still offered.
        [Fact]
        public void CheckPassesOverAnEntryWithAMalformedVersion()
        {
            Version offered = new Version(CurrentVersion.Major + 1, 0);
            string feed = Encoding.UTF8.GetString(Feed(offered));
            int item = feed.IndexOf("<item>");
            // The single item is cut out and copied with its version replaced by one that cannot
            // be parsed; inserting the copy before the original puts the malformed entry first.
            string malformed = feed.Substring(item, feed.IndexOf("</item>") + "</item>".Length - item).Replace("fb:version=\"" + offered, "fb:version=\"2.1 beta");
            using (var server = new LocalServer(request => Tuple.Create(200, Encoding.UTF8.GetBytes(feed.Insert(item, malformed)))))
            using (CompositionContainer container = Compose(server.Port, (updates, network) => { }))
                Assert.Equal(offered, container.GetExportedValue<IUpdatesManager>().GetLatestVersionInfo(null).Version);
        }

        // An answer that is no feed, such as a proxy's sign-in page, offers no update.
        [Fact]
        public void CheckAnsweredWithAPageThatIsNoFeedOffersNothing()
        {
            using (var server = new LocalServer(request => Tuple.Create(200, Encoding.UTF8.GetBytes("<html><body>Sign in<br></body></html>"))))
            using (CompositionContainer container = Compose(server.Port, (updates, network) => { }))
                Assert.Null(container.GetExportedValue<IUpdatesManager>().GetLatestVersionInfo(null));
        }

        // What the main window hands the download manager: the paths as they are, and the open library's storage.
        [Export(typeof(IVariableManager))]
        [Export(typeof(Fb2Library.Providers.IServiceProvider))]
        private sealed class LibraryWindowExports : IVariableManager, Fb2Library.Providers.IServiceProvider
        {
            /// <summary>
            /// Both overloads return the value unchanged, so download paths are used as the test
            /// gives them.
            /// </summary>
            public string Substitute(string value) { return value; }
            public string Substitute(string value, bool ignoreErrors) { return value; }
            /// <summary>
            /// Set after composition in the last test, once the library's store has been built.
            /// </summary>
            public IStorageService Storage { get; set; }
        }

        private static CompositionContainer ComposeDownloads(string downloads, LibraryWindowExports window, IFileSystemManager fileSystem)
        {
            var configManager = new SectionsConfigManager();
            configManager.GetConfigSection<NetworkConfigSection>(NetworkConfigSection.Name).DownloadsPath.Path = downloads;
            var container = new CompositionContainer(new TypeCatalog(typeof(DownloadManager), typeof(OnlineLibrary), typeof(OnlineLibraryBase),
                typeof(FlibustaOnlineLibrary), typeof(MimeDatabase), typeof(BookFormatFactory), typeof(FictionBookMetadataService)));
            // The batch adds the config manager, the window exports and the file system manager
            // together, so every part that imports them is met in one composition.
            var batch = new CompositionBatch();
            batch.AddPart(configManager);
            batch.AddPart(window);
            batch.AddExportedValue<IFileSystemManager>(fileSystem);
            container.Compose(batch);
            return container;
        }

        private static IDownloadToken DownloadAndWait(CompositionContainer container, BookInfo book)
        {
            IDownloadManager manager = container.GetExportedValue<IDownloadManager>();
            IDownloadToken token = manager.Download(book);
            var completed = new ManualResetEventSlim();
            // Subscribing before BeginDownload ensures a fast completion is not missed; the wait
            // then allows up to 20 seconds.
            token.TaskCompleted += (sender, e) => completed.Set();
            manager.BeginDownload(token);
            Assert.True(completed.Wait(20000));
            return token;
        }

        // A thread that runs what is posted to it, as the dialog's dispatcher does.
        private sealed class ThreadContext : SynchronizationContext
        {
            public readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
            /// <summary>
            /// Posted callbacks are queued for the dialog thread instead of run on the caller's
            /// thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { Work.Add(() => d(state)); }
        }

        [Fact]
        public void DownloadBegunOnAThreadWithAContextEndsOnIt()
        {
            // A fresh folder per test keeps downloads from different runs apart.
            string downloads = Path.Combine(Path.GetTempPath(), "downloads-" + Guid.NewGuid().ToString("N"));
            using (var server = new LocalServer(request => Tuple.Create(404, new byte[0])))
            using (CompositionContainer container = ComposeDownloads(downloads, new LibraryWindowExports(), new DefaultFileSystemManager()))
            {
                IDownloadManager manager = container.GetExportedValue<IDownloadManager>();
                // The server answers every request with 404, so this download always ends in
                // failure, which is enough to see where completion is delivered.
                IDownloadToken token = manager.Download(new BookInfo { BookId = 7, Extension = ".fb2", FilePath = "http://127.0.0.1:" + server.Port + "/b/7/download" });
                var context = new ThreadContext();
                int endedOn = 0;
                var dialog = new Thread(() =>
                {
                    // The context is set on this thread before BeginDownload, so it is current
                    // when the download begins.
                    SynchronizationContext.SetSynchronizationContext(context);
                    // The handler records its thread and ends the work queue, which lets the loop
                    // below finish and the thread exit.
                    token.TaskCompleted += (sender, e) => { endedOn = Thread.CurrentThread.ManagedThreadId; context.Work.CompleteAdding(); };
                    manager.BeginDownload(token);
                    // The loop runs each posted callback on the dialog thread until completion
                    // closes the queue.
                    foreach (Action work in context.Work.GetConsumingEnumerable())
                        work();
                });
                dialog.Start();
                Assert.True(dialog.Join(20000));
                // A completion run on a pool thread would record a different id, so equality shows
                // the completion was posted back through the context.
                Assert.Equal(dialog.ManagedThreadId, endedOn);
            }
        }

        [Fact]
        public void DownloadAnsweredWith404MarksTheItemFailed()
        {
            string downloads = Path.Combine(Path.GetTempPath(), "downloads-" + Guid.NewGuid().ToString("N"));
            using (var server = new LocalServer(request => Tuple.Create(404, new byte[0])))
            using (CompositionContainer container = ComposeDownloads(downloads, new LibraryWindowExports(), new DefaultFileSystemManager()))
            {
                var book = new BookInfo { BookId = 7, Extension = ".fb2", FilePath = "http://127.0.0.1:" + server.Port + "/b/7/download" };
                IDownloadToken token = DownloadAndWait(container, book);

                string request;
                Assert.True(server.Requests.TryTake(out request, 1000));
                // No proxy is set in ComposeDownloads, so the request line holds only the path.
                Assert.Equal("GET /b/7/download HTTP/1.1", request);
                Assert.True(token.HasError);
                IDownloadQueueItem item = Assert.Single(token.DownloadQueue);
                Assert.Equal(DownloadQueueItemStatus.Error, item.DownloadStatus);
                // ProtocolError is the WebExceptionStatus for a server that answered with an error
                // status, here 404.
                Assert.Equal(WebExceptionStatus.ProtocolError, item.ErrorCode);
            }
        }

        [Fact]
        public void DownloadStoresTheBookTheLibraryLacksAndMarksItPresent()
        {
            string root = Path.Combine(Path.GetTempPath(), "downloads-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            // A library that knows the book but holds no file of it; its connection maps isolation levels as the
            // program's SQLite libraries do.
            string connectionString = "Data Source=" + Path.Combine(root, "library.db") + ";Flags=MapIsolationLevels";
            // The book row has no file name and no content, so the library knows book 7 but holds
            // nothing of it; the Database row sets work mode 0 and the naming pattern the store
            // applies.
            ImportTests.Execute(connectionString, "CREATE TABLE Books (BookId INTEGER PRIMARY KEY, Extension TEXT, FileName TEXT, Text BLOB)",
                "INSERT INTO Books (BookId, Extension) VALUES (7, 'fb2')",
                "CREATE TABLE \"Database\" (DatabaseId TEXT, DatabaseName TEXT, Version TEXT, NamingPattern TEXT, MountPoint TEXT, WorkMode INTEGER, Description TEXT, \"Limit\" INTEGER, ObjectCount INTEGER, Options INTEGER, Deleted INTEGER, Cover INTEGER)",
                "INSERT INTO \"Database\" (DatabaseId, NamingPattern, WorkMode) VALUES ('library-1', '*BN*', 0)");
            // A real FB2 file is written and its bytes kept, so the stored content can be compared
            // byte for byte later.
            byte[] fb2 = File.ReadAllBytes(new ImportTests.Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-2" }.Write(Path.Combine(root, "solaris.fb2")));
            var window = new LibraryWindowExports();
            // The window's file system manager with its local files (its scheme names are hidden strings).
            var manager = new DefaultFileSystemManager();
            // init must run before addProvider registers the local file provider.
            manager.init();
            manager.addProvider("file", new VirtualFileSystem.Provider.Local.DefaultLocalFileProvider());
            try
            {
                using (var server = new LocalServer(request => Tuple.Create(200, fb2)))
                using (CompositionContainer container = ComposeDownloads(Path.Combine(root, "downloads"), window, manager))
                {
                    // The open library's store for books kept in the database (work mode 0), as its provider makes it.
                    var library = new ImportTests.OpenLibrary(connectionString);
                    // The store's container takes the download container as its parent, so its
                    // parts can import that container's exports, such as the config manager and
                    // the book format factory.
                    var storeParts = new CompositionContainer(new TypeCatalog(typeof(DatabaseStorage), typeof(FileNameCreationService), typeof(GroupPatternElement),
                        typeof(OptionPatternElement), typeof(BookTitlePatternElement), typeof(EventAggregator)), container);
                    var batch = new CompositionBatch();
                    batch.AddExportedValue<IConnectionProvider>(library);
                    batch.AddExportedValue(new SevenZipLibrary("7z.dll"));
                    // The store asks the book info service only for books of a format it can't read.
                    batch.AddExportedValue<IBookInfoService>(null);
                    // The child container exports itself for parts that import a
                    // CompositionContainer.
                    batch.AddExportedValue(storeParts);
                    storeParts.Compose(batch);
                    // Handing the store to the window exports makes it the storage that parts find
                    // through the service provider.
                    window.Storage = storeParts.GetExportedValue<IDatabaseStorage>();
                    // The store is told the connection changed before it is first queried.
                    storeParts.GetExportedValue<IEventAggregator>().GetEvent<ConnectionStringChangedEvent>().Publish(EventArgs.Empty);
                    // Before the download the library reports no content for book 7.
                    Assert.False(window.Storage.IsBookExists(new BookInfo(7)));

                    // The format factory reads its stylesheet from the current directory, as the program's own.
                    Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    var book = new BookInfo { BookId = 7, Extension = ".fb2", FilePath = "http://127.0.0.1:" + server.Port + "/b/7/solaris.fb2" };
                    IDownloadToken token = DownloadAndWait(container, book);

                    IDownloadQueueItem item = Assert.Single(token.DownloadQueue);
                    // ErrorText becomes the failure message, so a failed download shows its cause.
                    Assert.True(item.DownloadStatus == DownloadQueueItemStatus.Downloaded, item.ErrorText);
                    Assert.False(token.HasError);
                    Assert.True(window.Storage.IsBookExists(new BookInfo(7)));
                    using (var db = library.CreateDbManager(connectionString))
                        Assert.Equal("Solaris.zip", db.GetTable<BookInfo>().Where(x => x.BookId == 7).Select(x => x.FileName).Single());
                    using (Stream content = window.Storage.GetBookContent(new BookInfo(7)))
                    using (var copy = new MemoryStream())
                    {
                        content.CopyTo(copy);
                        // The content read back from the library must equal the served file byte
                        // for byte.
                        Assert.Equal(fb2, copy.ToArray());
                    }
                }
            }
            finally
            {
                manager.close();
                // Pooled SQLite connections keep the database file open, so the pools are cleared
                // before the folder is deleted.
                System.Data.SQLite.SQLiteConnection.ClearAllPools();
                Directory.Delete(root, true);
            }
        }
    }
}
