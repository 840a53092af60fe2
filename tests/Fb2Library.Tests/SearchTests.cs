using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Data;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Services;
using FirebirdSql.Data.FirebirdClient;
using Lucene.Net.Store;
using Xunit;

namespace Fb2Library.Tests
{
    /// <summary>
    /// A fact that needs WPF's assemblies: ILibraryDataStore names WPF's AnnotationStore, so under Mono no class
    /// that implements it loads (and a remoting proxy of it crashes the runtime).
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("System.Windows.Annotations.Storage.AnnotationStore, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                Skip = "ILibraryDataStore names WPF's AnnotationStore: no data store loads without WPF";
        }
    }

    /// <summary>
    /// The full-text catalog: LuceneSearchCatalog and LibraryDataStore composed through MEF with the exports
    /// MainWindow gives (connection, progress, user) stood in for. No factory or import of the program creates the
    /// tables the indexer reads (BOOK and its joins; see README), so each library is a Firebird database on the
    /// server with those tables made here.
    /// </summary>
    public class SearchTests
    {
        private static readonly string[] Schema =
        {
            "CREATE TABLE BOOK (BOOKID INTEGER NOT NULL PRIMARY KEY, LIBRATE INTEGER, TITLE VARCHAR(250), KEYWORDS VARCHAR(250), FILENAME VARCHAR(250), EXT VARCHAR(10), ANNOTATION VARCHAR(4000), AUTORID INTEGER, LANGID INTEGER, TRANSLATEID INTEGER, PUBLISHER VARCHAR(250), DELETED CHAR(1), DATEINSERTED TIMESTAMP, DATEUPDATED TIMESTAMP)",
            "CREATE TABLE \"REFERENCES\" (BOOKID INTEGER, REFID INTEGER, \"VALUE\" VARCHAR(250))",
            "CREATE TABLE SERGES (BOOKID INTEGER, SID INTEGER)",
            "CREATE TABLE XSERIES (SID INTEGER, SERNAME VARCHAR(250))",
            "CREATE TABLE LANGUAGES (LID INTEGER, LANG VARCHAR(10))",
            "CREATE TABLE AUTHORS (AUTHORID INTEGER, FIRSTNAME VARCHAR(100), MIDDLENAME VARCHAR(100), LASTNAME VARCHAR(100), NICKNAME VARCHAR(100))",
            "CREATE TABLE AUTOR_SYNONIMS (ID INTEGER, AUTHORID INTEGER, FIRSTNAME VARCHAR(100), MIDDLENAME VARCHAR(100), LASTNAME VARCHAR(100), NICKNAME VARCHAR(100))",
            "CREATE TABLE TRANSLATE (AUTHORID INTEGER, FIRSTNAME VARCHAR(100), MIDDLENAME VARCHAR(100), LASTNAME VARCHAR(100), NICKNAME VARCHAR(100))",
            "CREATE TABLE BOOKS (BOOKID INTEGER NOT NULL PRIMARY KEY, DATEINSERTED TIMESTAMP, DATEUPDATED TIMESTAMP)"
        };

        private sealed class Library : IDisposable
        {
            public readonly string ConnectionString;
            public readonly CompositionContainer Container;
            public readonly LuceneSearchCatalog Catalog;
            private readonly ManualResetEventSlim done = new ManualResetEventSlim();

            public Library()
            {
                ConnectionString = new FbConnectionStringBuilder
                {
                    DataSource = "127.0.0.1",
                    Database = "/var/lib/firebird/3.0/data/fb2library-search-" + Guid.NewGuid().ToString("N") + ".fdb",
                    UserID = "SYSDBA",
                    Password = "masterkey",
                    Charset = "UTF8",
                    Pooling = false
                }.ToString();
                FbConnection.CreateDatabase(ConnectionString, 8192, true, true);
                foreach (string sql in Schema)
                    Execute(sql);

                Container = new CompositionContainer(new TypeCatalog(typeof(LuceneSearchCatalog), typeof(LibraryDataStore), typeof(EventAggregator)));
                var batch = new CompositionBatch();
                var window = new WindowExports(ConnectionString);
                batch.AddExportedValue<IConnectionProvider>(window);
                batch.AddExportedValue<IProgressMonitor>(window);
                batch.AddExportedValue<IUserInfoProvider>(window);
                batch.AddExportedValue<IDatabaseInfoProvider>(window);
                batch.AddExportedValue<IConfigManager>(window);
                Container.Compose(batch);
                Catalog = Container.GetExportedValue<LuceneSearchCatalog>();
                Container.GetExportedValue<IEventAggregator>().GetEvent<SearchCatalogStatusChangedEvent>().Subscribe(ThreadOption.PublisherThread, true, e =>
                {
                    if (Catalog.CatalogStatus == CatalogStatus.Done)
                        done.Set();
                });
            }

            public string CatalogFolder
            {
                get { return ((FSDirectory)Container.GetExportedValue<ILibraryDataStore>().FullTextCatalog).Directory.FullName; }
            }

            public void Execute(string sql, params object[] values)
            {
                using (var conn = new FbConnection(ConnectionString))
                using (FbCommand cmd = conn.CreateCommand())
                {
                    conn.Open();
                    cmd.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                        cmd.Parameters.AddWithValue("@p" + i, values[i]);
                    cmd.ExecuteNonQuery();
                }
            }

            public void AddBook(int id, string title, string annotation)
            {
                DateTime inserted = DateTime.Now.AddDays(-1);
                Execute("INSERT INTO BOOK (BOOKID, LIBRATE, TITLE, KEYWORDS, FILENAME, EXT, ANNOTATION, AUTORID, LANGID, TRANSLATEID, PUBLISHER, DELETED, DATEINSERTED) VALUES (@p0, 0, @p1, '', @p2, 'fb2', @p3, 1, 1, NULL, 'Mir', '0', @p4)",
                    id, title, "book" + id, annotation, inserted);
                Execute("INSERT INTO BOOKS (BOOKID, DATEINSERTED) VALUES (@p0, @p1)", id, inserted);
            }

            /// <summary>Reindex as the catalog check at open or the database page starts it, waited for.</summary>
            public void Reindex()
            {
                done.Reset();
                Catalog.Reindex();
                Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            }

            public void Dispose()
            {
                Container.Dispose();
                FbConnection.DropDatabase(ConnectionString);
            }
        }

        /// <summary>MainWindow's exports for the current library (it can't be built without WPF), and App's config manager (ConfigManager is still out).</summary>
        private sealed class WindowExports : IConnectionProvider, IProgressMonitor, IUserInfoProvider, IDatabaseInfoProvider, IConfigManager
        {
            private readonly string connectionString;
            public WindowExports(string connectionString) { this.connectionString = connectionString; }
            public string ConnectionString { get { return connectionString; } }
            public string DataProviderName { get { return DataProvider.Name; } }
            public DataProviderBase DataProvider { get; } = new FdpDataProvider();
            public bool IsReadOnly { get { return false; } }
            public bool IsEmbedded { get { return false; } }
            public bool IsUnicode { get { return true; } }
            public ISchemaVersion SchemaVersion { get { return null; } }
            public void Reconnect() { }
            public void ClearAllPools() { }
            public AbstractMigrator CreateMigrator() { throw new NotSupportedException(); }
            public IDatabaseAccessProvider CreateAccessProvider() { throw new NotSupportedException(); }
            public IStorageService CreateStorage() { throw new NotSupportedException(); }
            public IImportCommandFactory CreateCommandFactory() { throw new NotSupportedException(); }
            public DbManager CreateDbManager(string cs) { return new DbManager(DataProvider, cs); }
            public DbManager CreateDbManager(IDbConnection connection) { throw new NotSupportedException(); }
            public ITaskToken BeginTask(string name, int totalWork, bool cancelable) { return new NullTaskToken(); }
            public ITaskToken BeginModalTask(string name, int totalWork, bool cancelable) { return new NullTaskToken(); }
            public int CurrentUserId { get { return 1; } }
            public string CurrentUserName { get { return "reader"; } }
            public bool IsAuthorized { get { return true; } }
            public bool IsOwner { get { return true; } }
            public bool CanEdit { get { return true; } }
            public string DatabaseId { get { return "search-tests"; } }
            public bool IsCompatibilityMode { get { return false; } }
            public int WorkMode { get { return 1; } }
            public string MountPoint { get { return null; } }
            public T GetConfigSection<T>(string sectionName) where T : ConfigurationSection, new() { return new T(); }
            public bool IsSectionExists<T>(string sectionName) where T : ConfigurationSection { return false; }
            public void SaveChanges() { }
            public ParallelOptions CreateTaskParallelOptions(int minThreadCount) { return new ParallelOptions(); }
            public IDatabaseConfigSection GetDatabaseConfigSection() { throw new NotSupportedException(); }
            public IGeneralConfigSection GetGeneralConfigSection() { throw new NotSupportedException(); }
        }

        private static Library WithThreeBooks()
        {
            var library = new Library();
            library.Execute("INSERT INTO AUTHORS (AUTHORID, FIRSTNAME, LASTNAME) VALUES (1, 'Arkady', 'Strugatsky')");
            library.Execute("INSERT INTO LANGUAGES (LID, LANG) VALUES (1, 'en')");
            library.AddBook(1, "Roadside Picnic", "Stalkers go into the Zone for artifacts.");
            library.AddBook(2, "Hard to Be a God", "An observer from Earth lives among the nobles of a medieval planet and remembers a picnic with friends long ago.");
            library.AddBook(3, "Monday Begins on Saturday", "A programmer joins an institute of wizards.");
            return library;
        }

        [WpfFact]
        public void BuiltCatalogFindsTitleAndAnnotationWordsRanked()
        {
            using (Library library = WithThreeBooks())
            {
                library.Reindex();

                Assert.Equal(IndexStatus.Indexed, library.Catalog.IndexStatus);
                Assert.Equal(3, library.Catalog.NumberOfItems);
                Assert.Equal(new[] { 1 }, library.Catalog.Search("roadside", 100));
                Assert.Equal(new[] { 3 }, library.Catalog.Search("wizards", 100));
                // In book 1's short title and in book 2's long annotation: the title ranks first.
                Assert.Equal(new[] { 1, 2 }, library.Catalog.Search("Picnic", 100));
                Assert.Empty(library.Catalog.Search("zeppelin", 100));
            }
        }

        [WpfFact]
        public void RemovedBookIsGoneAfterReindex()
        {
            using (Library library = WithThreeBooks())
            {
                library.Reindex();
                library.Execute("DELETE FROM BOOK WHERE BOOKID = 3");
                library.Execute("DELETE FROM BOOKS WHERE BOOKID = 3");

                library.Reindex();

                Assert.Empty(library.Catalog.Search("wizards", 100));
                Assert.Equal(2, library.Catalog.NumberOfItems);
            }
        }

        [WpfFact]
        public void MissingCatalogFolderIsFoundMissingAndRebuilt()
        {
            using (Library library = WithThreeBooks())
            {
                library.Reindex();
                System.IO.Directory.Delete(library.CatalogFolder, true);
                // Opening the library again: the data store and the catalog drop what they held.
                library.Container.GetExportedValue<IEventAggregator>().GetEvent<ConnectionStringChangedEvent>().Publish(EventArgs.Empty);

                Assert.Equal(IndexStatus.Missing, library.Catalog.IndexStatus);
                Assert.False(library.Catalog.Exists);

                library.Reindex();

                Assert.Equal(IndexStatus.Indexed, library.Catalog.IndexStatus);
                Assert.Equal(new[] { 3 }, library.Catalog.Search("wizards", 100));
            }
        }
    }
}
