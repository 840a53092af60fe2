using System.Collections.Generic;

namespace Fb2Library.Services
{
    /// <summary>
    /// The MIME types the library knows by name: the book formats it imports (books, and the
    /// archives the import scan opens to find books in) and the archive formats it stores books in
    /// as they are.
    /// </summary>
    public static class MimeUtils
    {
        private static readonly HashSet<string> knownBookTypes = new HashSet<string> { "application/x-fictionbook+xml", "application/x-zip-compressed-fb2", "application/zip", "application/x-7z-compressed" };
        private static readonly HashSet<string> knownArchiveFormats = new HashSet<string> { "application/zip", "application/x-7z-compressed" };

        public static ISet<string> KnownBookTypes
        {
            get { return knownBookTypes; }
        }

        public static ISet<string> KnownArchiveFormats
        {
            get { return knownArchiveFormats; }
        }
    }
}
