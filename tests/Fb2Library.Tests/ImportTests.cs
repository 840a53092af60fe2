/*
 * Runs the book import pipeline end to end against temporary folders and SQLite files. The nested
 * Book writer generates FB2 books in the string table's markers. Those books are read back through
 * the MEF-composed book format factory, scanned from folders and archives by
 * FileSystemImportStrategy, and driven by ImportRunner through its scan, process and log actions
 * into a library whose schema each test creates with Execute. Each test instance owns a fresh temp
 * folder, a composition container holding the MIME database, format factory and metadata service,
 * and a file system manager with a local "file" provider. Library tests build a child container
 * over that one, adding OpenLibrary, a user and the store. Dispose closes the manager and
 * container and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.SQLite;
using System.Text;
using System.Transactions;
using System.Xml;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.BookFormats;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;
using VirtualFileSystem.impl;
using VirtualFileSystem.Provider.Local;
using VirtualFileSystem.SevenZip;
using Xunit;

namespace Fb2Library.Tests
{
    /// <summary>
    /// FictionBookReader names every FB2 element through the string table, which here gives a
    /// marker made from the id; the books these tests make are spelled in those markers (the ids
    /// are the ones FictionBookReader reads for each part), so the reader's own logic reads them.
    /// A book spelled in FB2's real names can't be read (see ARealFictionBookIsAParsingError).
    /// </summary>
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// A new folder name for every instance. xUnit builds one instance per test, so tests never
        /// share files, and Dispose deletes the folder recursively.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "import-tests-" + Guid.NewGuid().ToString("N"));
        private readonly CompositionContainer container;
        private readonly DefaultFileSystemManager manager;

        public ImportTests()
        {
            Directory.CreateDirectory(root);
            // Makes later relative paths resolve against the folder the test assembly runs from,
            // not the runner's working directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The parent container for the whole class. ReadThroughFactory and the strategies take
            // the MIME database and format factory from here. The library containers built later
            // also take this container as their export provider.
            container = new CompositionContainer(new TypeCatalog(typeof(MimeDatabase), typeof(BookFormatFactory), typeof(FictionBookMetadataService)));
            manager = new DefaultFileSystemManager();
            // init runs before any provider is added. "file" is the only scheme until
            // WriteBooksFolder adds "zip".
            manager.init();
            manager.addProvider("file", new DefaultLocalFileProvider());
        }

        public void Dispose()
        {
            // Closes the manager and the container, then removes the whole temp tree, including
            // any library file, log or book a test left in it.
            manager.close();
            container.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Shorthand for the string table lookup. Every FB2 element and attribute name these tests
        /// write comes through it, so the XML matches what FictionBookReader asks the table for.
        /// </summary>
        private static string N(int id)
        {
            return StringTable.GetString(id);
        }

        /// <summary>
        /// The name parts of one author or translator. A null part is simply left out of the
        /// written element.
        /// </summary>
        internal sealed class Person
        {
            public string First, Middle, Last, Id;
        }

        /// <summary>An FB2 book in the string table's markers.</summary>
        internal sealed class Book
        {
            /// <summary>
            /// Lang and Version have defaults, so every written book carries both. The reader hands
            /// Version back as a float: "1.5" reads as 1.5f.
            /// </summary>
            public string Title, Genre, Lang = "ru", SrcLang, DocumentId, Version = "1.0", Isbn, Sequence, Annotation;
            /// <summary>
            /// A null value leaves the matching attribute out of the written book.
            /// </summary>
            public int? SequenceNumber, GenreMatch;
            /// <summary>
            /// Empty arrays by default, so Write's loops write no person instead of failing on
            /// null.
            /// </summary>
            public Person[] Authors = new Person[0], Translators = new Person[0];
            /// <summary>
            /// When set, Write adds both a reference to it inside the first inner section and a
            /// base64 binary after the outer section.
            /// </summary>
            public byte[] Cover;

            /// <summary>
            /// Writes one person under the marker for the given id, with one child per non-null
            /// name part in a fixed order: first, middle, last, then the person's id. A person with
            /// every part null still gets an empty element.
            /// </summary>
            private static void WritePerson(XmlWriter w, int element, Person p)
            {
                w.WriteStartElement(N(element));
                if (p.First != null) w.WriteElementString(N(2004106386), p.First);
                if (p.Middle != null) w.WriteElementString(N(2004106467), p.Middle);
                if (p.Last != null) w.WriteElementString(N(2004106481), p.Last);
                if (p.Id != null) w.WriteElementString(N(2004207457), p.Id);
                w.WriteEndElement();
            }

            /// <summary>
            /// Writes the book to path as UTF-8 without a byte-order mark and returns the same
            /// path, so a caller can build, write and pass on a book in one expression. The layout
            /// is a root marker holding an outer section. The outer section's first inner section
            /// holds genre, authors, title, annotation, cover reference, languages, translators and
            /// series. A sibling section holds the document id and version, and an optional ISBN
            /// section follows. The cover binary comes after the outer section.
            /// </summary>
            public string Write(string path)
            {
                // The reference is a marker followed by a file name. The binary's id below drops
                // the reference's first character, so the reference and the id differ only in that
                // leading character.
                string coverRef = N(2004092262) + "cover.jpg";
                using (XmlWriter w = XmlWriter.Create(path, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    w.WriteStartElement(N(2004106543));
                    w.WriteStartElement(N(2004106557));
                    w.WriteStartElement(N(2004106507));
                    w.WriteStartElement(N(2004158469));
                    // The match goes on the genre element as an attribute, so it must be written
                    // before the genre text. XmlWriter refuses attributes once content has
                    // started.
                    if (GenreMatch != null) w.WriteAttributeString(N(2004106355), GenreMatch.ToString());
                    w.WriteString(Genre);
                    w.WriteEndElement();
                    foreach (Person a in Authors) WritePerson(w, 2004158512, a);
                    w.WriteElementString(N(2004106071), Title);
                    if (Annotation != null)
                    {
                        w.WriteStartElement(N(2004106148));
                        // Each annotation line becomes a plain "p" paragraph padded with two
                        // spaces at each end. The metadata test shows what the reader makes of
                        // this: ends trimmed, runs of inner spaces reduced to one, and a newline
                        // after each paragraph.
                        foreach (string line in Annotation.Split('\n')) w.WriteElementString("p", "  " + line + "  ");
                        w.WriteEndElement();
                    }
                    if (Cover != null)
                    {
                        // The cover reference sits inside its own pair of nested elements, written
                        // only when a cover exists.
                        w.WriteStartElement(N(2004219320));
                        w.WriteStartElement(N(2004102584));
                        // The reference is an attribute in the XLink namespace under the prefix
                        // "l". Its local name comes from the string table like every other name.
                        w.WriteAttributeString("l", N(2004104553), "http://www.w3.org/1999/xlink", coverRef);
                        w.WriteEndElement();
                        w.WriteEndElement();
                    }
                    // The language is always written, since Lang defaults to "ru". The source
                    // language is written only when set.
                    w.WriteElementString(N(2004102160), Lang);
                    if (SrcLang != null) w.WriteElementString(N(2004106123), SrcLang);
                    foreach (Person t in Translators) WritePerson(w, 2004106421, t);
                    if (Sequence != null)
                    {
                        w.WriteStartElement(N(2004106036));
                        w.WriteAttributeString(N(2004194184), Sequence);
                        if (SequenceNumber != null) w.WriteAttributeString(N(2004106085), SequenceNumber.ToString());
                        w.WriteEndElement();
                    }
                    // Closes the first inner section. The document id and version go into a
                    // sibling section after it.
                    w.WriteEndElement();
                    w.WriteStartElement(N(2004106613));
                    w.WriteElementString(N(2004207457), DocumentId);
                    w.WriteElementString(N(2004105769), Version);
                    w.WriteEndElement();
                    if (Isbn != null)
                    {
                        w.WriteStartElement(N(2004106561));
                        w.WriteElementString(N(2004105810), Isbn);
                        w.WriteEndElement();
                    }
                    // Closes the outer section, so the cover binary that follows is a direct child
                    // of the root.
                    w.WriteEndElement();
                    if (Cover != null)
                    {
                        w.WriteStartElement(N(2004105864));
                        w.WriteAttributeString(N(2004207457), coverRef.Substring(1));
                        // The cover bytes are stored as base64 text. The metadata test checks that
                        // they come back unchanged.
                        w.WriteString(Convert.ToBase64String(Cover));
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                return path;
            }
        }

        /// <summary>
        /// Reads a file's metadata the way the program does. The MIME type is found from the path
        /// and the file is resolved through the manager. The factory must first confirm it can read
        /// that file and type pair (asserted), and only then does ReadMetadata parse it. Parse
        /// failures reach the caller as the reader's own exceptions, which the error tests rely on.
        /// </summary>
        internal IFictionBook ReadThroughFactory(string path)
        {
            IBookFormatFactory factory = container.GetExportedValue<IBookFormatFactory>();
            IMimeType mimeType = container.GetExportedValue<IMimeDatabase>().GetFileType(path);
            IFileObject file = manager.ResolveFile(path);
            Assert.True(factory.CanReadMetadata(file, mimeType));
            return factory.ReadMetadata(file, mimeType);
        }

        [Fact]
        public void MetadataIsReadThroughTheBookFormatFactory()
        {
            // Any small byte array serves; it only has to come back from the reader unchanged.
            byte[] cover = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };
            string path = new Book
            {
                Title = "Пикник на обочине", Genre = "sf", GenreMatch = 80, DocumentId = "doc-1", Version = "1.5", Isbn = "5-17-000000-0",
                Authors = new[] { new Person { First = "Аркадий", Last = "Стругацкий" }, new Person { First = "Борис", Middle = "Натанович", Last = "Стругацкий" } },
                Translators = new[] { new Person { First = "Antonina", Last = "Bouis" } }, SrcLang = "en",
                Sequence = "Мир Полудня", SequenceNumber = 3, Annotation = "Первая строка\nВторая   строка", Cover = cover
            }.Write(Path.Combine(root, "picnic.fb2"));

            // The full book, with every optional field set, goes through the same factory path the
            // program uses.
            IFictionBook book = ReadThroughFactory(path);

            Assert.Equal("Пикник на обочине", book.TitleInfo.BookTitle);
            // The first author has no middle name, so joining the three parts with spaces leaves
            // two spaces between first and last name. The second author has all three parts.
            Assert.Equal(new[] { "Аркадий  Стругацкий", "Борис Натанович Стругацкий" }, book.TitleInfo.Authors.Select(a => a.FirstName + " " + a.MiddleName + " " + a.LastName).ToArray());
            Assert.Equal("Bouis", book.TitleInfo.Translators.Single().LastName);
            Assert.Equal("sf", book.TitleInfo.Genres.Single().Genre);
            // The genre match written as an attribute comes back as the integer 80.
            Assert.Equal(80, book.TitleInfo.Genres.Single().Match);
            Assert.Equal("Мир Полудня", book.TitleInfo.Sequences.Single().Name);
            Assert.Equal(3, book.TitleInfo.Sequences.Single().Number);
            Assert.Equal("ru", book.TitleInfo.Lang);
            Assert.Equal("en", book.TitleInfo.SourceLang);
            // Worked case: the two annotation lines were written padded, and "Вторая   строка" had
            // three inner spaces. They come back trimmed, with one space each, and every paragraph
            // ends in a newline.
            Assert.Equal("Первая строка\nВторая строка\n", book.TitleInfo.Annotation.Annotation);
            Assert.Equal("doc-1", book.DocumentInfo.Id);
            // The version text "1.5" is read as a float.
            Assert.Equal(1.5f, book.DocumentInfo.Version);
            Assert.Equal("5-17-000000-0", book.PublishInfo.ISBN);
            // The cover is found through the reference and binary pair and decoded back to the
            // original bytes.
            Assert.Equal(cover, book.CoverpageImage);
            // The factory tags the book with the FB2 MIME type, which it found from the .fb2
            // extension.
            Assert.Equal(DefaultMimeTypes.Fb2, book.MimeType);
        }

        [Fact]
        public void ARealFictionBookIsAParsingError()
        {
            string path = Path.Combine(root, "real.fb2");
            // A well-formed book in FB2's real element names and namespace. It parses as XML, but
            // the reader looks for the string table's markers, so it rejects the book as an
            // invalid FictionBook rather than raising an XML error.
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><FictionBook xmlns=\"http://www.gribuser.ru/xml/fictionbook/2.0\"><description><title-info><book-title>Книга</book-title></title-info></description></FictionBook>");
            Assert.Throws<InvalidFictionBookFormatException>(() => ReadThroughFactory(path));
        }

        [Fact]
        public void MalformedXmlFailsTheRead()
        {
            string path = Path.Combine(root, "broken.fb2");
            // Two opened elements that are never closed. The XML reader fails at the end of input,
            // and the XmlException reaches the caller unwrapped by the factory.
            File.WriteAllText(path, "<" + N(2004106543) + "><" + N(2004106557) + ">");
            Assert.Throws<XmlException>(() => ReadThroughFactory(path));
        }

        [Fact]
        public void TheProcessLogIsSavedAndReadBack()
        {
            // Every flag on the source is set to a non-default value, so the round trip shows each
            // one restored.
            var source = new FileSystemImportSource("library-1") { SelectFoundFiles = true, IncludeSubDirs = true, DontCheckForDuplicate = true };
            // Two checked entries that get tasks, and one unchecked entry without a task.
            var added = new ImportRecord("file:///books/a.fb2") { IsChecked = true };
            var broken = new ImportRecord("file:///books/b.fb2") { IsChecked = true };
            // This entry gets no task, so it keeps its default status and unchecked state through
            // the log.
            var waiting = new ImportRecord("file:///books/c.fb2");
            // The Local kind is not kept through the log. The equality check later still holds,
            // because DateTime equality compares ticks only.
            var addedTask = new ImportTask(added) { BookId = 7, FileDate = new DateTime(2020, 5, 1, 12, 0, 0, DateTimeKind.Local), FileSize = 1234 };
            addedTask.Status = ImportStatus.Added;
            var brokenTask = new ImportTask(broken) { ErrorText = "bad root", FileSize = 10 };
            brokenTask.Status = ImportStatus.ParsingError;
            string path = Path.Combine(root, "import.log");

            // One serializer writes the source context, all three entries and both tasks into a
            // single XML document.
            ImportLogSerializer writer = new ImportEntrySerializer();
            using (XmlWriter xml = XmlWriter.Create(path))
                writer.WriteDocument(xml, source, new ImportEntry[] { added, broken, waiting }, new Fb2DocumentEntry[] { addedTask, brokenTask });

            // Read as MainWindow opens a log: the root element names the strategy, the serializer
            // reads on from it.
            ImportLogSerializer reader = new ImportEntrySerializer();
            FileSystemImportSource read;
            using (var xml = new XmlTextReader(path))
            {
                xml.MoveToContent();
                // The root element names the source type. The reader must stand on it before
                // ReadContext.
                Assert.Equal("FileSystemState", xml.Name);
                read = (FileSystemImportSource)reader.ReadContext(xml);
            }

            Assert.Equal("library-1", read.DatabaseId);
            Assert.True(read.SelectFoundFiles);
            Assert.True(read.DontCheckForDuplicate);
            // Entries come back in the order they were written. The third one had no task, so it
            // reads as ReadyToProcess and unchecked.
            List<ImportRecord> entries = reader.ImportEntries.Cast<ImportRecord>().ToList();
            Assert.Equal(new[] { "file:///books/a.fb2", "file:///books/b.fb2", "file:///books/c.fb2" }, entries.Select(x => x.NameURI));
            Assert.Equal(new[] { ImportStatus.Added, ImportStatus.ParsingError, ImportStatus.ReadyToProcess }, entries.Select(x => x.Status).ToArray());
            Assert.Equal(new[] { true, true, false }, entries.Select(x => x.IsChecked));
            List<ImportTask> documents = reader.DocumentEntries.Cast<ImportTask>().ToList();
            Assert.Equal(2, documents.Count);
            // Each task read back points at the very entry object read from the same log, not at a
            // separate copy.
            Assert.Same(entries[0], documents[0].Entry);
            Assert.Same(entries[1], documents[1].Entry);
            Assert.Equal(ImportStatus.Added, documents[0].Status);
            Assert.Equal(7, documents[0].BookId);
            // A task's FileName is its entry's URI.
            Assert.Equal("file:///books/a.fb2", documents[0].FileName);
            // The date read back equals the one written, apart from its kind.
            Assert.Equal(new DateTime(2020, 5, 1, 12, 0, 0), documents[0].FileDate);
            Assert.Equal(1234, documents[0].FileSize);
            Assert.Equal(ImportStatus.ParsingError, documents[1].Status);
            Assert.Equal("bad root", documents[1].ErrorText);
            Assert.Equal(10, documents[1].FileSize);
        }

        /// <summary>A one-book zip, written as the program writes them (SevenZipUpdateCallback).</summary>
        private static void Zip(SevenZipLibrary library, string bookPath, string zipPath)
        {
            // Builds a zip through the 7-Zip library with a single item named after the book's
            // file, dated now, and read from the book file. The using blocks close the archive and
            // both streams before the book is deleted.
            using (Stream output = File.Create(zipPath))
            using (Stream content = File.OpenRead(bookPath))
            using (IOutArchive archive = library.CreateOutArchive(SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.Zip)))
                archive.UpdateItems(new OutStreamWrapper(output), 1, new SevenZipUpdateCallback(content, Path.GetFileName(bookPath), DateTime.Now));
            // Removing the loose book means a folder scan finds it only inside the archive.
            File.Delete(bookPath);
        }

        /// <summary>
        /// A folder of books as the tests import it: two authors and a series, a translated book in a
        /// subfolder, a malformed book, a .zip holding a book with a cover and a .fb2.zip.
        /// </summary>
        private string WriteBooksFolder(SevenZipLibrary library)
        {
            // Registers the archive provider for the "zip" scheme and maps the .zip extension to
            // it, so files with that extension are opened through the provider and listed as
            // folders of entries.
            manager.addProvider("zip", new SevenZipFileProvider(library));
            manager.addExtensionMap("zip", "zip");
            // The replicator is set on the manager before any archive in the folder is resolved.
            manager.Replicator = new DefaultFileReplicator();
            string folder = Path.Combine(root, "books");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            // A book with a series, a series number and two authors.
            new Book { Title = "Пикник на обочине", Genre = "sf", DocumentId = "doc-1", Sequence = "Мир Полудня", SequenceNumber = 3,
                Authors = new[] { new Person { First = "Аркадий", Last = "Стругацкий" }, new Person { First = "Борис", Last = "Стругацкий" } } }.Write(Path.Combine(folder, "picnic.fb2"));
            // A translated book with a source language, placed in the subfolder, so it is found
            // only when IncludeSubDirs is on.
            new Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-2", SrcLang = "pl", Authors = new[] { new Person { First = "Stanisław", Last = "Lem" } },
                Translators = new[] { new Person { First = "Дмитрий", Last = "Брускин" } } }.Write(Path.Combine(folder, "sub", "solaris.fb2"));
            // Two opened elements and nothing more: malformed XML that fails any read.
            File.WriteAllText(Path.Combine(folder, "broken.fb2"), "<" + N(2004106543) + "><" + N(2004106557) + ">");
            // The cover book is written, zipped into snail.zip, and then deleted as a loose file.
            Zip(library, new Book { Title = "Улитка на склоне", Genre = "sf", DocumentId = "doc-3", Cover = new byte[] { 0xFF, 0xD8, 1 } }.Write(Path.Combine(folder, "snail.fb2")), Path.Combine(folder, "snail.zip"));
            // The compound extension .fb2.zip is mapped to its own MIME type, unlike a plain .zip.
            Zip(library, new Book { Title = "Трудно быть богом", Genre = "sf", DocumentId = "doc-4" }.Write(Path.Combine(folder, "god.fb2")), Path.Combine(folder, "god.fb2.zip"));
            return folder;
        }

        /// <summary>
        /// MainWindow's import: the strategy lists the books of the folder, its subfolder and the
        /// books inside its archives (a .zip and a .fb2.zip), and reads each book's metadata; the
        /// malformed book fails its read, which the runner logs as ParsingError.
        /// </summary>
        [Fact]
        public void AFolderIsScannedIntoItsBooksAndTheBooksInsideItsArchives()
        {
            // The archive provider and Zip share this one library instance.
            SevenZipLibrary library = new SevenZipLibrary("7z.dll");
            string folder = WriteBooksFolder(library);
            var strategy = new FileSystemImportStrategy(manager, container.GetExportedValue<IMimeDatabase>(), container.GetExportedValue<IBookFormatFactory>());
            // IncludeSubDirs lets the scan reach sub/solaris.fb2. SelectFoundFiles makes every
            // found entry checked.
            var source = new FileSystemImportSource("library-1") { FileObject = manager.ResolveFile(folder), SelectFoundFiles = true, IncludeSubDirs = true };

            // Enumerating only lists entries and reads no metadata, so even the broken book is
            // still ReadyToProcess.
            List<ImportEntry> entries = strategy.EnumerateEntries(source, new TaskToken("Import", 0, true)).ToList();

            Assert.All(entries, x => Assert.Equal(ImportStatus.ReadyToProcess, x.Status));
            Assert.All(entries, x => Assert.True(x.IsChecked));
            var titles = new Dictionary<string, string>();
            // The scope covers the whole entry list and is disposed only after every entry has
            // been read.
            using (IImportScope scope = strategy.CreateScope(source, entries))
            {
                foreach (ImportRecord entry in entries)
                {
                    if (entry.NameURI.EndsWith("broken.fb2"))
                    {
                        // The broken book's XmlException comes out of GetMetadata unchanged. The
                        // loop goes on with the other entries, so one bad book does not stop the
                        // rest.
                        Assert.Throws<XmlException>(() => strategy.GetMetadata(scope, entry));
                        continue;
                    }
                    var book = (IDocumentContainer)strategy.GetMetadata(scope, entry);
                    // Keyed by the last segment of the URI, so archived books appear under the
                    // inner book's own name.
                    titles.Add(Path.GetFileName(entry.NameURI), ((IFictionBook)book).TitleInfo.BookTitle);
                    Assert.Equal(entry.NameURI, book.FileName);
                    Assert.True(book.FileSize > 0);
                    // Each book's file object is closed once its checks are done, while the scope
                    // is still open.
                    book.FileObject.Close();
                }
            }
            // Worked count: picnic, sub/solaris and broken lie loose, plus one book inside
            // snail.zip and one inside god.fb2.zip, which gives 5. The loose snail and god files
            // were deleted by Zip. The titles map holds four books, all but broken.
            Assert.Equal(5, entries.Count);
            Assert.Equal(new Dictionary<string, string> { { "picnic.fb2", "Пикник на обочине" }, { "solaris.fb2", "Solaris" }, { "snail.fb2", "Улитка на склоне" }, { "god.fb2", "Трудно быть богом" } }, titles);
            // An archived book's URI uses the "zip" scheme, with "!/" between the archive path and
            // the path inside it.
            Assert.Contains(entries.Cast<ImportRecord>(), x => x.NameURI.StartsWith("zip:") && x.NameURI.EndsWith("snail.zip!/snail.fb2"));
        }

        // The open library as the program's connection provider hands it to the storage.
        internal sealed class OpenLibrary : IConnectionProvider, IDatabaseInfoProvider
        {
            /// <summary>
            /// The SQLite connection string handed to every DbManager this object creates.
            /// </summary>
            private readonly string connectionString;

            public OpenLibrary(string connectionString)
            {
                this.connectionString = connectionString;
            }

            public string ConnectionString { get { return connectionString; } }
            /// <summary>
            /// Reports a writable, embedded, Unicode SQLite database with no extra parameters.
            /// </summary>
            public string DataProviderName { get { return "SQLite"; } }
            public DataProviderBase DataProvider { get { return new SqliteDataProvider(); } }
            public bool IsReadOnly { get { return false; } }
            public bool IsEmbedded { get { return true; } }
            public bool IsUnicode { get { return true; } }
            public System.Collections.Generic.IDictionary<string, string> Parameters { get { return null; } }
            /// <summary>
            /// The members that throw NotSupportedException lie outside what these tests compose. A
            /// call to any of them fails the test with that exception.
            /// </summary>
            public ISchemaVersion SchemaVersion { get { throw new NotSupportedException(); } }
            SchemaVersion IDatabaseInfoProvider.SchemaVersion { get { throw new NotSupportedException(); } }
            public void Reconnect() { throw new NotSupportedException(); }
            public void ClearAllPools() { throw new NotSupportedException(); }
            public AbstractMigrator CreateMigrator() { throw new NotSupportedException(); }
            /// <summary>
            /// OpenImportLibrary assigns this after composition. Until then CreateAccessProvider
            /// throws.
            /// </summary>
            public IDatabaseAccessProvider AccessProvider { get; set; }
            public IDatabaseAccessProvider CreateAccessProvider() { if (AccessProvider == null) throw new NotSupportedException(); return AccessProvider; }
            public IStorageService CreateStorage() { throw new NotSupportedException(); }
            public IImportCommandFactory CreateCommandFactory() { throw new NotSupportedException(); }
            /// <summary>
            /// Both overloads build a BLToolkit DbManager over the SQLite provider, one from a
            /// connection string and one from an existing connection.
            /// </summary>
            public DbManager CreateDbManager(string connection) { return new DbManager(new SqliteDataProvider(), connection); }
            public DbManager CreateDbManager(IDbConnection connection) { return new DbManager(new SqliteDataProvider(), connection); }
            /// <summary>
            /// Matches the "library-1" id that every import source in these tests carries.
            /// </summary>
            public string DatabaseId { get { return "library-1"; } }
            public bool IsCompatibilityMode { get { return false; } }
            public int WorkMode { get { return 0; } }
            public string MountPoint { get { return null; } }
        }

        /// <summary>
        /// Runs schema and seed statements in order on one connection, each as a non-query outside
        /// any transaction. System.Data.SQLite creates a missing database file on open, so the
        /// first call also creates the library file.
        /// </summary>
        internal static void Execute(string connectionString, params string[] statements)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                foreach (string sql in statements)
                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
            }
        }

        /// <summary>
        /// A book imported by reference: the external store records where the file lies, reads it
        /// back from there, and deletes it only when the transaction that asked for it commits.
        /// </summary>
        [Fact]
        public void TheExternalStoreKeepsTheBookWhereItLiesAndDeletesItOnlyOnCommit()
        {
            string connectionString = "Data Source=" + Path.Combine(root, "library.fbl");
            // Only the Books columns this test needs: an extension for book 1, and the FileName
            // column the store fills in.
            Execute(connectionString, "CREATE TABLE Books (BookId INTEGER PRIMARY KEY, Extension TEXT, FileName TEXT)",
                "INSERT INTO Books (BookId, Extension) VALUES (1, 'fb2')");
            string path = new Book { Title = "Пикник на обочине", Genre = "sf", DocumentId = "doc-1" }.Write(Path.Combine(root, "picnic.fb2"));
            var library = new OpenLibrary(connectionString);
            // A child container. Its catalog holds the store and event aggregator, and the batch
            // adds the library, the file manager and a 7-Zip library. Anything else is looked up
            // in the class container.
            var storeParts = new CompositionContainer(new TypeCatalog(typeof(FileStorageService), typeof(EventAggregator)), container);
            var batch = new CompositionBatch();
            batch.AddExportedValue<IConnectionProvider>(library);
            batch.AddExportedValue<IDatabaseInfoProvider>(library);
            batch.AddExportedValue<IFileSystemManager>(manager);
            batch.AddExportedValue(new SevenZipLibrary("7z.dll"));
            storeParts.Compose(batch);
            // The store is taken by its concrete type from the composed parts.
            IStorageService storage = storeParts.GetExportedValue<FileStorageService>();
            IFileObject file = manager.ResolveFile(path);

            // In the caller's transaction, as the import stores a book (a scope of the store's own
            // reads uncommitted, which SQLite refuses).
            using (var scope = new TransactionScope())
            {
                // Stores book 1 by reference, giving its parsed metadata and the file's name.
                storage.InsertBook(new BookInfo { BookId = 1 }, ReadThroughFactory(path), file.Name, null);
                scope.Complete();
            }

            // The row records the file's URI.
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
                Assert.Equal(file.Name.URI, db.GetTable<BookInfo>().Where(x => x.BookId == 1).Select(x => x.FileName).Single());
            Assert.True(storage.IsBookExists(new BookInfo { BookId = 1 }));
            // Content read back through the store is the file on disk, byte for byte.
            using (Stream content = storage.GetBookContent(new BookInfo { BookId = 1 }))
            using (var copy = new MemoryStream())
            {
                content.CopyTo(copy);
                Assert.Equal(File.ReadAllBytes(path), copy.ToArray());
            }

            // This scope is never completed, so it rolls back when disposed and the delete never
            // happens.
            using (new TransactionScope())
                storage.DeleteBook(new BookInfo { BookId = 1 });
            Assert.True(File.Exists(path));

            using (var scope = new TransactionScope())
            {
                // Even inside a completed scope, the file stays until the scope commits on
                // dispose.
                storage.DeleteBook(new BookInfo { BookId = 1 });
                Assert.True(File.Exists(path));
                scope.Complete();
            }
            // Only after the commit is the file gone from disk.
            Assert.False(File.Exists(path));
        }

        /// <summary>
        /// The runner logs what became of each entry: a malformed book as ParsingError, a file that
        /// went away after the scan as ArchiveError; the saved log reopens with the same entries,
        /// and a cleared log is empty.
        /// </summary>
        [Fact]
        public void TheRunnerLogsFailedEntriesAndItsLogReopens()
        {
            string connectionString = "Data Source=" + Path.Combine(root, "library.fbl");
            string folder = Path.Combine(root, "books");
            Directory.CreateDirectory(folder);
            // Malformed XML for a ParsingError, next to a good book whose file is about to vanish.
            File.WriteAllText(Path.Combine(folder, "broken.fb2"), "<" + N(2004106543) + "><" + N(2004106557) + ">");
            string gone = new Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-2" }.Write(Path.Combine(folder, "solaris.fb2"));
            var strategy = new FileSystemImportStrategy(manager, container.GetExportedValue<IMimeDatabase>(), container.GetExportedValue<IBookFormatFactory>());
            // Without IncludeSubDirs the scan stays in the folder itself, which here holds just
            // the two books.
            var source = new FileSystemImportSource("library-1") { FileObject = manager.ResolveFile(folder), SelectFoundFiles = true };
            // The runner is set up by hand with a connection provider and the file manager.
            // Neither document gets as far as a library write.
            var runner = new ImportRunner(strategy, source) { ConnectionProvider = new OpenLibrary(connectionString), FileSystemManager = manager };
            runner.Scan(new TaskToken("Import", 0, true));
            // The file is deleted after Scan but before Process, so an entry remains whose file is
            // gone. Process logs it as ArchiveError, not ParsingError.
            File.Delete(gone);

            // The count is the two scanned entries, as Import passes runner.Entries.Count.
            runner.Process(new TaskToken("Import", 2, true));

            Dictionary<string, ImportStatus> statuses = runner.Documents.ToDictionary(x => Path.GetFileName(x.FileName), x => x.Status);
            Assert.Equal(ImportStatus.ParsingError, statuses["broken.fb2"]);
            Assert.Equal(ImportStatus.ArchiveError, statuses["solaris.fb2"]);
            // Every failed document carries error text, whatever kind of error it was.
            Assert.All(runner.Documents, x => Assert.False(string.IsNullOrEmpty(x.ErrorText)));

            string log = Path.Combine(root, "import.log");
            // The log is saved before clearing. ClearLog then empties both the documents and the
            // entries.
            runner.SaveLog(log);
            runner.ClearLog();
            Assert.Empty(runner.Documents);
            Assert.Empty(runner.Entries);

            // The strategy supplies a serializer for its own log format. ReadFrom reads the whole
            // file, and Load rebuilds a fresh runner's lists from it.
            ImportLogSerializer serializer = strategy.CreateOptions();
            using (var xml = new XmlTextReader(log))
                serializer.ReadFrom(xml);
            var reopened = new ImportRunner(strategy, source);
            reopened.Load(serializer);
            Assert.Equal(statuses, reopened.Documents.ToDictionary(x => Path.GetFileName(x.FileName), x => x.Status));
            // Both scanned entries come back with the documents.
            Assert.Equal(2, reopened.Entries.Count);
        }

        /// <summary>The program's window as the service provider: the open library's book store.</summary>
        private sealed class LibraryServices : Fb2Library.Providers.IServiceProvider
        {
            /// <summary>
            /// OpenImportLibrary sets this after composition to the composed store.
            /// </summary>
            public IStorageService Storage { get; set; }
        }

        /// <summary>
        /// An open library (opened as ArchiveDatabaseFactory opens one: isolation levels mapped onto
        /// SQLite's) with the parts an import composes, the book store by reference, and a genre
        /// catalog in the string table's markers holding "sf".
        /// </summary>
        private CompositionContainer OpenImportLibrary(string connectionString, SevenZipLibrary sevenZip)
        {
            // Creates only the tables and columns an import writes: the book's row, authors and
            // their synonyms, translators, document authors, series, and the link tables.
            Execute(connectionString, "CREATE TABLE Authors (AuthorId INTEGER PRIMARY KEY, FirstName TEXT, MiddleName TEXT, LastName TEXT, NickName TEXT, EMail TEXT, Homepage TEXT, Info TEXT, FullName TEXT, DisplayName TEXT)",
                "CREATE TABLE AUTOR_SYNONIMS (Id INTEGER PRIMARY KEY, AuthorId INTEGER, FirstName TEXT, MiddleName TEXT, LastName TEXT, NickName TEXT)",
                "CREATE TABLE TRANSLATE (AuthorId INTEGER PRIMARY KEY, FirstName TEXT, MiddleName TEXT, LastName TEXT, NickName TEXT, EMail TEXT, Homepage TEXT)",
                "CREATE TABLE DOCAUTHOR (AuthorId INTEGER PRIMARY KEY, FirstName TEXT, MiddleName TEXT, LastName TEXT, NickName TEXT)",
                "CREATE TABLE Sequences (SequenceId INTEGER PRIMARY KEY, SequenceName TEXT)",
                "CREATE TABLE Books (BookId INTEGER PRIMARY KEY, BookTitle TEXT, Genrelist TEXT, AuthorList TEXT, Annotation TEXT, DateUpdated DATETIME, Coverpage BLOB, Userid INTEGER, " +
                "Id TEXT, Version TEXT, FileSize INTEGER, FileName TEXT, FilePath TEXT, FileDate DATETIME, DateInserted DATETIME, SequenceId INTEGER, Sequence TEXT, SequenceNumber TEXT)",
                "CREATE TABLE BOOK_AUTOR (BookId INTEGER, AuthorId INTEGER)", "CREATE TABLE BOOK_SEQUENCE (BookId INTEGER, SequenceId INTEGER, SEQNUMBER TEXT)",
                "CREATE TABLE BOOK_GENRE (BookId INTEGER, GenreId TEXT)", "CREATE TABLE BOOK_TRANSLATE (BookId INTEGER, AuthorId INTEGER)",
                "CREATE TABLE BOOK_DOCAUTOR (BookId INTEGER, AuthorId INTEGER, SortKey INTEGER)");
            var library = new OpenLibrary(connectionString);
            var services = new LibraryServices();
            // A child of the class container. The catalog adds data access, the genre catalog, the
            // event aggregator, the book info service and the store. The batch supplies the
            // library, a user, the file manager, 7-Zip and the service provider.
            var parts = new CompositionContainer(new TypeCatalog(typeof(DataAccessBase), typeof(GroupCatalog), typeof(EventAggregator), typeof(BookInfoService), typeof(FileStorageService)), container);
            var batch = new CompositionBatch();
            batch.AddExportedValue<IConnectionProvider>(library);
            batch.AddExportedValue<IDatabaseInfoProvider>(library);
            batch.AddExportedValue<IUserInfoProvider>(new LibraryUser());
            batch.AddExportedValue<IFileSystemManager>(manager);
            batch.AddExportedValue(sevenZip);
            batch.AddExportedValue<Fb2Library.Providers.IServiceProvider>(services);
            parts.Compose(batch);
            // Filled in after Compose, because these parts exist only once composed. The library
            // and services objects were exported before that, so anything holding them sees these
            // values when it reads them later.
            library.AccessProvider = parts.GetExportedValue<DataAccessBase>();
            services.Storage = parts.GetExportedValue<FileStorageService>();
            // A group element whose marker attribute is "fiction", holding one genre element whose
            // marker attribute is "sf". Element and attribute names come from the string table.
            // Books in "sf" find their genre here.
            using (var genres = new StringReader("<" + N(2004155123) + " " + N(2004210170) + "='fiction'><" + N(2004154687) + " " + N(2004210170) + "='sf'/></" + N(2004155123) + ">"))
            using (XmlReader xml = XmlReader.Create(genres))
                parts.GetExportedValue<GroupCatalog>().LoadGroups(xml);
            return parts;
        }

        /// <summary>MainWindow's import of a folder: the runner composed, the folder scanned and processed.</summary>
        private ImportRunner Import(CompositionContainer parts, string folder)
        {
            // A new strategy and runner for each call, scanning the folder and its subfolders with
            // every found file checked.
            var strategy = new FileSystemImportStrategy(manager, container.GetExportedValue<IMimeDatabase>(), container.GetExportedValue<IBookFormatFactory>());
            var runner = new ImportRunner(strategy, new FileSystemImportSource("library-1") { FileObject = manager.ResolveFile(folder), SelectFoundFiles = true, IncludeSubDirs = true });
            // Fills the runner's MEF imports from the library container. The runner log test set
            // ConnectionProvider and FileSystemManager by hand instead.
            parts.SatisfyImportsOnce(runner);
            runner.Scan(new TaskToken("Import", 0, true));
            // Processes as many entries as the scan found.
            runner.Process(new TaskToken("Import", runner.Entries.Count, true));
            return runner;
        }

        /// <summary>
        /// MainWindow's import of a folder into the open library, as the runner does it: each good
        /// book is written through the library's access provider and store with its authors,
        /// translator, series, genre and cover, and logged Added; the malformed one is logged
        /// ParsingError. Importing the folder again finds each book in the library by its document
        /// id: Duplicate, and no second row.
        /// </summary>
        [Fact]
        public void AFolderIsImportedIntoTheLibraryAndAgainAsDuplicates()
        {
            // MapIsolationLevels lets System.Data.SQLite accept isolation levels it does not
            // itself support by mapping them onto its own.
            string connectionString = "Data Source=" + Path.Combine(root, "library.fbl") + ";Flags=MapIsolationLevels";
            SevenZipLibrary sevenZip = new SevenZipLibrary("7z.dll");
            string folder = WriteBooksFolder(sevenZip);
            CompositionContainer parts = OpenImportLibrary(connectionString, sevenZip);

            // The first import: keyed by book file name, with archived books under their inner
            // names.
            Dictionary<string, ImportStatus> first = Import(parts, folder).Documents.ToDictionary(x => Path.GetFileName(x.FileName), x => x.Status);

            // Every good book is Added, including the two from archives, and only the malformed
            // one is a ParsingError.
            Assert.Equal(new Dictionary<string, ImportStatus> { { "picnic.fb2", ImportStatus.Added }, { "solaris.fb2", ImportStatus.Added }, { "snail.fb2", ImportStatus.Added },
                { "god.fb2", ImportStatus.Added }, { "broken.fb2", ImportStatus.ParsingError } }, first);
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
            {
                // Keyed by title, since the four titles differ.
                var books = db.GetTable<BookInfo>().Select(x => new { x.BookId, x.BookTitle, x.Genrelist, x.Sequence, x.SequenceNumber, x.Coverpage, x.FileName }).ToList().ToDictionary(x => x.BookTitle);
                Assert.Equal(4, books.Count);
                // Each book's genre list is the single "sf" from its file.
                Assert.All(books.Values, x => Assert.Equal("sf", x.Genrelist));
                Assert.Equal("Мир Полудня", books["Пикник на обочине"].Sequence);
                // The series number is stored as text.
                Assert.Equal("3", books["Пикник на обочине"].SequenceNumber);
                Assert.Equal(new byte[] { 0xFF, 0xD8, 1 }, books["Улитка на склоне"].Coverpage);
                // The archived book keeps its path inside the archive as its file name.
                Assert.EndsWith("snail.zip!/snail.fb2", books["Улитка на склоне"].FileName);
                int picnic = books["Пикник на обочине"].BookId;
                // Both authors of the first book are linked to it, read back through the link
                // table.
                Assert.Equal(new[] { "Аркадий", "Борис" }, db.GetTable<BookAuthor>().Where(x => x.BookId == picnic)
                    .Join(db.GetTable<Author>(), x => x.AuthorId, a => a.Id, (x, a) => a.FirstName).OrderBy(x => x).ToArray());
                // Only the translated book has a translator, and only that book gets a translator
                // link.
                Assert.Equal("Брускин", db.GetTable<Translator>().Select(x => x.LastName).Single());
                Assert.Equal(books["Solaris"].BookId, db.GetTable<BookTranslator>().Select(x => x.BookId).Single());
                // The series and genre pages find the books through their links.
                Assert.Equal("3", db.GetTable<BookSequence>().Where(x => x.BookId == picnic).Select(x => x.SequenceNumber).Single());
                // All four books are linked to "sf".
                Assert.Equal(4, db.GetTable<BookGenre>().Count(x => x.GenreId == "sf"));
            }

            // A second import over the same parts. Each good book's document id is already in the
            // library, so it is a Duplicate, and the broken book fails again.
            Dictionary<string, ImportStatus> again = Import(parts, folder).Documents.ToDictionary(x => Path.GetFileName(x.FileName), x => x.Status);

            Assert.Equal(new Dictionary<string, ImportStatus> { { "picnic.fb2", ImportStatus.Duplicate }, { "solaris.fb2", ImportStatus.Duplicate }, { "snail.fb2", ImportStatus.Duplicate },
                { "god.fb2", ImportStatus.Duplicate }, { "broken.fb2", ImportStatus.ParsingError } }, again);
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
                Assert.Equal(4, db.GetTable<BookInfo>().Count());
        }

        /// <summary>
        /// The process log's actions on a duplicate: "create new items" adds its book as a second
        /// book; "replace" writes the book over the library's book it duplicates (here a newer version
        /// of the document under a new title, which the library's book then carries), adding no row.
        /// </summary>
        [Fact]
        public void ADuplicateIsAddedAsANewBookOrReplacesTheLibrarysBook()
        {
            string connectionString = "Data Source=" + Path.Combine(root, "library.fbl") + ";Flags=MapIsolationLevels";
            CompositionContainer parts = OpenImportLibrary(connectionString, new SevenZipLibrary("7z.dll"));
            string folder = Path.Combine(root, "books");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "picnic.fb2");
            new Book { Title = "Пикник на обочине", Genre = "sf", DocumentId = "doc-1" }.Write(path);
            // The first import adds the book. Its id is kept to check the replace later.
            int bookId = Import(parts, folder).Documents.Single().BookId.Value;

            ImportRunner again = Import(parts, folder);
            // Adds the duplicate anyway. It becomes Added with a new id, leaving two rows with the
            // same document id.
            again.CreateNewItems(again.Documents.ToList(), new TaskToken("Import", 1, true));

            Assert.Equal(ImportStatus.Added, again.Documents.Single().Status);
            Assert.NotEqual(bookId, again.Documents.Single().BookId);
            // Same document id, higher version and a new title, so the next import reports a newer
            // duplicate.
            new Book { Title = "Пикник на обочине (2)", Genre = "sf", DocumentId = "doc-1", Version = "2.0" }.Write(path);
            ImportRunner changed = Import(parts, folder);
            Assert.Equal(ImportStatus.DuplicateNewer, changed.Documents.Single().Status);
            // Replace rewrites the library's book in place and marks the document Updated.
            changed.ReplaceItems(changed.Documents.ToList(), new TaskToken("Import", 1, true));

            Assert.Equal(ImportStatus.Updated, changed.Documents.Single().Status);
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
            {
                // Two rows: the original and the one created as new. Replace added none.
                Assert.Equal(2, db.GetTable<BookInfo>().Count());
                // The original id now carries the new title and version.
                var replaced = db.GetTable<BookInfo>().Where(x => x.BookId == bookId).Select(x => new { x.BookTitle, x.Version }).Single();
                Assert.Equal("Пикник на обочине (2)", replaced.BookTitle);
                Assert.Equal("2.0", replaced.Version);
            }
        }

        /// <summary>
        /// The import view's two books for a duplicate in the log: the source book as its file gives it
        /// and the library's book it duplicates (which "open library book" opens), read from the library
        /// with its authors.
        /// </summary>
        [Fact]
        public void ADuplicatesSourceBookAndLibraryBookAreReadForTheLog()
        {
            string connectionString = "Data Source=" + Path.Combine(root, "library.fbl") + ";Flags=MapIsolationLevels";
            CompositionContainer parts = OpenImportLibrary(connectionString, new SevenZipLibrary("7z.dll"));
            // The tables the brief info of a library book reads besides those the import writes.
            Execute(connectionString, "ALTER TABLE Books ADD COLUMN Extension TEXT", "CREATE TABLE Genres (GenreId INTEGER PRIMARY KEY, GenreCode TEXT, RuDescription TEXT, EnDescription TEXT)");
            string folder = Path.Combine(root, "books");
            Directory.CreateDirectory(folder);
            new Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-2", Authors = new[] { new Person { First = "Stanisław", Last = "Lem" } } }.Write(Path.Combine(folder, "solaris.fb2"));
            // The first import adds the book and the second finds it as a Duplicate, so the only
            // document is that duplicate.
            Import(parts, folder);
            ImportRunner again = Import(parts, folder);
            Fb2DocumentEntry duplicate = again.Documents.Single();

            // Source info is read by the strategy from the file. Library info is read from the
            // library row that the duplicate's BookId names.
            BriefBookInfo source = again.Strategy.GetBriefInfo(again.Source, duplicate);
            BriefBookInfo library = again.GetLibraryBookInfo(duplicate);

            Assert.Equal("Solaris", source.BookTitle);
            // A duplicate's BookId is the id of the library book it matches.
            Assert.Equal(duplicate.BookId, library.BookId);
            Assert.Equal("Solaris", library.BookTitle);
            Assert.Equal(new[] { "Lem" }, library.Authors.Select(x => x.LastName).ToArray());
            // The library book records the file it was imported from.
            Assert.EndsWith("solaris.fb2", library.FileName);
        }

        /// <summary>
        /// "Reprocess" on the log: a book that failed its read is read again once it is mended, and
        /// goes into the library.
        /// </summary>
        [Fact]
        public void AMendedBookIsReprocessedIntoTheLibrary()
        {
            string connectionString = "Data Source=" + Path.Combine(root, "library.fbl") + ";Flags=MapIsolationLevels";
            CompositionContainer parts = OpenImportLibrary(connectionString, new SevenZipLibrary("7z.dll"));
            string folder = Path.Combine(root, "books");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "solaris.fb2");
            // Only an opening root element: malformed XML, logged as a ParsingError.
            File.WriteAllText(path, "<" + N(2004106543) + ">");
            ImportRunner runner = Import(parts, folder);
            Assert.Equal(ImportStatus.ParsingError, runner.Documents.Single().Status);
            // A valid book is written over the same path, where the logged document still points.
            new Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-2" }.Write(path);

            // Reprocess reads the logged documents again and runs them through to the library.
            runner.Reprocess(runner.Documents.ToList(), new TaskToken("Import", 1, true));

            Assert.Equal(ImportStatus.Added, runner.Documents.Single().Status);
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
                Assert.Equal("Solaris", db.GetTable<BookInfo>().Where(x => x.BookId == runner.Documents.Single().BookId).Select(x => x.BookTitle).Single());
        }

        /// <summary>
        /// "Delete source file" on the log: the file goes from the disk, its entry from the log.
        /// </summary>
        [Fact]
        public void DeletingASourceFileTakesItFromTheDiskAndTheLog()
        {
            string folder = Path.Combine(root, "books");
            Directory.CreateDirectory(folder);
            string broken = Path.Combine(folder, "broken.fb2");
            // Malformed, so the only logged document fails its read before any library write.
            File.WriteAllText(broken, "<" + N(2004106543) + ">");
            var strategy = new FileSystemImportStrategy(manager, container.GetExportedValue<IMimeDatabase>(), container.GetExportedValue<IBookFormatFactory>());
            // No library tables are created here, since the only document never reaches a write.
            var runner = new ImportRunner(strategy, new FileSystemImportSource("library-1") { FileObject = manager.ResolveFile(folder), SelectFoundFiles = true })
                { ConnectionProvider = new OpenLibrary("Data Source=" + Path.Combine(root, "library.fbl")), FileSystemManager = manager };
            runner.Scan(new TaskToken("Import", 0, true));
            runner.Process(new TaskToken("Import", 1, true));

            // Deletes each listed document's source file and drops it from both the documents and
            // the entries.
            runner.DeleteSourceFiles(runner.Documents.ToList());

            Assert.False(File.Exists(broken));
            Assert.Empty(runner.Documents);
            Assert.Empty(runner.Entries);
        }

        /// <summary>
        /// A collection file indexed as the program does it: FictionBookImporter turns its items
        /// into the SQLite library's import commands, and the batch runs them in one transaction.
        /// </summary>
        [Fact]
        public void ACollectionFileIsIndexedIntoTheLibrary()
        {
            string connectionString = "Data Source=" + Path.Combine(root, "library.fbl");
            // The collection schema: genre groups, genres, authors, series, books, and their
            // author and genre links.
            Execute(connectionString, "CREATE TABLE GRGENRE (Id TEXT PRIMARY KEY, RuName TEXT, EnName TEXT)",
                "CREATE TABLE Genres (GenreId INTEGER PRIMARY KEY, GenreCode TEXT, ParentCode TEXT, RuDescription TEXT, EnDescription TEXT)",
                "CREATE TABLE Authors (AuthorId INTEGER PRIMARY KEY, FirstName TEXT, MiddleName TEXT, LastName TEXT, NickName TEXT, FullName TEXT)",
                "CREATE TABLE Sequences (SequenceId INTEGER PRIMARY KEY, SequenceName TEXT)",
                "CREATE TABLE Books (BookId INTEGER PRIMARY KEY, BookTitle TEXT, Genrelist TEXT, AuthorList TEXT, Lang TEXT, SrcLang TEXT, Version TEXT, " +
                "SequenceId INTEGER, Sequence TEXT, SequenceNumber TEXT, Extension TEXT, FileSize INTEGER, FilePath TEXT, DateInserted DATETIME)",
                "CREATE TABLE BOOK_AUTOR (BookId INTEGER, AuthorId INTEGER)",
                "CREATE TABLE BOOK_GENRE (BookId INTEGER, GenreId TEXT)");
            string path = Path.Combine(root, "collection.xml");
            // A collection file in plain element names: a genre group, a genre, two authors, a
            // series, one book, and the book's author and genre links.
            File.WriteAllText(path,
                "<FictionBook version='20240101'>" +
                "<genre-group id='1' name='Фантастика' en-name='Science fiction' code='sf_all'/>" +
                "<genre id='10' group-id='1' code='sf' desc='Научная фантастика' en-desc='Science fiction'/>" +
                "<author id='5' first-name='Аркадий' last-name='Стругацкий' full-name='Стругацкий Аркадий'/>" +
                "<author id='6' first-name='Борис' middle-name='Натанович' last-name='Стругацкий'/>" +
                "<sequence id='7' name='Мир Полудня'/>" +
                "<book id='100' title='Пикник на обочине' lang='ru' version='1.5' file-type='fb2' file-size='1234' sequence-id='7' sequence-name='Мир Полудня' part-number='3'/>" +
                "<book-author author-id='5' book-id='100'/><book-author author-id='6' book-id='100'/>" +
                "<book-genre book-id='100' genre-id='sf'/>" +
                "</FictionBook>");
            // ImportCommandFactory is resolved from a container that also holds
            // GenericCommandFactory.
            IImportCommandFactory factory = new CompositionContainer(new TypeCatalog(typeof(GenericCommandFactory), typeof(ImportCommandFactory)))
                .GetExportedValue<ImportCommandFactory>();

            List<AbstractImportCommand> commands;
            FictionBookImporter importer;
            using (var reader = new XmlTextReader(path))
            {
                // The importer starts from the root element.
                reader.MoveToContent();
                importer = new FictionBookImporter(reader, factory, "library-1");
                // ToList turns the whole file into commands before the reader is disposed. The
                // commands then run after it is closed.
                commands = importer.EnumerateCommands().ToList();
            }
            // All commands run on one DbManager inside a single transaction committed at the end.
            // importer.Context is shared by every command.
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
            using (IDbTransaction transaction = db.BeginTransaction())
            {
                foreach (AbstractImportCommand command in commands)
                    command.Execute(db, importer.Context);
                transaction.Commit();
            }

            // Version is the root's version attribute, taken as text.
            Assert.Equal("20240101", importer.Version);
            // The highest ids seen: authors 5 and 6 give 6, the one book gives 100, and the one
            // series gives 7.
            Assert.Equal(6, importer.MaxAuthorId);
            Assert.Equal(100, importer.MaxBookId);
            Assert.Equal(7, importer.MaxSequenceId);
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
            {
                // The group's code becomes its key. The genre's group-id 1 resolves to that code
                // as its parent.
                Assert.Equal("Фантастика", db.GetTable<GenreGroup>().Single(x => x.Id == "sf_all").RuName);
                Assert.Equal("sf_all", db.GetTable<GenreInfo>().Where(x => x.GenreCode == "sf").Select(x => x.ParentCode).Single());
                Assert.Equal(new[] { "Аркадий", "Борис" }, db.GetTable<Author>().OrderBy(x => x.AuthorId).Select(x => x.FirstName).ToArray());
                Assert.Equal("Мир Полудня", db.GetTable<Fb2Library.Entities.SequenceInfo>().Where(x => x.SequenceId == 7).Select(x => x.SequenceName).Single());
                var book = db.GetTable<BookInfo>().Where(x => x.BookId == 100).Select(x => new { x.BookTitle, x.SequenceId, x.SequenceNumber, x.Extension, x.FileSize }).Single();
                Assert.Equal("Пикник на обочине", book.BookTitle);
                Assert.Equal(7, book.SequenceId);
                // part-number "3" is stored as "03", padded to two digits.
                Assert.Equal("03", book.SequenceNumber);
                Assert.Equal("fb2", book.Extension);
                Assert.Equal(1234, book.FileSize);
                // Both book-author items become links for book 100.
                Assert.Equal(new[] { 5, 6 }, db.GetTable<BookAuthor>().Where(x => x.BookId == 100).Select(x => x.AuthorId).OrderBy(x => x).ToArray());
                Assert.Equal("sf", db.GetTable<BookGenre>().Where(x => x.BookId == 100).Select(x => x.GenreId).Single());
            }
        }

        /// <summary>
        /// The tables a book's write fills (the record, its people and their links), with book 4 in them.
        /// </summary>
        internal static readonly string[] BookTables =
        {
            "CREATE TABLE Authors (AuthorId INTEGER PRIMARY KEY, FirstName TEXT, MiddleName TEXT, LastName TEXT, NickName TEXT, EMail TEXT, Homepage TEXT, Info TEXT, FullName TEXT, DisplayName TEXT)",
            "CREATE TABLE AUTOR_SYNONIMS (Id INTEGER PRIMARY KEY, AuthorId INTEGER, FirstName TEXT, MiddleName TEXT, LastName TEXT, NickName TEXT)",
            "CREATE TABLE Books (BookId INTEGER PRIMARY KEY, BookTitle TEXT, Genrelist TEXT, AuthorList TEXT, Annotation TEXT, DateUpdated DATETIME, Coverpage BLOB, Userid INTEGER, " +
            "Id TEXT, Version TEXT, FileSize INTEGER, FilePath TEXT, FileDate DATETIME, DateInserted DATETIME)",
            "INSERT INTO Books (BookId, BookTitle) VALUES (4, 'Пикник на обочине')",
            "CREATE TABLE BOOK_AUTOR (BookId INTEGER, AuthorId INTEGER)", "CREATE TABLE BOOK_GENRE (BookId INTEGER, GenreId TEXT)",
            "CREATE TABLE BOOK_SEQUENCE (BookId INTEGER, SequenceId INTEGER, SEQNUMBER TEXT)", "CREATE TABLE BOOK_TRANSLATE (BookId INTEGER, AuthorId INTEGER)",
            "CREATE TABLE BOOK_DOCAUTOR (BookId INTEGER, AuthorId INTEGER, SortKey INTEGER)"
        };

        /// <summary>
        /// A fixed authorized user with id 3 who may edit. The new book's Userid comes from
        /// CurrentUserId.
        /// </summary>
        internal sealed class LibraryUser : IUserInfoProvider
        {
            public int CurrentUserId { get { return 3; } }
            public string CurrentUserName { get { return "reader"; } }
            public bool IsAuthorized { get { return true; } }
            public bool IsOwner { get { return true; } }
            public bool CanEdit { get { return true; } }
        }

        /// <summary>
        /// The import writes a new book (BookId 0) through the library's access provider: it gets a
        /// Books row with its title and user, its id is handed back on the book, and its author is
        /// created and linked.
        /// </summary>
        [Fact]
        public void ANewBookIsInsertedWithItsAuthorLinks()
        {
            string connectionString = "Data Source=" + Path.Combine(root, "library.fbl");
            // Book 4 is already seeded, so the new row takes the next SQLite rowid.
            Execute(connectionString, BookTables);
            string path = new Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-2", Authors = new[] { new Person { First = "Stanisław", Last = "Lem" } } }.Write(Path.Combine(root, "solaris.fb2"));
            var library = new OpenLibrary(connectionString);
            // Composed without the class container as parent. The test reads the book itself
            // through ReadThroughFactory.
            var parts = new CompositionContainer(new TypeCatalog(typeof(DataAccessBase), typeof(GroupCatalog), typeof(EventAggregator)));
            var batch = new CompositionBatch();
            batch.AddExportedValue<IConnectionProvider>(library);
            batch.AddExportedValue<IDatabaseInfoProvider>(library);
            batch.AddExportedValue<IUserInfoProvider>(new LibraryUser());
            parts.Compose(batch);
            // A fresh BookInfo has BookId 0, which makes the write an insert.
            var book = new BookInfo();

            IDataAccessResult result;
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
                result = parts.GetExportedValue<DataAccessBase>().UpdateFictionBook(db, book, ReadThroughFactory(path), UpdateBookFields.All);

            // Worked: the seeded book is 4, so the inserted one is 5.
            Assert.Equal(5, book.BookId);
            Assert.Equal(5, result.BookInfo.BookId);
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
            {
                var row = db.GetTable<BookInfo>().Where(x => x.BookId == 5).Select(x => new { x.BookTitle, x.Userid }).Single();
                Assert.Equal("Solaris", row.BookTitle);
                // Userid comes from LibraryUser's CurrentUserId, which is 3.
                Assert.Equal(3, row.Userid);
                int lem = db.GetTable<Author>().Where(x => x.LastName == "Lem").Select(x => x.Id).Single();
                // The author is created once and linked once to the new book.
                Assert.Equal(new[] { lem }, db.GetTable<BookAuthor>().Where(x => x.BookId == 5).Select(x => x.AuthorId).ToArray());
            }
        }

        [Fact]
        public void TheMimeDatabaseFindsATypeByFileNameExtensionOrName()
        {
            IMimeDatabase mimeDatabase = container.GetExportedValue<IMimeDatabase>();

            // Extension matching ignores case and any folder path, so ".FB2" gives FB2.
            Assert.Equal(DefaultMimeTypes.Fb2, mimeDatabase.GetFileType(@"C:\Books\Пикник.FB2"));
            // The compound .fb2.zip name gives the zipped FB2 type, not plain zip.
            Assert.Equal(DefaultMimeTypes.ApplicationFb, mimeDatabase.GetFileType("picnic.fb2.zip"));
            // A bare extension is looked up too, with or without its dot.
            Assert.Equal("application/zip", mimeDatabase.GetFileType(".zip").Name);
            Assert.Equal("application/x-7z-compressed", mimeDatabase.GetFileType("7z").Name);
            // An unknown extension gives null rather than a default type.
            Assert.Null(mimeDatabase.GetFileType("notes.txt"));
            // GetMimeType accepts either an extension or a type name.
            Assert.Equal(DefaultMimeTypes.Fb2, mimeDatabase.GetMimeType(".fb2"));
            Assert.Equal(".zip", mimeDatabase.GetMimeType("application/zip").DefaultExtension);
            // The zip type is among the known archive formats.
            Assert.Contains(mimeDatabase.GetMimeType("application/zip").Name, MimeUtils.KnownArchiveFormats);
        }
        [Fact]
        public void CollectionFilesBookInASeriesIsWrittenByTheProgramsGenericCommands()
        {
            // This file lies outside root, and the finally block removes it whether the test
            // passes or fails.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fbl");
            string connectionString = "Data Source=" + file;
            try
            {
                using (var db = new DbManager(new SqliteDataProvider(), connectionString))
                {
                    // Only the series link table is needed by the single item below.
                    db.SetCommand("CREATE TABLE BOOK_SEQUENCE (BookId INTEGER, SequenceId INTEGER, SEQNUMBER TEXT)").ExecuteNonQuery();

                    // As a library imports a collection file: the importer reads it into the commands the
                    // "Generic" factory hands out, and each runs on the library.
                    var container = new CompositionContainer(new TypeCatalog(typeof(GenericCommandFactory)));
                    // The factory is fetched by the contract name "Generic".
                    var factory = container.GetExportedValue<IImportCommandFactory>("Generic");
                    // One series link item: series 3, book 7, part 2.
                    var reader = new XmlTextReader(new StringReader("<FictionBook version=\"1\"><book-sequence sequence-id=\"3\" book-id=\"7\" part-number=\"2\" /></FictionBook>"));
                    reader.MoveToContent();
                    // The importer reads the item the reader stands on.
                    reader.Read();
                    // Each command runs on this DbManager with its own new DefaultImportContext.
                    foreach (AbstractImportCommand command in new FictionBookImporter(reader, factory, "db").EnumerateCommands())
                        command.Execute(db, new DefaultImportContext());

                    BookSequence row = db.GetTable<BookSequence>().Single();
                    Assert.Equal(7, row.BookId);
                    Assert.Equal(3, row.SequenceId);
                    // part-number "2" is stored as given through these commands.
                    Assert.Equal("2", row.SequenceNumber);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
