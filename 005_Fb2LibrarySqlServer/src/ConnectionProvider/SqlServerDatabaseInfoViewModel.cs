/*
 * Fills a SQL Server database info view model once MEF has injected the connection provider, and
 * does nothing when the connection string is null or empty. It takes the name and file path from
 * the connection string, then copies the settings stored in the first DatabaseInfo row.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using Fb2Library.Providers;
using Fb2Library.ViewModels;
using BLToolkit.Data;
using Fb2Library.Entities;
using System.Data.SqlClient;
using System.IO;

namespace Fb2Library.SqlServer.ConnectionProvider
{
	[Export("MsSql2008", typeof(DatabaseInfoViewModel))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	class SqlServerDatabaseInfoViewModel : DatabaseInfoViewModel, IPartImportsSatisfiedNotification
	{
		private readonly IConnectionProvider connectionProvider;

		[ImportingConstructor]
		public SqlServerDatabaseInfoViewModel(IConnectionProvider connectionProvider)
		{
			this.connectionProvider = connectionProvider;
		}

		public void OnImportsSatisfied()
		{
			if (!String.IsNullOrEmpty(connectionProvider.ConnectionString))
			{
				SqlConnectionStringBuilder scs = new SqlConnectionStringBuilder(connectionProvider.ConnectionString);
				if (!string.IsNullOrEmpty(scs.AttachDBFilename))
				{
					// For AttachDBFilename "C:\Data\Books.mdf" the name becomes "Books".
					DatabaseName = Path.GetFileNameWithoutExtension(Path.GetFileName(scs.AttachDBFilename));
					FileName = Path.GetFullPath(scs.AttachDBFilename);
				}
				else
				{
					DatabaseName = scs.InitialCatalog;
					FileName = string.Empty;
				}

				using (DbManager db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
				{
					// First() throws if the DatabaseInfo table has no rows.
					DatabaseInfo info = db.GetTable<DatabaseInfo>().First();
					NamingPattern = info.NamingPattern;
					DatabaseId = info.DatabaseId;
					SchemaVersion = info.Version;
					MountPoint = info.MountPoint;
					WorkingMode = (int)info.WorkMode;
				}
			}
		}
	}
}
