namespace Fb2Library {
  using System;
  using System.Globalization;
  using System.IO;
  using System.Windows.Data;
  using System.Windows.Media.Imaging;

  /// <summary>
  /// An MVVM value converter used in conjuction
  /// with the Image element to transform a Base64
  /// string into a BitmapImage
  /// </summary>
  public sealed class Base64ImageConverter : IValueConverter {
    #region IValueConverter Members

    /// <summary>
    /// Conversion back is not supported.
    /// </summary>
    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
      // Images flow one way only, from base64 text to the picture, so there is nothing to write
      // back.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Convert a base64 string into a BitmapImage object
    /// </summary>
    /// <param name="value">Base64 string that represents the image data.</param>
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
      var data = value as String;

      if (data != null) {
        try {
          // Input that is not valid base64 throws FormatException here and is caught below; a
          // non-string value never reaches this line.
          var raw = System.Convert.FromBase64String(data);
          using (var ms = new MemoryStream(raw, false)) {
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = ms;
            // OnLoad reads the whole stream during EndInit, so the bitmap remains usable after the
            // using block disposes the stream.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.EndInit();

            return bi;
          }
        }
        catch (FormatException) {
          // Bad base64 yields an empty bitmap rather than an exception, so the binding keeps
          // working.
          return new BitmapImage();
        }
      }

      // Null and non-string values give no image at all.
      return null;
    }

    #endregion IValueConverter Members
  } // end of class Base64ImageConverter
}
