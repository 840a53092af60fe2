using System;
using System.Collections.Generic;
namespace VirtualFileSystem.Provider
{
    /// <summary> Common code for providers: the open file systems, by root URI.
    /// </summary>
    public abstract class AbstractFileProvider : AbstractVfsComponent, IFileProvider
    {
        private readonly Dictionary<String, AbstractFileSystem> fileSystems = new Dictionary<String, AbstractFileSystem>();

        public abstract IFileObject findFile(String uri);

        public abstract IFileName parseUri(String uri);

        public virtual IFileObject createFileSystem(String scheme, IFileObject file)
        {
            throw new FileSystemException(String.Format("The provider of \"{0}\" can not open a file system over a file.", scheme));
        }

        /// <summary>
        /// Returns the open file system with the given root, or opens one with create: it is set up
        /// (context, init) before it is kept, so one that fails to open is not kept.
        /// </summary>
        protected AbstractFileSystem getFileSystem(IFileName rootName, Func<AbstractFileSystem> create)
        {
            lock (fileSystems)
            {
                AbstractFileSystem fs;
                if (!fileSystems.TryGetValue(rootName.URI, out fs))
                {
                    fs = create();
                    fs.setContext(getContext());
                    fs.setLogger(getLogger());
                    fs.init();
                    fs.Provider = this;
                    fileSystems[rootName.URI] = fs;
                }
                return fs;
            }
        }

        public virtual void closeFileSystem(IFileSystem filesystem)
        {
            lock (fileSystems)
            {
                AbstractFileSystem fs;
                if (!fileSystems.TryGetValue(filesystem.RootName.URI, out fs) || fs != filesystem)
                {
                    return;
                }
                fileSystems.Remove(filesystem.RootName.URI);
            }
            ((AbstractFileSystem) filesystem).close();
        }

        public override void close()
        {
            List<AbstractFileSystem> open;
            lock (fileSystems)
            {
                open = new List<AbstractFileSystem>(fileSystems.Values);
                fileSystems.Clear();
            }
            foreach (AbstractFileSystem fs in open)
            {
                fs.close();
            }
        }
    }
}
