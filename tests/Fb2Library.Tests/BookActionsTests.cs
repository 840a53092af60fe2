/*
 * Runs the library's author merging and deletion, archive export, file naming, database book
 * storage and book-info editing against real databases. Each test instance seeds a Firebird
 * library with three authors, five book-author links and one synonym, and reserves a temporary
 * folder for output files and a SQLite file. Most tests build a service through MEF: Compose
 * supplies the library connection, a provider without storage and an event aggregator. Others
 * create a tracker or node over a book directly. The tests then read rows back through BLToolkit's
 * DbManager or check the files written under the folder, and Dispose clears SQLite's pools,
 * deletes the folder and drops the Firebird file.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Transactions;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Entities;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Storage;
using VirtualFileSystem.SevenZip;
using Xunit;
using IServiceProvider = Fb2Library.Providers.IServiceProvider;

namespace Fb2Library.Tests
{
    /// <summary>
    /// The book, author and export actions whose logic runs beneath WPF. The commands themselves derive from WPF's
    /// RoutedCommand, which Mono can't load, so they are followed through the code only (see README).
    /// </summary>
    public class BookActionsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the Guid in "N" form (32 hex digits, no
        /// hyphens) gives each test a folder of its own.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "book-actions-" + Guid.NewGuid().ToString("N"));
        private readonly string connectionString;
        /// <summary>
        /// Built by plain concatenation, not Path.Combine, so the name is appended directly to
        /// FirebirdData. The Guid keeps each test's database apart.
        /// </summary>
        private readonly string file = LibraryDatabaseTests.FirebirdData + "book-actions-" + Guid.NewGuid().ToString("N") + ".fdb";
        private readonly IConnectionProvider library;

        /// <summary>
        /// A library the program creates on Firebird with Tolstoy under two spellings (the second also as a synonym),
        /// Chekhov and their books.
        /// </summary>
        public BookActionsTests()
        {
            Directory.CreateDirectory(root);
            // Names a SQLite file that does not exist yet; only the book removal test creates
            // tables in it.
            connectionString = "Data Source=" + Path.Combine(root, "library.db");
            library = FirebirdSchemaTests.CreateLibrary(file, LibraryDatabaseTests.NewLibrary(Guid.NewGuid().ToString()));
            // Book 12 is linked to both author 1 and author 2. The merge and delete tests depend
            // on this, and the one synonym belongs to author 2.
            FirebirdSchemaTests.Execute(library, "INSERT INTO Authors (AuthorId, LastName, FirstName) VALUES (1, 'Tolstoy', 'Leo')",
                    "INSERT INTO Authors (AuthorId, LastName, FirstName) VALUES (2, 'Tolstoi', 'Lev')",
                    "INSERT INTO Authors (AuthorId, LastName, FirstName) VALUES (3, 'Chekhov', 'Anton')",
                    "INSERT INTO BOOK_AUTOR (BookId, AuthorId) VALUES (10, 1)", "INSERT INTO BOOK_AUTOR (BookId, AuthorId) VALUES (11, 2)",
                    "INSERT INTO BOOK_AUTOR (BookId, AuthorId) VALUES (12, 2)", "INSERT INTO BOOK_AUTOR (BookId, AuthorId) VALUES (12, 1)",
                    "INSERT INTO BOOK_AUTOR (BookId, AuthorId) VALUES (13, 3)",
                    "INSERT INTO AUTOR_SYNONIMS (AuthorId, LastName, FirstName) VALUES (2, 'Tolstoj', 'Lev')");
        }

        public void Dispose()
        {
            // Pooled SQLite connections can keep library.db open, which would make deleting the
            // folder fail.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(root, true);
            LibraryDatabaseTests.DropFirebird(file);
        }


        /// <summary>
        /// Storage is null, so services composed here reach the library only through the database
        /// connection.
        /// </summary>
        internal sealed class NoStorage : IServiceProvider
        {
            public IStorageService Storage { get { return null; } }
        }

        /// <summary>
        /// The TypeCatalog holds only the given types, so no other parts are discovered.
        /// GetExportedValue throws unless exactly one export of T exists.
        /// </summary>
        private T Compose<T>(params Type[] parts)
        {
            var container = new CompositionContainer(new TypeCatalog(parts));
            var batch = new CompositionBatch();
            batch.AddExportedValue<IConnectionProvider>(library);
            batch.AddExportedValue<IServiceProvider>(new NoStorage());
            batch.AddExportedValue<Fb2Library.EventBroker.IEventAggregator>(new Fb2Library.EventBroker.EventAggregator());
            container.Compose(batch);
            return container.GetExportedValue<T>();
        }

        /// <summary>
        /// Sorted ascending so the result compares element by element with the expected arrays.
        /// </summary>
        private int[] BooksOf(DbManager db, int authorId)
        {
            return db.GetTable<BookAuthor>().Where(ba => ba.AuthorId == authorId).Select(ba => ba.BookId).OrderBy(id => id).ToArray();
        }

        [Fact]
        public void MergingAuthorsMovesTheBooksAndRecordsTheSynonym()
        {
            var service = Compose<IAuthorInfoService>(typeof(AuthorInfoService));
            var token = new TaskToken("Merge", 100, false);

            // Merges author 2 into author 1. Before the merge author 1 has books 10 and 12 and
            // author 2 has 11 and 12, so the union is 10, 11, 12. Wait blocks until the returned
            // task finishes.
            service.MergeAuthors(token, 2, 1, false, true).Wait();

            using (DbManager db = library.CreateDbManager(library.ConnectionString))
            {
                // Book 12 had both authors and keeps one link.
                Assert.Equal(new[] { 10, 11, 12 }, BooksOf(db, 1));
                Assert.Empty(BooksOf(db, 2));
                Assert.False(db.GetTable<Author>().Any(a => a.AuthorId == 2));
                // Author 1 gains both "Tolstoi", the removed author's own name, and "Tolstoj",
                // that author's earlier synonym.
                Assert.Equal(new[] { "Tolstoi", "Tolstoj" }, db.GetTable<AuthorSynonym>().Where(s => s.AuthorId == 1).Select(s => s.LastName).OrderBy(n => n).ToArray());
            }
        }

        [Fact]
        public void MergingAnAuthorIntoItselfFails()
        {
            var service = Compose<IAuthorInfoService>(typeof(AuthorInfoService));

            // Wait rethrows a task's failure wrapped in an AggregateException, so the service's
            // own exception is checked as the inner one.
            var error = Assert.Throws<AggregateException>(() => service.MergeAuthors(new TaskToken("Merge", 100, false), 1, 1, false, false).Wait());
            Assert.IsType<MergeAuthorsException>(error.InnerException);
        }

        [Fact]
        public void SimilarAuthorsAreThoseAFewLettersApart()
        {
            var service = Compose<IAuthorInfoService>(typeof(AuthorInfoService));
            var tolstoy = new AuthorRecord { AuthorId = 1, Id = "1", LastName = "Tolstoy", FirstName = "Leo" };

            // Only author 2 is returned: author 1 itself is not, and Chekhov is far from Tolstoy.
            Assert.Equal(new[] { 2 }, service.FindSimularAuthors(tolstoy).Select(a => a.AuthorId).ToArray());
            // The distance is 2: one letter differs in each name, y to i in the last name and o to
            // v in the first.
            Assert.Equal(2, service.CalculateDistance(tolstoy, new AuthorRecord { LastName = "Tolstoi", FirstName = "Lev" }));
        }

        [Fact]
        public void DeletingAnAuthorRemovesItsLinksAndSynonyms()
        {
            var service = Compose<IAuthorInfoService>(typeof(AuthorInfoService));

            // Deletes author 2, whose links were to books 11 and 12.
            service.DeleteAuthor(new TaskToken("Delete", 100, false), 2, false, false).Wait();

            using (DbManager db = library.CreateDbManager(library.ConnectionString))
            {
                Assert.Equal(new[] { 1, 3 }, db.GetTable<Author>().Select(a => a.AuthorId).OrderBy(id => id).ToArray());
                Assert.Empty(BooksOf(db, 2));
                // Author 1's link to the shared book 12 survives the deletion of the other author.
                Assert.Equal(new[] { 10, 12 }, BooksOf(db, 1));
                // The synonyms table is empty because its only row belonged to author 2.
                Assert.Empty(db.GetTable<AuthorSynonym>().ToList());
            }
        }

        [Fact]
        public void ExportWritesTheBookAsTheOnlyEntryOfAZipAndASevenZipArchive()
        {
            // Only the two exporters are in the catalog; the SevenZipLibrary built from "7z.dll"
            // is supplied as a ready export.
            var container = new CompositionContainer(new TypeCatalog(typeof(ZipFb2Exporter), typeof(SevenZipExportService)));
            var batch = new CompositionBatch();
            batch.AddExportedValue(new SevenZipLibrary("7z.dll"));
            container.Compose(batch);
            byte[] book = Encoding.UTF8.GetBytes("<FictionBook>War and Peace</FictionBook>");

            // The options pages and the user tools find the exporters by their metadata.
            var exporters = container.GetExports<IExportService, IExportServiceMetadata>().ToDictionary(e => e.Metadata.ServiceId, e => e.Value);
            // ToDictionary throws on a repeated key, so this also checks that the two ServiceId
            // values differ.
            Assert.Equal(new[] { "SevenZippedFb2ExportService", "ZippedFb2ExportService" }, exporters.Keys.OrderBy(k => k).ToArray());

            foreach (var exporter in exporters)
            {
                string path = exporter.Value.Export(new MemoryStream(book), DefaultMimeTypes.Fb2, Path.Combine(root, "out"), "Tolstoy - War", false, 0);

                // The archive's extension follows the book's own; its suffix is a hidden string.
                string suffix = exporter.Key == "ZippedFb2ExportService" ? StringTable.ejy(2004105694) : StringTable.Get(2004105253);
                Assert.Equal(Path.Combine(root, "out", "Tolstoy - War.fb2" + suffix), path);
                using (SharpCompress.Archives.IArchive archive = SharpCompress.Archives.ArchiveFactory.OpenArchive(path))
                {
                    SharpCompress.Archives.IArchiveEntry entry = archive.Entries.Single();
                    // GetFileNameWithoutExtension drops only what follows the last dot, so the
                    // single entry must carry the archive's name minus its final extension.
                    Assert.Equal(Path.GetFileNameWithoutExtension(path), entry.Key);
                    var content = new MemoryStream();
                    using (Stream stream = entry.OpenEntryStream())
                        stream.CopyTo(content);
                    // The entry's content must be the exported bytes exactly.
                    Assert.Equal(book, content.ToArray());
                }

                // Without overwrite a second export of the same name gets a numbered file.
                string second = exporter.Value.Export(new MemoryStream(book), DefaultMimeTypes.Fb2, Path.Combine(root, "out"), "Tolstoy - War", false, 0);
                // The number goes straight after the name, before ".fb2" and the suffix: "Tolstoy
                // - War" becomes "Tolstoy - War1".
                Assert.Equal(Path.Combine(root, "out", "Tolstoy - War1.fb2" + suffix), second);
            }
        }

        [Fact]
        public void SavedBooksGetTheFolderAndNameTheNamingPatternGivesFromTheLibrary()
        {
            // Only book 10 gets a series, with number '1'; book 13 has none, which the pattern's
            // optional group relies on.
            FirebirdSchemaTests.Execute(library, "INSERT INTO Books (BookId, BookTitle, Lang) VALUES (10, 'War and Peace', 'ru')",
                    "INSERT INTO Books (BookId, BookTitle, Lang) VALUES (13, 'The Seagull', 'ru')",
                    "INSERT INTO Sequences (SequenceId, SequenceName) VALUES (1, 'Epics')",
                    "INSERT INTO BOOK_SEQUENCE (BookId, SequenceId, SEQNUMBER) VALUES (10, 1, '1')",
                    "INSERT INTO BOOK_GENRE (BookId, GenreId) VALUES (10, 'prose_classic')");
            var container = new CompositionContainer(new TypeCatalog(typeof(FileNameCreationService), typeof(Fb2Library.Services.GroupPatternElement),
                typeof(Fb2Library.Services.OptionPatternElement), typeof(AuthorLastNamePatternElement), typeof(AuthorFirstNamePatternElement),
                typeof(SequenceNumberElement), typeof(BookTitlePatternElement), typeof(ZipFb2Exporter)));
            var batch = new CompositionBatch();
            // The container itself is added as an export alongside the parts it builds.
            batch.AddExportedValue(container);
            batch.AddExportedValue(new SevenZipLibrary("7z.dll"));
            container.Compose(batch);
            var names = container.GetExportedValue<INameCreationService>();
            // The Zip exporter is picked by its contract name, the same ServiceId seen in the
            // export test.
            var exporter = container.GetExportedValue<IExportService>("ZippedFb2ExportService");

            // Author, then the series number and title; a group whose elements have no value drops out.
            char separator = Path.DirectorySeparatorChar;
            IFileNamePattern pattern = names.Parse("*NL*[ *NF*]" + separator + "[*SII* ]*BN*");
            foreach (int bookId in new[] { 10, 13 })
            {
                // CreateFileName gives a relative path. Its folder part becomes the output folder
                // under root and its last part becomes the book's name.
                string name = names.CreateFileName(pattern, new BookInfoAdapter(new BookInfo(bookId), library));
                exporter.Export(new MemoryStream(Encoding.UTF8.GetBytes("book " + bookId)), DefaultMimeTypes.Fb2,
                    Path.Combine(root, Path.GetDirectoryName(name)), Path.GetFileName(name), false, 0);
            }

            string suffix = ".fb2" + StringTable.ejy(2004105694);
            // Book 10 yields "Tolstoy Leo" as the folder and "01 War and Peace" as the name, so
            // the series number '1' is written as two digits.
            Assert.True(File.Exists(Path.Combine(root, "Tolstoy Leo", "01 War and Peace" + suffix)));
            // Book 13 has no series, so the bracketed group drops out together with its trailing
            // space, leaving just the title.
            Assert.True(File.Exists(Path.Combine(root, "Chekhov Anton", "The Seagull" + suffix)));
        }

        /// <summary>
        /// RemoveBookCommand hands each book to the library's store: a library that keeps its books in the database
        /// loses the stored file of the book, whose row stays behind as a book that is no longer there.
        /// </summary>
        [Fact]
        public void RemovingABookDropsTheFileTheLibraryDatabaseStores()
        {
            // A minimal Books table with only the columns this test needs. Both rows hold the same
            // four-byte blob, so they differ only in id and file name.
            ImportTests.Execute(connectionString, "CREATE TABLE Books (BookId INTEGER PRIMARY KEY, Extension TEXT, FileName TEXT, Text BLOB)",
                "INSERT INTO Books (BookId, Extension, FileName, Text) VALUES (10, 'fb2', 'War and Peace.fb2', X'504B0304'), (13, 'fb2', 'The Seagull.fb2', X'504B0304')");
            using (CompositionContainer container = ReaderTests.ComposeDatabaseStorage(connectionString))
            {
                IStorageService storage = container.GetExportedValue<IDatabaseStorage>();

                // In a caller's transaction: the store's own scope reads uncommitted, which SQLite refuses.
                using (var scope = new TransactionScope())
                {
                    storage.DeleteBook(new BookInfo(10));
                    scope.Complete();
                }

                // Only book 10 is reported missing; book 13 sharing the same table is left in
                // place.
                Assert.False(storage.IsBookExists(new BookInfo(10)));
                Assert.True(storage.IsBookExists(new BookInfo(13)));
            }
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
            {
                // Single throws unless exactly one row matches, so this proves the row itself
                // stays while its file data is cleared.
                BookInfo removed = db.GetTable<BookInfo>().Where(b => b.BookId == 10).Select(b => new BookInfo { BookId = b.BookId, FileName = b.FileName, Text = b.Text }).Single();
                Assert.Null(removed.Text);
                Assert.Null(removed.FileName);
            }
        }

        /// <summary>
        /// Editing a book's info: the publishing fields edited on the book's tracker reach the book's row through its
        /// change set, which is clean again once accepted.
        /// </summary>
        [Fact]
        public void EditedPublishingInfoIsWrittenToTheBookRow()
        {
            // YEAR is quoted because it is a reserved word in Firebird SQL.
            FirebirdSchemaTests.Execute(library, "INSERT INTO Books (BookId, BookName, Publisher, City, \"YEAR\") VALUES (10, 'War and Peace', 'Russkii Vestnik', 'Moscow', '1869')");
            var tracker = new BookInfoTracker(new BookInfo(10), library);

            tracker.Publisher = "Penguin";
            // Year is set as a number here, but the column holds text, which the assertion below
            // reads back as "2005".
            tracker.Year = 2005;
            Assert.True(tracker.IsChanged);
            using (DbManager db = library.CreateDbManager(library.ConnectionString))
            {
                tracker.ChangeSet.ApplyToDatabase(null, db);
                BookInfo row = db.GetTable<BookInfo>().Where(b => b.BookId == 10).Select(b => new BookInfo { BookName = b.BookName, Publisher = b.Publisher, City = b.City, Year = b.Year }).Single();
                // BookName and City keep their seeded values, so only the edited fields change in
                // the row.
                Assert.Equal(new[] { "War and Peace", "Penguin", "Moscow", "2005" }, new[] { row.BookName, row.Publisher, row.City, row.Year });
            }
            tracker.AcceptChanges();
            Assert.False(tracker.IsChanged);
        }

        /// <summary>
        /// A document author taken off the book loses its link when the change set is applied; one taken off and put
        /// back is no change to the links.
        /// </summary>
        [Fact]
        public void ARemovedDocumentAuthorLosesItsLinkUnlessPutBack()
        {
            // The test takes Authors[0] as the scanner and Authors[1] as the proofreader, which
            // matches their SortKey order of 0 and 1.
            FirebirdSchemaTests.Execute(library, "INSERT INTO Books (BookId, ProgrammUsed, Version) VALUES (10, 'FB Editor', '1.0')",
                "INSERT INTO DOCAUTHOR (AuthorId, FirstName, LastName) VALUES (1, 'Ivan', 'Scanner')",
                "INSERT INTO DOCAUTHOR (AuthorId, FirstName, LastName) VALUES (2, 'Petr', 'Proofreader')",
                "INSERT INTO BOOK_DOCAUTOR (BookId, AuthorId, SortKey) VALUES (10, 1, 0)", "INSERT INTO BOOK_DOCAUTOR (BookId, AuthorId, SortKey) VALUES (10, 2, 1)");
            var node = new BookInfoNode(new BookInfo(10), library);

            IAuthorInfoNode scanner = node.Authors[0];
            IAuthorInfoNode proofreader = node.Authors[1];
            node.Authors.Remove(scanner);
            node.Authors.Remove(proofreader);
            // After removing both and adding one back, the net change is only the scanner's
            // removal.
            node.Authors.Add(proofreader);
            // The program field is edited in the same change set, so one ApplyToDatabase writes
            // both the links and the row.
            node.ProgramUsed = "FictionBook Editor 2.6";
            using (DbManager db = library.CreateDbManager(library.ConnectionString))
            {
                node.ChangeSet.ApplyToDatabase(null, db);
                // Only the proofreader's link remains; the link that was removed and put back is
                // neither duplicated nor lost.
                Assert.Equal(new[] { 2 }, db.GetTable<BookDocAuthor>().Where(l => l.BookId == 10).Select(l => l.AuthorId).ToArray());
                Assert.Equal("FictionBook Editor 2.6", db.GetTable<BookInfo>().Where(b => b.BookId == 10).Select(b => b.ProgrammUsed).Single());
            }
        }

        /// <summary>
        /// A document date edited on its own reaches the book's row.
        /// </summary>
        [Fact]
        public void AnEditedDocumentDateAloneIsWrittenToTheBookRow()
        {
            FirebirdSchemaTests.Execute(library, "INSERT INTO Books (BookId, ProgrammUsed) VALUES (10, 'FB Editor')");
            var node = new BookInfoNode(new BookInfo(10), library);

            // Only the date is edited, and that alone must mark the node changed and reach the
            // row.
            node.Date = new DateTime(2005, 3, 1);
            Assert.True(node.IsChanged);
            using (DbManager db = library.CreateDbManager(library.ConnectionString))
            {
                node.ChangeSet.ApplyToDatabase(null, db);
                Assert.Equal(new DateTime(2005, 3, 1), db.GetTable<BookInfo>().Where(b => b.BookId == 10).Select(b => b.DocumentDateValue).Single());
            }
        }
    }
}
