using System.Collections.Generic;
using System.ComponentModel.Composition;
using Fb2Library.Resources;
using Fb2Library.Services;
using VirtualFileSystem;
using FileExtension = System.String;

[Export (typeof (IDownloadManager))]
internal sealed partial class DownloadManager : IDownloadManager, IPartImportsSatisfiedNotification
{
	/// <summary>
	/// Yields the package itself when its type matches, then the first child of the wanted type; a
	/// null fileExtension takes the first child.
	/// </summary>
	IEnumerable<IFileObject> EnumerateAutoUpdates (string path, FileExtension fileExtension, FileExtension packageExtension)
	{
		if (packageExtension == null)
			yield break;

		var fileObject = _fileSystemFactory.ResolveFile (path);
		if (!fileObject.Exists)
			yield break;

		// The package may already be the wanted file but is still searched inside, so up to two
		// results come back.
		if (fileExtension != null && fileExtension.Equals (packageExtension))
			yield return fileObject;

		if (!_fileSystemFactory.CanCreateFileSystem (fileObject))
			yield break;

		fileObject = _fileSystemFactory.CreateFileSystem (fileObject);
		var childFileObjects = fileObject.FindFiles (Selectors.SelectChildren);
		if (childFileObjects == null)
			throw new FileSystemException (string.Format (MessageResources.CannotListChildFiles, fileObject));

		try
		{
			foreach (var childFileObject in childFileObjects)
			{
				var childFileExtension = _fileTypeLocator.GetFileType (childFileObject.Name.Extension);
				if (fileExtension == null || fileExtension.Equals (childFileExtension))
				{
					// Stopping after the first match runs the finally block and closes the file
					// system.
					yield return childFileObject;
					yield break;
				}
			}
		}
		finally
		{
			fileObject.Close ();
			_fileSystemFactory.CloseFileSystem (fileObject.FileSystem);
		}
	}
}
