/*
 * Serves one archive path by looking up its Item in the owning file system on every call, keyed by
 * the decoded path. Reading extracts the item once into a temporary file and reuses that copy.
 * Deleting removes only the copy, so the next read extracts again.
 */
using System;
using System.IO;
using VirtualFileSystem.Provider;
namespace VirtualFileSystem.SevenZip
{
    /// <summary> A file or folder inside an archive. Its content is extracted to a temporary file on
    /// first read; deleting the object deletes that extracted copy, not the archive item.
    /// </summary>
    public class SevenZipFileObject : AbstractFileObject
    {
        private readonly SevenZipFileSystem fs;
        private FileInfo extracted;

        public SevenZipFileObject(IFileName name, SevenZipFileSystem fs)
            : base(name, fs)
        {
            this.fs = fs;
        }

        /// <summary>
        /// Looked up afresh on each access. The result is null for a path the archive lacks, which
        /// only doGetType checks for.
        /// </summary>
        private SevenZipFileSystem.Item item
        {
            get
            {
                return fs.getItem(Name.PathDecoded);
            }
        }

        protected override FileType doGetType()
        {
            SevenZipFileSystem.Item found = item;
            return found == null ? FileType.Imaginary : found.Type;
        }

        protected override String[] doListChildren()
        {
            return item.Children.ToArray();
        }

        protected override long doGetContentSize()
        {
            return item.Size;
        }

        protected override long doGetLastModifiedTime()
        {
            return item.Time;
        }

        protected override Stream doGetInputStream()
        {
            // The copy is extracted again if it was never made or its file has since disappeared.
            if (extracted == null || !File.Exists(extracted.FullName))
            {
                // The temporary file is named after the item's base name.
                FileInfo file = getContext().TemporaryFileStore.allocateFile(Name.BaseName);
                using (FileStream target = file.Create())
                {
                    fs.extract(item.Index, target);
                }
                extracted = file;
            }
            // FileShare.Delete lets doDelete remove the copy while a stream on it is still open.
            return extracted.Open(FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
        }

        protected override void doDelete()
        {
            if (extracted != null)
            {
                extracted.Delete();
                extracted = null;
            }
        }
    }
}
