using System;
using System.ComponentModel.Composition;
using System.IO;
using Fb2Library.Properties;
using Fb2Library.Services;

/// <summary>
/// The exporter a menu entry uses by default (its Format "Fb2ExportService"): the book is written as it is, as a
/// file of its own type in the folder.
/// </summary>
[Export("Fb2ExportService", typeof(IExportService))]
[ExportService("Fb2ExportService", "FileSystemExport_Description", ResourceType = typeof(Strings))]
internal sealed class FileSystemExportService : IExportService
{
    public string Export(Stream stream, IMimeType mimeType, string folderPath, string fileName, bool overwrite, int maxLength)
    {
        if (stream == null)
            throw new ArgumentNullException("stream");

        if (mimeType == null)
            throw new ArgumentNullException("mimeType");

        if (fileName == null)
            throw new ArgumentNullException("fileName");

        string result = PathUtil.GetUniqueFilePath(folderPath, fileName, mimeType.DefaultExtension, overwrite, maxLength);
        Directory.CreateDirectory(Path.GetDirectoryName(result));
        using (FileStream target = File.Open(result, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write, FileShare.Read))
        {
            stream.CopyTo(target);
        }

        return result;
    }
}
