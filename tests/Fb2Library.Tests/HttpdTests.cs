using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using BLToolkit.Data;
using EQATEC.Analytics.Monitor;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Httpd;
using Fb2Library.Httpd.Config;
using Fb2Library.Httpd.ViewModels;
using Fb2Library.Modularity;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Storage;
using LinqToDB;
using VirtualFileSystem;
using VirtualFileSystem.impl;
using VirtualFileSystem.Provider.Local;
using VirtualFileSystem.SevenZip;
using Xunit;

namespace Fb2Library.Tests
{
    public class HttpdTests : IClassFixture<HttpdTests.LibraryServer>
    {
        private readonly LibraryServer server;

        public HttpdTests(LibraryServer server)
        {
            this.server = server;
        }

        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";

        // The module's section as the program's configuration manager hands it out.
        private sealed class HttpdConfig : IConfigManager
        {
            public readonly HttpdModuleConfigSection Section = new HttpdModuleConfigSection();

            public T GetConfigSection<T>(string sectionName) where T : ConfigurationSection, new()
            {
                Assert.Equal("HttpdModule", sectionName);
                return (T)(ConfigurationSection)Section;
            }

            public bool IsSectionExists<T>(string sectionName) where T : ConfigurationSection { return sectionName == "HttpdModule"; }
            public void SaveChanges() { }
            public ParallelOptions CreateTaskParallelOptions(int minThreadCount) { throw new NotSupportedException(); }
            public IDatabaseConfigSection GetDatabaseConfigSection() { throw new NotSupportedException(); }
            public IGeneralConfigSection GetGeneralConfigSection() { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The HTTP module over an open Firebird library the program's factory creates, composed as App composes it
        /// (the Httpd assembly's catalog, the program's MIME database and the library's storage) with what the main
        /// window exports for the open library, and started as the module manager starts it, on a free port of
        /// 127.0.0.1. The library holds Lem's three books and one by the Strugatskys in a series, all science
        /// fiction; two books make a catalog page.
        /// </summary>
        public sealed class LibraryServer : IDisposable
        {
            public static readonly byte[] Solaris = Encoding.UTF8.GetBytes("<FictionBook><body><p>Solaris</p></body></FictionBook>");

            private readonly string file = LibraryDatabaseTests.FirebirdData + "httpd-" + Guid.NewGuid().ToString("N") + ".fdb";
            private readonly CompositionContainer container;
            private readonly DefaultFileSystemManager manager = new DefaultFileSystemManager();
            public readonly int Port = FreePort();
            public readonly IHttpdModule Module;
            public readonly IConnectionProvider Library;

            public LibraryServer()
            {
                // A library that keeps its books in the database (work mode 0).
                FdpCreateDbOptions options = LibraryDatabaseTests.NewLibrary("library-1");
                options.WorkMode = 0;
                IConnectionProvider library = Library = FirebirdSchemaTests.CreateLibrary(file, options);
                using (DbManager db = library.CreateDbManager(library.ConnectionString))
                {
                    string[] titles = { "Solaris", "The Invincible", "Fiasco", "Roadside Picnic" };
                    for (int id = 1; id <= 4; id++)
                    {
                        db.Insert(new BookInfo { BookId = id, BookTitle = titles[id - 1], Extension = "fb2", FileName = titles[id - 1].Replace(" ", "") + ".fb2",
                            Lang = "en", Text = id == 1 ? Solaris : Encoding.UTF8.GetBytes(titles[id - 1]) });
                        db.Insert(new BookAuthor { BookId = id, AuthorId = id < 4 ? 1 : 2 });
                        db.Insert(new BookGenre { BookId = id, GenreId = "sf" });
                    }
                    db.Insert(new BookSequence { BookId = 4, SequenceId = 7, SequenceNumber = "3" });
                }
                // Rows whose ids the mapping leaves to the database.
                FirebirdSchemaTests.Execute(library, "INSERT INTO Authors (AuthorId, FirstName, LastName, FullName) VALUES (1, 'Stanisław', 'Lem', 'Stanisław Lem')",
                    "INSERT INTO Authors (AuthorId, FirstName, LastName, FullName) VALUES (2, 'Arkady', 'Strugatsky', 'Arkady Strugatsky')",
                    "INSERT INTO GRGENRE (Id, RuName, EnName) VALUES ('sf_all', 'Фантастика', 'Science fiction')",
                    "INSERT INTO Genres (GenreId, GenreCode, ParentCode, RuDescription, EnDescription) VALUES (10, 'sf', 'sf_all', 'Научная фантастика', 'Science fiction')",
                    "INSERT INTO Sequences (SequenceId, SequenceName) VALUES (7, 'Noon Universe')");

                var config = new HttpdConfig();
                config.Section.ListenOn = IPAddress.Loopback;
                config.Section.ServerPort = Port;
                config.Section.RunAtStartup = true;
                config.Section.Catalog.MaxItemsPerQuery = 2;
                manager.init();
                manager.addProvider("file", new DefaultLocalFileProvider());
                container = new CompositionContainer(new AggregateCatalog(HttpdCatalog(), new TypeCatalog(typeof(MimeDatabase), typeof(DatabaseStorage), typeof(EventAggregator), typeof(DatabaseSchemaManager))));
                var batch = new CompositionBatch();
                batch.AddExportedValue(container);
                batch.AddExportedValue<IConfigManager>(config);
                // What the main window exports for the open library.
                batch.AddExportedValue<IConnectionProvider>(library);
                batch.AddExportedValue<IAnalyticsMonitor>(null);
                batch.AddExportedValue<IFileSystemManager>(manager);
                batch.AddExportedValue(new SevenZipLibrary("7z.dll"));
                // App's service locator over its container, and the open library's storage
                // (below): the program exports neither yet, so there /downloads serves nothing.
                batch.AddExportedValue<IServiceLocator>(new ExportServiceLocator(container));
                // The catalogs take the download manager and call nothing on it; the library's
                // data store names WPF's AnnotationStore, so none loads here.
                batch.AddExportedValue<IDownloadManager>(null);
                batch.AddExportedValue<ILibraryDataStore>(null);
                // The storage's format services are not reached by reading a stored book.
                batch.AddExportedValue<INameCreationService>(null);
                batch.AddExportedValue<IBookFormatFactory>(null);
                batch.AddExportedValue<IBookMetadataService>(null);
                batch.AddExportedValue<IBookInfoService>(null);
                container.Compose(batch);
                // The open library's storage (FbStorageService is this DatabaseStorage), and its header as
                // MainWindow.Reconnect reads it.
                container.ComposeExportedValue<IStorageService>(container.GetExportedValue<IDatabaseStorage>());
                container.GetExportedValue<DatabaseSchemaManager>().LoadDatabaseInfo();

                Module = container.GetExportedValue<IHttpdModule>();
                ((IModule)Module).Initialize();
            }

            public HttpResponseMessage Get(string path)
            {
                using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    return client.GetAsync("http://127.0.0.1:" + Port + path).Result;
                }
            }

            /// <summary>The Atom feed the server answers at path.</summary>
            public XElement Feed(string path)
            {
                using (HttpResponseMessage response = Get(path))
                {
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                    Assert.Equal("application/atom+xml", response.Content.Headers.ContentType.MediaType);
                    return XElement.Parse(response.Content.ReadAsStringAsync().Result);
                }
            }

            public void Dispose()
            {
                Module.Stop();
                container.Dispose();
                manager.close();
                LibraryDatabaseTests.DropFirebird(file);
            }
        }

        private static string Link(XElement element, string rel)
        {
            return element.Elements(Atom + "link").Where(x => (string)x.Attribute("rel") == rel).Select(x => (string)x.Attribute("href")).SingleOrDefault();
        }

        private static string[] Titles(XElement feed)
        {
            return feed.Elements(Atom + "entry").Select(x => (string)x.Element(Atom + "title")).ToArray();
        }

        /// <summary>The entry's link to the subsection or books it names.</summary>
        private static string EntryLink(XElement feed, string title)
        {
            return Link(feed.Elements(Atom + "entry").Single(x => (string)x.Element(Atom + "title") == title), "subsection");
        }
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The Httpd assembly's parts as App's AssemblyCatalog finds them, less the WPF types Mono
        /// can't load.
        /// </summary>
        private static ComposablePartCatalog HttpdCatalog()
        {
            Type[] types;
            try
            {
                types = typeof(HttpServerHost).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return new TypeCatalog(types);
        }

        private static HttpServerHost StartHost(int port)
        {
            var container = new CompositionContainer(HttpdCatalog());
            var host = new HttpServerHost(new MefBootstrapper(container), IPAddress.Loopback, port);
            host.Start();
            return host;
        }

        [Fact]
        public void RootRedirectsToTheOpdsCatalog()
        {
            using (HttpResponseMessage response = server.Get("/"))
            {
                Assert.Equal(HttpStatusCode.SeeOther, response.StatusCode);
                Assert.Equal("/opds", response.Headers.Location.OriginalString);
            }
        }

        /// <summary>
        /// The library's owner has no password (a null one), and signs in with an empty one, as on the desktop.
        /// </summary>
        [Fact]
        public void TheOwnerWithNoPasswordSignsInWithAnEmptyOne()
        {
            var users = new Fb2Library.Httpd.Authentication.UserValidator(server.Library, new EventAggregator());
            Assert.NotNull(users.Validate("owner", ""));
            Assert.Null(users.Validate("owner", "secret"));
        }

        [Fact]
        public void StopReleasesThePort()
        {
            int port = FreePort();
            HttpServerHost host = StartHost(port);
            Assert.True(host.IsStarted);

            host.Stop();

            Assert.False(host.IsStarted);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            listener.Stop();
        }

        [Fact]
        public void OptionsPageEditsReachTheSectionOnlyWhenAccepted()
        {
            // The Web Server page edits its section through a wrapper; a dialog works on a snapshot.
            var section = new HttpdModuleConfigSection();
            var page = new ConfigSectionWrapper(section);
            var changed = new System.Collections.Generic.List<string>();
            page.ConfigurationChanged += (s, e) => changed.Add(e.PropertyName);

            page.SetValue("ServerPort", 9090);
            Assert.Equal(8080, section.ServerPort);
            page.RejectChanges();
            Assert.Equal(8080, page.GetValue("ServerPort"));

            ConfigSectionWrapper dialog = page.CreateSnapshot();
            dialog.SetValue("ServerPort", 9191);
            dialog.AcceptChanges();
            Assert.Equal(9191, page.GetValue("ServerPort"));
            Assert.Equal(8080, section.ServerPort);

            page.AcceptChanges();
            Assert.Equal(9191, section.ServerPort);
            Assert.Equal(new[] { "ServerPort" }, changed);
        }

        [Fact]
        public void WebServerPageStartOnATakenPortIsRecordedAsFailed()
        {
            // A second module on the port the library's server holds, started by the Web Server page's Start.
            var config = new HttpdConfig();
            config.Section.ListenOn = IPAddress.Loopback;
            config.Section.ServerPort = server.Port;
            var module = new HttpdModule(new CompositionContainer(), config);
            module.Initialize();
            var model = new Fb2Library.Httpd.Options.HttpModuleViewModel(module);

            model.StartCommand.Execute(null);

            Assert.True(model.IsStartFailed);
        }

        [Fact]
        public void TheOpdsCatalogListsTheLibrarysAuthorsSeriesAndGenresWithWorkingLinks()
        {
            XElement root = server.Feed("/opds");
            Assert.Equal("library-1", (string)root.Element(Atom + "id"));
            Assert.Equal(new[] { "/opds/authors", "/opds/series", "/opds/genres" },
                root.Elements(Atom + "entry").Select(x => Link(x, "subsection")).ToArray());

            // By authors: an author's books, two a page, by title; the last page links back only.
            XElement authors = server.Feed(Link(root.Elements(Atom + "entry").First(), "subsection"));
            Assert.Equal(new[] { "Stanisław Lem", "Arkady Strugatsky" }, Titles(authors));
            XElement lem = server.Feed(EntryLink(authors, "Stanisław Lem"));
            Assert.Equal("tag:root:author:1", (string)lem.Element(Atom + "id"));
            Assert.Equal(new[] { "Fiasco", "Solaris" }, Titles(lem));
            Assert.Equal("/opds/author/1/1", Link(lem, "next"));
            XElement lemNext = server.Feed(Link(lem, "next"));
            Assert.Equal(new[] { "The Invincible" }, Titles(lemNext));
            Assert.Null(Link(lemNext, "next"));
            Assert.Equal("/opds/author/1/0", Link(lemNext, "previous"));
            XElement fiasco = lem.Elements(Atom + "entry").First();
            Assert.Equal("Stanisław Lem", (string)fiasco.Element(Atom + "author").Element(Atom + "name"));
            Assert.Equal("sf", (string)fiasco.Element(Atom + "category").Attribute("term"));
            Assert.Equal(new[] { "/downloads/book/3", "/downloads/book/3/zip" },
                fiasco.Elements(Atom + "link").Where(x => (string)x.Attribute("rel") == "http://opds-spec.org/acquisition").Select(x => (string)x.Attribute("href")).ToArray());

            // By series: the series' books.
            XElement series = server.Feed("/opds/series");
            Assert.Equal(new[] { "Noon Universe" }, Titles(series));
            Assert.Equal("/opds/serie/7", EntryLink(series, "Noon Universe"));
            Assert.Equal(new[] { "Roadside Picnic" }, Titles(server.Feed(EntryLink(series, "Noon Universe"))));

            // By genres: the group, its genres, a genre's books.
            XElement genres = server.Feed("/opds/genres");
            Assert.Equal(new[] { "Фантастика" }, Titles(genres));
            XElement group = server.Feed(EntryLink(genres, "Фантастика"));
            Assert.Equal(new[] { "Научная фантастика" }, Titles(group));
            XElement sf = server.Feed(EntryLink(group, "Научная фантастика"));
            Assert.Equal(new[] { "Fiasco", "Roadside Picnic" }, Titles(sf));
            Assert.Equal(new[] { "Solaris", "The Invincible" }, Titles(server.Feed(Link(sf, "next"))));
        }

        /// <summary>
        /// An author the program writes (the import or a book's edit, through DataAccessBase as the open library
        /// composes it) brings no full name; the library composes one, so the authors catalog lists it by name.
        /// </summary>
        [Fact]
        public void AnAuthorTheProgramWritesIsListedByName()
        {
            CompositionContainer parts = DatabaseToolsTests.FirebirdWrite(server.Library);
            // The fixture's authors were written with their ids, past which the library's generator is set.
            FirebirdSchemaTests.Execute(server.Library, "SET GENERATOR GEN_AUTHORS_ID TO 2");
            using (DbManager db = server.Library.CreateDbManager(server.Library.ConnectionString))
            {
                int id = parts.GetExportedValue<DataAccessBase>().FindOrCreateAuthor(new AuthorRecord { FirstName = "Kir", LastName = "Bulychev" }, db, new DataLayerTests.BookWrite()).Id;
                try
                {
                    Assert.Contains("Bulychev Kir", Titles(server.Feed("/opds/authors")));
                }
                finally
                {
                    db.GetTable<Author>().Where(a => a.AuthorId == id).Delete();
                }
            }
        }

        /// <summary>
        /// An author with an empty name (one a collection file may bring) leaves the two-letter prefix pages listing the others.
        /// </summary>
        [Fact]
        public void ATwoLetterAuthorsPageListsItsAuthorsBesideOneWithAnEmptyName()
        {
            FirebirdSchemaTests.Execute(server.Library, "INSERT INTO Authors (AuthorId, FullName) VALUES (3, '')");
            try
            {
                Assert.Equal(new[] { "Stanisław Lem" }, Titles(server.Feed("/opds/authors/St")));
            }
            finally
            {
                FirebirdSchemaTests.Execute(server.Library, "DELETE FROM Authors WHERE AuthorId = 3");
            }
        }

        [Fact]
        public void SearchIsDescribedAndABookDownloadsAsStoredOrZipped()
        {
            using (HttpResponseMessage description = server.Get("/opensearch.xml"))
            {
                Assert.Equal(HttpStatusCode.OK, description.StatusCode);
                Assert.Equal("application/opensearchdescription+xml", description.Content.Headers.ContentType.MediaType);
                XElement url = XElement.Parse(description.Content.ReadAsStringAsync().Result).Elements().Single(x => x.Name.LocalName == "Url");
                Assert.Equal("/search?query={searchTerms}", (string)url.Attribute("template"));
            }
            using (HttpResponseMessage search = server.Get("/search"))
            {
                Assert.Equal(HttpStatusCode.BadRequest, search.StatusCode);
            }

            using (HttpResponseMessage book = server.Get("/downloads/book/1"))
            {
                Assert.Equal(HttpStatusCode.OK, book.StatusCode);
                Assert.Equal("application/x-fictionbook+xml", book.Content.Headers.ContentType.MediaType);
                Assert.Equal("attachment", book.Content.Headers.ContentDisposition.DispositionType);
                Assert.Equal("Solaris.fb2", book.Content.Headers.ContentDisposition.FileName);
                Assert.Equal(LibraryServer.Solaris, book.Content.ReadAsByteArrayAsync().Result);
            }
            using (HttpResponseMessage unknown = server.Get("/downloads/book/99"))
            {
                Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
            }
            using (HttpResponseMessage zipped = server.Get("/downloads/book/1/zip"))
            {
                Assert.Equal(HttpStatusCode.OK, zipped.StatusCode);
                Assert.Equal("Solaris.fb2.zip", zipped.Content.Headers.ContentDisposition.FileName);
                using (var archive = new ZipArchive(new MemoryStream(zipped.Content.ReadAsByteArrayAsync().Result)))
                using (var content = new MemoryStream())
                {
                    ZipArchiveEntry entry = Assert.Single(archive.Entries);
                    Assert.Equal("Solaris.fb2", entry.FullName);
                    using (Stream stream = entry.Open())
                        stream.CopyTo(content);
                    Assert.Equal(LibraryServer.Solaris, content.ToArray());
                }
            }
        }
    }
}
