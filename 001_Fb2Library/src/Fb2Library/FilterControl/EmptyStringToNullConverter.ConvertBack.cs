using System;
using System.Globalization;

namespace Fb2Library.FilterControl
{
	public sealed partial class EmptyStringToNullConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty edit gives null; every other value passes through unchanged.
            if (value is string text && text.Length == 0)
                return null;
            return value;
        }
    }
}
