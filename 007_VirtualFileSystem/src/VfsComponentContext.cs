/*
 * Gives a component a narrow view of the manager that set it up. Each member reads the manager's
 * state at the time of the call, so a component sees a replicator or cache that was set after its
 * own setup. TemporaryFileStore reuses the replicator, which must also implement
 * ITemporaryFileStore.
 */
using System;
using VirtualFileSystem.impl;
using VirtualFileSystem.Provider;
namespace VirtualFileSystem
{
    /// <summary> What a component may ask of the file system manager that set it up.
    /// </summary>
    public sealed class VfsComponentContext
    {
        private readonly DefaultFileSystemManager manager;

        internal VfsComponentContext(DefaultFileSystemManager manager)
        {
            this.manager = manager;
        }

        public IFileSystemManager FileSystemManager
        {
            get
            {
                return manager;
            }
        }

        public IFileReplicator Replicator
        {
            get
            {
                return manager.Replicator;
            }
        }

        /// <summary> Where providers put the local copies they make; throws when no store is set.</summary>
        public ITemporaryFileStore TemporaryFileStore
        {
            // Throws in two cases: when no replicator is set, because the manager's Replicator
            // getter throws, and when the replicator is not an ITemporaryFileStore.
            get
            {
                ITemporaryFileStore store = manager.Replicator as ITemporaryFileStore;
                if (store == null)
                {
                    throw new FileSystemException("No temporary file store is set.");
                }
                return store;
            }
        }

        public IFilesCache FilesCache
        {
            get
            {
                // Null until the manager's init runs, and null again after close.
                return manager.FilesCache;
            }
        }

        public CacheStrategy CacheStrategy
        {
            get
            {
                return manager.getCacheStrategy();
            }
        }

        public IFileObject ResolveFile(String name)
        {
            return manager.ResolveFile(name);
        }

        public IFileName ResolveURI(String uri)
        {
            return manager.ResolveURI(uri);
        }
    }
}
