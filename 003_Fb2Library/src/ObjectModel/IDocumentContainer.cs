using System;
using VirtualFileSystem;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// Where a document's file stands: the file object, its name, date, size and address.
    /// </summary>
    public interface IDocumentContainer
    {
        IFileObject FileObject { get; }
        string FileName { get; }
        DateTime? FileDate { get; }
        int FileSize { get; }
        string FileUrl { get; }
    }
}
