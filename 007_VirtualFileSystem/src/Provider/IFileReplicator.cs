using System.IO;
namespace VirtualFileSystem.Provider
{
    /// <summary> Makes local copies of files.
    /// </summary>
    public interface IFileReplicator
    {
        /// <summary> Copies the files the selector picks under srcFile to a local file and returns it.</summary>
        FileInfo replicateFile(IFileObject srcFile, IFileSelector selector);
    }
}
