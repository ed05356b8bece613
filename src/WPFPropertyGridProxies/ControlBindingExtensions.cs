using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WPFFormDesigner.WPFPropertyGridProxies
{
    /// <summary>
    /// Finds the dependency property whose binding the designer edits on a control.
    /// </summary>
    public static class ControlBindingExtensions
    {
        /// <summary>
        /// The bound property for the kind of control: Text of a TextBox or TextBlock, IsChecked of
        /// a CheckBox, SelectedDate of a DatePicker, ItemsSource of a ComboBox or ListView and
        /// Content of a Button; null for any other control.
        /// </summary>
        public static DependencyProperty GetDependencyPropertyFromControl(this FrameworkElement element)
        {
            if (element is TextBox)
            {
                return TextBox.TextProperty;
            }
            if (element is TextBlock)
            {
                return TextBlock.TextProperty;
            }
            if (element is CheckBox)
            {
                return ToggleButton.IsCheckedProperty;
            }
            if (element is DatePicker)
            {
                return DatePicker.SelectedDateProperty;
            }
            if (element is ComboBox || element is ListView)
            {
                return ItemsControl.ItemsSourceProperty;
            }
            if (element is Button)
            {
                return ContentControl.ContentProperty;
            }
            return null;
        }

        /// <summary>
        /// The dependency property of the given name on the type or its bases; null when it has
        /// none.
        /// </summary>
        public static DependencyProperty GetDependencyPropertyFromName(string name, Type type)
        {
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromName(name, type, type);
            return descriptor == null ? null : descriptor.DependencyProperty;
        }
    }
}
