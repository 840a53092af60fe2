/// <summary>
/// Holds import options and copies them onto a newly created import source of type T. A subclass
/// supplies CreateTarget, and CloneOptions then sets SelectFoundFiles, Filter and
/// DontCheckForDuplicate on the result. DatabaseId is not copied by CloneOptions, so a subclass
/// passes it itself, as DirectorySearchOptions does through the source's constructor.
/// </summary>
internal abstract class Builder<T> where T : ImportSourceBase
{
	public string DatabaseId
	{
		get
		{
			return this.databaseId;
		}
		set
		{
			this.databaseId = value;
		}
	}

	public bool SelectFoundFiles
	{
		get
		{
			return this.selectFoundFiles;
		}
		set
		{
			this.selectFoundFiles = value;
		}
	}

	public string Filter
	{
		get
		{
			return this.filter;
		}
		set
		{
			this.filter = value;
		}
	}

	public bool DontCheckForDuplicate
	{
		get
		{
			return this.dontCheckForDuplicate;
		}
		set
		{
			this.dontCheckForDuplicate = value;
		}
	}

	protected abstract T CreateTarget();

	public T CloneOptions()
	{
		var target = this.CreateTarget();
		target.SelectFoundFiles = this.SelectFoundFiles;
		target.Filter = this.Filter;
		target.DontCheckForDuplicate = this.DontCheckForDuplicate;
		return target;
	}

	private string databaseId;

	private bool selectFoundFiles;

	private string filter;

	private bool dontCheckForDuplicate;
}
