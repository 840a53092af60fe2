using System;
using System.Collections.Generic;
using System.Text;
using SharpCompress.Common;
namespace VirtualFileSystem.SevenZip
{
    /// <summary>
    /// Creates the archive readers and writers, by the 7-Zip class id of their format. The archive
    /// work runs through SharpCompress, so the native 7-Zip library named at construction is not
    /// loaded.
    /// </summary>
    public class SevenZipLibrary
    {
        /// <summary> The code page of the item names in zip archives; 0 leaves SharpCompress's default.</summary>
        public static int DefaultCodePage;

        private static readonly Dictionary<KnownSevenZipFormat, Guid> FormatClassIds = new Dictionary<KnownSevenZipFormat, Guid>
            {
                { KnownSevenZipFormat.Zip, new Guid("23170f69-40c1-278a-1000-000110010000") },
                { KnownSevenZipFormat.SevenZip, new Guid("23170f69-40c1-278a-1000-000110070000") }
            };

        private static readonly Dictionary<String, KnownSevenZipFormat> MimeTypeFormats = new Dictionary<String, KnownSevenZipFormat>(StringComparer.OrdinalIgnoreCase)
            {
                { "application/zip", KnownSevenZipFormat.Zip },
                { "application/x-7z-compressed", KnownSevenZipFormat.SevenZip }
            };

        private readonly String libraryPath;

        public SevenZipLibrary(String libraryPath)
        {
            this.libraryPath = libraryPath;
        }

        /// <summary> The extension of the archives the program writes books into (zip).</summary>
        public String ArchiveExtension
        {
            get
            {
                return Zip.Tokens.ZipExtension;
            }
        }

        /// <summary> The encoding of item names read from zip archives, by DefaultCodePage.</summary>
        internal static ArchiveEncoding NameEncoding
        {
            get
            {
                return getNameEncoding(new String[0]);
            }
        }

        /// <summary>
        /// The encoding to write names in: DefaultCodePage when it holds every name, otherwise
        /// UTF-8 (which zip archives mark as such), as 7-Zip does.
        /// </summary>
        internal static ArchiveEncoding getNameEncoding(String[] names)
        {
            ArchiveEncoding encoding = new ArchiveEncoding();
            if (DefaultCodePage == 0)
            {
                return encoding;
            }
            Encoding codePage = Encoding.GetEncoding(DefaultCodePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
            try
            {
                foreach (String name in names)
                {
                    codePage.GetBytes(name);
                }
                encoding.Default = codePage;
            }
            catch (EncoderFallbackException)
            {
                encoding.Default = Encoding.UTF8;
            }
            return encoding;
        }

        public static Guid GetClassIdFromKnownFormat(KnownSevenZipFormat format)
        {
            return FormatClassIds[format];
        }

        /// <summary> The class id of the format of a mime type, or Guid.Empty for one no format has.</summary>
        public static Guid GetClassIdFromMimeType(String mimeType)
        {
            KnownSevenZipFormat format;
            return MimeTypeFormats.TryGetValue(mimeType, out format) ? FormatClassIds[format] : Guid.Empty;
        }

        private static KnownSevenZipFormat? getFormat(Guid classId)
        {
            foreach (KeyValuePair<KnownSevenZipFormat, Guid> pair in FormatClassIds)
            {
                if (pair.Value == classId)
                {
                    return pair.Key;
                }
            }
            return null;
        }

        /// <summary> A reader for the format, or null for a format this library does not read.</summary>
        public IInArchive CreateInArchive(Guid classId)
        {
            KnownSevenZipFormat? format = getFormat(classId);
            return format == null ? null : new InArchive(format.Value);
        }

        /// <summary> A writer for the format, or null for a format this library does not write.</summary>
        public IOutArchive CreateOutArchive(Guid classId)
        {
            KnownSevenZipFormat? format = getFormat(classId);
            return format == null ? null : new OutArchive(format.Value);
        }
    }
}
