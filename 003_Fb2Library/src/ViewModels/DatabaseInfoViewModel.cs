/*
 * Holds the facts shown about an open library database: its file, name, mount point, naming
 * pattern, working mode, schema version and id, busy and loading flags, write permission,
 * statistics and catalog and index status. Every setter compares against the stored value and
 * raises PropertyChanged with the property's name only on a real change, so bound views refresh
 * without redundant notifications. The statistics are nullable so a view can tell "not yet known"
 * apart from zero.
 */
using System;
using System.ComponentModel;
using Fb2Library.Services;

namespace Fb2Library.ViewModels
{
	[Localizable(false)]
	public class DatabaseInfoViewModel : INotifyPropertyChanged
	{
		#region Fields
		string fileName;
		string databaseName;
		string mountPoint;
		string namingPattern;
		int workingMode;
		string schemaVersion;
		string databaseId;
		bool isBusy;
		bool isLoading;
		bool canWrite;
		/// <summary>
		/// Null until counted; for int? the != operator treats null and null as equal, so setting
		/// null again raises nothing, while null to 0 counts as a change.
		/// </summary>
		int? bookCount;
		int? authorCount;
		int? sequenceCount;
		/// <summary>
		/// Dates of the first and last book stay null while unknown.
		/// </summary>
		DateTime? firstBook;
		DateTime? lastBook;
		/// <summary>
		/// Nullable for the same reason as the counts; a value of 0 is a real total, not "unknown".
		/// </summary>
		long? totalSize;
	    CatalogStatus catalogStatus;
	    IndexStatus indexStatus;
		DateTime? lastModified;
		int? numberOfItems;
		#endregion

		#region public properties

		public DatabaseInfoViewModel()
		{
			// Writing is allowed by default; the flag only goes false when some caller sets
			// CanWrite.
			canWrite = true;
		}

		public string FileName
		{
			get { return fileName; }
			set
			{
				if(fileName != value)
				{
					fileName = value;
					NotifyPropertyChanged( "FileName" );
				}
			}
		}

		public string DatabaseName
		{
			get { return databaseName; }
			set
			{
				if(databaseName != value)
				{
					databaseName = value;
					NotifyPropertyChanged( "DatabaseName" );
				}
			}
		}

		public string MountPoint
		{
			get { return mountPoint; }
			set
			{
				if(mountPoint != value)
				{
					mountPoint = value;
					NotifyPropertyChanged( "MountPoint" );
				}
			}
		}

		public string NamingPattern
		{
			get { return namingPattern; }
			set
			{
				if(namingPattern != value)
				{
					namingPattern = value;
					NotifyPropertyChanged( "NamingPattern" );
				}
			}
		}

		public int WorkingMode
		{
			get { return workingMode; }
			set
			{
				// Changing the working mode here only records the value for display; it does not
				// recompute MountPoint or NamingPattern.
				if (workingMode != value)
				{
					workingMode = value;
					NotifyPropertyChanged( "WorkingMode" );
				}
			}
		}

		public string SchemaVersion
		{
			get { return schemaVersion; }
			set
			{
				if(schemaVersion != value)
				{
					schemaVersion = value;
					NotifyPropertyChanged( "SchemaVersion" );
				}
			}
		}

		public string DatabaseId
		{
			get { return databaseId; }
			set
			{
				if(databaseId != value)
				{
					databaseId = value;
					NotifyPropertyChanged( "DatabaseId" );
				}
			}
		}

		/// <summary>
		/// IsBusy and IsLoading are independent flags; setting one never changes the other.
		/// </summary>
		public bool IsBusy
		{
			get { return isBusy; }
			set
			{
				if(isBusy != value)
				{
					isBusy = value;
					NotifyPropertyChanged( "IsBusy" );
				}
			}
		}

		public bool IsLoading
		{
			get { return isLoading; }
			set
			{
				if(isLoading != value)
				{
					isLoading = value;
					NotifyPropertyChanged( "IsLoading" );
				}
			}
		}

		public bool CanWrite
		{
			get { return canWrite; }
			set
			{
				if(canWrite != value)
				{
					canWrite = value;
					NotifyPropertyChanged( "CanWrite" );
				}
			}
		}

		public int? BookCount
		{
			get { return bookCount; }
			set
			{
				// Lifted comparison: 5 to 5 does nothing, 5 to null or null to 5 raises BookCount.
				if(bookCount != value)
				{
					bookCount = value;
					NotifyPropertyChanged( "BookCount" );
				}
			}
		}

		public int? AuthorCount
		{
			get { return authorCount; }
			set
			{
				if(authorCount != value)
				{
					authorCount = value;
					NotifyPropertyChanged( "AuthorCount" );
				}
			}
		}

		public int? SequenceCount
		{
			get { return sequenceCount; }
			set
			{
				if(sequenceCount != value)
				{
					sequenceCount = value;
					NotifyPropertyChanged( "SequenceCount" );
				}
			}
		}

		public DateTime? FirstBook
		{
			get { return firstBook; }
			set
			{
				if(firstBook != value)
				{
					firstBook = value;
					NotifyPropertyChanged( "FirstBook" );
				}
			}
		}

		public DateTime? LastBook
		{
			get { return lastBook; }
			set
			{
				if(lastBook != value)
				{
					lastBook = value;
					NotifyPropertyChanged( "LastBook" );
				}
			}
		}

		public long? TotalSize
		{
			get { return totalSize; }
			set
			{
				if(totalSize != value)
				{
					totalSize = value;
					NotifyPropertyChanged( "TotalSize" );
				}
			}
		}

        public CatalogStatus CatalogStatus
        {
            get { return catalogStatus; }
            set
            {
                // Compared with the type's own != operator, so a notification fires only when that
                // operator reports a difference.
                if(catalogStatus != value)
                {
                    catalogStatus = value;
                    NotifyPropertyChanged( "CatalogStatus" );
                }
            }
        }

        public IndexStatus IndexStatus
        {
            get { return indexStatus; }
            set
            {
                if(indexStatus != value)
                {
                    indexStatus = value;
                    NotifyPropertyChanged("IndexStatus");
                }
            }
		}

		public DateTime? LastModified
		{
			get { return lastModified; }
			set
			{
				if(lastModified != value)
				{
					lastModified = value;
					NotifyPropertyChanged( "LastModified" );
				}
			}
		}

		public int? NumberOfItems
		{
			get { return numberOfItems; }
			set
			{
				if(numberOfItems != value)
				{
					numberOfItems = value;
					NotifyPropertyChanged( "NumberOfItems" );
				}
			}
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void NotifyPropertyChanged( string propertyName )
		{
			// The local copy keeps the call working if the last handler unsubscribes right after
			// the null check.
			PropertyChangedEventHandler handler = PropertyChanged;
			if(handler != null)
				handler( this, new PropertyChangedEventArgs( propertyName ) );
		}

		#endregion
	}
}
