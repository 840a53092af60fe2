using System;
using System.ComponentModel.Composition;
using System.Linq;
using BLToolkit.Data;
using EQATEC.Analytics.Monitor;
using Fb2Library.Config;
using Fb2Library.Entities;
using Fb2Library.Properties;
using Fb2Library.Providers;

namespace Fb2Library
{
	/// <summary>
	/// Управляет схемой данных.
	/// </summary>
	[Export(typeof(DatabaseSchemaManager)), Export(typeof(IDatabaseInfoProvider))]
	internal sealed class DatabaseSchemaManager : IDatabaseInfoProvider
	{
		private IConnectionProvider connectionProvider;
		private IAnalyticsMonitor analyticsMonitor;
		private IConfigManager configManager;
		private string databaseId;
		private string mountPoint;
		private bool isReadOnly;
		private bool isCompatibilityMode;
		private bool isEmbedded;
		private bool isUnicode;
		private int workMode;
		private SchemaVersion schemaVersion;

		[Import(typeof(IConnectionProvider))]
		protected IConnectionProvider ConnectionProvider
		{
			set { connectionProvider = value; }
		}

		[Import(typeof(IAnalyticsMonitor))]
		public IAnalyticsMonitor AnalyticsMonitor
		{
			set { analyticsMonitor = value; }
		}

		[Import(typeof(IConfigManager))]
		protected IConfigManager ConfigManager
		{
			set { configManager = value; }
		}

		/// <summary>
		/// Возвращает идентификатор текущей базы.
		/// </summary>
		/// <value>Идентификатор текущей базы.</value>
		public string DatabaseId
		{
			get { return databaseId; }
		}

		/// <summary>
		/// Возвращает корневой путь для доступа к текущей базе.
		/// </summary>
		/// <value>Корневой путь для доступа к текущей базе.</value>
		public string MountPoint
		{
			get { return GetMountPoint(); }
		}

		/// <summary>
		/// Возвращает значение, указывающее, является ли текущая база только для чтения.
		/// </summary>
		/// <value>Значение, указывающее, является ли текущая база только для чтения.</value>
		public bool IsReadOnly
		{
			get { return isReadOnly; }
		}

		/// <summary>
		/// Возвращает значение, указывающее, работает ли текущая база в режиме совместимости с версиями до 1.6.3.
		/// </summary>
		/// <value>Значение, указывающее, работает ли текущая база в режиме совместимости с версиями до 1.6.3.</value>
		public bool IsCompatibilityMode
		{
			get { return isCompatibilityMode; }
		}

		/// <summary>
		/// Возвращает значение, указывающее, является ли сервер встроенным.
		/// </summary>
		/// <value>Значение, указывающее, является ли сервер встроенным.</value>
		public bool IsEmbedded
		{
			get { return isEmbedded; }
		}

		/// <summary>
		/// Возвращает значение, указывающее, является ли текущая база Unicode.
		/// </summary>
		/// <value>Значение, указывающее, является ли текущая база Unicode.</value>
		public bool IsUnicode
		{
			get { return isUnicode; }
		}

		/// <summary>
		/// Возвращает режим работы с базой.
		/// </summary>
		/// <value>Режим работы с базой.</value>
		public int WorkMode
		{
			get { return workMode; }
		}

		/// <summary>
		/// Возвращает текущую версию схемы данных.
		/// </summary>
		/// <value>Текущая версия схемы данных.</value>
		public SchemaVersion SchemaVersion
		{
			get { return schemaVersion; }
		}

		/// <summary>
		/// A mount path configured for this database takes precedence over the one stored in the
		/// database; with no identifier loaded the result is null.
		/// </summary>
		private string GetMountPoint()
		{
			if (!string.IsNullOrEmpty(databaseId))
			{
				var configSection = configManager.GetConfigSection<DatabaseConfigSection>(Strings.KEY_DATABASE_SECTION);
				var Database = configSection.Databases[databaseId];

				if (Database != null)
				{
					// An empty configured path counts as unset, so the database's own mount point
					// is used.
					if (!string.IsNullOrEmpty(Database.MountPoint.Path))
						return Database.MountPoint.Path;
				}

				return mountPoint;
			}

			return null;
		}

		internal void LoadDatabaseInfo()
		{
			// Without a connection string nothing is read from the database, and identifier, mount
			// point and schema version are reset to null; the other flags keep their previous
			// values.
			if (!string.IsNullOrEmpty(connectionProvider.ConnectionString))
			{
				isEmbedded = connectionProvider.IsEmbedded;

				using (var db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
				{
					// First() throws if the info table is empty, so an open database must always
					// have exactly one row to read.
					DatabaseInfo info = db.GetTable<DatabaseInfo>().First();
					Version version = new Version();

					try
					{
						version = new Version(info.Version);
						isCompatibilityMode = version < new Version(1, 6, 3, 0);
					}
					catch (ArgumentException)
					{
						// An unparsable stored version is treated as an old database rather than
						// failing the load.
						isCompatibilityMode = true;
					}
					catch (FormatException)
					{
						isCompatibilityMode = true;
					}

					schemaVersion = null;

					// Schema rows are only queried for databases at 1.6.3 or newer; older ones
					// fall back to a version-only SchemaVersion.
					if (!isCompatibilityMode)
					{
						schemaVersion = db.GetTable<SchemaInfo>()
							.Where(info1 => info1.Prefix == Strings.SOURCE_NAME)
							.Select(info1 => new SchemaVersion(version, info1.Version.ToString()))
							.FirstOrDefault();
					}

					// SchemaVersion is never left null once a connection string is present, even
					// when no schema row matches this source.
					if (schemaVersion == null)
						schemaVersion = new SchemaVersion(version);

					databaseId = info.DatabaseId;
					mountPoint = info.MountPoint;
					isReadOnly = connectionProvider.IsReadOnly;
					isUnicode = connectionProvider.IsUnicode;
					workMode = info.WorkMode;
				}
			}
			else
			{
				databaseId = null;
				mountPoint = null;
				schemaVersion = null;
			}
		}
	}
}
