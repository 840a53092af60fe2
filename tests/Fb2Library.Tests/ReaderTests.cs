/*
 * Tests how the reader and its neighbours get a book's bytes and markup. They cover content kept
 * zipped in a database column, content kept as a loose file or inside an archive under the
 * library's mount point, and covers read from the book row and cached until a BookUpdatedEvent.
 * They also cover the Fb2Reader.xsl transform into WPF FlowDocument markup and export through
 * FileSystemExportService. Each test builds a SQLite file with only the columns the part under
 * test reads. It composes the real part types in a MEF container, with null exports for imports
 * that test does not use. Clean-up happens in finally after clearing SQLite pools so the files can
 * be deleted.
 */
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Storage;
using VirtualFileSystem;
using VirtualFileSystem.impl;
using VirtualFileSystem.Provider;
using VirtualFileSystem.Provider.Local;
using VirtualFileSystem.SevenZip;
using Xunit;

namespace Fb2Library.Tests
{
    /// <summary>
    /// The reader: Fb2Reader asks the library's storage for the book's content and turns it into its
    /// document through Fb2Reader.xsl. The page itself is WPF and doesn't run here; the storage and the stylesheet
    /// do. Its reading position and annotations go through ILibraryDataStore, whose GetAnnotationStore names WPF's
    /// AnnotationStore, so LibraryDataStore can't be loaded under Mono (see README).
    /// </summary>
    public class ReaderTests
    {
        /// <summary>
        /// A minimal FB2 document used both as stored content and as the expected result. The tests
        /// compare it whole, so any change here carries through every equality check.
        /// </summary>
        private const string Book = "<?xml version=\"1.0\" encoding=\"utf-8\"?><FictionBook xmlns=\"http://www.gribuser.ru/xml/fictionbook/2.0\">" +
                                    "<description><title-info><book-title>Война и мир</book-title></title-info></description>" +
                                    "<body><section><title><p>Том первый</p></title><p>Текст</p></section></body></FictionBook>";


        /// <summary>
        /// Builds an in-memory zip holding one UTF-8 entry with the given name and text.
        /// </summary>
        private static byte[] Zip(string name, string text)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // leaveOpen is true so that disposing the archive, which writes the zip's central
                // directory, leaves the memory stream usable.
                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (Stream entry = archive.CreateEntry(name).Open())
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    entry.Write(bytes, 0, bytes.Length);
                }
                // Read only after both usings have closed, so the bytes form a complete archive.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads the whole stream as UTF-8; disposing the reader also disposes the stream handed
        /// in.
        /// </summary>
        private static string ReadAll(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>The library's database storage as its connection provider composes it.</summary>
        internal static CompositionContainer ComposeDatabaseStorage(string connectionString)
        {
            // The real DatabaseStorage with the MIME database and event aggregator it is composed
            // with.
            var container = new CompositionContainer(new TypeCatalog(typeof(DatabaseStorage), typeof(MimeDatabase), typeof(EventAggregator)));
            var batch = new CompositionBatch();
            // The connection to the test's SQLite file, under the IConnectionProvider contract.
            batch.AddExportedValue<IConnectionProvider>(new ImportTests.OpenLibrary(connectionString));
            // Loads 7-Zip through the native library named "7z.dll".
            batch.AddExportedValue(new SevenZipLibrary("7z.dll"));
            // These four imports are exported as null; the storage calls in these tests run
            // without them.
            batch.AddExportedValue<INameCreationService>(null);
            batch.AddExportedValue<IBookFormatFactory>(null);
            batch.AddExportedValue<IBookMetadataService>(null);
            batch.AddExportedValue<IBookInfoService>(null);
            container.Compose(batch);
            return container;
        }

        [Fact]
        public void BookKeptInTheDatabaseComesBackUnpackedForTheReader()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fbl");
            string connectionString = "Data Source=" + file;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    // The book row's columns the storage reads: the file as saved (zipped, for an FB2 document) and its name.
                    command.CommandText = "CREATE TABLE Books (BookId INTEGER PRIMARY KEY, Extension TEXT, FileName TEXT, Text BLOB)";
                    command.ExecuteNonQuery();
                    command.CommandText = "INSERT INTO Books (BookId, Extension, FileName, Text) VALUES (@id, @extension, @name, @text)";
                    // Row 7 carries a zipped copy of the book in Text.
                    command.Parameters.AddWithValue("@id", 7);
                    command.Parameters.AddWithValue("@extension", "fb2");
                    command.Parameters.AddWithValue("@name", "Война и мир.fb2");
                    command.Parameters.AddWithValue("@text", Zip("Война и мир.fb2", Book));
                    command.ExecuteNonQuery();
                    // Cleared because the next statement uses literal values only.
                    command.Parameters.Clear();
                    // Row 8 has a row but a NULL Text column.
                    command.CommandText = "INSERT INTO Books (BookId, Extension, FileName) VALUES (8, 'fb2', 'removed.fb2')";
                    command.ExecuteNonQuery();
                }

                SevenZipLibrary.DefaultCodePage = 866;
                // Disposing the container disposes the parts it created.
                using (CompositionContainer container = ComposeDatabaseStorage(connectionString))
                {
                    IDatabaseStorage storage = container.GetExportedValue<IDatabaseStorage>();

                    // ReadBookCommand opens the book only when the storage has it, then the reader asks for its content
                    // by the book's id alone.
                    Assert.True(storage.IsBookExists(new BookInfo(7)));
                    // A row with no stored content counts as missing, so the check looks at the
                    // content, not only at the row.
                    Assert.False(storage.IsBookExists(new BookInfo(8)));
                    var book = new BookInfo(7);
                    // The zipped blob comes back as the original document, byte for byte.
                    Assert.Equal(Book, ReadAll(storage.GetBookContent(book)));
                    // GetBookContent also fills the Extension of the BookInfo it was given, from
                    // the row.
                    Assert.Equal("fb2", book.Extension);
                }
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }

        /// <summary>
        /// Library settings with fixed values; only MountPoint depends on the test, and it becomes
        /// the storage's root.
        /// </summary>
        private sealed class MountedLibrary : IDatabaseInfoProvider
        {
            private readonly string mountPoint;

            public MountedLibrary(string mountPoint)
            {
                this.mountPoint = mountPoint;
            }

            public string DatabaseId { get { return "reader-tests"; } }
            public bool IsReadOnly { get { return false; } }
            public bool IsCompatibilityMode { get { return false; } }
            public bool IsEmbedded { get { return true; } }
            public bool IsUnicode { get { return true; } }
            public System.Collections.Generic.IDictionary<string, string> Parameters { get { return null; } }
            public int WorkMode { get { return 1; } }
            public string MountPoint { get { return mountPoint; } }
            public Fb2Library.Providers.SchemaVersion SchemaVersion { get { return null; } }
        }

        [Fact]
        public void BookKeptAsAFileOrInAnArchiveComesBackForTheReader()
        {
            // A unique folder per run that holds both the library file and the book files.
            string root = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(root, "library.fbl");
            string connectionString = "Data Source=" + file;
            Directory.CreateDirectory(Path.Combine(root, "Толстой"));
            // UTF8Encoding(false) writes no byte-order mark, so the file holds exactly the
            // document's bytes.
            File.WriteAllText(Path.Combine(root, "Толстой", "Война и мир.fb2"), Book, new UTF8Encoding(false));
            // Packed under the entry name without ".zip", which is the document that must come
            // back.
            File.WriteAllBytes(Path.Combine(root, "Толстой", "Анна Каренина.fb2.zip"), Zip("Анна Каренина.fb2", Book.Replace("Война и мир", "Анна Каренина")));
            // The file system manager as MainWindow sets it up.
            SevenZipLibrary.DefaultCodePage = 866;
            var library = new SevenZipLibrary("7z.dll");
            var manager = new DefaultFileSystemManager();
            // The cache strategy is set before init.
            manager.setCacheStrategy(CacheStrategy.ON_RESOLVE);
            // The manager is initialised before providers are added.
            manager.init();
            var sevenZipFileProvider = new SevenZipFileProvider(library);
            manager.addProvider("file", new DefaultLocalFileProvider());
            // The "zip" scheme is handled by the 7-Zip provider.
            manager.addProvider("zip", sevenZipFileProvider);
            // Maps the .zip extension and the zip MIME type to that scheme, so archive files open
            // through it.
            manager.addExtensionMap("zip", "zip");
            manager.addMimeTypeMap("application/zip", "zip");
            manager.Replicator = new DefaultFileReplicator();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    // The book rows' file names, under the library's mount point.
                    command.CommandText = "CREATE TABLE Books (BookId INTEGER PRIMARY KEY, Extension TEXT, FileName TEXT)";
                    command.ExecuteNonQuery();
                    // One parameterised insert is reused; only the parameter values change between
                    // the three rows.
                    command.CommandText = "INSERT INTO Books (BookId, Extension, FileName) VALUES (@id, 'fb2', @name)";
                    command.Parameters.AddWithValue("@id", 1);
                    command.Parameters.AddWithValue("@name", Path.Combine("Толстой", "Война и мир.fb2"));
                    command.ExecuteNonQuery();
                    command.Parameters["@id"].Value = 2;
                    command.Parameters["@name"].Value = Path.Combine("Толстой", "Анна Каренина.fb2.zip");
                    command.ExecuteNonQuery();
                    command.Parameters["@id"].Value = 3;
                    // Row 3 names a file that was never written.
                    command.Parameters["@name"].Value = Path.Combine("Толстой", "Воскресение.fb2");
                    command.ExecuteNonQuery();
                }

                using (CompositionContainer container = ComposeFileStorage(connectionString, root, manager, library))
                {
                    // The same instance ComposeFileStorage created and pointed at root.
                    BookFileStorage storage = container.GetExportedValue<BookFileStorage>();

                    Assert.True(storage.IsBookExists(new BookInfo(1)));
                    // A row whose file is missing is not reported as existing.
                    Assert.False(storage.IsBookExists(new BookInfo(3)));
                    Assert.Equal(Book, ReadAll(storage.GetBookContent(new BookInfo(1))));
                    // A book kept packed comes back as the document inside the archive.
                    Assert.Equal(Book.Replace("Война и мир", "Анна Каренина"), ReadAll(storage.GetBookContent(new BookInfo(2))));
                    // A missing file raises BookNotFoundException instead of returning null or an
                    // empty stream.
                    Assert.Throws<BookNotFoundException>(() => storage.GetBookContent(new BookInfo(3)));
                }
            }
            finally
            {
                manager.close();
                SQLiteConnection.ClearAllPools();
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// BookFileStorage as the program composes it over a library whose mount point is the given root; the storage
        /// takes its root from the library's mount point when that setting changes.
        /// </summary>
        private static CompositionContainer ComposeFileStorage(string connectionString, string root, IFileSystemManager manager, SevenZipLibrary library)
        {
            // The real BookFileStorage with its MIME database and event aggregator.
            var container = new CompositionContainer(new TypeCatalog(typeof(BookFileStorage), typeof(MimeDatabase), typeof(EventAggregator)));
            CompositionBatch batch = new CompositionBatch();
            batch.AddExportedValue<IConnectionProvider>(new ImportTests.OpenLibrary(connectionString));
            // Supplies the mount point the storage uses as its root.
            batch.AddExportedValue<IDatabaseInfoProvider>(new MountedLibrary(root));
            // May be null; the metadata test passes no file system manager.
            batch.AddExportedValue(manager);
            batch.AddExportedValue(library);
            batch.AddExportedValue<INameCreationService>(null);
            batch.AddExportedValue<IBookFormatFactory>(null);
            container.Compose(batch);
            // Creates the storage before the event is published, so it is already subscribed when
            // the event arrives. Without this line the publish reaches no storage and the root
            // stays unset.
            container.GetExportedValue<BookFileStorage>();
            // Announces a change to the MountPoint setting, which makes the storage read its root
            // from MountedLibrary.
            container.GetExportedValue<IEventAggregator>().GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedEventArgs("MountPoint"));
            return container;
        }

        [Fact]
        public void BookKeptAsAZipArchiveIsNotTakenForItsOwnMetadata()
        {
            string root = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(root, "library.fbl");
            string connectionString = "Data Source=" + file;
            Directory.CreateDirectory(Path.Combine(root, "Толстой"));
            // The archive holds an FB2 document but is itself the stored book.
            File.WriteAllBytes(Path.Combine(root, "Толстой", "Собрание.zip"), Zip("Война и мир.fb2", Book));
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    // A zip archive is stored as it is, under its own extension.
                    command.CommandText = "CREATE TABLE Books (BookId INTEGER PRIMARY KEY, Extension TEXT, FileName TEXT)";
                    command.ExecuteNonQuery();
                    // The row's extension is zip, matching the file on disk.
                    command.CommandText = "INSERT INTO Books (BookId, Extension, FileName) VALUES (4, 'zip', @name)";
                    command.Parameters.AddWithValue("@name", Path.Combine("Толстой", "Собрание.zip"));
                    command.ExecuteNonQuery();
                }

                // No file system manager is given; only the metadata check is made.
                using (CompositionContainer container = ComposeFileStorage(connectionString, root, null, new SevenZipLibrary("7z.dll")))
                {
                    BookFileStorage storage = container.GetExportedValue<BookFileStorage>();

                    // Saving the book to disk copies stored metadata beside it: none was saved for this one.
                    Assert.False(storage.IsMetadataExists(new BookInfo(4)));
                }
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Only CreateTaskParallelOptions works. It returns options whose MaxDegreeOfParallelism
        /// equals the argument, and any other setting the service asks for makes the test fail.
        /// </summary>
        private sealed class Settings : IConfigManager
        {
            public T GetConfigSection<T>(string sectionName) where T : ConfigurationSection, new() { throw new NotSupportedException(); }
            public bool IsSectionExists<T>(string sectionName) where T : ConfigurationSection { throw new NotSupportedException(); }
            public void SaveChanges() { throw new NotSupportedException(); }
            public ParallelOptions CreateTaskParallelOptions(int minThreadCount) { return new ParallelOptions { MaxDegreeOfParallelism = minThreadCount }; }
            public IDatabaseConfigSection GetDatabaseConfigSection() { throw new NotSupportedException(); }
            public IGeneralConfigSection GetGeneralConfigSection() { throw new NotSupportedException(); }
        }

        [Fact]
        public void BookCoverComesFromItsRowAndIsReadAgainOnceTheBookIsUpdated()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fbl");
            string connectionString = "Data Source=" + file;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    // Only the two columns the cover service reads.
                    command.CommandText = "CREATE TABLE Books (BookId INTEGER PRIMARY KEY, Coverpage BLOB)";
                    command.ExecuteNonQuery();
                    // Book 5 has a cover blob and book 6 has none.
                    command.CommandText = "INSERT INTO Books (BookId, Coverpage) VALUES (5, X'89504E47'), (6, NULL)";
                    command.ExecuteNonQuery();
                }

                using (CompositionContainer container = new CompositionContainer(new TypeCatalog(typeof(ImageLoadingService), typeof(EventAggregator))))
                {
                    CompositionBatch batch = new CompositionBatch();
                    batch.AddExportedValue<IConnectionProvider>(new ImportTests.OpenLibrary(connectionString));
                    batch.AddExportedValue<IConfigManager>(new Settings());
                    container.Compose(batch);
                    // Composed off any UI context, so the aggregator calls the service's handlers on the publisher's thread.
                    SynchronizationContext context = SynchronizationContext.Current;
                    // With no current context, the subscriptions the service makes while being
                    // created are bound to no UI context.
                    SynchronizationContext.SetSynchronizationContext(null);
                    IImageLoadingService covers;
                    try
                    {
                        // The service is created here, under the cleared context.
                        covers = container.GetExportedValue<IImageLoadingService>();
                    }
                    finally
                    {
                        // Restored in finally so later code on this thread sees the original
                        // context even if creation throws.
                        SynchronizationContext.SetSynchronizationContext(context);
                    }

                    // Result blocks until the load finishes and returns the Coverpage bytes.
                    byte[] cover = covers.GetBookCoverpage(LoadingPriority.IndividualBook, 5).Result;
                    Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, cover);
                    // A NULL column gives a null cover, whatever the priority.
                    Assert.Null(covers.GetBookCoverpage(LoadingPriority.Low, 6).Result);

                    // Changes the row without telling the service.
                    using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                    using (SQLiteCommand command = new SQLiteCommand("UPDATE Books SET Coverpage = X'FFD8' WHERE BookId = 5", connection))
                    {
                        connection.Open();
                        command.ExecuteNonQuery();
                    }
                    // Until the book is told updated the cover is served from the cache; then it is read again.
                    Assert.Same(cover, covers.GetBookCoverpage(LoadingPriority.High, 5).Result);
                    // Announces book 5 as updated, with empty author arrays, which makes the
                    // service forget its cached cover.
                    container.GetExportedValue<IEventAggregator>().GetEvent<BookUpdatedEvent>()
                             .Publish(new BookUpdatedEventArgs(new BookInfo(5), new int[0], new int[0], new int[0], new int[0]));
                    // The next request reads the row again and returns the new bytes.
                    Assert.Equal(new byte[] { 0xFF, 0xD8 }, covers.GetBookCoverpage(LoadingPriority.High, 5).Result);
                }
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }

        // Stands for the page's XPathTitleExtension, which hands the title to the page on its thread.
        public sealed class TitleSink
        {
            /// <summary>
            /// Set from the stylesheet while the transform runs; it stays null if the call gets no
            /// nodes.
            /// </summary>
            public string Title;

            /// <summary>
            /// Reachable from the stylesheet through the extension namespace registered below. It
            /// takes the first node's string value and returns the node-set unchanged, so the
            /// stylesheet can keep using it.
            /// </summary>
            public object BookTitle(XPathNodeIterator nodes)
            {
                // MoveNext must be called first: the iterator starts before its first node.
                if (nodes.MoveNext())
                    Title = nodes.Current.Value;
                return nodes;
            }
        }

        [Fact]
        public void BookBodyBecomesTheReadersDocumentMarkup()
        {
            // Two bodies, the second named "notes". A section id, a note link to "#n-1", an
            // epigraph with a text-author and a binary whose base64 text contains a line break.
            const string book = "<FictionBook xmlns=\"http://www.gribuser.ru/xml/fictionbook/2.0\" xmlns:l=\"http://www.w3.org/1999/xlink\">" +
                                "<description><title-info><book-title>Война и мир</book-title></title-info></description>" +
                                "<body><title><p>Война и мир</p></title>" +
                                "<section id=\"ch-1\"><title><p>Том первый</p></title><epigraph><p>Эпиграф</p><text-author>Автор</text-author></epigraph>" +
                                "<p>Текст <emphasis>важный</emphasis> и <strong>жирный</strong><a l:href=\"#n-1\">1</a></p><image l:href=\"#pic\"/></section></body>" +
                                "<body name=\"notes\"><section id=\"n-1\"><p>Сноска</p></section></body>" +
                                "<binary id=\"pic\" content-type=\"image/png\">AAEC\nAw==</binary></FictionBook>";
            // As the page loads its stylesheet and runs it on the book's content.
            var xslt = new XslCompiledTransform();
            // Loads the page's stylesheet with default XsltSettings and MarkedTextUriResolver
            // resolving the URIs it refers to.
            xslt.Load("Fb2Reader.xsl", new XsltSettings(), new Fb2Library.Xsl.MarkedTextUriResolver());
            var arguments = new XsltArgumentList();
            var sink = new TitleSink();
            // The stylesheet reaches TitleSink.BookTitle under this namespace URI.
            arguments.AddExtensionObject("urn:fb2library:reader", sink);
            var writer = new StringWriter();
            // The result is serialised XAML text, parsed below with LINQ to XML.
            xslt.Transform(XmlReader.Create(new StringReader(book)), arguments, writer);

            Assert.Equal("Война и мир", sink.Title);
            // The WPF presentation namespace in which every produced element lives.
            XNamespace p = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            XElement document = XElement.Parse(writer.ToString());
            Assert.Equal(p + "FlowDocument", document.Name);
            // The body's own title becomes the document's first Paragraph, styled HeaderBT.
            Assert.Equal("{DynamicResource HeaderBT}", (string)document.Elements(p + "Paragraph").First().Attribute("Style"));
            Assert.Equal("Война и мир", (string)document.Elements(p + "Paragraph").First());
            // The section id "ch-1" becomes the Name "_ch_1": an underscore is prepended and the
            // hyphen becomes an underscore.
            XElement chapter = document.Descendants(p + "Section").Single(x => (string)x.Attribute("Name") == "_ch_1");
            Assert.Equal("{DynamicResource HeaderT}", (string)chapter.Element(p + "Paragraph").Attribute("Style"));
            // The epigraph becomes a nested Section whose last Paragraph, the text-author, is
            // styled TextAuthor.
            Assert.Equal("{DynamicResource TextAuthor}", (string)chapter.Element(p + "Section").Elements(p + "Paragraph").Last().Attribute("Style"));
            // The chapter's last direct Paragraph is the text paragraph that follows the title.
            XElement paragraph = chapter.Elements(p + "Paragraph").Last();
            Assert.Equal("важный", (string)paragraph.Element(p + "Italic"));
            Assert.Equal("жирный", (string)paragraph.Element(p + "Bold"));
            // The note link names the note's section, so the page finds it by the fragment.
            Assert.Equal("#_n_1", (string)paragraph.Element(p + "Hyperlink").Attribute("NavigateUri"));
            // The note's section in the second body appears exactly once, under the same converted
            // name.
            Assert.Single(document.Descendants(p + "Section"), x => (string)x.Attribute("Name") == "_n_1");
            // The image carries its binary for the page to decode.
            Assert.Equal(new byte[] { 0, 1, 2, 3 }, Convert.FromBase64String((string)chapter.Element(p + "BlockUIContainer").Element(p + "Image").Attribute("Tag")));
        }

        [Fact]
        public void BookOpenedWithAToolIsWrittenAsItIsByTheExporterItsEntryNamesByDefault()
        {
            // A unique output folder; it is created only by the export.
            string root = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                // ReadBookCommand hands a book of a type kept for the shell to ArchiveScanCommand with a new menu entry; the
                // job takes the exporter the entry's Format names and the type of the book's extension.
                using (CompositionContainer container = new CompositionContainer(new TypeCatalog(typeof(FileSystemExportService), typeof(ZipFb2Exporter), typeof(MimeDatabase))))
                {
                    CompositionBatch batch = new CompositionBatch();
                    batch.AddExportedValue(new SevenZipLibrary("7z.dll"));
                    container.Compose(batch);
                    // The exporter is chosen by contract name, taken from the Format of a default
                    // ExportActionElement.
                    IExportService exporter = container.GetExport<IExportService>(new ExportActionElement().Format).Value;
                    // The MIME type is looked up from the extension alone.
                    IMimeType mimeType = container.GetExportedValue<IMimeDatabase>().GetFileType("fb2");

                    // The naming pattern may give a folder; it is made under the output folder.
                    string path = exporter.Export(new MemoryStream(Encoding.UTF8.GetBytes(Book)), mimeType, root, Path.Combine("Толстой", "Война и мир"), false, 0);

                    // The returned path adds the MIME type's extension to the name pattern, under
                    // the output folder.
                    Assert.Equal(Path.Combine(root, "Толстой", "Война и мир.fb2"), path);
                    // The document is written unchanged.
                    Assert.Equal(Book, File.ReadAllText(path));
                }
            }
            finally
            {
                // Checked first because a failed export may never have created the folder.
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
