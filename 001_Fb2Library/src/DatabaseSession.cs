/*
 * Wraps one BLToolkit DbManager built from a data provider and connection string. Transactions,
 * enlistment in a System.Transactions transaction and LINQ tables all go through that single
 * manager, so they share its connection.
 */
using System;
using System.Data;
using System.Transactions;

public sealed class DatabaseSession : System.IDisposable
{
	private readonly BLToolkit.Data.DbManager dbManager;
	public DatabaseSession(BLToolkit.Data.DataProvider.DataProviderBase provider, string connectionString)
	{
		if (provider == null)
		{
			throw new System.ArgumentNullException("provider");
		}
		if (connectionString == null)
		{
			throw new System.ArgumentNullException("connectionString");
		}
		this.dbManager = new BLToolkit.Data.DbManager(provider, connectionString);
	}
	public System.Data.IDbTransaction BeginTransaction()
	{
		return this.dbManager.BeginTransaction();
	}
	public System.Data.IDbTransaction BeginTransactionWithIsolation(System.Data.IsolationLevel il)
	{
		return this.dbManager.BeginTransaction(il);
	}
	public void EnlistTransaction(System.Transactions.Transaction transaction)
	{
		this.dbManager.EnlistTransaction(transaction);
	}
	/// <summary>
	/// Ends the DbManager this session owns, which tables from GetTable and transactions from
	/// BeginTransaction also use.
	/// </summary>
	public void Dispose()
	{
		this.dbManager.Dispose();
	}
	public BLToolkit.Data.Linq.Table<T> GetTable<T>() where T : class
	{
		return this.dbManager.GetTable<T>();
	}
}
