/*
 * Adapts a SQL Server connection settings object for a data-bound UI, writing each edited property
 * straight through to that object and raising PropertyChanged only when a value actually changes.
 * The list of servers to pick from is found lazily on a background task the first time DataSources
 * is read. Until that task finishes, the getter returns an empty sequence. A continuation on the
 * reader's synchronization context then clears IsLoading and re-raises DataSources so bindings
 * read the finished list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Linq;
using System.Threading.Tasks;

namespace Fb2Library.SqlServer.ConnectionProvider
{
	public class SqlServerConnectionSettingsViewModel : INotifyPropertyChanged
	{
		private readonly SqlServerConnectionSettings connectionSettings;
		/// <summary>
		/// Null until the first DataSources read, then set once under the lock and never replaced,
		/// so server enumeration runs at most once per instance.
		/// </summary>
		private Task<IEnumerable<string>> dataSourcesLoadingTask;
		private readonly object dataSourcesLoadingTaskLock = new object();
		private bool isLoading;
		private readonly List<KeyValuePair<bool, string>> authenticationModes = new List<KeyValuePair<bool, string>>
		{
			new KeyValuePair<bool, string>(true, "Windows Authentication"),
			new KeyValuePair<bool, string>(false, "SQL Server Authentication")
		};

		public event PropertyChangedEventHandler PropertyChanged;

		public SqlServerConnectionSettingsViewModel(SqlServerConnectionSettings connectionSettings)
		{
			if (connectionSettings == null)
				throw new ArgumentNullException("connectionSettings");

			this.connectionSettings = connectionSettings;
		}

		public IEnumerable<string> DataSources
		{
			get
			{
				// Double-checked locking: the outer test skips the lock after the first load, and
				// the inner test stops two concurrent readers from both starting an enumeration.
				if (this.dataSourcesLoadingTask == null)
				{
					lock (this.dataSourcesLoadingTaskLock)
					{
						if (this.dataSourcesLoadingTask == null)
						{
							this.isLoading = true;
							this.OnPropertyChanged("IsLoading");

							// Captured on the calling thread before the task starts; this throws
							// if that thread has no synchronization context, so the first read
							// must come from a thread that has one, such as the UI thread.
							var synchronizationContextTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
							this.dataSourcesLoadingTask = Task<IEnumerable<string>>
								.Factory
								.StartNew(delegate
								{
									var dataTable = SqlDataSourceEnumerator.Instance.GetDataSources();
									var result = new List<string>(dataTable.Rows.Count);
									foreach (DataRow dataRow in dataTable.Rows)
									{
										string instanceName;
										// A row with ServerName "HOST" and InstanceName
										// "SQLEXPRESS" gives "HOST\SQLEXPRESS"; an empty
										// InstanceName gives just "HOST".
										var item = (instanceName = dataRow["InstanceName"].ToString()) != null && instanceName.Length > 0
											? dataRow["ServerName"] + "\\" + instanceName
											: dataRow["ServerName"].ToString();

										result.Add(item);
									}
									return result;
								});

							this.dataSourcesLoadingTask
								.ContinueWith(delegate(Task<IEnumerable<string>> x)
								{
									if (x.IsFaulted && x.Exception != null)
									{
										var flattenedException = x.Exception;
									}

									// Runs whether the load succeeded or faulted, so IsLoading is
									// always cleared; raising DataSources makes bindings call the
									// getter again now that the task is complete.
									this.isLoading = false;
									this.OnPropertyChanged("IsLoading");
									this.OnPropertyChanged("DataSources");
								}, synchronizationContextTaskScheduler);
						}
					}
				}

				if (this.dataSourcesLoadingTask.IsCompleted)
				{
					// Reading Result on a faulted task would throw an AggregateException, so a
					// failed load is shown as an empty list instead.
					if (this.dataSourcesLoadingTask.IsFaulted)
						return Enumerable.Empty<string>();

					return this.dataSourcesLoadingTask.Result;
				}
				return Enumerable.Empty<string>();
			}
		}

		public bool IsLoading
		{
			get { return this.isLoading; }
		}

		public IEnumerable<KeyValuePair<bool, string>> AuthenticationModes
		{
			get { return this.authenticationModes; }
		}

		public string ServerName
		{
			get { return this.connectionSettings.ServerName; }
			set
			{
				// Same write-through pattern as the setters below: compare first so bindings are
				// not notified when nothing changed.
				if (this.connectionSettings.ServerName != value)
				{
					this.connectionSettings.ServerName = value;
					this.OnPropertyChanged("ServerName");
				}
			}
		}

		public string Database
		{
			get { return this.connectionSettings.Database; }
			set
			{
				if (this.connectionSettings.Database != value)
				{
					this.connectionSettings.Database = value;
					this.OnPropertyChanged("Database");
				}
			}
		}

		public string Username
		{
			get { return this.connectionSettings.Username; }
			set
			{
				if (this.connectionSettings.Username != value)
				{
					this.connectionSettings.Username = value;
					this.OnPropertyChanged("Username");
				}
			}
		}

		public bool RememberPassword
		{
			get { return this.connectionSettings.RememberPassword; }
			set
			{
				if (this.connectionSettings.RememberPassword != value)
				{
					this.connectionSettings.RememberPassword = value;
					this.OnPropertyChanged("RememberPassword");
				}
			}
		}

		public string PlainTextPassword
		{
			get { return this.connectionSettings.PlainTextPassword; }
			set
			{
				if (this.connectionSettings.PlainTextPassword != value)
				{
					this.connectionSettings.PlainTextPassword = value;
					this.OnPropertyChanged("PlainTextPassword");
				}
			}
		}

		public bool IntegratedSecurity
		{
			get { return this.connectionSettings.IntegratedSecurity; }
			set
			{
				if (this.connectionSettings.IntegratedSecurity != value)
				{
					this.connectionSettings.IntegratedSecurity = value;
					this.OnPropertyChanged("IntegratedSecurity");
					// IsPasswordAuthenticationMode has no storage of its own and is computed from
					// IntegratedSecurity, so it is notified here.
					this.OnPropertyChanged("IsPasswordAuthenticationMode");
				}
			}
		}

		public bool IsPasswordAuthenticationMode
		{
			get { return !this.connectionSettings.IntegratedSecurity; }
		}

		private void OnPropertyChanged(string propertyName)
		{
			// Copied to a local so an unsubscribe between the null test and the call cannot leave
			// a null delegate to invoke.
			var handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
