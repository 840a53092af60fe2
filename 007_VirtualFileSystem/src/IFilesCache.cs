namespace VirtualFileSystem
{
    /// <summary> Holds the file objects already resolved, per file system and name.
    /// </summary>
    public interface IFilesCache
    {
        void putFile(IFileObject file);

        IFileObject getFile(IFileSystem filesystem, IFileName name);

        void clear(IFileSystem filesystem);

        void removeFile(IFileSystem filesystem, IFileName name);
    }
}
