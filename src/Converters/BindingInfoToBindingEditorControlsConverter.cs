using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Data;
using WPFFormDesigner.WPFPropertyGridProxies;

namespace WPFFormDesigner.Converters
{
    /// <summary>
    /// Converts a value of an element binding into the values of the binding editor control for this element.
    /// </summary>
    public class BindingInfoToBindingEditorControlsConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members


        /// <summary>
        /// Converts from values of an element binding to the values
        /// of the binding editor for this element.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] is expected to be the path text box. Its parent grid is the binding
            // editor, and the named controls filled in below live in that grid.
            System.Windows.Controls.TextBox pathTextBox = values[0] as System.Windows.Controls.TextBox;
            Grid bindingEditor = pathTextBox?.Parent as Grid;
            if (bindingEditor == null)
            {
                return null;
            }
            // Get the possible control proxies for this binding editor:
            // - normal text box proxy
            TextBoxProxy tbProxy = values[1] as TextBoxProxy;
            // - Check box
            CheckBoxProxy cbProxy = values[1] as CheckBoxProxy;
            // - Combobox
            ComboBoxProxy comboProxy = values[1] as ComboBoxProxy;
            // - List view
            ListViewProxy listProxy = values[1] as ListViewProxy;
            // - Date picker
            DatePickerProxy datePickerProxy = values[1] as DatePickerProxy;
            // - Button
            ButtonProxy buttonProxy = values[1] as ButtonProxy;

            // try to get the additional mulitbinding options as well (in case you have one)
            ComboBox bindingModeComboBox = null;
            // A third value may be the mode combo box or a table grid. Both casts are tried, and
            // at most one of them can succeed.
            Grid tablePanel = null;
            if (values.Count() > 2)
            {
                bindingModeComboBox = values[2] as ComboBox;
                tablePanel = values[2] as Grid;
            }

            // values[1] is one object, so usually only one of the proxy casts above is non-null.
            // If several are, the last non-null check wins.
            FrameworkElement proxyComp = null;
            if (tbProxy != null) proxyComp = tbProxy.Component;
            if (cbProxy != null) proxyComp = cbProxy.Component;
            if (comboProxy != null) proxyComp = comboProxy.Component;
            if (listProxy != null) proxyComp = listProxy.Component;
            if (datePickerProxy != null) proxyComp = datePickerProxy.Component;
            if (buttonProxy != null) proxyComp = buttonProxy.Component;

            if (proxyComp == null)
            {
                return null;
            }
            //Now get the associated dependency property from the proxy element.
            DependencyProperty dependencyProperty = ControlBindingExtensions.GetDependencyPropertyFromControl(proxyComp);

            // For listboxes we may use the property name to find the correct dependency property in the actual element type
            // The SelectedItem is handled within the for-loop in multibinding mode
            PropertyItemValue propertyItemValue = bindingEditor.DataContext as PropertyItemValue;
            // For list, date picker and combo proxies, the dependency property is looked up again.
            // The lookup uses the property grid's display name on the component's runtime type,
            // and the result replaces the one taken from the control.
            if ((listProxy != null || datePickerProxy != null || comboProxy != null) && propertyItemValue != null)
            {
                // call more general routine with the FrameWorkElement as type definition
                // this is need by DependencyPropertyDescripter in this dynamic discovery of the DependencyProperty
                dependencyProperty = ControlBindingExtensions.GetDependencyPropertyFromName(propertyItemValue.ParentProperty.DisplayName, proxyComp.GetType());
            }

            // Without a dependency property there is no binding to read, and the editor controls
            // are left untouched.
            if (dependencyProperty == null)
            {
                return null;
            }
            //
            //Now we want the actual binding from the element:
            //
            Binding elementBinding = BindingOperations.GetBinding(proxyComp, dependencyProperty);

            ComboBox bindingModeCombo = bindingEditor.FindName("cmb_Mode") as ComboBox;
            ComboBox updateSourceTriggerCombo = bindingEditor.FindName("cmb_UpdateSourceTrigger") as ComboBox;
            TextBox elementNameTextBox = bindingEditor.FindName("txt_ElementName") as TextBox;

            // Mode and trigger are selected by their enum names, so the combo box items must use
            // those names as their values.
            if (elementBinding != null)
            {
                pathTextBox.Text = elementBinding.Path.Path;
                if (bindingModeCombo != null && updateSourceTriggerCombo != null)
                {
                    bindingModeCombo.SelectedValue = elementBinding.Mode.ToString();
                    updateSourceTriggerCombo.SelectedValue = elementBinding.UpdateSourceTrigger.ToString();
                }
                if (elementBinding.ElementName != null)
                {
                    elementNameTextBox.Text = elementBinding.ElementName;
                }
            }
            else
            {
                // An unbound combo box proxy gets Default mode and trigger, and both choices are
                // locked.
                if (comboProxy != null)
                {
                    bindingModeCombo.SelectedValue = BindingMode.Default.ToString();
                    bindingModeCombo.IsEnabled = false;

                    updateSourceTriggerCombo.SelectedValue = UpdateSourceTrigger.Default.ToString();
                    updateSourceTriggerCombo.IsEnabled = false;
                }
                if (listProxy != null)
                {
                    //in this case there is no binding, so we want to prefill the GenericPathBox just in case the case of the SelectedItem
                    if (dependencyProperty == Selector.SelectedItemProperty)
                    {
                        pathTextBox.Text = "SelectedGenericItem";
                    }
                }
            }
            // This always returns null. The converter works only through its side effects on the
            // editor controls.
            return null;
        }

        /// <summary>
        /// Converting back is not supported and yields null.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
