using System;
using System.Windows.Data;

namespace WPFFormDesigner.Converters
{
    /// <summary>
    /// Converts a DateTime, or date text, to a DatePicker's SelectedDate; text that is no date gives
    /// null.
    /// </summary>
    public class DatePickerConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DateTime)
            {
                return (DateTime?)value;
            }

            DateTime date;
            if (DateTime.TryParse(value as string, culture, System.Globalization.DateTimeStyles.None, out date))
            {
                return (DateTime?)date;
            }
            return null;
        }

        /// <summary>
        /// The selected date goes back as the DateTime itself, or null when none is selected.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
