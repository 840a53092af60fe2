using System;
using System.ComponentModel;
using System.Windows;
using Fb2Library.Services;

namespace Fb2Library.DatabaseTools.Models
{
    /// <summary>
    /// View model for the current loaded bookase.
    /// </summary>
    [Localizable(false)]
    public class DatabaseInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Fields back the notifying properties; assign through the properties so bound views are
        /// told of changes.
        /// </summary>
        private string fileName;
        private string databaseName;
        private string mountPoint;
        private string namingPattern;
        private int workingMode;
        private string schemaVersion;
        /// <summary>
        /// Identifier and version are kept as strings and shown as given; nothing here parses them.
        /// </summary>
        private string databaseId;
        private bool isBusy;
        private bool isLoading;
        private bool canWrite;
        /// <summary>
        /// The statistics are nullable, so null is kept apart from zero; a change between null and
        /// 0 counts as a change and notifies.
        /// </summary>
        private int? bookCount;
        private int? authorCount;
        private int? sequenceCount;
        private DateTime? firstBook;
        private DateTime? lastBook;
        private long? totalSize;
        private CatalogStatus catalogStatus;
        private IndexStatus indexStatus;
        private DateTime? lastModified;
        private int? numberOfItems;

        public DatabaseInfoViewModel()
        {
            // Written to the field directly, so no notification fires; a new instance reports that
            // the database can be changed.
            this.canWrite = true;
        }

        /// <summary>
        /// Gets or sets the file name of the database.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                // Equal strings compare by value, so setting the same text again raises no event.
                if (fileName != value)
                {
                    fileName = value;
                    // Renaming the property needs the same change in this string; a mismatch
                    // silently leaves bound controls stale.
                    NotifyPropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the logical name of the database.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return databaseName;
            }
            set
            {
                if (databaseName != value)
                {
                    databaseName = value;
                    NotifyPropertyChanged("DatabaseName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the mounting point of the database.
        /// </summary>
        public string MountPoint
        {
            get
            {
                return mountPoint;
            }
            set
            {
                if (mountPoint != value)
                {
                    mountPoint = value;
                    NotifyPropertyChanged("MountPoint");
                }
            }
        }

        /// <summary>
        /// Gets or sets the naming pattern used for the current database.
        /// </summary>
        /// <value>
        /// The naming pattern.
        /// </value>
        public string NamingPattern
        {
            get
            {
                return namingPattern;
            }
            set
            {
                if (namingPattern != value)
                {
                    namingPattern = value;
                    NotifyPropertyChanged("NamingPattern");
                }
            }
        }

        /// <summary>
        /// Gets or sets the working mode of the database.
        /// </summary>
        public int WorkingMode
        {
            get
            {
                return workingMode;
            }
            set
            {
                if (workingMode != value)
                {
                    workingMode = value;
                    NotifyPropertyChanged("WorkingMode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the schema version of the current database.
        /// </summary>
        public string SchemaVersion
        {
            get
            {
                return schemaVersion;
            }
            set
            {
                if (schemaVersion != value)
                {
                    schemaVersion = value;
                    NotifyPropertyChanged("SchemaVersion");
                }
            }
        }

        /// <summary>
        /// Gets or sets the database unique Id.
        /// </summary>
        public string DatabaseId
        {
            get
            {
                return databaseId;
            }
            set
            {
                if (databaseId != value)
                {
                    databaseId = value;
                    NotifyPropertyChanged("DatabaseId");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current database is busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                // IsBusy, IsLoading and CanWrite notify only when the flag flips, so setting the
                // same flag twice raises one event.
                if (isBusy != value)
                {
                    isBusy = value;
                    NotifyPropertyChanged("IsBusy");
                }
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the current database is loading.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                if (isLoading != value)
                {
                    isLoading = value;
                    NotifyPropertyChanged("IsLoading");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current database can be changed.
        /// </summary>
        public bool CanWrite
        {
            get
            {
                return canWrite;
            }
            set
            {
                if (canWrite != value)
                {
                    canWrite = value;
                    NotifyPropertyChanged("CanWrite");
                }
            }
        }



        /// <summary>
        /// Gets or sets the number of the books cataloged in the database.
        /// </summary>
        public int? BookCount
        {
            get
            {
                return bookCount;
            }
            set
            {
                // Lifted comparison: null equals null, and null differs from any number, so
                // clearing a known count still notifies.
                if (bookCount != value)
                {
                    bookCount = value;
                    NotifyPropertyChanged("BookCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of the authors cataloged in the database.
        /// </summary>
        public int? AuthorCount
        {
            get
            {
                return authorCount;
            }
            set
            {
                if (authorCount != value)
                {
                    authorCount = value;
                    NotifyPropertyChanged("AuthorCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of squences cataloged in the database.
        /// </summary>
        public int? SequenceCount
        {
            get
            {
                return sequenceCount;
            }
            set
            {
                if (sequenceCount != value)
                {
                    sequenceCount = value;
                    NotifyPropertyChanged("SequenceCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets the publishing year of oldest book in the database.
        /// </summary>
        public DateTime? FirstBook
        {
            get
            {
                return firstBook;
            }
            set
            {
                // Comparison is on the full date and time, not the year alone, so any change of
                // day or time notifies.
                if (firstBook != value)
                {
                    firstBook = value;
                    NotifyPropertyChanged("FirstBook");
                }
            }
        }

        /// <summary>
        /// Gets or sets the publishing date of the most recent book in the database.
        /// </summary>
        public DateTime? LastBook
        {
            get
            {
                return lastBook;
            }
            set
            {
                if (lastBook != value)
                {
                    lastBook = value;
                    NotifyPropertyChanged("LastBook");
                }
            }
        }

        /// <summary>
        /// Gets or sets the total size  fo the database.
        /// </summary>
        public long? TotalSize
        {
            get
            {
                return totalSize;
            }
            set
            {
                // Same lifted rule as the counts: null and 0 are different values here.
                if (totalSize != value)
                {
                    totalSize = value;
                    NotifyPropertyChanged("TotalSize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the catalog status.
        /// </summary>
        /// <value>
        /// The catalog status.
        /// </value>
        public CatalogStatus CatalogStatus
        {
            get { return catalogStatus; }
            set
            {
                // Status updates that repeat the current status raise no event, so listeners see
                // only transitions.
                if (catalogStatus != value)
                {
                    catalogStatus = value;
                    NotifyPropertyChanged("CatalogStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets the index status.
        /// </summary>
        /// <value>
        /// The index status.
        /// </value>
        public IndexStatus IndexStatus
        {
            get { return indexStatus; }
            set
            {
                if (indexStatus != value)
                {
                    indexStatus = value;
                    NotifyPropertyChanged("IndexStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets the date and time of the most recent modification (addition or deletion) of any metadata or file in the database.
        /// </summary>
        public DateTime? LastModified
        {
            get
            {
                return lastModified;
            }
            set
            {
                // DateTime equality ignores the Kind, so a local and a UTC value with equal ticks
                // count as equal and raise no event.
                if (lastModified != value)
                {
                    lastModified = value;
                    NotifyPropertyChanged("LastModified");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of the items for the current catalog status.
        /// </summary>
        /// <value>
        /// The number of items.
        /// </value>
        public int? NumberOfItems
        {
            get { return numberOfItems; }
            set
            {
                // Null and 0 are distinct here, so a status with no count differs from one with
                // zero items.
                if (numberOfItems != value)
                {
                    numberOfItems = value;
                    NotifyPropertyChanged("NumberOfItems");
                }
            }
        }
    }
}
