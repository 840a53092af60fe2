/*
 * Routes names and URIs to file providers by scheme, and opens files as nested file systems by
 * content type or extension. Every component (provider, replicator, files cache) goes through
 * setupComponent, which gives it the shared context and calls its init once. close later closes
 * the components newest first and empties every map except the extension and mime type maps.
 * setCacheStrategy must be called before init, which creates a WeakReferenceFilesCache. Names
 * without a registered scheme fall back to the first DefaultLocalFileProvider added.
 */
using System;
using System.Collections.Generic;
using VirtualFileSystem.Cache;
using VirtualFileSystem.Provider;
using VirtualFileSystem.Provider.Local;
namespace VirtualFileSystem.impl
{
    /// <summary> The file system manager: holds the providers by scheme, the extension and mime type
    /// maps that say which scheme opens a file as a file system, the files cache and the replicator.
    /// </summary>
    public class DefaultFileSystemManager : IFileSystemManager
    {
        /// <summary>
        /// Scheme keys compare without regard to case, so "FILE" and "file" name the same provider.
        /// </summary>
        private readonly Dictionary<String, IFileProvider> providers = new Dictionary<String, IFileProvider>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<String, String> extensionMap = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<String, String> mimeTypeMap = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Every object already set up, in setup order. close walks the list backwards, and
        /// setupComponent checks it so that no object is initialised twice.
        /// </summary>
        private readonly List<Object> components = new List<Object>();
        private readonly VfsComponentContext context;
        private DefaultLocalFileProvider localFileProvider;
        private IFileReplicator fileReplicator;
        private IFilesCache filesCache;
        private CacheStrategy fileCacheStrategy = CacheStrategy.ON_RESOLVE;
        private bool initialized;

        public DefaultFileSystemManager()
        {
            context = new VfsComponentContext(this);
        }

        /// <summary> Sets when cached files are refreshed; only before init.</summary>
        public void setCacheStrategy(CacheStrategy strategy)
        {
            if (initialized)
            {
                throw new FileSystemException("The file system manager is already initialized.");
            }
            fileCacheStrategy = strategy;
        }

        public CacheStrategy getCacheStrategy()
        {
            return fileCacheStrategy;
        }

        internal IFilesCache FilesCache
        {
            get
            {
                return filesCache;
            }
        }

        public IFileReplicator Replicator
        {
            get
            {
                // With no replicator set, reading throws instead of returning null, so callers
                // such as VfsComponentContext need not check for null.
                if (fileReplicator == null)
                {
                    throw new FileSystemException("No file replicator is set.");
                }
                return fileReplicator;
            }
            set
            {
                // The new replicator is set up before it is stored, and one already set up is not
                // initialised again. A replaced replicator stays in the component list, so close
                // still closes it.
                setupComponent(value);
                fileReplicator = value;
            }
        }

        public void init()
        {
            // Only the first init, or the first after close, creates a cache. A second init finds
            // the cache in the component list and does not initialise it again.
            if (filesCache == null)
            {
                filesCache = new WeakReferenceFilesCache();
            }
            setupComponent(filesCache);
            initialized = true;
        }

        /// <summary> Registers a provider under a scheme; one provider may serve several schemes.</summary>
        public void addProvider(String urlScheme, IFileProvider provider)
        {
            // A duplicate scheme throws before the provider is set up, so a rejected provider is
            // never initialised. The same provider registered under a second scheme is set up only
            // once.
            if (providers.ContainsKey(urlScheme))
            {
                throw new FileSystemException(String.Format("Multiple providers registered for URL scheme \"{0}\".", urlScheme));
            }
            setupComponent(provider);
            providers[urlScheme] = provider;
            // Only the first DefaultLocalFileProvider registered becomes the fallback for names
            // without a known scheme.
            if (localFileProvider == null && provider is DefaultLocalFileProvider)
            {
                localFileProvider = (DefaultLocalFileProvider) provider;
            }
        }

        /// <summary> Files with this extension (without the dot) open as file systems of scheme.</summary>
        public void addExtensionMap(String extension, String scheme)
        {
            // A later mapping for the same extension replaces the earlier one. getScheme strips
            // the leading dot before the lookup.
            extensionMap[extension] = scheme;
        }

        public void addMimeTypeMap(String mimeType, String scheme)
        {
            mimeTypeMap[mimeType] = scheme;
        }

        /// <summary>
        /// Objects that are not VfsComponents are still recorded, so they are skipped next time,
        /// but they get no context and no init.
        /// </summary>
        private void setupComponent(Object component)
        {
            if (components.Contains(component))
            {
                return;
            }
            VfsComponent vfsComponent = component as VfsComponent;
            if (vfsComponent != null)
            {
                // The context is set before init so that init can already reach the manager
                // through it.
                vfsComponent.setContext(context);
                vfsComponent.init();
            }
            components.Add(component);
        }

        /// <summary> Closes the components in the reverse order of their setup.</summary>
        public void close()
        {
            for (int i = components.Count - 1; i >= 0; i--)
            {
                VfsComponent vfsComponent = components[i] as VfsComponent;
                if (vfsComponent != null)
                {
                    vfsComponent.close();
                }
            }
            // The extension and mime type maps survive close, so a manager set up again keeps
            // them, but its providers must be added anew.
            components.Clear();
            providers.Clear();
            localFileProvider = null;
            fileReplicator = null;
            filesCache = null;
            initialized = false;
        }

        /// <summary> The provider for the scheme of a URI; a name with no scheme, or the file scheme,
        /// goes to the local provider.
        /// </summary>
        private IFileProvider getProvider(String uri)
        {
            // A scheme with a registered provider wins outright. Otherwise a name with no scheme
            // goes to the local provider. A name whose scheme has no registered provider goes
            // there only if isLocalUri accepts it, and otherwise throws.
            String scheme = UriUtils.ExtractScheme(uri);
            IFileProvider provider;
            if (scheme != null && providers.TryGetValue(scheme, out provider))
            {
                return provider;
            }
            // Checked only on the fallback path, so a manager without a local provider still
            // resolves registered schemes.
            if (localFileProvider == null)
            {
                throw new FileSystemException("No local file provider is registered.");
            }
            if (scheme != null && !localFileProvider.isLocalUri(uri))
            {
                throw new FileSystemException(String.Format("Unknown scheme \"{0}\" in URI \"{1}\".", scheme, uri));
            }
            return localFileProvider;
        }

        public IFileObject ResolveFile(String name)
        {
            return getProvider(name).findFile(name);
        }

        public IFileName ResolveURI(String uri)
        {
            return getProvider(uri).parseUri(uri);
        }

        /// <summary> The scheme that opens the file as a file system: by its content type first,
        /// then by its extension; null when there is none.
        /// </summary>
        private String getScheme(IFileObject file)
        {
            String scheme;
            // The content type wins over the extension. Example: with application/zip mapped to
            // zip, a file reporting application/zip opens as zip whatever its extension is.
            String mimeType = file.Content.ContentInfo.ContentType;
            if (mimeType != null && mimeTypeMap.TryGetValue(mimeType, out scheme))
            {
                return scheme;
            }
            // ".zip" and "zip" both look up "zip", and the lookup ignores case.
            String extension = file.Name.Extension.TrimStart('.');
            return extensionMap.TryGetValue(extension, out scheme) ? scheme : null;
        }

        public bool CanCreateFileSystem(IFileObject file)
        {
            return getScheme(file) != null;
        }

        public IFileObject CreateFileSystem(IFileObject file)
        {
            String scheme = getScheme(file);
            if (scheme == null)
            {
                throw new FileSystemException(String.Format("Could not find a file system that can handle file \"{0}\".", file.Name));
            }
            return CreateFileSystem(scheme, file);
        }

        /// <summary>
        /// Looks only in the providers map, with no fallback to the local provider, so an
        /// unregistered scheme always throws.
        /// </summary>
        public IFileObject CreateFileSystem(String scheme, IFileObject file)
        {
            IFileProvider provider;
            if (!providers.TryGetValue(scheme, out provider))
            {
                throw new FileSystemException(String.Format("Unknown scheme \"{0}\".", scheme));
            }
            return provider.createFileSystem(scheme, file);
        }

        public void CloseFileSystem(IFileSystem filesystem)
        {
            // A file system not derived from AbstractFileSystem, or one with no provider, is left
            // open without error.
            AbstractFileSystem fs = filesystem as AbstractFileSystem;
            if (fs != null && fs.Provider != null)
            {
                fs.Provider.closeFileSystem(fs);
            }
        }
    }
}
