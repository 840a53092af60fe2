/*
 * Implements a Firebird storage backend. LegacyDatabaseFactory is exported through MEF and turns a
 * file name or ConnectionSettings into a Firebird connection string builder. It hands that builder
 * to ProviderFactory, which opens the database, reads its character set and read-only flag, and
 * then builds a FirebirdConnectionProvider. That provider hands out access providers, storage, a
 * migrator and BLToolkit DbManagers, all of which share one static FdpSqlDataProvider. The factory
 * can also create a new database by running a gzipped schema script and inserting a DbHeader row.
 * FdpSqlProvider edits finalized SQL queries, and three small generic classes give value equality
 * over one or two fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using BLToolkit.Data.Sql;
using BLToolkit.Data.Sql.SqlProvider;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using Fb2Library;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Import;
using Fb2Library.Providers;
using Fb2Library.Services;

/// <summary>
/// Immutable pair with value equality. Equals compares both fields with the default comparers, and
/// GetHashCode folds both hashes into a seed, so equal pairs hash equal and can key dictionaries or
/// groupings. ToString labels the fields TokenText and IsLexerToken whatever T0 and T1 are.
/// </summary>
internal sealed class Pair5<T0, T1>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly T0 first;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly T1 second;
	[System.Diagnostics.DebuggerHidden]
	public Pair5(T0 first, T1 second)
	{
		this.first = first;
		this.second = second;
	}
	/// <summary>
	/// First is a method, while Second is a property, so callers must write First().
	/// </summary>
	public T0 First()
	{
		return this.first;
	}
	public T1 Second
	{
		get { return this.second; }
	}
	[System.Diagnostics.DebuggerHidden]
	public override string ToString()
	{
		StringBuilder result = new StringBuilder("{ TokenText = ");
		result.Append(this.first);
		result.Append(", IsLexerToken = ");
		result.Append(this.second);
		result.Append(" }");
		return result.ToString();
	}
	[System.Diagnostics.DebuggerHidden]
	public override bool Equals(object value)
	{
		Pair5<T0, T1> other = value as Pair5<T0, T1>;
		return other != null && EqualityComparer<T0>.Default.Equals(this.first, other.first) && EqualityComparer<T1>.Default.Equals(this.second, other.second);
	}
	[System.Diagnostics.DebuggerHidden]
	public override int GetHashCode()
	{
		int hash = -476757010;
		// unchecked lets the multiplication wrap instead of throwing under overflow checking; a
		// null field contributes the default comparer's hash for null.
		hash = unchecked(-1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(this.first));
		hash = unchecked(-1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(this.second));
		return hash;
	}
}

/// <summary>
/// Same two-field value equality as Pair5, exposing the second value through the lowercase groupId
/// property; ToString prints it as GroupId.
/// </summary>
internal sealed class GroupKey<T0, T1>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly T0 key;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly T1 groupIdValue;
	[System.Diagnostics.DebuggerHidden]
	public GroupKey(T0 key, T1 groupId)
	{
		this.key = key;
		this.groupIdValue = groupId;
	}
	public T0 Key
	{
		get { return this.key; }
	}
	public T1 groupId
	{
		get { return this.groupIdValue; }
	}
	[System.Diagnostics.DebuggerHidden]
	public override string ToString()
	{
		StringBuilder result = new StringBuilder("{ TokenText = ");
		result.Append(this.key);
		result.Append(", GroupId = ");
		result.Append(this.groupIdValue);
		result.Append(" }");
		return result.ToString();
	}
	[System.Diagnostics.DebuggerHidden]
	public override bool Equals(object value)
	{
		GroupKey<T0, T1> other = value as GroupKey<T0, T1>;
		return other != null && EqualityComparer<T0>.Default.Equals(this.key, other.key) && EqualityComparer<T1>.Default.Equals(this.groupIdValue, other.groupIdValue);
	}
	[System.Diagnostics.DebuggerHidden]
	public override int GetHashCode()
	{
		int hash = 1542395869;
		hash = unchecked(-1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(this.key));
		hash = unchecked(-1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(this.groupIdValue));
		return hash;
	}
}

[Export(typeof(LegacyDatabaseFactory))]
internal sealed class LegacyDatabaseFactory : IConnectionFactory
{
/// <summary>
/// MEF fills this through the Migrations setter with every migration exported under contract
/// "Firebird"; each ProviderFactory receives the sequence held when CreateFactory runs.
/// </summary>
private IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations;

	private readonly CompositionContainer container;

	[ImportingConstructor]
public LegacyDatabaseFactory(CompositionContainer container)
	{
		this.container = container;
	}

	[ImportMany("Firebird")]
protected IEnumerable<ExportFactory<Migration, IMigrationMetadata>> Migrations
	{
		set { this.migrations = value; }
	}

	private static FbConnectionStringBuilder CreateOptions(string fileName)
	{
		// Embedded connections have an empty DataSource and use a fixed account. They always ask
		// for dialect 3 and UTF8. The setting "Fb2Library.Firebird.DataSource" sends these files
		// to a Firebird server on that host instead, with the same account.
		string dataSource = ConfigurationManager.AppSettings["Fb2Library.Firebird.DataSource"];
		// Pooling is on, so connections opened with the same string reuse pooled ones;
		// ProviderFactory clears that pool when it switches the charset.
		return new FbConnectionStringBuilder
		{
			DataSource = dataSource ?? string.Empty,
			Pooling = true,
			ServerType = string.IsNullOrEmpty(dataSource) ? FbServerType.Embedded : FbServerType.Default,
			Database = fileName,
			UserID = "sysdba",
			Password = "masterkey",
			Dialect = 3,
			Charset = "UTF8"
		};
	}

	/// <summary>
	/// Server connection built from user settings: it uses the given host, database and
	/// credentials, always in server mode, with dialect 3 and UTF8 as the initial charset.
	/// </summary>
	private static FbConnectionStringBuilder CreateOptions(ConnectionSettings options)
	{
		return new FbConnectionStringBuilder
		{
			DataSource = options.ServerName,
			Pooling = true,
			ServerType = FbServerType.Default,
			Database = options.Database,
			Dialect = 3,
			Charset = "UTF8",
			UserID = options.Username,
			Password = options.PlainTextPassword
		};
	}

	/// <summary>
	/// Only builds options; no connection is opened until CreateProvider is called on the returned
	/// factory.
	/// </summary>
	public IConnectionProviderFactory CreateFactory(string fileName)
	{
		if (fileName == null)
		{
			throw new ArgumentNullException("fileName");
		}

		var options = CreateOptions(fileName);
		return new ProviderFactory(this.container, options, this.migrations);
	}

	public IConnectionProviderFactory CreateFactory(ConnectionSettings settings)
	{
		if (settings == null)
		{
			throw new ArgumentNullException("settings");
		}

		var options = CreateOptions(settings);
		return new ProviderFactory(this.container, options, this.migrations);
	}

	private void CreateDatabaseImpl(FbConnectionStringBuilder connectionOptions, FdpCreateDbOptions options)
	{
		if (string.IsNullOrEmpty(options.DatabaseId))
		{
			throw new InvalidOperationException();
		}

		string resourceName;
		// The resource is chosen before the database is created, so an unknown version throws
		// without touching any file; for example "1.0" selects fbSchema_v10.sql.gz.
		switch (options.SchemaVersion)
		{
			case "0.1":
				resourceName = "Fb2Library.sql.fbSchema.sql.gz";
				break;
			case "1.0":
				resourceName = "Fb2Library.sql.fbSchema_v10.sql.gz";
				break;
			case "1.2.1":
				resourceName = "Fb2Library.sql.fbSchema_v1_2.sql.gz";
				break;
			default:
				throw new InvalidOperationException();
		}

		string connectionString = connectionOptions.ToString();
		// overwrite: true replaces any existing database at that location.
		FbConnection.CreateDatabase(connectionString, options.PageSize, options.ForceWrites, overwrite: true);

		FbScript script;
		using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
		{
			using (var gzipStream = new GZipStream(resource, CompressionMode.Decompress))
			{
				// The embedded scripts are decoded as windows-1251 before FbScript parses them
				// into statements.
				using (var reader = new StreamReader(gzipStream, Encoding.GetEncoding("windows-1251")))
				{
					script = new FbScript(reader.ReadToEnd());
					script.Parse();
				}
			}
		}

		using (var conn = new FbConnection(connectionString))
		{
			conn.Open();
			// All parsed statements run on one connection, with true passed to Execute for
			// auto-commit.
			var execution = new FbBatchExecution(conn);
			execution.AppendSqlStatements(script);
			execution.Execute(true);
		}

		// The header row is written on a fresh connection after the schema script, so the DbHeader
		// table already exists.
		using (var conn = new FbConnection(connectionString))
		{
			conn.Open();

			// Parameters bind by name, so WorkMode takes @version, MountPoint @mode, NamingPattern
			// @mount, DatabaseId @namingPattern and SchemaVersion @id.
			const string sql = "INSERT INTO DbHeader (WorkMode, MountPoint, NamingPattern, DatabaseId, SchemaVersion) VALUES (@version, @mode, @mount, @namingPattern, @id)";
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = sql;
				cmd.CommandType = CommandType.Text;
				cmd.Parameters.Add("@id", FbDbType.VarChar, 15);
				cmd.Parameters.Add("@version", FbDbType.Integer).Value = options.WorkMode;
				cmd.Parameters.Add("@mode", FbDbType.VarChar, 4096).Value = options.MountPoint;
				cmd.Parameters.Add("@mount", FbDbType.VarChar, 252).Value = options.NamingPattern;
				cmd.Parameters.Add("@namingPattern", FbDbType.VarChar, 40).Value = options.DatabaseId;

				// The stored SchemaVersion differs from the requested one: "0.1" writes "1.0",
				// "1.0" writes "1.1", and "1.2.1" is kept. No default is needed because the
				// earlier switch already threw on other values.
				switch (options.SchemaVersion)
				{
					case "0.1":
						cmd.Parameters["@id"].Value = "1.0";
						break;
					case "1.0":
						cmd.Parameters["@id"].Value = "1.1";
						break;
					case "1.2.1":
						cmd.Parameters["@id"].Value = "1.2.1";
						break;
				}

				cmd.ExecuteNonQuery();
			}
		}
	}

	public void CreateDatabase(string fileName, ICreateDbOptions options)
	{
		if (fileName == null)
		{
			throw new ArgumentNullException("fileName");
		}

		if (options == null)
		{
			throw new ArgumentNullException("options");
		}

		// Only FdpCreateDbOptions is accepted; any other ICreateDbOptions throws ArgumentException
		// with an empty message.
		var fdpOptions = options as FdpCreateDbOptions;
		if (fdpOptions == null)
		{
			throw new ArgumentException(string.Empty, "options");
		}

		var connectionOptions = CreateOptions(fileName);
		this.CreateDatabaseImpl(connectionOptions, fdpOptions);
	}

	public void CreateDatabase(ConnectionSettings connectionSettings, ICreateDbOptions options)
	{
		if (connectionSettings == null)
		{
			throw new ArgumentNullException("connectionSettings");
		}

		if (options == null)
		{
			throw new ArgumentNullException("options");
		}

		var fdpOptions = options as FdpCreateDbOptions;
		if (fdpOptions == null)
		{
			throw new ArgumentException(string.Empty, "options");
		}

		var connectionOptions = CreateOptions(connectionSettings);
		this.CreateDatabaseImpl(connectionOptions, fdpOptions);
	}

	/// <summary>
	/// True only for an embedded FirebirdConnectionProvider whose database path, once both paths
	/// are resolved against the current directory, matches fileName ignoring case. For example,
	/// "lib.fdb" matches "C:\work\LIB.FDB" when the current directory is C:\work. Server providers
	/// always give false here.
	/// </summary>
	public bool IsSameConnection(IConnectionProvider provider, string fileName)
	{
		if (provider == null)
		{
			throw new ArgumentNullException("provider");
		}

		if (fileName == null)
		{
			throw new ArgumentNullException("fileName");
		}

		var fbProvider = provider as FirebirdConnectionProvider;
		if (fbProvider != null)
		{
			var connectionStringBuilder = new FbConnectionStringBuilder(provider.ConnectionString);
			if (connectionStringBuilder.ServerType == FbServerType.Embedded)
			{
				if (string.Equals(Path.GetFullPath(connectionStringBuilder.Database), Path.GetFullPath(fileName), StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Counterpart for server connections, so embedded providers always give false. Database, host
	/// and user must match exactly and case-sensitively; the password is not compared.
	/// </summary>
	public bool IsSameConnection(IConnectionProvider provider, ConnectionSettings settings)
	{
		if (provider == null)
		{
			throw new ArgumentNullException("provider");
		}

		if (settings == null)
		{
			throw new ArgumentNullException("settings");
		}

		var fbProvider = provider as FirebirdConnectionProvider;
		if (fbProvider != null)
		{
			var connectionStringBuilder = new FbConnectionStringBuilder(provider.ConnectionString);
			if (connectionStringBuilder.ServerType != FbServerType.Embedded)
			{
				if (connectionStringBuilder.Database == settings.Database && connectionStringBuilder.DataSource == settings.ServerName && connectionStringBuilder.UserID == settings.Username)
				{
					return true;
				}
			}
		}

		return false;
	}

	internal sealed class FirebirdConnectionProvider : IConnectionProvider
	{
private readonly string connectionString;

	private readonly CompositionContainer container;

	private readonly IConnectionProviderFactory factory;
private readonly bool isReadOnly;

	private readonly string databaseEncoding;

	private readonly IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations;

	private readonly FbServerType serverType;

/// <summary>
/// Lazy, so one FbStorageService is created on the first CreateStorage call and returned on every
/// later call.
/// </summary>
private readonly Lazy<IStorageService> storageService;

	public FirebirdConnectionProvider(CompositionContainer container, IConnectionProviderFactory factory, FbConnectionStringBuilder connectionOptions, bool isReadOnly, string databaseEncoding, IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations)
		{
			this.connectionString = connectionOptions.ToString();
			this.container = container;
			this.factory = factory;
			this.isReadOnly = isReadOnly;
			this.databaseEncoding = databaseEncoding;
			this.serverType = connectionOptions.ServerType;
			this.migrations = migrations;
			this.storageService = new Lazy<IStorageService>(() => new FbStorageService(this));
		}

	/// <summary>
	/// One static instance is shared by every FirebirdConnectionProvider and every DbManager they
	/// create.
	/// </summary>
	private static readonly FdpSqlDataProvider fbDataProvider = new FdpSqlDataProvider();

		public string ConnectionString
		{
			get { return this.connectionString; }
		}

		internal CompositionContainer Container
		{
			get { return this.container; }
		}

		public DataProviderBase DataProvider
			{
				get
				{
					return fbDataProvider;
				}
			}

		public string DataProviderName
			{
				get { return fbDataProvider.Name; }
			}

		public void Reconnect()
		{
			throw new NotSupportedException();
		}

		public void ClearAllPools()
		{
			FbConnection.ClearAllPools();
		}

		public bool IsReadOnly
		{
			get { return this.isReadOnly; }
		}

		public bool IsEmbedded
		{
			get { return this.serverType == FbServerType.Embedded; }
		}

		/// <summary>
		/// Parsed again from the connection string on every access.
		/// </summary>
		public System.Collections.Generic.IDictionary<string, string> Parameters
		{
			get { return ConnectionParameters.Parse(this.ConnectionString); }
		}

		/// <summary>
		/// Based on the charset read from the database, not on the one requested; for example
		/// "WIN1251" or "NONE" gives false.
		/// </summary>
		public bool IsUnicode
		{
			get
			{
				switch (this.databaseEncoding)
				{
					case "UTF8":
					case "UNICODE_FSS":
						return true;
					default:
						return false;
				}
			}
		}

		public IConnectionProviderFactory Factory
		{
			get { return this.factory; }
		}

		public AbstractMigrator CreateMigrator()
		{
			IHistoryRepository historyRepository = new MigrationHistoryRepository2(this);
			return new GenericMigrator<MigrationPlan>(operations => new MigrationPlan(operations), this.migrations, historyRepository, this);
		}

		/// <summary>
		/// Picks one of four MEF exports by two flags: embedded and unicode gives
		/// AuthorLookupCommand, embedded only gives AuthorCache, server and unicode gives
		/// AuthorRepository, and otherwise DataAccessBase.
		/// </summary>
		public IDatabaseAccessProvider CreateAccessProvider()
		{
			if (this.IsEmbedded)
			{
				if (this.IsUnicode)
				{
					return this.container.GetExportedValue<AuthorLookupCommand>();
				}

				return this.container.GetExportedValue<AuthorCache>();
			}

			if (this.IsUnicode)
			{
				return this.container.GetExportedValue<AuthorRepository>();
			}

			return this.container.GetExportedValue<DataAccessBase>();
		}

		public IStorageService CreateStorage()
		{
			return this.storageService.Value;
		}

		/// <summary>
		/// Opens a new DbManager on each read and takes the first DatabaseInfo version string;
		/// First throws if that table is empty. An unparseable string returns a 0.0 version.
		/// Otherwise the SchemaInfo row with the migration prefix supplies the second part, and if
		/// no such row exists the version is returned alone.
		/// </summary>
		public ISchemaVersion SchemaVersion
		{
			get
			{
				using (var db = this.CreateDbManager(this.connectionString))
				{
					Version version;
					if (!Version.TryParse(db.GetTable<DatabaseInfo>().Select(x => x.Version).First(), out version))
					{
						return new SchemaVersion(new Version());
					}
					return db.GetTable<SchemaInfo>().Where(x => x.Prefix == MigrationHistoryRepository2.Prefix).Select(x => new SchemaVersion(version, x.Version.ToString())).FirstOrDefault() ?? new SchemaVersion(version);
				}
			}
		}

		/// <summary>
		/// The cast relies on the factory given at construction being a ProviderFactory, which is
		/// what ProviderFactory.CreateProvider passes; any other factory throws
		/// InvalidCastException.
		/// </summary>
		public IImportCommandFactory CreateCommandFactory()
		{
			return ((ProviderFactory)this.factory).CreateCommandFactory();
		}

		public DbManager CreateDbManager(string connectionString)
		{
			return new DbManager(fbDataProvider, connectionString);
		}

		public DbManager CreateDbManager(IDbConnection connection)
		{
			return new DbManager(fbDataProvider, connection);
		}
	}

	/// <summary>
	/// Holds one connection string builder shared by every provider it creates; CreateProvider may
	/// change that builder's Charset.
	/// </summary>
	private sealed class ProviderFactory : IConnectionProviderFactory
	{
		private readonly CompositionContainer container;
		private readonly FbConnectionStringBuilder connectionOptions;
		private readonly IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations;

public ProviderFactory(CompositionContainer container, FbConnectionStringBuilder connectionOptions, IEnumerable<ExportFactory<Migration, IMigrationMetadata>> migrations)
	{
		this.container = container;
		this.connectionOptions = connectionOptions;
		this.migrations = migrations;
	}

		public IConnectionProvider CreateProvider()
		{
			try
			{
				string charset = this.connectionOptions.Charset;
				var connectionString = this.connectionOptions.ToString();
				bool isReadOnly;

				using (var conn = new FbConnection(connectionString))
				{
					conn.Open();

					using (var cmd = new DbCommandWrapper(conn.CreateCommand()))
					{
						// RDB$CHARACTER_SET_NAME is a fixed-width CHAR column, so the value is
						// trimmed of its padding below.
						cmd.CommandText = "SELECT RDB$CHARACTER_SET_NAME FROM RDB$DATABASE";
						cmd.CommandType = CommandType.Text;

						charset = cmd.ReadFirstValue<string>();
						if (!string.IsNullOrEmpty(charset))
						{
							charset = charset.Trim();
						}
					}

					var databaseInfo = new FbDatabaseInfo(conn);
					isReadOnly = databaseInfo.GetReadOnly();
				}

				// If the database charset differs from the requested one and is not NONE, the pool
				// for the old string is cleared and the shared builder is switched. For example,
				// requested UTF8 and database WIN1251 gives later connections WIN1251 and
				// IsUnicode false. With NONE the connection stays UTF8, while the provider records
				// "NONE".
				if (string.Compare(this.connectionOptions.Charset, charset, StringComparison.Ordinal) != 0 && string.Compare(charset, "NONE", StringComparison.OrdinalIgnoreCase) != 0)
				{
					FbConnection.ClearPool(connectionString);
					this.connectionOptions.Charset = charset;
				}
				// The provider constructor calls ToString on the builder, so it captures any
				// charset just switched.
				return new FirebirdConnectionProvider(this.container, this, this.connectionOptions, isReadOnly, charset, this.migrations);
			}
			catch (FbException ex)
			{
				// Only FbException is wrapped into DatabaseException; other exceptions pass
				// through unchanged.
				throw new DatabaseException(ex.Message, ex);
			}
		}

		public IImportCommandFactory CreateCommandFactory()
		{
			return this.container.GetExportedValue<GenericCommandFactory>();
		}
	}
}

/// <summary>
/// Single-value wrapper with value equality and a hash derived from its one field.
/// </summary>
internal sealed class ExtensionHolder<T0>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly T0 extension;
	[System.Diagnostics.DebuggerHidden]
	public ExtensionHolder(T0 extension)
	{
		this.extension = extension;
	}
	public T0 Extension
	{
		get { return this.extension; }
	}
	[System.Diagnostics.DebuggerHidden]
	public override string ToString()
	{
		StringBuilder result = new StringBuilder("{ Extension = ");
		result.Append(this.extension);
		result.Append(" }");
		return result.ToString();
	}
	[System.Diagnostics.DebuggerHidden]
	public override bool Equals(object value)
	{
		ExtensionHolder<T0> other = value as ExtensionHolder<T0>;
		return other != null && EqualityComparer<T0>.Default.Equals(this.extension, other.extension);
	}
	[System.Diagnostics.DebuggerHidden]
	public override int GetHashCode()
	{
		int hash = -2009585635;
		hash = unchecked(-1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(this.extension));
		return hash;
	}
}

internal sealed class FdpSqlProvider : FirebirdSqlProvider
{
/// <summary>
/// Returns this subclass, so providers created through it apply the same rewrites.
/// </summary>
protected override ISqlProvider CreateSqlProvider()
	{
		return new FdpSqlProvider();
	}

	/// <summary>
	/// For SELECTs, drops ORDER BY items that sort on a field named exactly "doc_id"
	/// (case-sensitive) from one of five tables, matched by name through
	/// TextSanitizer.EqualsAnyIgnoreCase. Items are collected first and removed afterwards, because
	/// removing from a list while enumerating it throws.
	/// </summary>
	private static SqlQuery RemoveDuplicatedOrderByClause(SqlQuery query)
	{
		if (query.IsSelect)
		{
			var orderBy = query.OrderBy;
			if (!orderBy.IsEmpty)
			{
				var toRemove = new List<SqlQuery.OrderByItem>(orderBy.Items.Count);
				foreach (var item in orderBy.Items)
				{
					var expr = item.Expression;
					if (expr.ElementType == QueryElementType.SqlField)
					{
						var c = (SqlField)expr;
						if (c.Name == "doc_id")
						{
							var table = c.Table;
							if (table.ElementType == QueryElementType.SqlTable)
							{
								var t = (SqlTable)table;
								if (TextSanitizer.EqualsAnyIgnoreCase(t.Name, new string[] { "BookAnnotations", "BookMappings", "Authors", "Genres", "SeriesString" }))
								{
									toRemove.Add(item);
								}
							}
						}
					}
				}

				if (toRemove.Count > 0)
				{
					foreach (var item in toRemove)
					{
						orderBy.Items.Remove(item);
					}
				}
			}
		}

		return query;
	}

	private static SqlQuery RemoveOldVersion(SqlQuery query)
	{
		if (query.IsUpdate)
		{
			var updateClause = query.Update;
			// This only applies to updates of the DbHeader table. Only the first SchemaVersion
			// assignment is dropped.
			if (string.Compare(SqlTableNames.ResolveSourceTableName(query), "DbHeader", StringComparison.OrdinalIgnoreCase) == 0)
			{
				SqlQuery.SetExpression toRemove = null;
				foreach (var se in updateClause.Items)
				{
					if (se.Column.ElementType == QueryElementType.SqlField)
					{
						var c = (SqlField)se.Column;
						if (c.Name == "SchemaVersion")
						{
							toRemove = se;
							break;
						}
					}
				}

				if (toRemove != null)
				{
					updateClause.Items.Remove(toRemove);
				}
			}
		}

		return query;
	}

	/// <summary>
	/// Base finalization runs first, so both rewrites see the finished query; each helper edits it
	/// in place and returns it.
	/// </summary>
	public override SqlQuery Finalize(SqlQuery query)
	{
		var result = base.Finalize(query);
		result = RemoveDuplicatedOrderByClause(result);
		result = RemoveOldVersion(result);
		return result;
	}

	public override string Name
	{
		get
		{
			return "Firebird";
		}
	}
}
