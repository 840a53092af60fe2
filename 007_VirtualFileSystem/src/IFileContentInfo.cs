using System;
namespace VirtualFileSystem
{
    /// <summary> The type and encoding of a file's content.
    /// </summary>
    public interface IFileContentInfo
    {
        String ContentType { get; }

        String ContentEncoding { get; }
    }
}
