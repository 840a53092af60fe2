/*
 * Implements a MEF-exported import strategy under the key "FileSystemState". It turns a
 * FileSystemImportSource into a list of ImportRecord entries and later reads book metadata for
 * them. Local folders are walked with System.IO over every subdirectory; other folders and single
 * files go through the two VisitAndRecurseFolder overloads, which open container files as nested
 * file systems. Entries keep only a name URI. GetMetadata and GetBriefInfo resolve that URI again
 * and pass the file to ReadMetadata, which uses either the format factory or a separate XML
 * metadata file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using System.Xml;
using Fb2Library;
using Fb2Library.BookFormats;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;
using VirtualFileSystem.Provider;
using VirtualFileSystem.Provider.Local;

[Export(typeof(FileSystemImportStrategy)), PartCreationPolicy(CreationPolicy.NonShared)]
[ImportStrategyExport("FileSystemState")]
internal sealed class FileSystemImportStrategy : IImportStrategy
{
	private readonly IFileSystemManager fileSystemManager;
	private readonly IMimeDatabase mimeDatabase;
	private readonly IBookFormatFactory formatFactory;

	[ImportingConstructor]
	public FileSystemImportStrategy(IFileSystemManager fileSystemManager, IMimeDatabase mimeDatabase, IBookFormatFactory formatFactory)
	{
		this.fileSystemManager = fileSystemManager;
		this.mimeDatabase = mimeDatabase;
		this.formatFactory = formatFactory;
	}

	/// <summary>
	/// Handles one file object. If it can be opened as a container, its children are listed
	/// recursively with downward layers enabled. Otherwise it becomes a ReadyToProcess
	/// ImportRecord, pre-checked when the source has SelectFoundFiles set.
	/// </summary>
	private void VisitAndRecurseFolder(FileSystemImportSource state, CancellationToken cancellationToken, IFileObject fileObject, bool recurse, ICollection<ImportEntry> collection)
	{
		if (fileSystemManager.CanCreateFileSystem(fileObject))
		{
			try
			{
				// fileObject is reassigned to the opened container before the finally runs, so the
				// finally closes the container and its file system.
				fileObject = fileSystemManager.CreateFileSystem(fileObject);
				VisitAndRecurseFolder(state, cancellationToken, fileObject, true, true, collection);
			}
			finally
			{
				fileObject.Close();
				fileSystemManager.CloseFileSystem(fileObject.FileSystem);
			}
		}
		else
		{
			var fileName = fileObject.Name;
			string extension = fileName.Extension;
			switch (extension)
			{
				// .sqlite files are skipped and never listed.
				case ".sqlite":
					break;
				default:
					collection.Add(new ImportRecord(fileName)
						{
							Status = ImportStatus.ReadyToProcess, 
							IsChecked = state.SelectFoundFiles
						});
					break;
			}
		}
	}

	/// <summary>
	/// Lists one folder's children, and a null listing adds nothing. Subfolders are visited first
	/// and their entries are buffered per child index, then merged in listing order, and only then
	/// are this level's files handled. So a folder holding a.fb2 and Sub/b.fb2 yields b.fb2 before
	/// a.fb2. Cancellation stops further scanning, but entries already buffered are still merged.
	/// </summary>
	private void VisitAndRecurseFolder(FileSystemImportSource state, CancellationToken cancellationToken, IFileObject fileObject, bool recurse, bool optDownLayer, ICollection<ImportEntry> collection)
	{
		var files = fileObject.FindFiles(Selectors.SelectChildren); //upper level
		if (files == null)
			return;

		// Slots for plain files stay null and are skipped during the merge.
		var sublayer = new LinkedList<ImportEntry>[files.Length];

		for (int i = 0; i < files.Length; i++)
		{
			if (cancellationToken.IsCancellationRequested)
				break;
			var entry = files[i];
			if (entry.Type == FileType.Folder)
				if (recurse)
				{
					var c1 = new LinkedList<ImportEntry>();
					VisitAndRecurseFolder(state, cancellationToken, entry, true, optDownLayer, c1);
					sublayer[i] = c1;
				}
		}

		for (int i = 0; i < sublayer.Length; i++)
		{
			var list = sublayer[i];
			if (list != null)
				foreach (var item in list)
					collection.Add(item);
		}

		foreach (IFileObject info in files)
		{
			if (cancellationToken.IsCancellationRequested)
				return;
			if (info.Type == FileType.File)
				VisitAndRecurseFolder(state, cancellationToken, info, optDownLayer, collection);
		}
	}

	/// <summary>
	/// Throws ArgumentException for any source that is not a FileSystemImportSource, and returns an
	/// empty list when the source has no FileObject.
	/// </summary>
	public IEnumerable<ImportEntry> EnumerateEntries(ImportSourceBase source, ITaskToken token)
	{
		var state = source as FileSystemImportSource;
		if (state == null)
			throw new ArgumentException("Import state should be FolderImportState or compatible");

		var knownTypes = MimeUtils.KnownBookTypes;

		var result = new LinkedList<ImportEntry>();
		IFileObject taskScope = state.FileObject;
		if (taskScope != null)
		{
			// Bridges the task token's TaskCanceled event to a CancellationToken for the recursive
			// walks; the local-folder loop checks token.CancellationPending directly instead.
			var cancellationSource = new CancellationTokenSource();
			token.TaskCanceled += (_, __)
				=> cancellationSource.Cancel();

			if (taskScope.Type == FileType.Folder)
			{
				var folder = taskScope as LocalFile;
				if (folder != null)
				{
					var directory = folder.getLocalFile();
					var java = new DirectoryInfo(directory.FullName);

					if (java.Exists)
					{
						// AllDirectories scans the whole tree here; state.IncludeSubDirs is only
						// consulted on the non-local branch below.
						foreach (var file in java.EnumerateFiles("*", SearchOption.AllDirectories))
						{
							if (token.CancellationPending)
								break;
							// Each file gets its own try, so a FileSystemException from one file
							// skips just that file and the scan continues.
							try
							{
								var curref = fileSystemManager.ResolveFile(file.FullName);
								try
								{
									// A continue still runs the inner finally, so curref and its
									// file system are closed on every path.
									if (curref.Exists == false)
										continue;

									string scheme = null;
									string extension = file.Extension.ToLower();
									// Two lowercased extensions each map to a scheme; any other
									// extension leaves scheme null, which disables the
									// layered-name shortcut below.
									if (extension == StringTable.ejy(2004105694))
										scheme = StringTable.ejy(2004105259);
									else if (extension == StringTable.ejy(2004105253))
										scheme = StringTable.ejy(2004105265);

									// GetExtension here sees the name minus its last extension, so
									// name.a.b yields .a. When that matches the expected inner
									// extension and a scheme is set, a LayeredFileName is recorded
									// without the file ever being opened.
									var innerName = StringTable.ejy(2004203113) + Path.GetFileNameWithoutExtension(file.Name);
									var innerExtension = Path.GetExtension(innerName);
									if (string.Compare(innerExtension, StringTable.ejy(2004105216), true) == 0 && !string.IsNullOrEmpty(scheme))
									{
										var layeredName = new LayeredFileName(scheme, curref.Name, innerName, FileType.File);
										result.AddLast(new ImportRecord(layeredName)
											{
												Status = ImportStatus.ReadyToProcess,
												IsChecked = state.SelectFoundFiles
											});
										continue;
									}

									// Otherwise only files whose MIME type, looked up by
									// extension, is a known book type are passed on, and they may
									// still be opened as containers there.
									var mime = mimeDatabase.GetFileType(file.Extension);

									if (mime != null && knownTypes.Contains(mime.Name))
										VisitAndRecurseFolder(state, cancellationSource.Token, curref, false, result);
								}
								finally
								{
									curref.Close();
									fileSystemManager.CloseFileSystem(curref.FileSystem);
								}
							}
							catch (FileSystemException)
							{
								/*skip*/
							}
						}
					}
				}
				else
				{
					// Non-local folders honour IncludeSubDirs and start with downward layers
					// disabled.
					VisitAndRecurseFolder(state, cancellationSource.Token, taskScope, state.IncludeSubDirs, false, result);
				}
			}
			else if (taskScope.Type == FileType.File)
			{
				// A single-file source is handled like any file found during a walk.
				VisitAndRecurseFolder(state, cancellationSource.Token, taskScope, false, result);
			}
		}
		return result;
	}

	public IImportScope CreateScope(ImportSourceBase _state, IEnumerable<ImportEntry> _entries)
	{
		var currentScope = _state as FileSystemImportSource;
		if (currentScope == null)
			throw new ArgumentException("Import state should be FolderImportState or compatible");

		// The scope only holds the source; the entries argument is not used.
		return new FileSystemImportScope(currentScope);
	}

	public Fb2DocumentEntry CreateDocumentEntry(IImportScope scope, ImportEntry node)
	{
		var entryNode = node as ImportRecord;
		if (entryNode == null)
			return null;
		// Non-ImportRecord entries yield null instead of an error.
		return new ImportTask(entryNode);
	}

	/// <summary>
	/// An unknown extension throws InvalidFictionBookFormatException. Without an override path, the
	/// format factory must accept the file; with one, that path is parsed as FictionBook XML and
	/// the metadata file itself becomes Metadata. If the factory declines or the metadata file is
	/// missing, MissedMetadataException is thrown, so the method never returns null.
	/// </summary>
	private FictionBookWrapper ReadMetadata(IFileObject fileObject, string optionalMetadata)
	{
		var name = fileObject.Name;
		var mime = mimeDatabase.GetFileType(name.Extension);
		if (mime == null)
			throw new InvalidFictionBookFormatException("Unkown file format");
	    FictionBookWrapper ret;
        if (String.IsNullOrEmpty(optionalMetadata))
	    {

            if (formatFactory.CanReadMetadata(fileObject, mime))
            {
                var book = formatFactory.ReadMetadata(fileObject, mime);
                ret = new FictionBookWrapper(book);
                ret.FileObject = fileObject;
                // Size is cast to int, and LastModifiedTime is taken as DateTime ticks.
                ret.FileSize = (int)fileObject.Content.Size;
                ret.FileDate = new DateTime(fileObject.Content.LastModifiedTime);
                ret.FileName = fileObject.Name.URI;
                ret.Metadata = formatFactory.GetMetadata(fileObject, mime);
                return ret;
            }
	    }
	    else
        {
            IFileObject metadataFile = fileSystemManager.ResolveFile(optionalMetadata);
            if (metadataFile.Exists)
            {
                // Both using blocks dispose the stream and reader after the wrapper is returned.
                using (var stream = metadataFile.Content.InputStream)
                using (var reader = new XmlTextReader(stream))
                {
                    var book = FictionBookReader.ReadFictionBook(reader, mime);
                    ret = new FictionBookWrapper(book);
                    ret.FileObject = fileObject;
                    ret.FileSize = (int)fileObject.Content.Size;
                    ret.FileDate = new DateTime(fileObject.Content.LastModifiedTime);
                    ret.FileName = fileObject.Name.URI;
                    ret.Metadata = metadataFile;
                    return ret;
                }
            }
                
        }
         throw new MissedMetadataException();
	}

	/// <summary>
	/// Returns null for non-ImportRecord entries. A missing file whose name is a LayeredFileName,
	/// as recorded in EnumerateEntries, is resolved here: the outer file is opened as a container
	/// and its first child with a known book type is read. Anything else that is missing ends in
	/// FileNotFoundException.
	/// </summary>
	public IFictionBook GetMetadata(IImportScope scope, ImportEntry node)
	{
		var entryNode = node as ImportRecord;
		if (entryNode == null)
			return null;

		var fsscope = scope as FileSystemImportScope;
		if (fsscope == null)
			throw new ArgumentException(StringTable.ejy(2004105281));

		IFileObject fileObject = fileSystemManager.ResolveFile(entryNode.NameURI);
		if (fileObject.Exists == false)
		{
			LayeredFileName layered = fileObject.Name as LayeredFileName;
			if (layered != null)
			{
				fileObject = fileSystemManager.ResolveFile(layered.OuterName.URI);
				if (fileObject.Exists)
				{
					if (fileSystemManager.CanCreateFileSystem(fileObject))
					{
						var fs= fileSystemManager.CreateFileSystem(fileObject);
                        IFileObject[] cs = fs.FindFiles(Selectors.SelectChildren);
						if (cs == null)
							throw new FileSystemException(string.Format("can't find files in container {0}",fs));

						foreach (var c in cs)
						{
							var file = mimeDatabase.GetFileType(c.Name.Extension);
							if (file != null && MimeUtils.KnownBookTypes.Contains(file.Name))
							{
								// Stores the child's real URI on the entry so later steps use it
								// instead of the layered name.
								entryNode.OverrideURI = c.Name.URI;
							    var ret = ReadMetadata(c, entryNode.OverrideMetadata);
								return ret;
							}
						}
					    // Reached only when no child has a known book type; after closing, control
					    // falls through to FileNotFoundException.
					    fs.Close();
                        fileSystemManager.CloseFileSystem(fs.FileSystem);

					}
				}
			}
			throw new FileNotFoundException("Can't find file to read metadata", entryNode.NameURI);
		}
		return ReadMetadata(fileObject,entryNode.OverrideMetadata);
	}

	/// <summary>
	/// Accepts only ImportTask entries, as made by CreateDocumentEntry, and gives null for others;
	/// a missing file throws FileNotFoundException.
	/// </summary>
	public BriefBookInfo GetBriefInfo(ImportSourceBase scope, Fb2DocumentEntry node)
	{
		var fsscope = scope as FileSystemImportSource;
		if (fsscope == null)
			throw new ArgumentException("Import state should be FolderImportState or compatible");

		var entry = node as ImportTask;
		if (entry == null)
			return null;

		var fileObject = fileSystemManager.ResolveFile(entry.NameURI);
		if( fileObject.Exists == false)
			throw new FileNotFoundException("Can't find file to read metadata", entry.NameURI);

	    var meta = ReadMetadata(fileObject,entry.OverrideMetadata);
	    if (meta != null)
	    {
            // The file and its file system are closed once metadata has been read, before the
            // brief info is built.
            fileObject.Close();
            fileSystemManager.CloseFileSystem(fileObject.FileSystem);
	        return new BriefBookInfo(meta);
	    }
		return null;
	}

	public ImportLogSerializer CreateOptions()
	{
		return new ImportEntrySerializer();
	}

	#region Nested type: FileSystemImportScope

	/// <summary>
	/// Holds the source, and Dispose has nothing to release.
	/// </summary>
	private sealed class FileSystemImportScope : IImportScope
	{
		private readonly FileSystemImportSource state;

		public FileSystemImportScope(FileSystemImportSource state)
		{
			this.state = state;
		}

		public void Dispose()
		{
		}
	}

	#endregion
}
