/*
 * Cache that stores nothing: putFile, clear and removeFile do nothing and getFile always returns
 * null, so every lookup misses and callers must fetch the file themselves.
 */
namespace VirtualFileSystem.Cache
{
    /// <summary> A files cache that discards files and always returns null.
    /// </summary>
    public class NullFilesCache:AbstractFilesCache
    {
        public override void  putFile(IFileObject file)
        {
        }
        
        public override IFileObject getFile(IFileSystem filesystem, IFileName name)
        {
            return null;
        }
        
        public override void  clear(IFileSystem filesystem)
        {
        }
        
        public override void  removeFile(IFileSystem filesystem, IFileName name)
        {
        }
        
        /// <summary>
        /// Not an override of any base member; it is a no-op like the others.
        /// </summary>
        public virtual void  touchFile(IFileObject file)
        {
        }
    }
}
