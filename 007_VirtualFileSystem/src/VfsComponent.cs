namespace VirtualFileSystem
{
    /// <summary> A component the file system manager sets up: providers, caches, replicators.
    /// </summary>
    public interface VfsComponent
    {
        void setLogger(Log logger);

        void setContext(VfsComponentContext context);

        void init();

        void close();
    }
}
