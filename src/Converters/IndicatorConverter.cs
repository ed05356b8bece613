using System;
using System.Windows.Data;

namespace WPFFormDesigner.Converters
{
    /// <summary>
    /// Converts "Y"/"N" indicator text, in either case, to a check box's IsChecked and back; a bool
    /// passes through unchanged.
    /// </summary>
    public class IndicatorConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                return value;
            }
            return string.Equals(value as string, "Y", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gives "Y" for a checked box and "N" otherwise, unless the source itself is a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(bool) || targetType == typeof(bool?))
            {
                return value;
            }
            return (value as bool?) == true ? "Y" : "N";
        }

        #endregion
    }
}
