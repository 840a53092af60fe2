/*
 * Turns an integer work mode into a localized label for WPF bindings. The text comes from
 * Properties.Strings, so it follows that resource class's current culture.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Fb2Library.DatabaseTools.Converters {
    public class WorkModeToTextConverter : IValueConverter {
        #region IValueConverter Members

        public object Convert(
            object value, Type targetType,
            object parameter, CultureInfo culture) {

            if (value is int) {
                int workingMode = (int)value;
                switch (workingMode) {
                    case 0:
                        return Properties.Strings.WorkMode_Database;
                    case 1:
                        return Properties.Strings.WorkMode_Filesystem;
                    case 2:
                        return Properties.Strings.WorkMode_IndexOnly;
                    // Any int outside 0–2, such as -1 or 3, shows the unknown-mode label.
                    default:
                        return Properties.Strings.WorkMode_Unknown;
                }
            }
            // Non-int input, including null, is returned unchanged.
            return value;
        }

        public object ConvertBack(
            object value, Type targetType,
            object parameter, CultureInfo culture) {
            // Only one-way binding is supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
