/*
 * A WPF value converter that maps IndexStatus values to their localized display strings for
 * one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Fb2Library.DatabaseTools.Properties;
using Fb2Library.Services;

namespace Fb2Library.DatabaseTools.Converters
{
    public class IndexStatusToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not IndexStatus, and IndexStatus values outside the five listed
            // cases, are returned unchanged.
            if (value is IndexStatus)
            {
                IndexStatus status = (IndexStatus) value;
                switch (status)
                {
                    case IndexStatus.Unknown:
                        return Strings.IndexStatus_Unknown;
                    case IndexStatus.Normal:
                        return Strings.IndexStatus_Normal;
                    case IndexStatus.NotExists:
                        return Strings.IndexStatus_NotExists;
                    case IndexStatus.Obsolete:
                        return Strings.IndexStatus_Obsolete;
                    case IndexStatus.Outdated:
                        return Strings.IndexStatus_Outdated;
                }
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings that use this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }
}
