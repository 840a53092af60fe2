using System;

namespace VirtualFileSystem.Cache
{
    
    /// <summary> Cache key.
    /// </summary>
    internal class FileSystemAndNameKey:IComparable
    {
        private readonly IFileName fileName;
        private readonly IFileSystem fileSystem;
        private readonly int fileSystemId;
        
        /// <summary>
        /// The hash code is taken once here, so ordering stays fixed even if the file system's hash
        /// would change later.
        /// </summary>
        internal FileSystemAndNameKey(IFileSystem fileSystem, IFileName fileName)
        {
            this.fileSystem = fileSystem;
            this.fileSystemId = fileSystem.GetHashCode();
            this.fileName = fileName;
        }
        
        internal virtual IFileSystem FileSystem
        {
            get
            {
                return fileSystem;
            }
        }
        
        internal virtual IFileName FileName
        {
            get
            {
                return fileName;
            }
        }
        
        /// <summary>  Compares this object with the specified object for order.</summary>
        /// <param name="o">The object to be compared.
        /// </param>
        /// <returns>  A negative integer, zero, or a positive integer as this
        /// object is less than, equal to, or greater than the
        /// specified object.
        /// 
        /// </returns>
        /// <exception cref="InvalidCastException">if the specified object's type prevents it
        /// from being compared to this Object.</exception>
        public virtual int CompareTo(Object o)
        {
            // Throws InvalidCastException when o is not a FileSystemAndNameKey.
            FileSystemAndNameKey other = (FileSystemAndNameKey) o;
            // Orders by file system hash first; two different file systems with equal hash codes
            // fall through to name comparison and can compare as equal.
            if (this.fileSystemId < other.fileSystemId)
            {
                return - 1;
            }
            if (this.fileSystemId > other.fileSystemId)
            {
                return 1;
            }
            return fileName.CompareTo(other.fileName);
        }
    }
}
