using System.ComponentModel;

namespace Fb2Library.DatabaseTools.Models
{
	/// <summary>
	/// View model type containing restore command options.
	/// </summary>
	[Localizable(false)]
	public class RestoreOptionsViewModel : AbstractOptionsViewModel
	{
		#region Constructors (1)

		public RestoreOptionsViewModel() 
		{
			// Restore defaults are that a new database ID is assigned and pages are 4096 bytes.
			// Every other flag starts false.
			changeDatabaseId = true;
			PageSize = 4096;
		} 

		#endregion

		#region Properties (7)

		/// <summary>
		/// True to assign a new database ID.
		/// </summary>
		public bool ChangeDatabaseId
		{
			get { return changeDatabaseId; }
			set
			{
				if (changeDatabaseId != value)
				{
					changeDatabaseId = value;
					NotifyPropertyChanged("ChangeDatabaseId");
				}
			}
		}

		/// <summary>
		/// The new database page size.
		/// </summary>
		public int PageSize
		{
			get { return pageSize; }
			set
			{
				// Notification is raised only on an actual change, so setting the same page size
				// again does nothing.
				if (pageSize != value)
				{
					pageSize = value;
					NotifyPropertyChanged("PageSize");
				}
			}
		}

		/// <summary>
		/// True to postpone index creation until all data is restored.
		/// </summary>
		public bool DontBuildIndexes
		{
			get { return dontBuildIndexes; }
			set
			{
				if (dontBuildIndexes != value)
				{
					dontBuildIndexes = value;
					NotifyPropertyChanged("DontBuildIndexes");
				}
			}
		}

		/// <summary>
		/// True to avoid creation of shadow files.
		/// </summary>
		public bool DontRecreateShadows
		{
			get { return dontRecreateShadows; }
			set
			{
				if (dontRecreateShadows != value)
				{
					dontRecreateShadows = value;
					NotifyPropertyChanged("DontRecreateShadows");
				}
			}
		}

		/// <summary>
		/// True to bypass data validation while restoring database.
		/// </summary>
		public bool DontValidate
		{
			get { return dontValidate; }
			set
			{
				if (dontValidate != value)
				{
					dontValidate = value;
					NotifyPropertyChanged("DontValidate");
				}
			}
		}

		/// <summary>
		/// True to commit data for each restored table.
		/// </summary>
		public bool CommitEachTable
		{
			get { return commitEachTable; }
			set
			{
				if (commitEachTable != value)
				{
					commitEachTable = value;
					NotifyPropertyChanged("CommitEachTable");
				}
			}
		}

		/// <summary>
		/// True to create database with data pages using all available space.
		/// </summary>
		public bool UseAllSpace
		{
			get { return useAllSpace; }
			set
			{
				if (useAllSpace != value)
				{
					useAllSpace = value;
					NotifyPropertyChanged("UseAllSpace");
				}
			}
		} 

		#endregion

		#region Fields (7)

		private bool changeDatabaseId;
		private int pageSize;
		private bool dontBuildIndexes;
		private bool dontRecreateShadows;
		private bool dontValidate;
		private bool commitEachTable;
		private bool useAllSpace;

		#endregion
	}
}
