using System;
using VirtualFileSystem.Operations;
namespace VirtualFileSystem
{
    /// <summary> Represents a file, and is used to access the content and structure of the file.
    /// Files are arranged in a hierarchy; each file system has a root folder.
    /// </summary>
    public interface IFileObject
    {
        /// <summary> Lists the children of this file; throws when the type has no children.</summary>
        IFileObject[] Children { get; }

        /// <summary> Returns this file's content.</summary>
        IFileContent Content { get; }

        IFileSystem FileSystem { get; }

        IFileName Name { get; }

        /// <summary> Returns the folder that contains this file, or null for the root of a file system.</summary>
        IFileObject Parent { get; }

        FileType Type { get; }

        Uri URL { get; }

        bool Hidden { get; }

        bool Readable { get; }

        bool Writeable { get; }

        bool Attached { get; }

        bool ContentOpen { get; }

        FileOperations FileOperations { get; }

        bool Exists { get; }

        bool CanRenameTo(IFileObject newfile);

        /// <summary> Closes this file and its content, and lets go of the state held for it.</summary>
        void Close();

        /// <summary> Copies the files that the selector picks under srcFile to this file.</summary>
        void CopyFrom(IFileObject srcFile, IFileSelector selector);

        void CreateFile();

        void CreateFolder();

        bool Delete();

        /// <summary> Deletes the files that the selector picks and returns how many went.</summary>
        int Delete(IFileSelector selector);

        void FindFiles(IFileSelector selector, bool depthwise, System.Collections.IList selected);

        /// <summary> Returns the files the selector picks, or null when this file does not exist.</summary>
        IFileObject[] FindFiles(IFileSelector selector);

        IFileObject GetChild(String name);

        void MoveTo(IFileObject destFile);

        IFileObject ResolveFile(String name, NameScope scope);

        IFileObject ResolveFile(String path);

        /// <summary> Drops the state held for this file, so it is read again from its storage.</summary>
        void Refresh();
    }
}
