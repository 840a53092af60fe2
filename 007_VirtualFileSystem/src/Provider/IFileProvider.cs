using System;
namespace VirtualFileSystem.Provider
{
    /// <summary> Gives access to the files of one kind of file system.
    /// </summary>
    public interface IFileProvider
    {
        /// <summary> Finds the file that a URI of this provider names.</summary>
        IFileObject findFile(String uri);

        /// <summary> Opens a file system layered over file and returns its root.</summary>
        IFileObject createFileSystem(String scheme, IFileObject file);

        IFileName parseUri(String uri);

        void closeFileSystem(IFileSystem filesystem);
    }
}
