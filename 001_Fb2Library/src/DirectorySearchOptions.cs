/// <summary>
/// Creates a FileSystemImportSource from DatabaseId; IncludeSubDirs is held here, but the base
/// CloneOptions does not copy it.
/// </summary>
internal sealed class DirectorySearchOptions : Builder<FileSystemImportSource>
{
	public bool IncludeSubDirs
	{
		get
		{
			return this.includeSubDirs;
		}
		set
		{
			this.includeSubDirs = value;
		}
	}

	protected override FileSystemImportSource CreateTarget()
	{
		return new FileSystemImportSource(DatabaseId);
	}

	private bool includeSubDirs;
}
