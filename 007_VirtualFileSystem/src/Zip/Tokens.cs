using System;
namespace VirtualFileSystem.Zip
{
    /// <summary> Names of the zip archive format.
    /// </summary>
    public static class Tokens
    {
        /// <summary> The extension of zip archives.</summary>
        public const String ZipExtension = ".zip";
    }
}
