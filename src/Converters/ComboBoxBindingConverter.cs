using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;

namespace WPFFormDesigner.Converters
{
    /// <summary>
    /// Turns a dictionary into a list of KeyValuePair&lt;object, object&gt;, so a combo box can
    /// show each entry by Value and select it by Key; any other value passes unchanged.
    /// </summary>
    public class ComboBoxBindingConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IDictionary dictionary = value as IDictionary;
            if (dictionary == null)
            {
                return value;
            }

            List<KeyValuePair<object, object>> pairs = new List<KeyValuePair<object, object>>();
            foreach (DictionaryEntry entry in dictionary)
            {
                pairs.Add(new KeyValuePair<object, object>(entry.Key, entry.Value));
            }
            return pairs;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
