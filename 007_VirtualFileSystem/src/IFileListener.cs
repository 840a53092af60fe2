namespace VirtualFileSystem
{
    /// <summary> Listens for changes to a file.
    /// </summary>
    public interface IFileListener
    {
        void FileCreated(FileChangeEvent e);

        void FileDeleted(FileChangeEvent e);

        void FileChanged(FileChangeEvent e);

        void FileClosed(FileChangeEvent e);
    }
}
