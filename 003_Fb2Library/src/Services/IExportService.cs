/*
 * Exports a stream to a path and file name and returns a string, with metadata views for export
 * services and export variables.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;

namespace Fb2Library.Services
{
	public interface IExportService
	{
		string Export(Stream stream, IMimeType mimeType, string path, string filename, bool overwrite, int maxLength);
	}

	/// <summary>
	/// MEF reads export metadata through ExportServiceMetadataView rather than a generated view.
	/// </summary>
	[MetadataViewImplementation(typeof(ExportServiceMetadataView))]
	public interface IExportServiceMetadata
	{
		string ServiceId { get; }
		string Description { get; }
	}

	public interface IExportVariableMetadata
	{
		string Description { get; }
	}
}
