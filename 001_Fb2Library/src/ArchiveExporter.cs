/*
 * Writes one input stream into a new single-entry archive file whose format and extension a
 * subclass picks. Export checks its arguments, resolves the target path and creates its folder.
 * The subclass's archive then pulls its only item through StreamUpdateCallback, which names the
 * entry after the target file minus its extension and serves the source stream's size, times and
 * data.
 */
using System;
using System.IO;
using Fb2Library.Services;
using VirtualFileSystem.SevenZip;

internal abstract class ArchiveExporter
	: IExportService
{
	protected abstract String GetFileExtension(IMimeType mimeType);

	protected abstract IOutArchive CreateOutArchive();

	public String Export(Stream stream, IMimeType mimeType, String folderPath,
		String fileName, Boolean overwrite, Int32 blockSize)
	{
		if (stream == null)
			throw new ArgumentNullException("stream");

		if (mimeType == null)
			throw new ArgumentNullException("mimeType");

		if (fileName == null)
			throw new ArgumentNullException("fileName");

		var result = PathUtil.GetUniqueFilePath(folderPath, fileName,
			GetFileExtension(mimeType), overwrite, blockSize);

		if (!Directory.Exists(Path.GetDirectoryName(result)))
		{
            Directory.CreateDirectory(Path.GetDirectoryName(result));
		}

		// The archive is released in finally even when opening the file or compressing fails.
		var archive = CreateOutArchive();
		try
		{
			// With overwrite false, FileMode.CreateNew makes File.Open throw if the file exists;
			// FileShare.Read lets others read it meanwhile.
			using (var fs = File.Open(result, overwrite ? FileMode.Create : FileMode.CreateNew,
				FileAccess.Write, FileShare.Read))
			{
				var fileNameWidthoutExt = Path.GetFileNameWithoutExtension(result);
				var outStream = new OutStreamWrapper(fs);
				// The count 1 matches the callback, which describes the same item for any index.
				archive.UpdateItems(outStream, 1, new StreamUpdateCallback(stream, fileNameWidthoutExt));
			}
		}
		finally
		{
			archive.Dispose();
		}

		return result;
	}

	#region inner infrastructure

	private sealed class StreamUpdateCallback : IArchiveUpdateCallback, IProgress
	{
		private readonly Stream _fromstream;
		private readonly String _filename;

		public StreamUpdateCallback(Stream fromstream, String filename)
		{
			_fromstream = fromstream;
			_filename = filename;
		}

		/// <summary>
		/// SetTotal, SetCompleted and SetOperationResult discard what 7-Zip reports.
		/// </summary>
		public void SetTotal(UInt64 total) { }

		public void SetCompleted(ref UInt64 completeValue) { }

		public void GetUpdateItemInfo(Int32 index, out Int32 newData, out Int32 newProperties, out UInt32 indexInArchive)
		{
			newData = 1;
			newProperties = 1;
			// Data and properties are both flagged new, and the all-ones index means the item
			// comes from no existing archive.
			indexInArchive = UInt32.MaxValue;
		}

		public void GetProperty(Int32 index, ItemPropId propID, ref PropVariant value)
		{
			switch (propID)
			{
				case ItemPropId.Path:
					value.VarType = System.Runtime.InteropServices.VarEnum.VT_BSTR;
					// A target of "Title.fb2.zip" gives an entry named "Title.fb2".
					value.pointerValue = System.Runtime.InteropServices.Marshal.StringToBSTR(Path.GetFileName(_filename));
					break;
				case ItemPropId.IsDir:
				case ItemPropId.IsAnti:
					value.VarType = System.Runtime.InteropServices.VarEnum.VT_BOOL;
					value.longValue = 0; // false
					break;
				case ItemPropId.Size:
					value.VarType = System.Runtime.InteropServices.VarEnum.VT_UI8;
					// Length needs a seekable source stream.
					value.longValue = _fromstream.Length;
					break;
				case ItemPropId.CTime:
					value.VarType = System.Runtime.InteropServices.VarEnum.VT_FILETIME;
					// All three times are the moment of export.
					value.longValue = DateTime.Now.ToFileTime();
					break;
				case ItemPropId.ATime:
					value.VarType = System.Runtime.InteropServices.VarEnum.VT_FILETIME;
					value.longValue = DateTime.Now.ToFileTime();
					break;
				case ItemPropId.MTime:
					value.VarType = System.Runtime.InteropServices.VarEnum.VT_FILETIME;
					value.longValue = DateTime.Now.ToFileTime();
					break;
			}
		}

		public void GetStream(Int32 index, out ISequentialInStream inStream)
		{
			inStream = new InStreamWrapper(_fromstream);
		}

		public void SetOperationResult(Int32 operationResult) { }
	}
	#endregion
}
