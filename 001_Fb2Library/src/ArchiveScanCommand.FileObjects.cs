/*
 * Yields the entries at a path: its direct children when the resolved file can be opened as a file
 * system, else the file itself if it exists, else nothing.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Fb2Library.Commands;
using Fb2Library.Resources;
using VirtualFileSystem;

internal sealed partial class ArchiveScanCommand : LibraryCommand, IPartImportsSatisfiedNotification
{
	IEnumerable<IFileObject> EnumerateFileObjects (string path)
	{
		var fileObject = fileSystemManager.ResolveFile (path);
		if (fileSystemManager.CanCreateFileSystem (fileObject))
		{
			fileObject = fileSystemManager.CreateFileSystem (fileObject);
			var childFileObjects = fileObject.FindFiles (Selectors.SelectChildren);
			if (childFileObjects == null)
				throw new FileSystemException (string.Format (MessageResources.CannotListChildFiles, fileObject));

			// The file system stays open while children are yielded and is closed when the loop
			// ends or the caller stops enumerating early.
			try
			{
				foreach (var childFileObject in childFileObjects)
					yield return childFileObject;
			}
			finally
			{
				fileObject.Close ();
				fileSystemManager.CloseFileSystem (fileObject.FileSystem);
			}
		}
		else if (fileObject.Exists)
		{
			yield return fileObject;
		}
	}
}
