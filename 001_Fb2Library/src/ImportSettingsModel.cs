using Fb2Library.Import.MyHomeLib;

/// <summary>
/// Settings for an import from a MyHomeLib collection: its database file, the folder that holds its
/// books and the host missing books are downloaded from. It is a catalogue, so files can never be
/// added to it.
/// </summary>
internal sealed class ImportSettingsModel : ImportSourceBase
{
	private readonly string filename;
	private readonly string folder;
	private readonly MyHomeLibDownloadHost downloadHost;

	public ImportSettingsModel(string name, string filename, string folder, MyHomeLibDownloadHost downloadHost)
		: base(name)
	{
		this.filename = filename;
		this.folder = folder;
		this.downloadHost = downloadHost;
	}

	public string FileName
	{
		get { return this.filename; }
	}

	public string LibraryFolder
	{
		get { return this.folder; }
	}

	public MyHomeLibDownloadHost DownloadHost
	{
		get { return this.downloadHost; }
	}

	public override bool AllowAddFiles
	{
		get { return false; }
	}
}

internal sealed class ImportSettingsTarget : Builder<ImportSettingsModel>
{
	public string FileName { get; set; }
	public string LibraryFolder { get; set; }
	public MyHomeLibDownloadHost DownloadHost { get; set; }

	protected override ImportSettingsModel CreateTarget()
	{
		return new ImportSettingsModel(DatabaseId, FileName, LibraryFolder, DownloadHost);
	}
}
