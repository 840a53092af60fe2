/*
 * Gives library commands two helpers: one turns a book path, which may point into a 7-Zip archive,
 * into a path on local disk, and the other starts the program named in FileName with that path as
 * its argument. ResolveLocalFilePath closes the resolved file and its file system before it
 * returns. Callers therefore get back only a string, never an open file object.
 */
using System.Diagnostics;
using System.IO;
using Fb2Library;
using Fb2Library.Commands;
using VirtualFileSystem;
using VirtualFileSystem.Provider.Local;
using VirtualFileSystem.SevenZip;

internal class BookFileCommandBase : LibraryCommand
{
    protected void OpenInExplorer(string path)
    {
        var startInfo = new ProcessStartInfo();
        startInfo.FileName = "SHELL_PROGRAM";
        startInfo.UseShellExecute = true;
        startInfo.WindowStyle = ProcessWindowStyle.Normal;
        try
        {
            // When the path does not exist, no Arguments are set and the program starts with no
            // path at all.
            if (File.Exists(path))
            {
                startInfo.Arguments = string.Format("\"{0}\"", path);
            }
        }
        catch (BookNotFoundException)
        {
        }
        Process.Start(startInfo);
    }

    protected string ResolveLocalFilePath(IFileSystemManager manager, string mountPoint, string filePath)
    {
        // The path is first tried as given. If it is missing, it is tried again under mountPoint,
        // for example "D:\lib" plus "a\b.fb2" gives "D:\lib\a\b.fb2". With no mount point, or when
        // both attempts fail, BookNotFoundException is thrown.
        IFileObject file = manager.ResolveFile(filePath);
        if (!file.Exists)
        {
            if (!string.IsNullOrEmpty(mountPoint))
            {
                file = manager.ResolveFile(Path.Combine(mountPoint, filePath));
                if (!file.Exists)
                {
                    throw new BookNotFoundException(filePath);
                }
            }
            else
            {
                throw new BookNotFoundException(filePath);
            }
        }

        try
        {
            // A plain local file returns its own full path.
            if (file.Type == FileType.File && file is LocalFile)
            {
                var localFile = (LocalFile)file;
                return localFile.getLocalFile().FullName;
            }

            // An archive entry has no disk path of its own, so the loop climbs ParentLayer until
            // it reaches a LocalFile layer. It returns the path of the archive file that holds the
            // entry.
            if (file is SevenZipFileObject)
            {
                IFileObject parent = file.FileSystem.ParentLayer;
                while (parent != null)
                {
                    var localParent = parent as LocalFile;
                    if (localParent != null)
                    {
                        return localParent.getLocalFile().FullName;
                    }
                    parent = parent.FileSystem.ParentLayer;
                }
            }
        }
        finally
        {
            // The finally block runs on the returns above and on exceptions, so the file system is
            // closed in every case.
            file.Close();
            manager.CloseFileSystem(file.FileSystem);
        }

        // This is reached for directories, for other file types, or when no layer in the chain is
        // local.
        throw new BookNotFoundException(filePath);
    }
}
