using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.Data;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Services;
using Xunit;
using IServiceProvider = Fb2Library.Providers.IServiceProvider;

namespace Fb2Library.Tests
{
    /// <summary>
    /// The joins the pages and the book and author actions make through the event broker, where they run beneath
    /// WPF. The pages, the library browser, the collection commands and SaveToDiskCommand derive from WPF types that
    /// Mono can't load, so their composition is followed through the code only (see README).
    /// </summary>
    public class PageJoinsTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "page-joins-" + Guid.NewGuid().ToString("N"));
        private readonly string connectionString;

        public PageJoinsTests()
        {
            Directory.CreateDirectory(root);
            connectionString = "Data Source=" + Path.Combine(root, "library.db");
        }

        /// <summary>
        /// Three authors (Tolstoy 1, Tolstoi 2 with the synonym Tolstoj, Chekhov 3) and their books' links.
        /// </summary>
        private static readonly string[] AuthorsLibrary =
        {
            "CREATE TABLE Authors (AuthorId INTEGER PRIMARY KEY, LastName TEXT, MiddleName TEXT, FirstName TEXT, NickName TEXT, FullName TEXT, " +
            "FullNameFl TEXT, FullNameRu TEXT, DisplayName TEXT, EMail TEXT, Homepage TEXT, Info TEXT, LibraryId INTEGER, Visible INTEGER)",
            "CREATE TABLE BOOK_AUTOR (BookId INTEGER, AuthorId INTEGER)",
            "CREATE TABLE AUTOR_SYNONIMS (Id INTEGER PRIMARY KEY, AuthorId INTEGER, FirstName TEXT, MiddleName TEXT, LastName TEXT, NickName TEXT, Visible INTEGER)",
            "INSERT INTO Authors (AuthorId, LastName, FirstName, Visible) VALUES (1, 'Tolstoy', 'Leo', 1), (2, 'Tolstoi', 'Lev', 1), (3, 'Chekhov', 'Anton', 1)",
            "INSERT INTO BOOK_AUTOR VALUES (10, 1), (11, 2), (12, 2), (12, 1), (13, 3)",
            "INSERT INTO AUTOR_SYNONIMS (AuthorId, LastName, FirstName, Visible) VALUES (2, 'Tolstoj', 'Lev', 1)"
        };

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            Directory.Delete(root, true);
        }

        private CompositionContainer Compose(params Type[] parts)
        {
            var container = new CompositionContainer(new TypeCatalog(parts.Concat(new[] { typeof(EventAggregator), typeof(GroupCatalog) })));
            var library = new ImportTests.OpenLibrary(connectionString);
            var batch = new CompositionBatch();
            batch.AddExportedValue<IConnectionProvider>(library);
            batch.AddExportedValue<IDatabaseInfoProvider>(library);
            batch.AddExportedValue<IUserInfoProvider>(new ImportTests.LibraryUser());
            batch.AddExportedValue<IServiceProvider>(new BookActionsTests.NoStorage());
            container.Compose(batch);
            return container;
        }

        /// <summary>
        /// The author lookup the Firebird libraries import through (AuthorCache) hears that a merged author is gone,
        /// so no book is linked to its deleted row afterwards.
        /// </summary>
        [Fact]
        public void AMergedAuthorIsNoLongerFoundByTheImportsAuthorLookup()
        {
            ImportTests.Execute(connectionString, AuthorsLibrary);
            CompositionContainer parts = Compose(typeof(AuthorInfoService), typeof(AuthorCache));
            var lookup = parts.GetExportedValue<AuthorCache>();
            var tolstoi = new AuthorRecord { LastName = "Tolstoi", FirstName = "Lev" };

            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
            {
                Assert.Equal(2, lookup.FindAuthor(tolstoi, db).Id);

                parts.GetExportedValue<IAuthorInfoService>().MergeAuthors(new TaskToken("Merge", 100, false), 2, 1, false, false).Wait();

                Author found = lookup.FindAuthor(tolstoi, db);
                Assert.NotEqual(2, found == null ? 0 : found.Id);
            }
        }

        /// <summary>
        /// Writing a book announces what the pages count by: the author it created, then the new book with its
        /// authors; written again under another author, the book's author links before and after.
        /// </summary>
        [Fact]
        public void WritingABookAnnouncesItsNewAuthorThenTheBookAddedAndUpdated()
        {
            ImportTests.Execute(connectionString, ImportTests.BookTables);
            CompositionContainer parts = Compose(typeof(DataAccessBase));
            var heard = new List<string>();
            var events = parts.GetExportedValue<IEventAggregator>();
            events.GetEvent<AuthorAddedEvent>().Subscribe(ThreadOption.PublisherThread, true, e => heard.Add("author " + e.Author.Id));
            events.GetEvent<BookAddedEvent>().Subscribe(ThreadOption.PublisherThread, true, e => heard.Add("added " + e.Book.BookId + " by " + string.Join(",", e.Authors.Select(a => a.Id))));
            events.GetEvent<BookUpdatedEvent>().Subscribe(ThreadOption.PublisherThread, true, e => heard.Add("updated " + e.Book.BookId + " from " + string.Join(",", e.Authors) + " to " + string.Join(",", e.UpdatedAuthors)));
            var book = new BookInfo();

            using (var import = new ImportTests())
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
            {
                foreach (string author in new[] { "Lem", "Strugatsky" })
                {
                    string path = new ImportTests.Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-2", Authors = new[] { new ImportTests.Person { First = "S.", Last = author } } }
                        .Write(Path.Combine(root, author + ".fb2"));
                    parts.GetExportedValue<DataAccessBase>().UpdateFictionBook(db, book, import.ReadThroughFactory(path), UpdateBookFields.All);
                }
            }

            Assert.Equal(new[] { "author 1", "added 5 by 1", "author 2", "updated 5 from 1 to 2" }, heard);
        }

        /// <summary>
        /// An author a book's write creates on a library the program creates is announced with the name the library
        /// composed for it, which the authors page lists it by.
        /// </summary>
        [Fact]
        public void AnAuthorTheWriteCreatesIsAnnouncedWithTheNameTheLibraryComposed()
        {
            string file = LibraryDatabaseTests.FirebirdData + Guid.NewGuid().ToString("N") + ".fdb";
            try
            {
                CompositionContainer factory = LibraryDatabaseTests.Compose(typeof(LegacyDatabaseFactory), typeof(FirebirdInitialSchema));
                factory.GetExportedValue<LegacyDatabaseFactory>().CreateDatabase(file, LibraryDatabaseTests.NewLibrary(Guid.NewGuid().ToString()));
                IConnectionProvider provider = LibraryDatabaseTests.FirebirdProvider(factory, file);
                CompositionContainer parts = DatabaseToolsTests.FirebirdWrite(provider);
                var heard = new List<string>();
                parts.GetExportedValue<IEventAggregator>().GetEvent<AuthorAddedEvent>().Subscribe(ThreadOption.PublisherThread, true, e => heard.Add(e.Author.FullName + " / " + e.Author.DisplayName));

                using (var import = new ImportTests())
                using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
                {
                    string path = new ImportTests.Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-2", Authors = new[] { new ImportTests.Person { First = "Stanisław", Last = "Lem" } } }
                        .Write(Path.Combine(root, "solaris.fb2"));
                    parts.GetExportedValue<DataAccessBase>().UpdateFictionBook(db, new BookInfo(), import.ReadThroughFactory(path), UpdateBookFields.All);
                }

                Assert.Equal(new[] { "Lem Stanisław / Lem Stanisław" }, heard);
            }
            finally
            {
                LibraryDatabaseTests.DropFirebird(file);
            }
        }

        /// <summary>
        /// Add a new book... of the authors page: an empty book is written through the library's access provider under
        /// the selected author, linked to it, with no author created.
        /// </summary>
        [Fact]
        public void AddANewBookWritesAnEmptyBookUnderTheSelectedAuthor()
        {
            ImportTests.Execute(connectionString, ImportTests.BookTables);
            ImportTests.Execute(connectionString, "INSERT INTO Authors (AuthorId, FirstName, LastName) VALUES (7, 'Stanisław', 'Lem')");
            CompositionContainer parts = Compose(typeof(DataAccessBase));
            var library = (ImportTests.OpenLibrary)parts.GetExportedValue<IConnectionProvider>();
            library.AccessProvider = parts.GetExportedValue<DataAccessBase>();

            BookInfo book = AddEmptyBook.Write(library, new Author { Id = 7, FirstName = "Stanisław", LastName = "Lem" });

            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
            {
                Assert.Equal(new[] { 7 }, db.GetTable<BookAuthor>().Where(x => x.BookId == book.BookId).Select(x => x.AuthorId).ToArray());
                Assert.Equal(1, db.GetTable<Author>().Count());
            }
        }

        /// <summary>
        /// A book naming a series the library hasn't got announces the series, once written and before the book, to
        /// the series page; through the Firebird import's access provider (AuthorCache), which keeps series too.
        /// </summary>
        [Fact]
        public void WritingABookWithANewSeriesAnnouncesTheSeriesBeforeTheBook()
        {
            ImportTests.Execute(connectionString, ImportTests.BookTables);
            ImportTests.Execute(connectionString, "CREATE TABLE Sequences (SequenceId INTEGER PRIMARY KEY, SequenceName TEXT, ParentId INTEGER)",
                "ALTER TABLE Books ADD COLUMN SequenceId INTEGER", "ALTER TABLE Books ADD COLUMN Sequence TEXT", "ALTER TABLE Books ADD COLUMN SequenceNumber TEXT");
            CompositionContainer parts = Compose(typeof(AuthorCache));
            var heard = new List<string>();
            var events = parts.GetExportedValue<IEventAggregator>();
            events.GetEvent<SequenceAddedEvent>().Subscribe(ThreadOption.PublisherThread, true, e => heard.Add("series " + e.Sequence.SequenceId + " " + e.Sequence.SequenceName));
            events.GetEvent<BookAddedEvent>().Subscribe(ThreadOption.PublisherThread, true, e => heard.Add("added " + e.Book.BookId));

            using (var import = new ImportTests())
            using (var db = new DbManager(new SqliteDataProvider(), connectionString))
            {
                string path = new ImportTests.Book { Title = "Solaris", Genre = "sf", DocumentId = "doc-2", Sequence = "Lem's novels", SequenceNumber = 4 }.Write(Path.Combine(root, "solaris.fb2"));
                parts.GetExportedValue<AuthorCache>().UpdateFictionBook(db, new BookInfo(), import.ReadThroughFactory(path), UpdateBookFields.All);
            }

            Assert.Equal(new[] { "series 1 Lem's novels", "added 5" }, heard);
        }
    }
}
