using System.IO;
namespace VirtualFileSystem
{
    /// <summary> A file system, made up of a hierarchy of files.
    /// </summary>
    public interface IFileSystem
    {
        IFileObject Root { get; }

        IFileName RootName { get; }

        /// <summary> The file this file system is layered over (an archive, say), or null.</summary>
        IFileObject ParentLayer { get; }

        IFileObject ResolveFile(IFileName name);

        /// <summary> Copies the selected files to the local file system and returns the local copy.</summary>
        FileInfo ReplicateFile(IFileObject file, IFileSelector selector);
    }
}
