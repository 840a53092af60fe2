using System;
using System.IO;
namespace VirtualFileSystem.Provider
{
    /// <summary> Hands out local files for temporary copies.
    /// </summary>
    public interface ITemporaryFileStore
    {
        /// <summary> Returns a new local file whose name ends with baseName.</summary>
        FileInfo allocateFile(String baseName);
    }
}
