/*
 * Converts an element to true when its TextBox.TextProperty has a Binding, and to false otherwise;
 * ConvertBack always returns null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPFFormDesigner.Converters
{
    public class HasBindingConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FrameworkElement textBox = value as FrameworkElement;

            if (textBox != null)
            {
                // GetBinding returns null when the property has no binding, so a non-TextBox
                // element with nothing bound converts to false.
                Binding textBinding = BindingOperations.GetBinding(textBox, TextBox.TextProperty);
                return (textBinding != null);
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
