/*
 * Exports as zip archives: the attributes register it for composition under a named export service
 * with a described resource, and the file extension is the MIME type's default extension followed
 * by a looked-up suffix.
 */
using System.ComponentModel.Composition;
using Fb2Library.Properties;
using Fb2Library.Services;
using VirtualFileSystem.SevenZip;

[ExportServiceAttribute("ZippedFb2ExportService", "ZipFileExport_Description", ResourceType = typeof (Strings))]
[Export("ZippedFb2ExportService", typeof (IExportService))]
internal sealed class ZipFb2Exporter : ArchiveExporter
{
  private SevenZipLibrary sevenZipLibrary;

  [Import(typeof (SevenZipLibrary))]
  protected SevenZipLibrary SevenZipLibrary
  {
    set
    {
      this.sevenZipLibrary = value;
    }
  }

  protected override string GetFileExtension(IMimeType mimeType)
  {
    return string.Concat(mimeType.DefaultExtension, StringTable.ejy(2004105694));
  }

  protected override IOutArchive CreateOutArchive()
  {
    // The imported 7-Zip library must be set before this call, because it creates the output
    // archive in zip format.
    return this.sevenZipLibrary.CreateOutArchive(SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.Zip));
  }
}
