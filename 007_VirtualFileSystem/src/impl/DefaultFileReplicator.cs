using System;
using System.Collections.Generic;
using System.IO;
using VirtualFileSystem.Provider;
namespace VirtualFileSystem.impl
{
    /// <summary> Copies files to a temporary folder ("vfs_cache" under the system's temp folder);
    /// the copies are deleted when the replicator is closed.
    /// </summary>
    public class DefaultFileReplicator : AbstractVfsComponent, IFileReplicator, ITemporaryFileStore
    {
        private readonly List<FileInfo> copies = new List<FileInfo>();
        private DirectoryInfo tempDir;

        public override void init()
        {
            tempDir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "vfs_cache"));
        }

        public override void close()
        {
            lock (copies)
            {
                foreach (FileInfo file in copies)
                {
                    try
                    {
                        file.Refresh();
                        if (file.Exists)
                        {
                            file.Delete();
                        }
                    }
                    catch (IOException)
                    {
                        // A copy still open elsewhere stays behind.
                    }
                }
                copies.Clear();
            }
        }

        /// <summary> A new file name in the temp folder: a random part, then baseName, so the
        /// extension is kept.
        /// </summary>
        public FileInfo allocateFile(String baseName)
        {
            tempDir.Create();
            FileInfo file = new FileInfo(Path.Combine(tempDir.FullName,
                String.Format("tmp_{0}_{1}", Path.GetFileNameWithoutExtension(Path.GetRandomFileName()), baseName)));
            lock (copies)
            {
                copies.Add(file);
            }
            return file;
        }

        public FileInfo replicateFile(IFileObject srcFile, IFileSelector selector)
        {
            FileInfo file = allocateFile(srcFile.Name.BaseName);
            IFileObject destFile = getContext().ResolveFile(file.FullName);
            destFile.CopyFrom(srcFile, selector);
            file.Refresh();
            return file;
        }
    }
}
