using VirtualFileSystem;

/// <summary>
/// Import objects of a file system. Similate the file system specially for archives.
/// </summary>
internal sealed class FileSystemImportSource : ImportSourceBase {
	/// <summary>
	/// FileObject and IncludeSubDirs are left at their defaults here: null and false.
	/// </summary>
	public FileSystemImportSource(string databaseId)
		: base(databaseId) {
	}

	/// <summary>
	/// Gets or sets the file object that serve as import source. This should can hold both files and directories.
	/// </summary>
	/// <value>The file object to import.</value>
	public IFileObject FileObject { get; set; }

	/// <summary>
	/// Gets or sets whether to include sub directories when looking for books to be imported.
	/// This doesn't apply for the <see cref="IInfoFileObject"/> files.
	/// </summary>
	/// <value>Whether to include sub directories when looking for books to be imported.</value>
	public bool IncludeSubDirs { get; set; }

	/// <summary>
	/// True, if we can also add file by reference (not through an import source file).
	/// </summary>
	public override bool AllowAddFiles {
		// Files from the file system may also be added by reference, outside an import source
		// file.
		get { return true; }
	}

	/// <summary>
	/// Gets whether to automatically save the import logs after every batch of successful or canceled import operation.
	/// </summary>
	/// <remarks>
	/// We override default behavior and always save the importlog after import is done even if it is cancelled.
	/// </remarks>
	public override bool AutoSaveImportLog {
		// Always true, so the import log is saved after each batch even when the import is
		// cancelled.
		get {
			return true;
		}
	}
}
