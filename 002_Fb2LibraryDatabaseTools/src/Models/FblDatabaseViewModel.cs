/*
 * Loads statistics about a SQLite library database for display: a name and path taken from the
 * connection string, the stored library settings, and page, encoding, memory and version figures.
 * It is exported under the "SQLite" contract as a non-shared DatabaseInfoViewModel, so each import
 * gets a fresh instance. After construction, MEF calls OnImportsSatisfied, which fills the
 * properties through their setters so change notifications fire. FileSize has no setter and is
 * recomputed whenever the page size or page count changes.
 */
using System.ComponentModel.Composition;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using BLToolkit.Data;
using Fb2Library.Entities;
using Fb2Library.Providers;
using Fb2Library.ViewModels;

namespace Fb2Library.DatabaseTools.Models {
	[Export("SQLite", typeof(Fb2Library.ViewModels.DatabaseInfoViewModel))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	class FblDatabaseViewModel: Fb2Library.ViewModels.DatabaseInfoViewModel, IPartImportsSatisfiedNotification {
        private int databaseSizeInPages;
        private int pageSize;
        private long fileSize;
        private string serverVersion;
        private long memoryUsed;
        private string databaseEncoding;
        /// <summary>
        /// Supplies the connection string and data provider. It is injected by the constructor, so
        /// it is present before OnImportsSatisfied runs.
        /// </summary>
        private readonly IConnectionProvider connectionProvider;

        [ImportingConstructor]
        public FblDatabaseViewModel(IConnectionProvider connectionProvider) {
            this.connectionProvider = connectionProvider;
        }

        public int DatabaseSizeInPages {
            get { return databaseSizeInPages; }
            set {
                if (databaseSizeInPages != value) {
                    databaseSizeInPages = value;
                    // The estimate is (pages + 30) × page size. For example, 1000 pages of 4096
                    // bytes give 4,096,000 + 122,880 = 4,218,880 bytes. The long cast keeps large
                    // page counts from overflowing int.
                    fileSize = ((long)value * pageSize) + (30 * pageSize);
                    NotifyPropertyChanged("DatabaseSizeInPages");
                    NotifyPropertyChanged("FileSize");
                }
            }
        }

        public int PageSize {
            get { return pageSize; }
            set {
                if (pageSize != value) {
                    pageSize = value;
                    // Uses the same formula as DatabaseSizeInPages, so the result does not depend
                    // on which of the two is set first. While pageSize is still 0, FileSize is 0.
                    fileSize = ((long)databaseSizeInPages * value) + (30 * value);
                    NotifyPropertyChanged("PageSize");
                    NotifyPropertyChanged("FileSize");
                }
            }
        }

        public long FileSize {
            get { return fileSize; }
        }

        public long MemoryUsed {
            get { return memoryUsed; }
            set {
                if (memoryUsed != value) {
                    memoryUsed = value;
                    NotifyPropertyChanged("MemoryUsed");
                }
            }
        }

        public string ServerVersion {
            get { return serverVersion; }
            set {
                if (serverVersion != value) {
                    serverVersion = value;
                    NotifyPropertyChanged("ServerVersion");
                }
            }
        }

        public string DatabaseEncoding {
            get { return databaseEncoding; }
            set {
                if (databaseEncoding != value) {
                    databaseEncoding = value;
                    NotifyPropertyChanged("DatabaseEncoding");
                }
            }
        }

        public void OnImportsSatisfied() {

            // Without a connection string nothing is loaded, and every property keeps its default.
            if (!string.IsNullOrEmpty(connectionProvider.ConnectionString)) {
                var sqliteConnectionString = new SQLiteConnectionStringBuilder(connectionProvider.ConnectionString);
                // For example, a data source of C:\Books\library.db gives the name "library".
                // GetFullPath resolves a relative data source against the process's current
                // directory.
                DatabaseName = Path.GetFileNameWithoutExtension(Path.GetFileName(sqliteConnectionString.DataSource));
                FileName = Path.GetFullPath(sqliteConnectionString.DataSource);

                using (var connection = new SQLiteConnection(connectionProvider.ConnectionString)) {
                    connection.Open(); //Need to do connection.Open() if we want to use its copy to constructor of DbManager.
                    // Wraps the already open connection, and both objects are disposed when the
                    // usings end. Inside, First throws if the settings table has no rows, so in
                    // that case no statistics are filled in.
                    using (var dbManager = new DbManager(connectionProvider.DataProvider, connection)) {
                        // Get these properties from a SAME connection otherwise queries will
                        // return not provision specific properties as database encoding.

                        var databaseInfo = dbManager.GetTable<DatabaseInfo>().First();
                        NamingPattern = databaseInfo.NamingPattern;
                        DatabaseId = databaseInfo.DatabaseId;
                        SchemaVersion = databaseInfo.Version;
                        MountPoint = databaseInfo.MountPoint;
                        WorkingMode = databaseInfo.WorkMode;

                        dbManager.SetCommand("PRAGMA page_size");
                        PageSize = dbManager.ExecuteScalar<int>();

                        dbManager.SetCommand("PRAGMA page_count");
                        DatabaseSizeInPages = dbManager.ExecuteScalar<int>();

                        dbManager.SetCommand("PRAGMA encoding");
                        DatabaseEncoding = dbManager.ExecuteScalar<string>();

                        dbManager.SetCommand("PRAGMA compile_options");
                        dbManager.ExecuteScalarList<string>();

                        // These two values are read from the open SQLite connection object rather
                        // than by query.
                        MemoryUsed = connection.MemoryUsed;
                        ServerVersion = connection.ServerVersion;
                    }
                }
            }
        }
	}
}
