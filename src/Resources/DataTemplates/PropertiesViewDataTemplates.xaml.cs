/*
 * Click handlers for the property grid's data templates, which turn a row's binding editor into a
 * live WPF binding on the designed control. OnSetBindings_Click climbs from the button to its Grid
 * and PropertyGrid, takes the wrapped control from the selected proxy and the target property from
 * the row's PropertyItemValue, and clears that property's binding. It then reads path, mode,
 * trigger and element name from named controls in the same Grid and binds, either through a
 * per-control helper or directly. Btn_SetBinding_OnClick only fills the path box that this later
 * reads. OnDoneEditingListViewColumns_Click brings a list view's Remove column in line with its
 * proxy flag, and both closing handlers then close the property tab.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WPFFormDesigner.WPFControlUtils;
using WPFFormDesigner.WPFPropertyGridProxies;
using WPFFormDesigner.Behaviors;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Controls.WpfPropertyGrid.Design;
using System.Collections.Generic;
using System.Windows.Input;

namespace WPFFormDesigner.Resources.DataTemplates
{
    public partial class PropertiesViewDataTemplates
    {
        /// <summary>
        /// Loads the templates, with their Click handlers connected to this instance.
        /// </summary>
        public PropertiesViewDataTemplates()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each early return before the property is resolved leaves the control untouched. After
        /// that point the old binding is cleared before the named editor controls are checked, so a
        /// later bail-out leaves the property unbound rather than keeping its previous binding.
        /// </summary>
        private void OnSetBindings_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            //Get the button's parent
            Grid btnParent = btn.Parent as Grid;
            // The editor controls are found by name within this Grid, and its DataContext carries
            // the row, so a button placed anywhere else does nothing.
            if (btnParent == null)
                return;

            //Get the parent properyGrid
            PropertyGrid pg = UIHelper.FindLogicalParent<PropertyGrid>(btn);
            if (pg == null)
                return;

            // The selected object is tried against each supported proxy type, and whichever cast
            // succeeds supplies the Component below; if several succeeded, the last check would
            // win.
            TextBoxProxy tbxProxy = pg.SelectedObject as TextBoxProxy;
            CheckBoxProxy chkProxy = pg.SelectedObject as CheckBoxProxy;
            DatePickerProxy dtpProxy = pg.SelectedObject as DatePickerProxy;
            ComboBoxProxy cmbProxy = pg.SelectedObject as ComboBoxProxy;
            ListViewProxy lvProxy = pg.SelectedObject as ListViewProxy;
            ButtonProxy btnProxy = pg.SelectedObject as ButtonProxy;

            //Now find the component
            FrameworkElement element = null;
            if (tbxProxy != null)
                element = tbxProxy.Component;
            if (chkProxy != null)
                element = chkProxy.Component;
            if(dtpProxy != null)
                element = dtpProxy.Component;
            if (cmbProxy != null)
                element = cmbProxy.Component;
            if (lvProxy != null)
                element = lvProxy.Component;
            if (btnProxy != null)
                element = btnProxy.Component;

            // Null here means the selection is none of these six proxies, or its proxy holds no
            // component.
            if (element == null)
                return;

            //Find the selected property
            PropertyItemValue piv = btnParent.DataContext as PropertyItemValue;
            if (piv == null)
                return;

            // The row's display name is passed, together with the control's runtime type, to look
            // up the dependency property to bind.
            string propertyName = piv.ParentProperty.DisplayName;

            Type type = element.GetType();
            var prop = ControlBindingExtensions.GetDependencyPropertyFromName(propertyName, type);

            //We need to clear existing bindings
            BindingOperations.ClearBinding(element, prop);

            //Now find our main controls
            TextBox txt = btnParent.FindName("txt_Path") as TextBox;
            ComboBox cmbMode = btnParent.FindName("cmb_Mode") as ComboBox;
            ComboBox cmbUpdate = btnParent.FindName("cmb_UpdateSourceTrigger") as ComboBox;
            TextBox txtElementName = btnParent.FindName("txt_ElementName") as TextBox;
            // A missing or empty element-name box yields an empty string, which the branches below
            // treat as no ElementName, so the binding takes the control's DataContext as its
            // source.
            var elementName = txtElementName == null ? string.Empty : txtElementName.Text;

            // If any of these three editors is missing, the property keeps its cleared binding, no
            // flag changes and the tab stays open.
            if (txt != null && cmbMode != null && cmbUpdate != null)
            {
                //Path value
                string PathValue = txt.Text;
                //Mode value
                string ModeValue = cmbMode.SelectedValue as string ?? BindingMode.Default.ToString();
                //UpdateSource value
                string UpdateSourceTriggerValue = cmbUpdate.SelectedValue as string ?? UpdateSourceTrigger.Default.ToString();

                // Combo boxes ignore the chosen mode and trigger, because their helpers set their
                // own.
                if (element is ComboBox)
                {
                    // bindItems stays null unless the path contains AddressPart, and null makes
                    // the helper bind both ItemsSource and SelectedValue to the path. For example,
                    // Model.AddressPart edited from the SelectedValue row binds only
                    // SelectedValue.
                    DependencyProperty bindItems = null;

                    if (PathValue.Contains("AddressPart"))
                    {
                        bindItems = prop;
                    }

                    SetComboBoxBindings(btnParent, element as ComboBox, PathValue, bindItems, elementName);
                }
                else if (element is CheckBox && PathValue.EndsWith("Indicator"))
                {
                    // Only check boxes whose path ends in Indicator go through the converter. For
                    // example, Model.ActiveIndicator does, while Model.Active takes the general
                    // branch below.
                    SetIndicatorCheckBoxBindings(btnParent, element as CheckBox, PathValue, prop, ModeValue, UpdateSourceTriggerValue, elementName);
                }
                else if (element is DatePicker)
                {
                    // Every date picker binding goes through the DatePickerConverter helper,
                    // whatever its path.
                    SetDatePickerBindings(btnParent, element as DatePicker, PathValue, prop, ModeValue, UpdateSourceTriggerValue, elementName);
                }
                else
                {
                    // A blank path applies no binding, so clicking with it clears the property's
                    // binding and the flag.
                    if (PathValue.Trim().Length > 0)
                    {
                        Binding bind = new Binding(PathValue);
                        if (elementName.Length > 0)
                            bind.ElementName = elementName;
                        // A combo box with no selection gives Default; Enum.Parse throws on text
                        // that is not a member name of the enum.
                        bind.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), ModeValue);
                        bind.UpdateSourceTrigger = (UpdateSourceTrigger)Enum.Parse(typeof(UpdateSourceTrigger), UpdateSourceTriggerValue);
                        element.SetBinding(prop, bind);
                    }
                    //Flag the control that it has binding
                    ControlHasBindingBehavior.SetHasBinding(element, PathValue.Trim().Length > 0);
                }

                //Close the tabbed layout
                var layout = UIHelper.FindLogicalParent<TabbedLayout>(btn);
                // This runs after every branch, so the tab closes even when a helper found no
                // converter and bound nothing.
                PropertyGridCommands.ClosePropertyTab.Execute(sender, layout);
            }
        }

        /// <summary>
        /// Binds through the grid's IndicatorConverter. If that resource is absent or is not an
        /// IValueConverter, nothing is bound or flagged, and the caller has already cleared the old
        /// binding.
        /// </summary>
        private void SetIndicatorCheckBoxBindings(Grid grid, CheckBox chk, string Path, DependencyProperty property, string Mode, string UpdateSourceTrigger, string str_ElementName)
        {
            IValueConverter converter = grid.Resources["IndicatorConverter"] as IValueConverter;
            if (converter != null)
            {
                Binding bind = new Binding(Path);
                if (str_ElementName.Length > 0)
                    bind.ElementName = str_ElementName;
                bind.Converter = converter;
                bind.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), Mode);
                bind.UpdateSourceTrigger = (UpdateSourceTrigger)Enum.Parse(typeof(UpdateSourceTrigger), UpdateSourceTrigger);
                chk.SetBinding(property, bind);
                //Flag the control that it has binding
                ControlHasBindingBehavior.SetHasBinding(chk, true);
            }
        }

        /// <summary>
        /// Same steps as the indicator helper, but using the grid's DatePickerConverter resource.
        /// </summary>
        private void SetDatePickerBindings(Grid grid, DatePicker dtp, string Path, DependencyProperty property, string Mode, string UpdateSourceTrigger, string str_ElementName)
        {
            IValueConverter converter = grid.Resources["DatePickerConverter"] as IValueConverter;
            if (converter != null)
            {
                Binding bind = new Binding(Path);
                if (str_ElementName.Length > 0)
                    bind.ElementName = str_ElementName;
                bind.Converter = converter;
                bind.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), Mode);
                bind.UpdateSourceTrigger = (UpdateSourceTrigger)Enum.Parse(typeof(UpdateSourceTrigger), UpdateSourceTrigger);
                dtp.SetBinding(property, bind);
                //Flag the control that it has binding
                ControlHasBindingBehavior.SetHasBinding(dtp, true);
            }
        }

        /// <summary>
        /// The display and selected value paths are set, and the control is flagged, even when no
        /// binding was made. That happens, for example, when the property is neither ItemsSource
        /// nor SelectedValue, or when the converter is missing.
        /// </summary>
        private void SetComboBoxBindings(Grid grid, ComboBox cmb, string Path, DependencyProperty prop, string str_ElementName)
        {
            if (cmb == null)
                return;

            if (prop == null || prop.Name == "ItemsSource")
            {
                SetComboBoxItemsSourceBinding(grid, Path, cmb, str_ElementName);
            }

            if (prop == null || prop.Name == "SelectedValue")
            {
                SetComboBoxSelectedValueBinding(Path, cmb, str_ElementName);
            }

            //Flag the control that it has binding
            ControlHasBindingBehavior.SetHasBinding(cmb, true);

            //Set the display member path and selected value path
            if (prop == null)
            {
                // When both properties were bound together, items show their Value and the
                // selection maps to their Key; a single-property binding swaps the two.
                cmb.DisplayMemberPath = "Value";
                cmb.SelectedValuePath = "Key";
            }
            else
            {
                cmb.DisplayMemberPath = "Key";
                cmb.SelectedValuePath = "Value";
            }
        }

        /// <summary>
        /// A binding that names a source element is forced to TwoWay with PropertyChanged;
        /// otherwise mode and trigger stay at their defaults. Without the
        /// MyComboBoxBindingConverter resource, nothing is bound.
        /// </summary>
        private void SetComboBoxItemsSourceBinding(Grid grid, string Path, ComboBox cmb, string str_ElementName)
        {
            //Use a default converter to take a Dictionary<object,object> into a KeyValuePair<object,object>
            IValueConverter converter = grid.Resources["MyComboBoxBindingConverter"] as IValueConverter;
            if (converter != null)
            {
                //Convert from the IDictionary<,> to a KeyValuePair
                Binding bind = new Binding(Path);

                if (str_ElementName.Length > 0)
                {
                    bind.ElementName = str_ElementName;
                    bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    bind.Mode = BindingMode.TwoWay;
                }
                else
                {
                    bind.UpdateSourceTrigger = UpdateSourceTrigger.Default;
                    bind.Mode = BindingMode.Default;
                }

                bind.Converter = converter;

                //Set the binding
                cmb.SetBinding(ComboBox.ItemsSourceProperty, bind);
            }
        }

        /// <summary>
        /// Shares the ItemsSource path, so the selection is bound to the same source value, with
        /// mode and trigger left at the binding defaults.
        /// </summary>
        private void SetComboBoxSelectedValueBinding(string Path, ComboBox cmb, string str_ElementName)
        {
            //The selected value is the same path as the ItemsSource
            Binding bindSelValue = new Binding(Path);
            if (str_ElementName.Length > 0)
                bindSelValue.ElementName = str_ElementName;

            cmb.SetBinding(ComboBox.SelectedValueProperty, bindSelValue);
        }

        /// <summary>
        /// Does nothing, not even close the tab, unless the sender sits inside a TabbedLayout. The
        /// Remove column is synced only when the grid's selection is a ListViewProxy.
        /// </summary>
        private void OnDoneEditingListViewColumns_Click(object sender, RoutedEventArgs e)
        {
            //Find the parent
            var parent = UIHelper.FindLogicalParent<TabbedLayout>(sender as FrameworkElement);
            if (parent != null)
            {
                PropertyGrid pg = UIHelper.FindParent<PropertyGrid>(sender as FrameworkElement, false);
                if (pg != null)
                {
                    ListViewProxy proxy = pg.SelectedObject as ListViewProxy;
                    if (proxy != null)
                    {
                        HandleRemoveButton(pg, proxy);
                    }
                }

                PropertyGridCommands.ClosePropertyTab.Execute(sender, parent);
            }
        }

        /// <summary>
        /// Compares ShowRemoveButton with the columns whose header is the string Remove. With none
        /// present and the flag set, the proxy's command appends one, receiving the grid as its
        /// parameter. With some present and the flag cleared, only the first match is removed per
        /// call. Any other combination leaves the columns as they are.
        /// </summary>
        private void HandleRemoveButton(PropertyGrid pg, ListViewProxy lvp)
        {
            //Find the remove column
            List<GridViewColumn> removeList = (from x in lvp.Columns
                                              where (string) x.Header == "Remove" 
                                              select x).ToList();

            //If the count is 0 and we want a Remove column we need to append it
            if (removeList.Count() == 0)
            {
                if (lvp.ShowRemoveButton)
                {
                    lvp.AddRemoveColumnCommand.Execute(pg);
                }
            }
            else
            {
                if (!lvp.ShowRemoveButton)
                {
                    //There is a remove button, but shouldn't be one, so remove it
                    GridViewColumn removeColumn = removeList.First();
                    if (removeColumn != null)
                        lvp.Columns.Remove(removeColumn);
                }
            }
        }

        /// <summary>
        /// Only fills the path text box from the chosen entry; OnSetBindings_Click makes the
        /// binding later from the same txt_Path box. For example, choosing FirstName writes
        /// Model.FirstName.
        /// </summary>
        private void Btn_SetBinding_OnClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null)
                return;

            Grid grid = btn.Parent as Grid;
            if (grid == null)
                return;

            ComboBox cmbBindings = grid.FindName("cmb_Bindings") as ComboBox;
            TextBox txtBindings = grid.FindName("txt_Path") as TextBox;
            if (cmbBindings != null && txtBindings != null && cmbBindings.SelectedValue != null)
            {
                txtBindings.Text = "Model." + cmbBindings.SelectedValue;
                // Clearing the selection empties the combo box, so the same entry can be chosen
                // again to rewrite the path.
                cmbBindings.SelectedIndex = -1;
            }
        }
    }
}
