/*
 * Feeds one stream to 7-Zip as a new archive item and answers the library's property queries with
 * a file name, the stream length and one date used for the creation, access and write times. The
 * three constructors differ only in where that date comes from and whether the full path is kept.
 * The index argument is never read, so every index gets the same item.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Fb2Library.ObjectModel;
using VirtualFileSystem.SevenZip;

internal sealed class SevenZipUpdateCallback : IArchiveUpdateCallback, IProgress
{
    private readonly Stream inputStream;
    private readonly String itemFileName;
    private readonly DateTime itemFileDate;
    private readonly Boolean keepFullPath;

    public SevenZipUpdateCallback(Stream stream, String fileName, IDocumentContainer document)
    {
        inputStream = stream;
        itemFileName = fileName;
        itemFileDate = document.FileDate ?? DateTime.Now;
    }

    public SevenZipUpdateCallback(Stream stream, String fileName, DateTime? fileDate)
    {
        inputStream = stream;
        itemFileName = fileName;
        itemFileDate = fileDate ?? DateTime.Now;
    }

    public SevenZipUpdateCallback(Stream stream, String fileName, Boolean useFullFileName)
    {
        inputStream = stream;
        itemFileName = fileName;
        itemFileDate = DateTime.Now;
        keepFullPath = useFullFileName;
    }

    #region Implementation of IArchiveUpdateCallback

    public void SetTotal(UInt64 total)
    {
    }

    public void SetCompleted(ref UInt64 completeValue)
    {
    }

    /// <summary>
    /// Marks the item as new data with new properties. UInt32.MaxValue says it has no counterpart
    /// in an existing archive.
    /// </summary>
    public void GetUpdateItemInfo(Int32 index, out Int32 newData, out Int32 newProperties, out UInt32 indexInArchive)
    {
        newData = 1;
        newProperties = 1;
        indexInArchive = UInt32.MaxValue;
    }

    public void GetProperty(Int32 index, ItemPropId propID, ref PropVariant value)
    {
        switch (propID)
        {
            case ItemPropId.Path:
                // Filename of the file in the archive
                value.VarType = VarEnum.VT_BSTR;
                // Unless keepFullPath is set, only the file name is stored, so a path ending in
                // books\a.fb2 becomes a.fb2.
                value.pointerValue = Marshal.StringToBSTR(keepFullPath ? itemFileName : Path.GetFileName(itemFileName));
                break;

            case ItemPropId.IsDirectory:
            case ItemPropId.IsAnti:
                value.VarType = VarEnum.VT_BOOL;
                value.longValue = 0;
                break;

            case ItemPropId.Size:
                // Filesize of the file
                value.VarType = VarEnum.VT_UI8;
                // This reads Length, so the stream must support it, which means it must be
                // seekable.
                value.longValue = inputStream.Length;
                break;

            case ItemPropId.CreationTime:
            case ItemPropId.LastAccessTime:
            case ItemPropId.LastWriteTime:
                value.VarType = VarEnum.VT_FILETIME;
                // ToFileTime converts the local date to a UTC FILETIME.
                value.longValue = itemFileDate.ToFileTime();
                break;
        }
    }

    public void GetStream(Int32 index, out ISequentialInStream stream)
    {
        stream = new InStreamWrapper(this.inputStream);
    }

    public void SetOperationResult(Int32 operationResult)
    {
    }

    #endregion
}
