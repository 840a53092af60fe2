using System;
namespace VirtualFileSystem.Sevenzip
{
    /// <summary> Names of the 7z archive format.
    /// </summary>
    public static class Tokens
    {
        /// <summary> The extension of 7z archives.</summary>
        public const String SevenzipExtension = ".7z";
    }
}
