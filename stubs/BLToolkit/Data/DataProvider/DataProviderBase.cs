// BLToolkit: a working replacement over linq2db. A data provider names a linq2db provider, its SQL provider
// (whose Finalize rules run inside linq2db's SQL optimizer) and the command hook callers override.
using System;
using System.Data;
using System.Data.Common;
using BLToolkit.Data.Sql.SqlProvider;
using LinqToDB;
using LinqToDB.DataProvider;
using LinqToDB.Interceptors;

namespace BLToolkit.Data.DataProvider
{
	public abstract class DataProviderBase
	{
		[ThreadStatic]
		private static DbCommand initializedCommand;
		private IDataProvider linqProvider;

		public abstract string Name { get; }

		public abstract ISqlProvider CreateSqlProvider();

		/// <summary>The command linq2db is about to run on the connection; overrides adjust it.</summary>
		public virtual IDbCommand CreateCommandObject(IDbConnection connection)
		{
			return initializedCommand ?? connection.CreateCommand();
		}

		internal IDataProvider LinqProvider
		{
			get { return this.linqProvider ?? (this.linqProvider = CreateLinqProvider()); }
		}

		internal abstract IDataProvider CreateLinqProvider();

		/// <summary>The provider's own linq2db options for a DbManager.</summary>
		internal virtual DataOptions Configure(DataOptions options)
		{
			return options;
		}

		/// <summary>Passes every command linq2db creates through CreateCommandObject.</summary>
		internal sealed class CommandObjectInterceptor : CommandInterceptor
		{
			private readonly DataProviderBase dataProvider;

			public CommandObjectInterceptor(DataProviderBase dataProvider)
			{
				this.dataProvider = dataProvider;
			}

			public override DbCommand CommandInitialized(CommandEventData eventData, DbCommand command)
			{
				initializedCommand = command;
				try
				{
					return (DbCommand)this.dataProvider.CreateCommandObject(command.Connection);
				}
				finally
				{
					initializedCommand = null;
				}
			}
		}
	}
}
