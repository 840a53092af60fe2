/*
 * Exposes a Firebird library database's engine statistics, schema details and maintenance commands
 * to the UI. The MEF container calls the importing constructor, which builds the five commands. It
 * then calls OnImportsSatisfied, which opens a connection from the provider's connection string,
 * reads page and version data through FbDatabaseInfo and the first VERINFO row through a
 * DbManager, and assigns properties that raise change notifications. FileSize is recomputed
 * whenever PageSize or DatabaseSizeInPages changes. NotifyPropertyChanged adds an
 * IsSchemaUpgradeSupported notification whenever a SchemaVersion change passes through it.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Input;

using BLToolkit.Data;

using Fb2Library.Config;
using Fb2Library.DatabaseTools.Commands;
using Fb2Library.Entities;
using Fb2Library.Providers;
using Fb2Library.ViewModels;

using FirebirdSql.Data.FirebirdClient;

namespace Fb2Library.DatabaseTools.Models
{
	/// <summary>
	/// View model representing Fb2Library database.
	/// </summary>
	[Export("Fdp", typeof(Fb2Library.ViewModels.DatabaseInfoViewModel))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal class FdpDatabaseViewModel : Fb2Library.ViewModels.DatabaseInfoViewModel, IPartImportsSatisfiedNotification
	{
		#region Constructor (1)

		/// <summary>
		/// Default instance constructor.
		/// </summary>
		/// <param name="connectionProvider">Connection provider object.</param>
		/// <param name="progressMonitor">Progress monitor.</param>
		/// <param name="window"><see cref="Window"/> object.</param>
		/// <param name="factoryProvider">Connection factory provider.</param>
		/// <param name="infoProvider">Database information provider.</param>
		/// <param name="objectFactory">Object factory.</param>
		/// <param name="configManager">Configuration manager.</param>
		/// <param name="userInfoProvider">Current user information provider.</param>
		[ImportingConstructor]
		public FdpDatabaseViewModel(IConnectionProvider connectionProvider,
			IProgressMonitor progressMonitor,
			[Import("MainWindow")]
			Window window,
			IConnectionFactoryProvider factoryProvider,
			IDatabaseInfoProvider infoProvider,
			IObjectFactory objectFactory,
			IConfigManager configManager, IUserInfoProvider userInfoProvider)
		{
			this.connectionProvider = connectionProvider;

			// The backup, restore, sweep and upgrade commands receive this view model, while the
			// convert command is built without it and takes the factory, configuration and user
			// providers instead.
			backupDatabaseCommand = new FdpBackupDatabaseCommand(this, connectionProvider, progressMonitor, window);
			restoreDatabaseCommand = new FdpRestoreDatabaseCommand(this, connectionProvider, progressMonitor, window);
			sweepDatabaseCommand = new FdpSweepDatabaseCommand(this, connectionProvider, progressMonitor, window);
			convertDatabaseCommand = new FdpConvertDatabaseCommand(connectionProvider, factoryProvider, infoProvider, window,
					objectFactory, configManager, userInfoProvider);
			upgradeDatabaseCommand = new FdpUpgradeDatabaseCommand(this, connectionProvider, progressMonitor, window, infoProvider);
		}

		#endregion

		#region Properties (14)

		public ICommand BackupDatabaseCommand
		{
			get { return backupDatabaseCommand; }
		}

		public ICommand RestoreDatabaseCommand
		{
			get { return restoreDatabaseCommand; }
		}

		public ICommand SweepDatabaseCommand
		{
			get { return sweepDatabaseCommand; }
		}

		public ICommand ConvertDatabaseCommand
		{
			get { return convertDatabaseCommand; }
		}

		public ICommand UpgradeDatabaseCommand
		{
			get { return upgradeDatabaseCommand; }
		}

		public string ODSVersion
		{
			get { return odsVersion; }
			set
			{
				if (odsVersion != value)
				{
					odsVersion = value;
					NotifyPropertyChanged("ODSVersion");
				}
			}
		}

		public int DatabaseSizeInPages
		{
			get { return databaseSizeInPages; }
			set
			{
				if (databaseSizeInPages != value)
				{
					databaseSizeInPages = value;
					// FileSize is (pages + 30) × page size; for example, 1000 pages of 4096 bytes
					// gives 1030 × 4096 = 4,218,880. The long cast makes the page-count product
					// 64-bit.
					fileSize = (long)value * pageSize + 30 * pageSize;
					NotifyPropertyChanged("DatabaseSizeInPages");
					NotifyPropertyChanged("FileSize");
				}
			}
		}

		public int PageSize
		{
			get { return pageSize; }
			set
			{
				if (pageSize != value)
				{
					pageSize = value;
					// This is the same formula as in DatabaseSizeInPages, so whichever of the two
					// is set last yields the final FileSize.
					fileSize = (long)databaseSizeInPages * value + 30 * value;
					NotifyPropertyChanged("PageSize");
					NotifyPropertyChanged("FileSize");
				}
			}
		}

		public long FileSize
		{
			get { return fileSize; }
		}

		public bool IsReadOnly
		{
			get { return isReadOnly; }
			set
			{
				if (isReadOnly != value)
				{
					isReadOnly = value;
					NotifyPropertyChanged("IsReadOnly");
				}
			}
		}

		public bool ForceWrites
		{
			get { return forceWrites; }
			set
			{
				if (forceWrites != value)
				{
					forceWrites = value;
					NotifyPropertyChanged("ForceWrites");
				}
			}
		}

		public string DatabaseCharset
		{
			get { return databaseCharset; }
			set
			{
				if (databaseCharset != value)
				{
					databaseCharset = value;
					NotifyPropertyChanged("DatabaseCharset");
				}
			}
		}

		public string ServerVersion
		{
			get { return serverVersion; }
			set
			{
				if (serverVersion != value)
				{
					serverVersion = value;
					NotifyPropertyChanged("ServerVersion");
				}
			}
		}

		public bool IsSchemaUpgradeSupported
		{
			get
			{
				string version = SchemaVersion;
				if (!string.IsNullOrEmpty(version))
				{
					try
					{
						System.Version currentVersion = new System.Version(version);
						if (currentVersion == new System.Version("1.3.7.0")
							|| currentVersion == new System.Version("1.5.0.0"))
						{
							return true;
						}
					}
					catch (System.Exception)
					{ }
				}

				return false;
			}
		}
		
		#endregion

		#region IPartImportsSatisfiedNotification Members

		public void OnImportsSatisfied()
		{
			// With an empty connection string no connection is opened and every property keeps its
			// default.
			if (!string.IsNullOrEmpty(connectionProvider.ConnectionString))
			{
				FbConnectionStringBuilder csb = new FbConnectionStringBuilder(connectionProvider.ConnectionString);
				// The name is taken from the database file name without its extension; for
				// example, "C:\lib\books.fdb" gives "books".
				DatabaseName = Path.GetFileNameWithoutExtension(Path.GetFileName(csb.Database));
				
				// FileName is set only for the embedded server, where Database is a local path;
				// GetFullPath resolves a relative path against the current directory. For other
				// server types FileName is left unchanged.
				if (csb.ServerType == FbServerType.Embedded)
				{
					FileName = Path.GetFullPath(csb.Database);
				}

				using (FbConnection connection = new FbConnection(connectionProvider.ConnectionString))
				{
                    connection.Open();

					FbDatabaseInfo info = new FbDatabaseInfo(connection);
					// PageSize is assigned before DatabaseSizeInPages, so the FileSize computed in
					// the second setter uses the page size just read rather than the previous
					// value.
					PageSize = info.GetPageSize();
					DatabaseSizeInPages = info.GetDatabaseSizeInPages();
					IsReadOnly = info.GetReadOnly();
					ForceWrites = info.GetForcedWrites();
					ServerVersion = info.GetServerVersion();
					// The ODS version is formatted as "major.minor"; for example, 11 and 2 give
					// "11.2".
					ODSVersion = string.Format("{0}.{1}", info.GetOdsVersion(), info.GetOdsMinorVersion());

					using (DbManager manager = new DbManager(connectionProvider.DataProvider, connection))
					{
						manager.SetCommand("SELECT FIRST 1 * FROM VERINFO");
						// Only the first VERINFO row is read; its fields are copied into the base
						// view model's properties below.
						Entities.DatabaseInfo dbInfo = manager.ExecuteObject<Entities.DatabaseInfo>();

						NamingPattern = dbInfo.NamingPattern;
						DatabaseId = dbInfo.DatabaseId;
						SchemaVersion = dbInfo.Version;
						MountPoint = dbInfo.MountPoint;
						WorkingMode = dbInfo.WorkMode;

						manager.SetCommand("SELECT FIRST 1 RDB$CHARACTER_SET_NAME FROM RDB$DATABASE");
						string charsetName = manager.ExecuteScalar<string>();
						if (!string.IsNullOrEmpty(charsetName))
						{
							// The charset is written to the field directly, so no DatabaseCharset
							// notification is raised here. Trim strips the padding of the
							// fixed-width system column.
							databaseCharset = charsetName.Trim();
						}
					}
				}					
			}
		}

		#endregion

		#region Overrides of DatabaseInfo View Model
		/// <summary>
		/// The base notification is sent first, and a SchemaVersion change also notifies
		/// IsSchemaUpgradeSupported so bindings re-evaluate that computed property.
		/// </summary>
		protected override void NotifyPropertyChanged(string propertyName)
		{
			base.NotifyPropertyChanged(propertyName);
			switch (propertyName)
			{
				case "SchemaVersion":
					base.NotifyPropertyChanged("IsSchemaUpgradeSupported");
					break;
			}
		} 
		#endregion

		#region Fields (14)

		private string odsVersion;
		private int databaseSizeInPages;
		private int pageSize;
		/// <summary>
		/// The fileSize field has no setter of its own and changes only inside the PageSize and
		/// DatabaseSizeInPages setters.
		/// </summary>
		private long fileSize;
		private bool isReadOnly;
		private bool forceWrites;
		private string databaseCharset;
		private string serverVersion;

		private readonly IConnectionProvider connectionProvider;
		private readonly ICommand backupDatabaseCommand;
		private readonly ICommand restoreDatabaseCommand;
		private readonly ICommand sweepDatabaseCommand;
		private readonly ICommand convertDatabaseCommand;
		private readonly ICommand upgradeDatabaseCommand;

		#endregion
	}
}
