using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace WPFFormDesigner.Converters
{
    /// <summary>
    /// Shows an expander only while its list view has an item selected. The values are the
    /// expander itself and the list view's SelectedItem.
    /// </summary>
    public class ExpanderListViewVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Visible while an item is selected; Collapsed when none is, or when the list view is not
        /// found.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object selectedItem = values[1];
            if (selectedItem != null && selectedItem != DependencyProperty.UnsetValue)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// The expander's visibility never changes its sources.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return targetTypes.Select(x => Binding.DoNothing).ToArray();
        }

        #endregion
    }
}
