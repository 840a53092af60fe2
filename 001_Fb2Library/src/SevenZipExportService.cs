/*
 * An archive exporter that writes its output as a 7z archive through the imported SevenZipLibrary.
 * It names files with the MIME type's default extension plus a suffix from the string table.
 */
using System.ComponentModel.Composition;
using Fb2Library.Properties;
using Fb2Library.Services;
using VirtualFileSystem.SevenZip;

[Export("SevenZippedFb2ExportService", typeof(IExportService))]
[ExportService("SevenZippedFb2ExportService", "SevenZipFileExport_Description", ResourceType = typeof(Strings))]
internal sealed class SevenZipExportService : ArchiveExporter
{
    private SevenZipLibrary sevenZipLibrary;

    #region Imports

    [Import(typeof(SevenZipLibrary))]
    protected SevenZipLibrary SevenZipLibrary
    {
        set { sevenZipLibrary = value; }
    }

    #endregion

    protected override string GetFileExtension(IMimeType mimeType)
    {
        return mimeType.DefaultExtension + StringTable.Get(2004105253);
    }

    /// <summary>
    /// Asks the library for an out-archive of the 7z format, looked up by its class id.
    /// </summary>
    protected override IOutArchive CreateOutArchive()
    {
        return sevenZipLibrary.CreateOutArchive(SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.SevenZip));
    }
}
