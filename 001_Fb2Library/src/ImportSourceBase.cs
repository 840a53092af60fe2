/// <summary>
/// Base class for the settings of an import source.
/// </summary>
internal abstract class ImportSourceBase {
	/// <summary>
	/// True, if we can also add file by reference (not through an import source file).
	/// </summary>
	public abstract bool AllowAddFiles { get; }

	/// <summary>
	/// The id is only stored; no check is made for null or empty values.
	/// </summary>
	protected ImportSourceBase(string databaseId) {
		DatabaseId = databaseId;
	}

	/// <summary>
	/// Gets or sets whether to select the found files.
	/// </summary>
	public bool SelectFoundFiles { get; set; }

	/// <summary>
	/// Gets or sets whether to skip the duplicate check.
	/// </summary>
	public bool DontCheckForDuplicate { get; set; }

	/// <summary>
	/// Gets or sets the file filter.
	/// </summary>
	public string Filter { get; set; }

	/// <summary>
	/// Gets whether to automatically save the import logs after every batch of successful or canceled import operation.
	/// </summary>
	public virtual bool AutoSaveImportLog {
		// By default import logs are not saved automatically; derived sources override this to
		// change it.
		get {
			return false;
		}
	}

	/// <summary>
	/// Gets or sets the id of the target database.
	/// </summary>
	public string DatabaseId { get; set; }
}
