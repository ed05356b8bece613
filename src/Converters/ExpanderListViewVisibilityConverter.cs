using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using WPFFormDesigner.WPFControlUtils;

namespace WPFFormDesigner.Converters
{
    /// <summary>
    /// Shows an expander only while its list view has an item selected, but always while it
    /// stands in the designer or its list view is not found. The values are the expander itself
    /// and the list view's SelectedItem.
    /// </summary>
    public class ExpanderListViewVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Visible while the expander stands on a FormDesignerSurface, while the list view is not
        /// found, or while an item is selected; Collapsed otherwise.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DependencyObject expander = values[0] as DependencyObject;
            // A list view that is not found gives DependencyProperty.UnsetValue, which is not null.
            object selectedItem = values[1];
            if ((expander != null && expander.FindParent<FormDesignerSurface>() != null) || selectedItem != null)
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
