/*
 * Keeps file objects in one CacheManager per file system, keyed by file name, so a lookup goes
 * first by file system and then by name. Entries are held through weak references, so a file put
 * in can come back null from getFile once the garbage collector has reclaimed it. Every operation,
 * including clear, getFile and removeFile, creates the manager for a file system on first use.
 */
using System.Collections.Generic;
using VirtualFileSystem.Cache;

namespace VirtualFileSystem.Cache
{
    /// <summary> A IFilesCache that uses weak references, for a true cache.
    /// </summary>
    public class WeakReferenceFilesCache:AbstractFilesCache
    {
        private readonly IDictionary<IFileSystem, CacheManager<IFileName, IFileObject>> filesystemCache;
        
        public WeakReferenceFilesCache()
        {
            filesystemCache = new Dictionary<IFileSystem, CacheManager<IFileName, IFileObject>>();
        }

        private CacheManager<IFileName, IFileObject> getOrCreateFilesystemCache(IFileSystem filesystem)
        {
            CacheManager<IFileName, IFileObject> fileCache;
            if (filesystemCache.TryGetValue(filesystem, out fileCache))
            {
                return fileCache;                
            }
            // A manager scavenges once it holds more than 300 entries: the next putFile forces a
            // garbage collection and drops the entries whose objects were collected.
            fileCache = new CacheManager<IFileName, IFileObject>(300, 100);
            filesystemCache[filesystem] = fileCache;
            return fileCache;
        }

        public override void clear(IFileSystem filesystem)
        {
            CacheManager<IFileName, IFileObject> fileCache = getOrCreateFilesystemCache(filesystem);
            fileCache.Flush();
        }

        public override void putFile(IFileObject file)
        {
            CacheManager<IFileName, IFileObject> fileCache = getOrCreateFilesystemCache(file.FileSystem);
            // Putting a file under a name that is already cached replaces the earlier entry for
            // that file system.
            fileCache.Add(file.Name, file);
        }
        
        public override IFileObject getFile(IFileSystem filesystem, IFileName name)
        {
            CacheManager<IFileName, IFileObject> fileCache = getOrCreateFilesystemCache(filesystem);

            return fileCache.Get(name);
        }
        
        public override void removeFile(IFileSystem filesystem, IFileName name)
        {
            CacheManager<IFileName, IFileObject> fileCache = getOrCreateFilesystemCache(filesystem);

            fileCache.Remove(name);
        }

        public override void close()
        {
            // All per-filesystem managers are dropped after the base close; any later call creates
            // a fresh, empty manager.
            base.close();
            filesystemCache.Clear();
        }
    }
}
