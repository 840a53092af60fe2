/*
 * Picks a WPF bitmap encoder from a file name's extension, compared case-insensitively through
 * ToLower, so the image format follows the target file name.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

/// <summary>
/// Creates a <see cref="BitmapEncoder"/> matching the extension of a file name.
/// </summary>
static class BitmapEncoderFactory
{
	public static BitmapEncoder CreateEncoder(string fileName)
	{
		if (fileName == null)
		{
			throw new ArgumentNullException("fileName");
		}
		var ext = Path.GetExtension(fileName);
		if (!String.IsNullOrEmpty(ext))
		{
			switch (ext.ToLower())
			{
				case ".jpeg":
				case ".jpg":
					return new JpegBitmapEncoder { QualityLevel = 85 };
				case ".png":
					return new PngBitmapEncoder();
				case ".gif":
					return new GifBitmapEncoder();
				case ".bmp":
					return new BmpBitmapEncoder();
			}
		}
		// Reached for a name without an extension or with any extension outside the five listed.
		throw new InvalidOperationException();
	}
}
