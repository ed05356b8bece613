/*
 * Turns a selected WPF control into the property-grid proxy object that wraps it, so a binding
 * shows a reduced, editable set of that control's properties rather than the control itself.
 * Convert tests the value against each supported control type in turn and builds a new proxy each
 * time one matches, handing the control to the proxy's constructor. Values that match no type pass
 * through unchanged. The list control is handled by finding the ListView inside it.
 */
using System;
using System.Windows.Data;

namespace WPFFormDesigner.Converters
{
    public class WPFPropertyGridProxyConverter : IValueConverter
    {
        /// <summary>
        /// The branches run top to bottom and the first matching type wins, so a value that is also
        /// an instance of an earlier type never reaches a later branch; a new type deriving from a
        /// listed one has to be placed above it. Each "as" cast runs only after its "is" test has
        /// succeeded, so the cast is never null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is System.Windows.Controls.TextBox)
            {
                return new WPFFormDesigner.WPFPropertyGridProxies.TextBoxProxy(value as System.Windows.Controls.TextBox);
            }
            else if (value is System.Windows.Controls.Label)
            {
                return new WPFFormDesigner.WPFPropertyGridProxies.LabelProxy(value as System.Windows.Controls.Label);
            }
            else if (value is System.Windows.Controls.CheckBox)
            {
                return new WPFFormDesigner.WPFPropertyGridProxies.CheckBoxProxy(value as System.Windows.Controls.CheckBox);
            }
            else if (value is System.Windows.Controls.DatePicker)
            {
                return new WPFFormDesigner.WPFPropertyGridProxies.DatePickerProxy(value as System.Windows.Controls.DatePicker);
            }
            else if (value is System.Windows.Controls.ComboBox)
            {
                return new WPFFormDesigner.WPFPropertyGridProxies.ComboBoxProxy(value as System.Windows.Controls.ComboBox);
            }
            else if (value is System.Windows.Controls.Expander)
            {
                return new WPFFormDesigner.WPFPropertyGridProxies.ExpanderProxy(value as System.Windows.Controls.Expander);
            }
            else if (value is System.Windows.Controls.RadioButton)
            {
                return new WPFFormDesigner.WPFPropertyGridProxies.RadioButtonProxy(value as System.Windows.Controls.RadioButton);
            }
            else if (value is System.Windows.Controls.ListView)
            {
                return new WPFFormDesigner.WPFPropertyGridProxies.ListViewProxy(value as System.Windows.Controls.ListView);
            }
            else if (value is System.Windows.Controls.GroupBox)
            {
                return new WPFFormDesigner.WPFPropertyGridProxies.GroupBoxProxy(value as System.Windows.Controls.GroupBox);
            }
            else if (value is System.Windows.Controls.Button)
            {
                return new WPFFormDesigner.WPFPropertyGridProxies.ButtonProxy(value as System.Windows.Controls.Button);
            }
            else if (value is WPFFormDesigner.WPFControlUtils.ObservableCollectionListView)
            {
                // The list control is edited through the ListView it holds.
                return new WPFFormDesigner.WPFPropertyGridProxies.ListViewProxy(WPFFormDesigner.WPFControlUtils.UIHelper.FindFirstChild<System.Windows.Controls.ListView>(value as WPFFormDesigner.WPFControlUtils.ObservableCollectionListView));
            }
            // Null fails every "is" test and comes back as null; any other unmatched value is
            // returned as it came in.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
