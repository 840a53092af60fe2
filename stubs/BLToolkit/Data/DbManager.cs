// BLToolkit: a working replacement over linq2db. DbManager is a linq2db DataConnection (so GetTable, LINQ and
// the Linq extensions run on linq2db) with BLToolkit's ADO-style command members on top.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using BLToolkit.Data.DataProvider;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Interceptors;

namespace BLToolkit.Data
{
	public class DbManager : DataConnection
	{
		private static Action<string, string> writeTraceLine;
		private readonly DataProviderBase dataProvider;
		private string commandText;
		private IDbDataParameter[] commandParameters;

		public DbManager(DataProviderBase dataProvider, string connectionString)
			: base(dataProvider.LinqProvider, connectionString, MetadataReader.Schema, dataProvider.Configure)
		{
			this.dataProvider = dataProvider;
			AddInterceptor(new DataProviderBase.CommandObjectInterceptor(dataProvider));
			AddInterceptor(new ExceptionWrapper());
		}

		public DbManager(DataProviderBase dataProvider, IDbConnection connection)
			: base(dataProvider.LinqProvider, (DbConnection)connection, MetadataReader.Schema, dataProvider.Configure)
		{
			this.dataProvider = dataProvider;
			AddInterceptor(new DataProviderBase.CommandObjectInterceptor(dataProvider));
			AddInterceptor(new ExceptionWrapper());
		}

		public new static Action<string, string> WriteTraceLine
		{
			get { return writeTraceLine; }
			set
			{
				writeTraceLine = value;
				DataConnection.WriteTraceLine = value == null ? null : new Action<string, string, TraceLevel>((message, category, level) => value(message, category));
			}
		}

		public Table<T> GetTable<T>() where T : class
		{
			return new Table<T>(DataExtensions.GetTable<T>(this));
		}

		#region Commands

		public DbManager SetCommand(string commandText, params IDbDataParameter[] commandParameters)
		{
			this.commandText = commandText;
			this.commandParameters = commandParameters ?? new IDbDataParameter[0];
			return this;
		}

		public IDbDataParameter Parameter(string parameterName, object value)
		{
			return new DbManagerParameter { ParameterName = parameterName, Value = value ?? DBNull.Value };
		}

		public IDbDataParameter Parameter(string parameterName, DbType dbType)
		{
			// In this stub the DbType set here reaches neither the linq2db command nor the command
			// ExecuteReader builds. BLToolkit sets it on the command's parameter.
			return new DbManagerParameter { ParameterName = parameterName, DbType = dbType, Value = DBNull.Value };
		}

		/// <summary>The current command's parameter of that name, so its value can be set after SetCommand.</summary>
		public IDbDataParameter Parameter(string parameterName)
		{
			return this.commandParameters.First(p => p.ParameterName == parameterName);
		}

		/// <summary>One @-named parameter per public property of the object.</summary>
		public IDbDataParameter[] CreateParameters(object obj)
		{
			return obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Select(p => Parameter("@" + p.Name, p.GetValue(obj, null)))
				.ToArray();
		}

		/// <summary>
		/// Each use makes new linq2db parameters from the stored ones. A value the database writes
		/// to an output parameter stays on those new parameters, so Parameter(name).Value does not
		/// show it afterwards in this stub. In BLToolkit it does.
		/// </summary>
		private CommandInfo Command
		{
			get
			{
				return new CommandInfo(this, this.commandText,
					this.commandParameters.Select(p => new DataParameter(p.ParameterName, p.Value == DBNull.Value ? null : p.Value) { Direction = p.Direction }).ToArray());
			}
		}

		public int ExecuteNonQuery()
		{
			return this.Command.Execute();
		}

		public object ExecuteScalar()
		{
			return this.Command.Execute<object>();
		}

		public T ExecuteScalar<T>()
		{
			return this.Command.Execute<T>();
		}

		public List<T> ExecuteScalarList<T>()
		{
			return this.Command.Query<T>().ToList();
		}

		/// <summary>The first row mapped to T, or null when there is none.</summary>
		public T ExecuteObject<T>()
		{
			return this.Command.Query<T>().FirstOrDefault();
		}

		public List<T> ExecuteList<T>()
		{
			return this.Command.Query<T>().ToList();
		}

		public Dictionary<TKey, TValue> ExecuteScalarDictionary<TKey, TValue>(int keyIndex, int valueIndex)
		{
			var result = new Dictionary<TKey, TValue>();
			using (IDataReader reader = ExecuteReader())
			{
				while (reader.Read())
				{
					result.Add(MappingSchema.ChangeTypeTo<TKey>(reader.GetValue(keyIndex)), MappingSchema.ChangeTypeTo<TValue>(reader.GetValue(valueIndex)));
				}
			}
			return result;
		}

		public IDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		/// <summary>A plain ADO reader over the provider's command; it runs in the open transaction, if any.</summary>
		public new IDataReader ExecuteReader(CommandBehavior commandBehavior)
		{
			IDbCommand command = this.dataProvider.CreateCommandObject(OpenDbConnection());
			command.Transaction = Transaction;
			command.CommandText = this.commandText;
			foreach (IDbDataParameter p in this.commandParameters)
			{
				IDbDataParameter parameter = command.CreateParameter();
				parameter.ParameterName = p.ParameterName;
				parameter.Value = p.Value;
				parameter.Direction = p.Direction;
				command.Parameters.Add(parameter);
			}
			return command.ExecuteReader(commandBehavior);
		}

		#endregion

		#region Transactions

		public new IDbTransaction BeginTransaction()
		{
			return new DbManagerTransaction(this, base.BeginTransaction());
		}

		public new IDbTransaction BeginTransaction(System.Data.IsolationLevel isolationLevel)
		{
			return new DbManagerTransaction(this, base.BeginTransaction(isolationLevel));
		}

		public void EnlistTransaction(System.Transactions.Transaction transaction)
		{
			OpenDbConnection().EnlistTransaction(transaction);
		}

		/// <summary>The transaction as callers hold it; commit and rollback go through the DataConnection.</summary>
		private sealed class DbManagerTransaction : IDbTransaction
		{
			private readonly DbManager manager;
			private readonly DataConnectionTransaction transaction;

			public DbManagerTransaction(DbManager manager, DataConnectionTransaction transaction)
			{
				this.manager = manager;
				this.transaction = transaction;
			}

			public IDbConnection Connection
			{
				get { return this.manager.Connection; }
			}

			public System.Data.IsolationLevel IsolationLevel
			{
				get { return ((DataConnection)this.manager).Transaction.IsolationLevel; }
			}

			public void Commit()
			{
				this.transaction.Commit();
			}

			public void Rollback()
			{
				this.transaction.Rollback();
			}

			public void Dispose()
			{
				this.transaction.Dispose();
			}
		}

		#endregion

		/// <summary>Database errors come out as BLToolkit's DataException.</summary>
		private sealed class ExceptionWrapper : ExceptionInterceptor
		{
			public override void ProcessException(ExceptionEventData eventData, Exception exception)
			{
				if (exception is DbException)
					throw new DataException(exception.Message, exception);
			}
		}

		private sealed class DbManagerParameter : IDbDataParameter
		{
			public DbManagerParameter()
			{
				Direction = ParameterDirection.Input;
			}

			public DbType DbType { get; set; }
			public ParameterDirection Direction { get; set; }
			public bool IsNullable { get { return true; } }
			public string ParameterName { get; set; }
			public string SourceColumn { get; set; }
			public DataRowVersion SourceVersion { get; set; }
			public object Value { get; set; }
			public byte Precision { get; set; }
			public byte Scale { get; set; }
			public int Size { get; set; }
		}
	}
}
