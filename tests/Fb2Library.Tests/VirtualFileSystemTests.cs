/*
 * Exercises the virtual file system that browses local folders and archives, building a fresh
 * manager for each test and closing it afterwards. A local path resolves to a file object. A map
 * on file extension or mime type sends archive files to a provider backed by SevenZipLibrary,
 * which opens them as a nested file system layered over the archive file. Other tests work the
 * library's in and out archive interfaces directly: they write and read one-entry archives, and
 * check the byte encoding of zip entry names. The rest check that entry streams over one shared
 * archive stream stay apart, and that archives of a foreign format, an unknown type or damaged
 * content are refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Fb2Library.Compression;
using SharpCompress.Common;
using SharpCompress.Writers.SevenZip;
using SharpCompress.Writers.Zip;
using VirtualFileSystem;
using VirtualFileSystem.impl;
using VirtualFileSystem.Provider;
using VirtualFileSystem.Provider.Local;
using VirtualFileSystem.SevenZip;
using Xunit;

namespace Fb2Library.Tests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own folder and manager from
    /// the constructor, and Dispose releases them.
    /// </summary>
    public class VirtualFileSystemTests : IDisposable
    {
        /// <summary>
        /// One FictionBook document serves as the content of every file and archive entry. Its
        /// non-ASCII text makes a wrong decoding fail the string comparisons.
        /// </summary>
        private const string Book = "<?xml version=\"1.0\" encoding=\"utf-8\"?><FictionBook><description><title-info><book-title>Война и мир</book-title></title-info></description><body><p>Текст</p></body></FictionBook>";

        /// <summary>
        /// The Guid makes the folder unique to this instance, so tests running side by side never
        /// see each other's files. Dispose deletes it with everything inside.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "vfs-tests-" + Guid.NewGuid().ToString("N"));
        private readonly SevenZipLibrary library;
        private readonly DefaultFileSystemManager manager;

        /// <summary>
        /// Sets the manager up as MainWindow does; the scheme, extension and mime strings MainWindow
        /// takes from its string table are spelled out here (a scheme can't start with a digit, so
        /// 7z files map to another scheme, as MainWindow maps them).
        /// </summary>
        public VirtualFileSystemTests()
        {
            Directory.CreateDirectory(root);
            // Set on the class rather than the instance, so the code page holds for every
            // SevenZipLibrary in the process.
            SevenZipLibrary.DefaultCodePage = 866;
            library = new SevenZipLibrary("7z.dll");
            manager = new DefaultFileSystemManager();
            manager.setCacheStrategy(CacheStrategy.ON_RESOLVE);
            manager.init();
            // One provider instance is registered under both archive schemes, so zip and 7z files
            // open through the same library object.
            SevenZipFileProvider sevenZipFileProvider = new SevenZipFileProvider(library);
            manager.addProvider("file", new DefaultLocalFileProvider());
            manager.addProvider("zip", sevenZipFileProvider);
            // Each extension map sends files with that extension to the scheme's provider, and
            // each mime map does the same by mime type. For example, Библиотека.7z goes to
            // "sevenzip" and Библиотека.zip to "zip".
            manager.addExtensionMap("zip", "zip");
            manager.addMimeTypeMap("application/zip", "zip");
            manager.addProvider("sevenzip", sevenZipFileProvider);
            manager.addExtensionMap("7z", "sevenzip");
            manager.addMimeTypeMap("application/x-7z-compressed", "sevenzip");
            // ReplicateFile in the archive test copies entries out through this replicator.
            manager.Replicator = new DefaultFileReplicator();
        }

        public void Dispose()
        {
            // The manager is closed before its folder is deleted.
            manager.close();
            Directory.Delete(root, true);
        }

        private static string ReadAll(IFileObject file)
        {
            // Decodes the content as UTF-8. Disposing the reader also disposes the content's input
            // stream.
            using (StreamReader reader = new StreamReader(file.Content.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary> An archive as Russian archivers write them: zip names in code page 866.</summary>
        private string MakeArchive(string extension)
        {
            // The zip branch writes entry names in code page 866 through ArchiveEncoding. The 7z
            // branch is given no name encoding.
            string path = Path.Combine(root, "Библиотека" + extension);
            byte[] book = Encoding.UTF8.GetBytes(Book);
            using (FileStream stream = File.Create(path))
            using (SharpCompress.Writers.AbstractWriter writer = extension == ".zip"
                ? (SharpCompress.Writers.AbstractWriter) new ZipWriter(stream, new ZipWriterOptions(CompressionType.Deflate) { ArchiveEncoding = new ArchiveEncoding { Default = Encoding.GetEncoding(866) } })
                : new SevenZipWriter(stream, new SevenZipWriterOptions(CompressionType.LZMA)))
            {
                writer.Write("Толстой - Война и мир.fb2", new MemoryStream(book), new DateTime(2020, 5, 1, 12, 0, 0));
                // The second entry lies under a folder, so the archive's root lists one file and
                // one folder, and the nested entry tests a path two levels deep.
                writer.Write("Папка/Второй том.fb2", new MemoryStream(book), new DateTime(2020, 5, 2, 12, 0, 0));
            }
            return path;
        }

        [Fact]
        public void LocalFolderListsItsChildrenAndReadsContent()
        {
            string filePath = Path.Combine(root, "Книга.fb2");
            // UTF8Encoding(false) writes no byte order mark, so the file's length equals the UTF-8
            // byte count of Book.
            File.WriteAllText(filePath, Book, new UTF8Encoding(false));
            Directory.CreateDirectory(Path.Combine(root, "Серия"));

            IFileObject folder = manager.ResolveFile(root);
            IFileObject[] children = folder.FindFiles(Selectors.SelectChildren);

            Assert.Equal(FileType.Folder, folder.Type);
            // Sorting with the ordinal comparer makes the check independent of the listing order
            // and of the current culture.
            Assert.Equal(new[] { "Книга.fb2", "Серия" }, children.Select(c => c.Name.BaseName).OrderBy(n => n, StringComparer.Ordinal));
            IFileObject file = children.Single(c => c.Type == FileType.File);
            Assert.IsType<LocalFile>(file);
            Assert.Equal(".fb2", file.Name.Extension);
            Assert.Equal(Book, ReadAll(file));
            Assert.Equal(new FileInfo(filePath).Length, file.Content.Size);
            // LastModifiedTime is in ticks. Rebuilding a DateTime from it must equal the local
            // last-write time.
            Assert.Equal(File.GetLastWriteTime(filePath), new DateTime(file.Content.LastModifiedTime));
            // Round trip from path to URI and back: resolving the file's URI again yields a
            // LocalFile whose underlying path is the one written.
            Assert.Equal(filePath, ((LocalFile) manager.ResolveFile(file.Name.URI)).getLocalFile().FullName);
        }

        [Fact]
        public void MissingPathAnswersExistsFalse()
        {
            IFileObject file = manager.ResolveFile(Path.Combine(root, "нет такой.fb2"));

            // A path that isn't there still resolves to a file object. It reports Exists as false,
            // and listing its children gives null rather than an empty array.
            Assert.False(file.Exists);
            Assert.Null(file.FindFiles(Selectors.SelectChildren));
        }

        [Theory]
        [InlineData(".zip")]
        [InlineData(".7z")]
        public void ArchiveOpensAsFileSystemAndReplicatesAnEntry(string extension)
        {
            IFileObject archive = manager.ResolveFile(MakeArchive(extension));

            // The extension map lets the manager accept the archive. CreateFileSystem returns the
            // root of the archive's own layer.
            Assert.True(manager.CanCreateFileSystem(archive));
            IFileObject fs = manager.CreateFileSystem(archive);
            IFileObject[] children = fs.FindFiles(Selectors.SelectChildren);

            Assert.Equal(new[] { "Папка", "Толстой - Война и мир.fb2" }, children.Select(c => c.Name.BaseName).OrderBy(n => n, StringComparer.Ordinal));
            IFileObject entry = children.Single(c => c.Type == FileType.File);
            Assert.IsType<SevenZipFileObject>(entry);
            Assert.Equal(Book, ReadAll(entry));
            Assert.Equal(Encoding.UTF8.GetByteCount(Book), entry.Content.Size);
            // The layer's parent is the very object resolved from the archive path.
            Assert.Same(archive, entry.FileSystem.ParentLayer);
            Assert.Equal(SevenZipLibrary.GetClassIdFromKnownFormat(extension == ".zip" ? KnownSevenZipFormat.Zip : KnownSevenZipFormat.SevenZip),
                ((SevenZipFileSystem) entry.FileSystem).FormatId);

            // SelectSelf copies only the entry itself into a local file. The copy's name ends with
            // the entry's name, and its text matches.
            FileInfo replica = entry.FileSystem.ReplicateFile(entry, Selectors.SelectSelf);
            Assert.EndsWith("Толстой - Война и мир.fb2", replica.Name);
            Assert.Equal(Book, File.ReadAllText(replica.FullName, Encoding.UTF8));

            // The nested entry's URI is built by swapping the base name in the first entry's URI.
            // The folder and the file give it a depth of 2.
            IFileObject nested = manager.ResolveFile(entry.Name.URI.Replace("Толстой - Война и мир", "Папка/Второй том"));
            Assert.True(nested.Exists);
            Assert.Equal(2, nested.Name.Depth);
            Assert.Equal(Book, ReadAll(nested));
            // An entry missing from the archive still resolves, and its layered name carries the
            // archive file's name as its outer name.
            IFileObject missing = manager.ResolveFile(entry.Name.RootURI + "нет.fb2");
            Assert.False(missing.Exists);
            Assert.Equal(archive.Name, ((LayeredFileName) missing.Name).OuterName);

            manager.CloseFileSystem(fs.FileSystem);
        }

        [Theory]
        [InlineData(KnownSevenZipFormat.Zip)]
        [InlineData(KnownSevenZipFormat.SevenZip)]
        public void OneEntryArchiveWrittenThroughUpdateItemsReadsBack(KnownSevenZipFormat format)
        {
            Guid classId = SevenZipLibrary.GetClassIdFromKnownFormat(format);
            DateTime time = new DateTime(2021, 3, 4, 5, 6, 8);
            MemoryStream archiveStream = new MemoryStream();
            using (IOutArchive archive = library.CreateOutArchive(classId))
            {
                // The update callback supplies the single item's stream, name and time, and
                // UpdateItems is told to write 1 item.
                archive.UpdateItems(new OutStreamWrapper(archiveStream), 1, new SevenZipUpdateCallback(new MemoryStream(Encoding.UTF8.GetBytes(Book)), "Война и мир.fb2", time));
            }

            // Writing left the position at the end, so the stream is rewound before the reader
            // opens it.
            archiveStream.Seek(0, SeekOrigin.Begin);
            using (IInArchive archive = library.CreateInArchive(classId))
            {
                ulong checkPosition = 1 << 17;
                // Open answers 0 when it accepts the stream. The refusal test gets 1 when the
                // format differs.
                Assert.Equal(0, archive.Open(new InStreamWrapper(archiveStream), ref checkPosition, null));
                Assert.Equal(1u, archive.GetNumberOfItems());
                PropVariant value = new PropVariant();
                // The path comes back as a BSTR pointer, which is read into a string and then
                // freed. The same PropVariant is reused for the size and the time.
                archive.GetProperty(0, ItemPropId.Path, ref value);
                Assert.Equal("Война и мир.fb2", Marshal.PtrToStringBSTR(value.pointerValue));
                Marshal.FreeBSTR(value.pointerValue);
                archive.GetProperty(0, ItemPropId.Size, ref value);
                // The reported size sets the capacity of the stream that extraction fills.
                MemoryStream content = new MemoryStream(value.intValue);
                archive.GetProperty(0, ItemPropId.MTime, ref value);
                // MTime is a file time, and FromFileTime turns it into local time to compare with
                // the time written.
                Assert.Equal(time, DateTime.FromFileTime(value.longValue));
                // Extracts item 0 only, with test mode 0, so its bytes really go through the
                // callback into the content stream.
                archive.Extract(new uint[] { 0 }, 1, 0, new StreamExtractCallback(content));
                Assert.Equal(Book, Encoding.UTF8.GetString(content.ToArray()));
            }
        }

        /// <summary>
        /// Writes a zip holding one byte under the given name and returns it rewound, ready for
        /// ReadZipName or Open.
        /// </summary>
        private MemoryStream WriteZip(string name)
        {
            MemoryStream archiveStream = new MemoryStream();
            using (IOutArchive archive = library.CreateOutArchive(SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.Zip)))
            {
                archive.UpdateItems(new OutStreamWrapper(archiveStream), 1, new SevenZipUpdateCallback(new MemoryStream(new byte[] { 1 }), name, DateTime.Now));
            }
            archiveStream.Seek(0, SeekOrigin.Begin);
            return archiveStream;
        }

        /// <summary>
        /// Opens the zip and returns the path of its first item, freeing the BSTR the library hands
        /// back.
        /// </summary>
        private string ReadZipName(MemoryStream archiveStream)
        {
            using (IInArchive archive = library.CreateInArchive(SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.Zip)))
            {
                ulong checkPosition = 1 << 17;
                archive.Open(new InStreamWrapper(archiveStream), ref checkPosition, null);
                PropVariant value = new PropVariant();
                archive.GetProperty(0, ItemPropId.Path, ref value);
                string name = Marshal.PtrToStringBSTR(value.pointerValue);
                Marshal.FreeBSTR(value.pointerValue);
                return name;
            }
        }

        [Fact]
        public void ZipNamesAreWrittenInCodePage866WhenItHoldsThemAndInUtf8Otherwise()
        {
            MemoryStream cyrillic = WriteZip("Кн.fb2");
            // This name holds characters code page 866 lacks, so for it only the name read back is
            // checked, not the raw bytes.
            MemoryStream other = WriteZip("Tōkyō і.fb2");

            byte[] name = Encoding.GetEncoding(866).GetBytes("Кн.fb2");
            // Compares the raw archive bytes at a fixed offset with the name's code page 866
            // bytes. This shows the name is stored in that code page, not just read back
            // correctly.
            Assert.Equal(name, cyrillic.ToArray().Skip(30).Take(name.Length).ToArray());
            Assert.Equal("Кн.fb2", ReadZipName(cyrillic));
            Assert.Equal("Tōkyō і.fb2", ReadZipName(other));
        }

        [Fact]
        public void StoredEntriesOfOneArchiveReadTheirOwnBytesWhileBothAreOpen()
        {
            // As CompressedFile lays out a stored zip: one stream per entry over the archive's shared stream.
            byte[] first = Encoding.UTF8.GetBytes(Book);
            // The second entry differs from the first, so a stream reading at the wrong offset
            // would fail the comparison.
            byte[] second = Encoding.UTF8.GetBytes(Book.Replace("Война и мир", "Анна Каренина"));
            var archive = new MemoryStream(first.Concat(second).ToArray());
            // Both providers sit on the same MemoryStream, each with its own offset and length,
            // and both streams are open at once.
            Stream firstEntry = new CompressedStreamProvider(archive, 0, first.Length).GetStream();
            Stream secondEntry = new CompressedStreamProvider(archive, first.Length, second.Length).GetStream();

            // ReadBytes asks for 10 bytes more than each entry holds. Equality shows each stream
            // stops at its own end: the first returns bytes 0 up to first.Length, and the second
            // starts at first.Length even though the first stream moved the shared position.
            Assert.Equal(first, new BinaryReader(firstEntry).ReadBytes(first.Length + 10));
            Assert.Equal(second, new BinaryReader(secondEntry).ReadBytes(second.Length + 10));
            // Closing an entry leaves the archive open for the next one.
            secondEntry.Dispose();
            // A new entry stream can still read the shared MemoryStream, so disposing an entry
            // stream did not close the archive stream under it.
            Assert.Equal(first, new BinaryReader(new CompressedStreamProvider(archive, 0, first.Length).GetStream()).ReadBytes(first.Length));
        }

        [Fact]
        public void ArchivesOfAnotherOrNoKnownFormatAreRefused()
        {
            ulong checkPosition = 1 << 17;
            // Zip bytes offered to the 7z handler make Open answer 1 instead of 0.
            Assert.Equal(1, library.CreateInArchive(SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.SevenZip))
                .Open(new InStreamWrapper(WriteZip("a.fb2")), ref checkPosition, null));
            Assert.Equal(Guid.Empty, SevenZipLibrary.GetClassIdFromMimeType("application/x-fictionbook+xml"));

            string damaged = Path.Combine(root, "Битый.zip");
            // A twelve-byte file with a .zip name. The extension map still accepts it, but
            // building its file system throws FileSystemException.
            File.WriteAllBytes(damaged, new byte[] { 0x50, 0x4B, 0x03, 0x04, 1, 2, 3, 4, 5, 6, 7, 8 });
            IFileObject file = manager.ResolveFile(damaged);
            Assert.True(manager.CanCreateFileSystem(file));
            Assert.Throws<FileSystemException>(() => manager.CreateFileSystem(file));
        }
    }
}
