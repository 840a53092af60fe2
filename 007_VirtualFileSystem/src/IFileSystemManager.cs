using System;
namespace VirtualFileSystem
{
    /// <summary> Resolves names to files and opens layered file systems (archives) over files.
    /// </summary>
    public interface IFileSystemManager
    {
        /// <summary> Resolves a URI or a local path; a missing file comes back with Exists false.</summary>
        IFileObject ResolveFile(String name);

        /// <summary> Parses a URI or a local path into a name without looking at the file.</summary>
        IFileName ResolveURI(String uri);

        /// <summary> Tells whether a layered file system can be opened over the file.</summary>
        bool CanCreateFileSystem(IFileObject file);

        /// <summary> Opens a layered file system over the file and returns its root.</summary>
        IFileObject CreateFileSystem(IFileObject file);

        /// <summary> Closes the file system and drops the files cached for it.</summary>
        void CloseFileSystem(IFileSystem filesystem);
    }
}
