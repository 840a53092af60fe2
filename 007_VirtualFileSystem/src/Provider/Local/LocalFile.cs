/*
 * Maps each file operation onto System.IO calls for one local path, fixed at construction as the
 * name's root plus its decoded path. Each call goes straight to the disk, so its answer reflects
 * the file system at that moment and nothing is cached between calls.
 */
using System;
using System.IO;
namespace VirtualFileSystem.Provider.Local
{
    /// <summary> A file or folder of the local file system.
    /// </summary>
    public class LocalFile : AbstractFileObject
    {
        private readonly String localPath;

        public LocalFile(LocalFileSystem fs, LocalFileName name)
            : base(name, fs)
        {
            localPath = name.LocalPath;
        }

        /// <summary> The local file behind this object.</summary>
        public FileInfo getLocalFile()
        {
            return new FileInfo(localPath);
        }

        /// <summary>
        /// A path that is neither a file nor a folder is reported as Imaginary, so a missing file
        /// is not an error here.
        /// </summary>
        protected override FileType doGetType()
        {
            if (File.Exists(localPath))
            {
                return FileType.File;
            }
            if (Directory.Exists(localPath))
            {
                return FileType.Folder;
            }
            return FileType.Imaginary;
        }

        protected override String[] doListChildren()
        {
            // GetFileSystemEntries returns full paths. For example, "C:/a/b.txt" becomes "b.txt"
            // below, because callers expect names relative to this folder.
            String[] entries = Directory.GetFileSystemEntries(localPath);
            for (int i = 0; i < entries.Length; i++)
            {
                entries[i] = Path.GetFileName(entries[i]);
            }
            return entries;
        }

        protected override long doGetContentSize()
        {
            return new FileInfo(localPath).Length;
        }

        protected override long doGetLastModifiedTime()
        {
            // Ticks of the local write time, not UTC.
            return File.GetLastWriteTime(localPath).Ticks;
        }

        protected override Stream doGetInputStream()
        {
            return new FileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        protected override Stream doGetOutputStream()
        {
            // FileMode.Create truncates an existing file to zero length. FileShare.None keeps
            // other readers and writers out while the stream is open.
            return new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None);
        }

        protected override void doDelete()
        {
            if (Directory.Exists(localPath))
            {
                // Without the recursive flag, this removes only an empty folder and throws for a
                // folder that still has entries.
                Directory.Delete(localPath);
            }
            else
            {
                File.Delete(localPath);
            }
        }

        protected override void doCreateFolder()
        {
            Directory.CreateDirectory(localPath);
        }

        protected override void doRename(IFileObject newfile)
        {
            // The cast relies on CanRenameTo, which admits only LocalFile targets.
            String target = ((LocalFile) FileObjectUtils.getAbstractFileObject(newfile)).localPath;
            if (Directory.Exists(localPath))
            {
                Directory.Move(localPath, target);
            }
            else
            {
                File.Move(localPath, target);
            }
        }

        protected override bool doIsHidden()
        {
            return (File.GetAttributes(localPath) & FileAttributes.Hidden) != 0;
        }

        protected override bool doIsWriteable()
        {
            // A path that does not exist counts as writeable. File.Exists is false for folders, so
            // a folder is always reported writeable.
            return !File.Exists(localPath) || (File.GetAttributes(localPath) & FileAttributes.ReadOnly) == 0;
        }

        /// <summary> Any local file can be renamed to, whichever root it has.</summary>
        public override bool CanRenameTo(IFileObject newfile)
        {
            return FileObjectUtils.isInstanceOf(newfile, typeof(LocalFile));
        }
    }
}
