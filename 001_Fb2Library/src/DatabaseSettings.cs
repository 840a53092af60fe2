/// <summary>
/// Describes an import source backed by a SQLite database file and a library folder. The
/// constructor builds the connection string once from the file name, with pooling enabled and
/// ReadOnly set, so connections opened with it are read-only. AllowAddFiles is always false for
/// this source.
/// </summary>
internal sealed class DatabaseSettings : ImportSourceBase
{
    private readonly string filename;
    private readonly string folder;
    private readonly string connectionString;

    public DatabaseSettings(string name, string filename, string folder)
        : base(name)
    {
        this.filename = filename;
        this.folder = folder;

        var builder = new System.Data.SQLite.SQLiteConnectionStringBuilder();
        builder.DataSource = filename;
        builder.Pooling = true;
        builder.ReadOnly = true;
        this.connectionString = builder.ConnectionString;
    }

    public string FileName
    {
        get
        {
            return this.filename;
        }
    }

    public string LibraryFolder
    {
        get
        {
            return this.folder;
        }
    }

    public string ConnectionString
    {
        get
        {
            return this.connectionString;
        }
    }

    public override bool AllowAddFiles
    {
        get
        {
            return false;
        }
    }
}
