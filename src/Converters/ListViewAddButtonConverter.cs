/*
 * Maps a Button to a binding path: from the StackPanel that FindParent returns for the button, it
 * takes the first ListView that FindFirstChild finds and returns the Path string of that
 * ListView's ItemsSource binding. If any step finds nothing, the result is null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Controls;
using WPFFormDesigner.WPFControlUtils;
using System.Windows;

namespace WPFFormDesigner.Converters
{
    public class ListViewAddButtonConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var btn_add = value as Button;
            if (btn_add!=null)
            {
                var sp = btn_add.FindParent<StackPanel>();
                if (sp!=null)
                {
                    var lv = sp.FindFirstChild<ListView>();
                    if (lv!=null)
                    {
                        // Only a Binding set on ItemsSource counts, so a ListView whose items were
                        // assigned directly yields null. ConvertBack always returns null, so this
                        // works one way only.
                        var b = BindingOperations.GetBinding(lv, ItemsControl.ItemsSourceProperty);
                        if (b!=null)
                        {
                            return b.Path.Path;
                        }
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
