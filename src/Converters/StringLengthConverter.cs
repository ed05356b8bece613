/*
 * Converts a bound value to true only when it is a non-empty string, so null, "" and any value
 * that is not a string all convert to false.
 */
using System;
using System.Windows.Data;

namespace WPFFormDesigner.Converters
{
    public class StringLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !String.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
