using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using VirtualFileSystem.Provider;
namespace VirtualFileSystem.SevenZip
{
    /// <summary> The items of an archive as a read-only file system. The archive stays open until
    /// the file system is closed; folders that the archive only implies are made up from the paths.
    /// </summary>
    public class SevenZipFileSystem : AbstractFileSystem
    {
        /// <summary> What the archive says of one path.</summary>
        internal sealed class Item
        {
            public UInt32 Index;
            public FileType Type;
            public long Size;
            public long Time;
            public readonly List<String> Children = new List<String>();
        }

        private readonly SevenZipLibrary library;
        private readonly Dictionary<String, Item> items = new Dictionary<String, Item>();
        private Stream archiveStream;
        private IInArchive archive;
        private Guid formatId;

        public SevenZipFileSystem(IFileName rootName, IFileObject parentLayer, SevenZipLibrary library)
            : base(rootName, parentLayer)
        {
            this.library = library;
        }

        /// <summary> The class id of the archive's format.</summary>
        public Guid FormatId
        {
            get
            {
                return formatId;
            }
        }

        /// <summary> Opens the archive with the first known format that takes it, and reads its items.</summary>
        public override void init()
        {
            archiveStream = ParentLayer.Content.InputStream;
            try
            {
                foreach (KnownSevenZipFormat format in Enum.GetValues(typeof(KnownSevenZipFormat)))
                {
                    Guid classId = SevenZipLibrary.GetClassIdFromKnownFormat(format);
                    IInArchive candidate = library.CreateInArchive(classId);
                    UInt64 checkPosition = 1 << 17;
                    archiveStream.Seek(0, SeekOrigin.Begin);
                    if (candidate.Open(new InStreamWrapper(archiveStream), ref checkPosition, null) == 0)
                    {
                        archive = candidate;
                        formatId = classId;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // A damaged archive fails like one of no known format.
                archiveStream.Close();
                throw new FileSystemException(String.Format("Could not open archive file \"{0}\".", ParentLayer.Name), e);
            }
            if (archive == null)
            {
                archiveStream.Close();
                throw new FileSystemException(String.Format("Could not open archive file \"{0}\".", ParentLayer.Name));
            }
            items[FileName_Fields.ROOT_PATH] = new Item { Type = FileType.Folder };
            UInt32 count = archive.GetNumberOfItems();
            for (UInt32 i = 0; i < count; i++)
            {
                PropVariant value = new PropVariant();
                archive.GetProperty(i, ItemPropId.Path, ref value);
                String path = UriUtils.ResolvePath(FileName_Fields.ROOT_PATH, Marshal.PtrToStringBSTR(value.pointerValue));
                Marshal.FreeBSTR(value.pointerValue);
                archive.GetProperty(i, ItemPropId.IsDir, ref value);
                Item item = getOrAddItem(path, value.longValue != 0 ? FileType.Folder : FileType.File);
                item.Index = i;
                archive.GetProperty(i, ItemPropId.Size, ref value);
                item.Size = value.longValue;
                archive.GetProperty(i, ItemPropId.MTime, ref value);
                item.Time = value.VarType == VarEnum.VT_FILETIME ? DateTime.FromFileTime(value.longValue).Ticks : 0;
            }
        }

        /// <summary> Adds the item of a decoded path, and the folders above it that are not there yet.</summary>
        private Item getOrAddItem(String path, FileType type)
        {
            Item item;
            if (items.TryGetValue(path, out item))
            {
                item.Type = type;
                return item;
            }
            item = new Item { Type = type };
            items[path] = item;
            int pos = path.LastIndexOf(FileName_Fields.SEPARATOR_CHAR);
            String parentPath = pos == 0 ? FileName_Fields.ROOT_PATH : path.Substring(0, pos);
            Item parent;
            if (!items.TryGetValue(parentPath, out parent))
            {
                parent = getOrAddItem(parentPath, FileType.Folder);
            }
            parent.Children.Add(path.Substring(pos + 1));
            return item;
        }

        /// <summary> The item of a decoded path, or null when the archive has none.</summary>
        internal Item getItem(String path)
        {
            Item item;
            return items.TryGetValue(path, out item) ? item : null;
        }

        /// <summary> Writes the data of an item into target.</summary>
        internal void extract(UInt32 index, Stream target)
        {
            lock (archive)
            {
                archive.Extract(new UInt32[] { index }, 1, 0, new StreamExtractCallback(target));
            }
        }

        protected override IFileObject createFile(IFileName name)
        {
            return new SevenZipFileObject(name, this);
        }

        public override void close()
        {
            base.close();
            if (archive != null)
            {
                archive.Close();
                archiveStream.Close();
            }
        }
    }
}
