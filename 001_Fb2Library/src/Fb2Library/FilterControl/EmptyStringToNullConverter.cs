/*
 * Shows an empty string as the literal text "[null]" and passes every other value, including null,
 * through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Fb2Library.FilterControl
{
	public sealed partial class EmptyStringToNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text && text.Length == 0)
                return "[null]";
            return value;
        }
    }
}
