using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using Fb2Library.Services;

/// <summary>
/// The MIME types the program knows: FB2 documents, FB2 documents packed in a zip, and the zip and
/// 7z archives books are imported from and stored in. A type is found by its file name or
/// extension, or by its name.
/// </summary>
[Export(typeof(IMimeDatabase))]
internal sealed class MimeDatabase : IMimeDatabase
{
	private readonly List<IMimeType> mimeTypes = new List<IMimeType>
		{
			DefaultMimeTypes.Fb2,
			DefaultMimeTypes.ApplicationFb,
			new MimeType("application/zip", "ZIP archive", null, ".zip"),
			new MimeType("application/x-7z-compressed", "7-zip archive", null, ".7z")
		};

	/// <summary>
	/// Takes a file name, a path, an extension with its dot or a bare extension; the longest
	/// extension that matches wins, so "book.fb2.zip" is a packed FB2 document.
	/// </summary>
	public IMimeType GetFileType(string filename)
	{
		if (string.IsNullOrEmpty(filename))
			return null;
		string name = Path.GetFileName(filename);
		if (name.IndexOf('.') < 0)
			name = "." + name;
		IMimeType result = null;
		int length = 0;
		foreach (IMimeType mimeType in mimeTypes)
			foreach (string extension in mimeType.Extensions)
				if (extension.Length > length && name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
				{
					result = mimeType;
					length = extension.Length;
				}
		return result;
	}

	/// <summary>
	/// A name that starts with a dot is taken as an extension.
	/// </summary>
	public IMimeType GetMimeType(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		if (name[0] == '.')
			return GetFileType(name);
		return mimeTypes.Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase) || x.Aliases.Contains(name));
	}
}
