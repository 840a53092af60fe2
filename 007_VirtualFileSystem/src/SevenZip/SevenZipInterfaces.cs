using System;
using System.Runtime.InteropServices;
namespace VirtualFileSystem.SevenZip
{
    /// <summary> Reports the progress of an operation in bytes.</summary>
    public interface IProgress
    {
        void SetTotal(UInt64 total);

        void SetCompleted(ref UInt64 completeValue);
    }

    /// <summary> Told about the progress of opening an archive; the pointers (to counts) may be zero.</summary>
    public interface IArchiveOpenCallback
    {
        void SetTotal(IntPtr files, IntPtr bytes);

        void SetCompleted(IntPtr files, IntPtr bytes);
    }

    /// <summary> Reads data in order.</summary>
    public interface ISequentialInStream
    {
        /// <summary> Reads up to size bytes into data from its start; 0 at the end.</summary>
        UInt32 Read(byte[] data, UInt32 size);
    }

    /// <summary> Writes data in order.</summary>
    public interface ISequentialOutStream
    {
        /// <summary> Writes size bytes of data and stores the count written (UInt32) at processedSize
        /// when it is not zero; returns 0.
        /// </summary>
        int Write(byte[] data, UInt32 size, IntPtr processedSize);
    }

    /// <summary> A stream an archive is read from.</summary>
    public interface IInStream
    {
        UInt32 Read(byte[] data, UInt32 size);

        /// <summary> Moves to offset from seekOrigin (0 begin, 1 current, 2 end) and stores the new
        /// position (UInt64) at newPosition when it is not zero.
        /// </summary>
        void Seek(long offset, UInt32 seekOrigin, IntPtr newPosition);
    }

    /// <summary> A stream an archive is written to.</summary>
    public interface IOutStream
    {
        int Write(byte[] data, UInt32 size, IntPtr processedSize);

        void Seek(long offset, UInt32 seekOrigin, IntPtr newPosition);

        int SetSize(long newSize);
    }

    /// <summary> What extraction does with an item.</summary>
    public enum AskMode
    {
        Extract = 0,
        Test,
        Skip
    }

    /// <summary> How extracting an item ended.</summary>
    public enum OperationResult
    {
        OK = 0,
        UnsupportedMethod,
        DataError,
        CRCError
    }

    /// <summary> Receives the items an archive extracts.</summary>
    public interface IArchiveExtractCallback
    {
        void SetTotal(UInt64 total);

        void SetCompleted(ref UInt64 completeValue);

        /// <summary> Gives the stream for an item; a null stream skips its data.</summary>
        int GetStream(UInt32 index, out ISequentialOutStream outStream, AskMode askExtractMode);

        void PrepareOperation(AskMode askExtractMode);

        void SetOperationResult(OperationResult resultEOperationResult);
    }

    /// <summary> Describes the items of an archive being written, and gives their data.</summary>
    public interface IArchiveUpdateCallback
    {
        void SetTotal(UInt64 total);

        void SetCompleted(ref UInt64 completeValue);

        /// <summary> newData and newProperties are 1 for a new item; indexInArchive is UInt32.MaxValue
        /// for an item that is not taken from an existing archive.
        /// </summary>
        void GetUpdateItemInfo(Int32 index, out Int32 newData, out Int32 newProperties, out UInt32 indexInArchive);

        void GetProperty(Int32 index, ItemPropId propID, ref PropVariant value);

        void GetStream(Int32 index, out ISequentialInStream inStream);

        void SetOperationResult(Int32 operationResult);
    }

    /// <summary> An archive opened for reading; disposing releases it (closes it when open).</summary>
    public interface IInArchive : IDisposable
    {
        /// <summary> Opens the archive in stream; 0 when the stream holds an archive of this format.</summary>
        int Open(IInStream stream, ref UInt64 maxCheckStartPosition, IArchiveOpenCallback openArchiveCallback);

        void Close();

        UInt32 GetNumberOfItems();

        void GetProperty(UInt32 index, ItemPropId propID, ref PropVariant value);

        /// <summary> Extracts the items at indices (all of them when indices is null); testMode is
        /// not 0 to test without writing.
        /// </summary>
        int Extract(UInt32[] indices, UInt32 numItems, int testMode, IArchiveExtractCallback extractCallback);
    }

    /// <summary> Writes an archive; disposing releases it.</summary>
    public interface IOutArchive : IDisposable
    {
        /// <summary> Writes a new archive of numItems items, described by updateCallback, to outStream.</summary>
        int UpdateItems(ISequentialOutStream outStream, Int32 numItems, IArchiveUpdateCallback updateCallback);
    }

    /// <summary> The properties of an archive item, under the names of 7-Zip's PROPID values.</summary>
    public enum ItemPropId : uint
    {
        Path = 3,
        Extension = 5,
        IsDir = 6,
        Size = 7,
        PackSize = 8,
        Attributes = 9,
        CTime = 10,
        ATime = 11,
        MTime = 12,
        IsAnti = 21,

        IsDirectory = IsDir,
        CreationTime = CTime,
        LastAccessTime = ATime,
        LastWriteTime = MTime,
        ModificationTime = MTime,

        kpidPath = Path,
        kpidIsDir = IsDir,
        kpidSize = Size,
        kpidCTime = CTime,
        kpidATime = ATime,
        kpidMTime = MTime,
        kpidIsAnti = IsAnti
    }

    /// <summary> A property value: its type in VarType, the value at offset 8 read as the field that fits
    /// (pointerValue for VT_BSTR, longValue for VT_UI8 and VT_FILETIME, ...).
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct PropVariant
    {
        [FieldOffset(0)]
        private ushort vt;

        [FieldOffset(8)]
        public IntPtr pointerValue;

        [FieldOffset(8)]
        public int intValue;

        [FieldOffset(8)]
        public long longValue;

        public VarEnum VarType
        {
            get
            {
                return (VarEnum) vt;
            }
            set
            {
                vt = (ushort) value;
            }
        }
    }

    /// <summary> The archive formats SevenZipLibrary reads and writes.</summary>
    public enum KnownSevenZipFormat
    {
        Zip,
        SevenZip
    }
}
