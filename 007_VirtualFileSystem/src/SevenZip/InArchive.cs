/*
 * Answers 7-Zip-style archive calls from a SharpCompress archive. Open must succeed first, because
 * GetNumberOfItems, GetProperty and Extract all index the entries list it builds. Items are
 * numbered by their position in that list. Close disposes the archive and clears the list, so
 * later item calls fail until Open runs again. Dispose only calls Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Archives.Zip;
using SharpCompress.Common;
using SharpCompress.Readers;
namespace VirtualFileSystem.SevenZip
{
    /// <summary> Reads a zip or 7z archive through SharpCompress, item by item as 7-Zip does. The
    /// stream comes through an InStreamWrapper and is left open.
    /// </summary>
    internal sealed class InArchive : IInArchive
    {
        private readonly KnownSevenZipFormat format;
        private IArchive archive;
        private List<IArchiveEntry> entries;

        public InArchive(KnownSevenZipFormat format)
        {
            this.format = format;
        }

        /// <summary> Returns 1 (S_FALSE) when the stream holds no archive of this format.</summary>
        public int Open(IInStream stream, ref UInt64 maxCheckStartPosition, IArchiveOpenCallback openArchiveCallback)
        {
            // The cast requires the stream to come from a StreamWrapper.
            Stream input = ((StreamWrapper) stream).Stream;
            long start = input.Position;
            bool matches = format == KnownSevenZipFormat.Zip ? ZipArchive.IsZipFile(input) : SevenZipArchive.IsSevenZipFile(input);
            // Probing moves the stream, so it is rewound to where it stood. Opening then starts
            // from the same position the probe saw.
            input.Seek(start, SeekOrigin.Begin);
            if (!matches)
            {
                return 1;
            }
            ReaderOptions options = new ReaderOptions { LeaveStreamOpen = true, ArchiveEncoding = SevenZipLibrary.NameEncoding };
            archive = format == KnownSevenZipFormat.Zip
                ? (IArchive) ZipArchive.OpenArchive(input, options)
                : SevenZipArchive.OpenArchive(input, options);
            entries = new List<IArchiveEntry>(archive.Entries);
            if (openArchiveCallback != null)
            {
                // Reports completion once, with no counts: both pointers are zero.
                openArchiveCallback.SetCompleted(IntPtr.Zero, IntPtr.Zero);
            }
            return 0;
        }

        public void Close()
        {
            if (archive != null)
            {
                archive.Dispose();
                archive = null;
                entries = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        public UInt32 GetNumberOfItems()
        {
            return (UInt32) entries.Count;
        }

        /// <summary> Answers Path (with the system's separators, as a BSTR the caller frees), IsDir, Size,
        /// PackSize and MTime; any other property is VT_EMPTY.
        /// </summary>
        public void GetProperty(UInt32 index, ItemPropId propID, ref PropVariant value)
        {
            IArchiveEntry entry = entries[(int) index];
            // Set before the switch so that an unhandled property, or an MTime the entry lacks, is
            // returned as VT_EMPTY.
            value.VarType = VarEnum.VT_EMPTY;
            switch (propID)
            {
                case ItemPropId.Path:
                    value.VarType = VarEnum.VT_BSTR;
                    value.pointerValue = Marshal.StringToBSTR(entry.Key.Replace('/', Path.DirectorySeparatorChar));
                    break;
                case ItemPropId.IsDir:
                    value.VarType = VarEnum.VT_BOOL;
                    // -1 is VARIANT_BOOL true, so every bit of the value is set. Readers test for
                    // non-zero.
                    value.longValue = entry.IsDirectory ? -1 : 0;
                    break;
                case ItemPropId.Size:
                    value.VarType = VarEnum.VT_UI8;
                    value.longValue = entry.Size;
                    break;
                case ItemPropId.PackSize:
                    value.VarType = VarEnum.VT_UI8;
                    value.longValue = entry.CompressedSize;
                    break;
                case ItemPropId.MTime:
                    if (entry.LastModifiedTime.HasValue)
                    {
                        value.VarType = VarEnum.VT_FILETIME;
                        // ToFileTime gives a UTC FILETIME, and DateTime.FromFileTime turns it back
                        // into local time.
                        value.longValue = entry.LastModifiedTime.Value.ToFileTime();
                    }
                    break;
            }
        }

        /// <summary>
        /// Extracts the items at indices (all of them when indices is null) into the streams the
        /// callback gives; an item the callback gives no stream for is skipped.
        /// </summary>
        public int Extract(UInt32[] indices, UInt32 numItems, int testMode, IArchiveExtractCallback extractCallback)
        {
            // A null indices means every item, in archive order. In that case numItems is replaced
            // by the entry count.
            if (indices == null)
            {
                numItems = (UInt32) entries.Count;
                indices = new UInt32[numItems];
                for (UInt32 i = 0; i < numItems; i++)
                {
                    indices[i] = i;
                }
            }
            UInt64 total = 0;
            for (int i = 0; i < numItems; i++)
            {
                // The total covers every requested item, even one later skipped. For example,
                // items of 10 and 20 bytes give a total of 30.
                total += (UInt64) entries[(int) indices[i]].Size;
            }
            extractCallback.SetTotal(total);
            UInt64 completed = 0;
            byte[] buffer = new byte[81920];
            for (int i = 0; i < numItems; i++)
            {
                IArchiveEntry entry = entries[(int) indices[i]];
                AskMode askMode = testMode == 0 ? AskMode.Extract : AskMode.Test;
                ISequentialOutStream outStream;
                extractCallback.GetStream(indices[i], out outStream, askMode);
                // Only extraction turns a missing stream into Skip. In test mode the data is still
                // read below and then discarded.
                if (outStream == null && askMode == AskMode.Extract)
                {
                    askMode = AskMode.Skip;
                }
                extractCallback.PrepareOperation(askMode);
                // Folders have no data stream, so only their callbacks run.
                if (askMode != AskMode.Skip && !entry.IsDirectory)
                {
                    using (Stream input = entry.OpenEntryStream())
                    {
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (outStream != null)
                            {
                                outStream.Write(buffer, (UInt32) read, IntPtr.Zero);
                            }
                        }
                    }
                }
                // OK is reported for every item, including skipped ones and folders. Completed
                // grows by the entry's size either way, so with sizes 10 and 20 it reports 10 and
                // then 30.
                extractCallback.SetOperationResult(OperationResult.OK);
                completed += (UInt64) entry.Size;
                extractCallback.SetCompleted(ref completed);
            }
            return 0;
        }
    }
}
