/*
 * Runs schema migrations against SQL Server, pairing the T-SQL generator with execution through a
 * BLToolkit DbManager. A migrator is built either from an IConnectionProvider or from a raw
 * SqlConnection plus the module config section. Exactly one of these is stored, and
 * CreateDbManager picks the path by checking which field is set. The base class produces the
 * statements, which ExecuteStatements runs in order in one transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.SqlClient;
using BLToolkit.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Providers;
using Fb2Library.SqlServer.Config;

namespace Fb2Library.SqlServer.ConnectionProvider
{
	class SqlServerMigrator : AbstractMigrator
	{
		#region Vars
		private readonly SqlConnection connection;
		private readonly SqlServerModuleConfigSection configSection;
		private readonly IConnectionProvider connectionProvider;
		#endregion

		#region Constructors

		public SqlServerMigrator(IConnectionProvider connectionProvider, IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations, IHistoryRepository historyRepository)
			: base(migrations, historyRepository)
		{
			if (connectionProvider == null)
			{
				throw new ArgumentNullException("connectionProvider");
			}
			this.connectionProvider = connectionProvider;
		}
		public SqlServerMigrator(SqlConnection connection, IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations, IHistoryRepository historyRepository, SqlServerModuleConfigSection configSection)
			: base(migrations, historyRepository)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			this.connection = connection;
			this.configSection = configSection;
		}
		#endregion

		private DbManager CreateDbManager()
		{
			// A provider, when present, wins; otherwise a DbManager wraps the stored connection
			// with a data provider built from configSection.
			return connectionProvider != null ? connectionProvider.CreateDbManager(connectionProvider.ConnectionString) : new DbManager(new SqlServerDataProvider(configSection), connection);
		}

		protected override MigrationGenerator CreateGenerator(IEnumerable<MigrationOperation> operations)
		{
			return new TSqlMigrationGenerator(operations);
		}

		/// <summary>
		/// Plain SQL statements go through the DbManager command, other statement kinds run their
		/// own Execute. The serializable transaction is committed only after every statement
		/// returns; if one throws, Commit is skipped and the transaction is disposed uncommitted.
		/// </summary>
		protected override void ExecuteStatements(IEnumerable<MigrationStatement> statements)
		{
			using (DbManager manager = CreateDbManager())
			{
				using (IDbTransaction tr = manager.BeginTransaction(IsolationLevel.Serializable))
				{
					foreach (MigrationStatement stmt in statements)
					{
						var sqlStatement = stmt as MigrationSqlStatement;
						if (sqlStatement != null)
						{
							try
							{
								manager.SetCommand(sqlStatement.Sql);
								manager.ExecuteNonQuery();
							}
							catch (Exception)
							{
								throw;
							}
						}
						else
						{
							stmt.Execute();
						}
					}

					tr.Commit();
				}
			}
		}
	}
}
