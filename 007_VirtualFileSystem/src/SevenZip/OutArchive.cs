using System;
using System.IO;
using System.Runtime.InteropServices;
using SharpCompress.Common;
using SharpCompress.Writers;
using SharpCompress.Writers.SevenZip;
using SharpCompress.Writers.Zip;
namespace VirtualFileSystem.SevenZip
{
    /// <summary> Writes a new zip (deflate) or 7z (LZMA) archive through SharpCompress, asking the
    /// update callback for each item's properties and data as 7-Zip does.
    /// </summary>
    internal sealed class OutArchive : IOutArchive
    {
        private readonly KnownSevenZipFormat format;

        public OutArchive(KnownSevenZipFormat format)
        {
            this.format = format;
        }

        /// <summary> Holds nothing between calls: UpdateItems releases its writer itself.</summary>
        public void Dispose()
        {
        }

        private static PropVariant getProperty(IArchiveUpdateCallback updateCallback, Int32 index, ItemPropId propID)
        {
            PropVariant value = new PropVariant();
            updateCallback.GetProperty(index, propID, ref value);
            return value;
        }

        private AbstractWriter createWriter(Stream output, String[] names)
        {
            if (format == KnownSevenZipFormat.Zip)
            {
                return new ZipWriter(output, new ZipWriterOptions(CompressionType.Deflate) { LeaveStreamOpen = true, ArchiveEncoding = SevenZipLibrary.getNameEncoding(names) });
            }
            return new SevenZipWriter(output, new SevenZipWriterOptions(CompressionType.LZMA) { LeaveStreamOpen = true });
        }

        /// <summary>
        /// Reads the names (the BSTRs are freed here), sizes and modification times first, then
        /// writes each item's data; a stream that can seek is cut at the end of the new archive.
        /// </summary>
        public int UpdateItems(ISequentialOutStream outStream, Int32 numItems, IArchiveUpdateCallback updateCallback)
        {
            Stream output = ((StreamWrapper) outStream).Stream;
            String[] names = new String[numItems];
            DateTime?[] times = new DateTime?[numItems];
            UInt64[] sizes = new UInt64[numItems];
            UInt64 total = 0;
            for (int i = 0; i < numItems; i++)
            {
                Int32 newData, newProperties;
                UInt32 indexInArchive;
                updateCallback.GetUpdateItemInfo(i, out newData, out newProperties, out indexInArchive);
                PropVariant path = getProperty(updateCallback, i, ItemPropId.Path);
                names[i] = Marshal.PtrToStringBSTR(path.pointerValue).Replace('\\', '/');
                Marshal.FreeBSTR(path.pointerValue);
                PropVariant time = getProperty(updateCallback, i, ItemPropId.MTime);
                times[i] = time.VarType == VarEnum.VT_FILETIME ? DateTime.FromFileTime(time.longValue) : (DateTime?) null;
                PropVariant size = getProperty(updateCallback, i, ItemPropId.Size);
                sizes[i] = size.VarType == VarEnum.VT_UI8 ? (UInt64) size.longValue : 0;
                total += sizes[i];
            }
            updateCallback.SetTotal(total);
            UInt64 completed = 0;
            using (AbstractWriter writer = createWriter(output, names))
            {
                for (int i = 0; i < numItems; i++)
                {
                    ISequentialInStream inStream;
                    updateCallback.GetStream(i, out inStream);
                    writer.Write(names[i], ((StreamWrapper) inStream).Stream, times[i]);
                    updateCallback.SetOperationResult(0);
                    completed += sizes[i];
                    updateCallback.SetCompleted(ref completed);
                }
            }
            if (output.CanSeek)
            {
                ((IOutStream) outStream).SetSize(output.Position);
            }
            return 0;
        }
    }
}
