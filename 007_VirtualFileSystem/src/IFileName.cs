using System;
namespace VirtualFileSystem
{
    /// <summary> Represents a file name. File names are immutable.
    /// </summary>
    public interface IFileName : IComparable
    {
        /// <summary> The last element of the path, decoded.</summary>
        String BaseName { get; }

        /// <summary> The absolute path within the file system, with '!' and '%' encoded.</summary>
        String Path { get; }

        String PathDecoded { get; }

        /// <summary> The extension of the base name with its dot, or an empty string.</summary>
        String Extension { get; }

        /// <summary> The number of elements in the path; the root has depth 0.</summary>
        int Depth { get; }

        String Scheme { get; }

        /// <summary> The absolute URI of the file.</summary>
        String URI { get; }

        /// <summary> The URI of the root of the file system that holds this file.</summary>
        String RootURI { get; }

        /// <summary> The name of the parent, or null for the root.</summary>
        IFileName Parent { get; }

        FileType Type { get; }
    }
}
