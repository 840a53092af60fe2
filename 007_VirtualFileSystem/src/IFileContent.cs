using System.IO;
namespace VirtualFileSystem
{
    /// <summary> Represents the data content of a file.
    /// </summary>
    public interface IFileContent
    {
        IFileObject File { get; }

        /// <summary> The size of the content in bytes.</summary>
        long Size { get; }

        /// <summary> The last-modified time as DateTime ticks, local time.</summary>
        long LastModifiedTime { get; }

        /// <summary> Opens a new stream over the content; the caller closes it.</summary>
        Stream InputStream { get; }

        IFileContentInfo ContentInfo { get; }

        bool IsOpen { get; }

        Stream getOutputStream();
    }
}
