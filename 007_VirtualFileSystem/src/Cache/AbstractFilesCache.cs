/*
 * Base for file caches: it takes the logger, the context and the no-op init and close from
 * AbstractVfsComponent, and leaves all four IFilesCache operations abstract for subclasses to
 * supply.
 */
namespace VirtualFileSystem.Cache
{
    /// <summary> Common code for caches.
    /// 
    /// </summary>
    public abstract class AbstractFilesCache:Provider.AbstractVfsComponent, IFilesCache
    {
        public abstract void  clear(IFileSystem filesystem);
        
        public abstract void  putFile(IFileObject file);
        
        public abstract IFileObject getFile(IFileSystem filesystem, IFileName name);
        
        public abstract void  removeFile(IFileSystem filesystem, IFileName name);
    }
}
