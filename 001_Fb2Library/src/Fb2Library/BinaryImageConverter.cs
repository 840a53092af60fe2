/*
 * Turns a byte array into a WPF BitmapImage for binding, and returns null for null, empty,
 * non-byte-array or undecodable input; converting back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Fb2Library
{
	internal sealed class BinaryImageConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var bytes = value as byte[];
			if (bytes != null && bytes.Length > 0)
			{
				try
				{
					using (var stream = new MemoryStream(bytes))
					{
						var result = new BitmapImage();
						result.BeginInit();
						result.StreamSource = stream;
						// OnLoad decodes the whole image during EndInit, so the stream can be
						// disposed as the using block ends.
						result.CacheOption = BitmapCacheOption.OnLoad;
						result.EndInit();
						return result;
					}
				}
				catch (FileFormatException)
				{
				}
				catch (NotSupportedException)
				{
				}
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
