using System;
using System.IO;
using VirtualFileSystem.Cache;
namespace VirtualFileSystem.Provider
{
    /// <summary> Common code for file systems: resolving names through the files cache, and the
    /// layer a file system sits on.
    /// </summary>
    public abstract class AbstractFileSystem : AbstractVfsComponent, IFileSystem
    {
        private readonly IFileName rootName;
        private readonly IFileObject parentLayer;

        protected AbstractFileSystem(IFileName rootName, IFileObject parentLayer)
        {
            this.rootName = rootName;
            this.parentLayer = parentLayer;
        }

        /// <summary> The provider that opened this file system and closes it.</summary>
        internal IFileProvider Provider { get; set; }

        /// <summary> Creates the file object for a name of this file system.</summary>
        protected abstract IFileObject createFile(IFileName name);

        public IFileName RootName
        {
            get
            {
                return rootName;
            }
        }

        public IFileObject ParentLayer
        {
            get
            {
                return parentLayer;
            }
        }

        public IFileObject Root
        {
            get
            {
                return ResolveFile(rootName);
            }
        }

        /// <summary>
        /// Gives the cached object for the name when there is one; with ON_RESOLVE it is refreshed
        /// first, with ON_CALL it is refreshed before every call.
        /// </summary>
        public IFileObject ResolveFile(IFileName name)
        {
            IFilesCache filesCache = getContext().FilesCache;
            IFileObject file;
            lock (filesCache)
            {
                file = filesCache.getFile(this, name);
                if (file == null)
                {
                    file = createFile(name);
                    filesCache.putFile(file);
                }
                else if (getContext().CacheStrategy == CacheStrategy.ON_RESOLVE)
                {
                    file.Refresh();
                }
            }
            if (getContext().CacheStrategy == CacheStrategy.ON_CALL)
            {
                return new OnCallRefreshFileObject(file);
            }
            return file;
        }

        /// <summary> Resolves a path, absolute or relative to the root, in this file system.</summary>
        public IFileObject ResolveFile(String path)
        {
            return ResolveFile(((AbstractFileName) rootName).CreateName(UriUtils.ResolvePath(rootName.Path, path), FileType.File));
        }

        public FileInfo ReplicateFile(IFileObject file, IFileSelector selector)
        {
            if (!file.Exists)
            {
                throw new FileSystemException(String.Format("Could not replicate \"{0}\" as it does not exist.", file.Name));
            }
            return getContext().Replicator.replicateFile(file, selector);
        }

        public override void close()
        {
            IFilesCache filesCache = getContext().FilesCache;
            lock (filesCache)
            {
                filesCache.clear(this);
            }
        }

        public override String ToString()
        {
            return rootName.URI;
        }
    }
}
