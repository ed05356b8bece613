/*
 * Wraps a WPF ListView so a property grid can edit it, and lets a designer edit the columns of its
 * GridView. Font, brush, selection, name and items-source properties read and write the control's
 * dependency properties directly. Value-changed listeners, attached in the constructor and
 * detached by the Component setter or Dispose, turn changes made on the control into
 * PropertyChanged notifications. Commands append a text-box column or a remove-button column.
 * Settings for the selected column (control type, binding path, mode, trigger) are read lazily
 * from its cell template until edited, and the set-template command rebuilds the template from
 * them.
 */
namespace WPFFormDesigner.WPFPropertyGridProxies
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;
    using SimpleMvvmToolkit;
    using System.Windows.Input;
    using WPFFormDesigner.WPFControlUtils;
    using System.Xml.Serialization;

    /// <summary>
    /// Property-grid proxy for one ListView; it owns the value-changed subscriptions on that
    /// control and must be disposed, or have Component reassigned, to detach them.
    /// </summary>
    public class ListViewProxy : WPFControlBindingModelBase, IDisposable
    {
        /// <summary>
        /// Cached reference to the GridView's own column collection, taken on first read of
        /// Columns, so adding to it adds to the live view.
        /// </summary>
        ObservableCollection<GridViewColumn> _Columns;
        /// <summary>
        /// Lazily built map of display name to control type, offered as choices for a column's cell
        /// template.
        /// </summary>
        ObservableDictionary<string, Type> _ControlTypes;
        /// <summary>
        /// The wrapped control; every forwarding property reads and writes through it, so it must
        /// stay non-null.
        /// </summary>
        System.Windows.Controls.ListView component;
        /// <summary>
        /// Descriptors kept so the exact handler registered in CaptureComponent can be removed
        /// again in ReleaseComponent.
        /// </summary>
        DependencyPropertyDescriptor dpdBackground;
        DependencyPropertyDescriptor dpdFontFamily;
        DependencyPropertyDescriptor dpdFontSize;
        DependencyPropertyDescriptor dpdFontStyle;
        DependencyPropertyDescriptor dpdFontWeight;
        DependencyPropertyDescriptor dpdForeground;
        DependencyPropertyDescriptor dpdItemsSource;
        DependencyPropertyDescriptor dpdSelectedItem;
       
        DependencyPropertyDescriptor dpdName;
        /// <summary>
        /// Snapshot of Columns keyed by position, rebuilt on every read of ColumnList.
        /// </summary>
        ObservableDictionary<int, GridViewColumn> _ColumnList;
        bool _IsColumnSettingsExpanded;
        /// <summary>
        /// Current column selection as a position/column pair; the default pair has a null column,
        /// meaning nothing is selected.
        /// </summary>
        KeyValuePair<int, GridViewColumn> _SelectedColumnKvp;
        bool _ShowRemoveButton;
        /// <summary>
        /// This and the following cached strings and type stay null until a getter derives them
        /// from the selected column's template or a setter assigns them; selecting a column resets
        /// them to null.
        /// </summary>
        string _SelectedColumnTemplateBindingMode;
        string _SelectedColumnTemplateBindingUpdateSourceTrigger;
        /// <summary>
        /// When true, the combo-box builder binds a key/value list instead of using the generic
        /// binding.
        /// </summary>
        bool _IsRefDataCombo;
        string _SelectedColumnBindingPath;
        double _SelectedColumnWidth;
        Type _SelectedColumnTemplateControlType;
        /// <summary>
        /// Guards Dispose(bool) so the handlers are released at most once.
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// Throws ArgumentNullException for a null control; otherwise subscribes to its property
        /// changes and creates the commands.
        /// </summary>
        public ListViewProxy(System.Windows.Controls.ListView component)
        {
            if (component == null)
                throw new ArgumentNullException("component");

            this.component = component;
            // Going through the Component getter here returns the field just assigned, so the
            // listeners attach to the supplied control.
            CaptureComponent(this.Component);

            InitCommands();

        }

        /// <summary>
        /// Commands are hidden from the grid, from designer serialization and from XML
        /// serialization, so only bound UI buttons reach them.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Input.ICommand AddColumnCommand { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        public System.Windows.Input.ICommand AddRemoveColumnCommand { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        [Browsable(false)]
        public System.Windows.Input.ICommand AddSelectColumnCommand { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        [Browsable(false)]
        public System.Windows.Input.ICommand MergeCellsCommand { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Input.ICommand SetColumnTemplateCommand { get; set; }

        /// <summary>
        /// Always returns true, so the command is always enabled whatever the parameter.
        /// </summary>
        private bool CanAddColumn(object obj)
        {
            return true;
        }

        private bool CanAddRemoveColumn(object obj)
        {
            return true;
        }

        private bool CanMergeCells(object obj)
        {
            return true;
        }

        /// <summary>
        /// Creates each command as a RelayCommand over an object parameter; calling it again
        /// replaces the command instances, so anything bound to the old ones must re-read the
        /// properties.
        /// </summary>
        public void InitCommands()
        {
            AddColumnCommand = new SimpleMvvmToolkit.RelayCommand<object>(OnAddColumn, CanAddColumn);
            AddRemoveColumnCommand = new SimpleMvvmToolkit.RelayCommand<object>(OnAddRemoveColumn, CanAddRemoveColumn);
            MergeCellsCommand = new SimpleMvvmToolkit.RelayCommand<object>(MergeCells, CanMergeCells);
            // Applies the edited template settings to the selected column; see
            // OnSetColumnTemplateCommand.
            SetColumnTemplateCommand = new SimpleMvvmToolkit.RelayCommand<object>(
                this.OnSetColumnTemplateCommand,
                CanSetColumnTemplateCommand);
        }

        /// <summary>
        /// Always returns true; the handler itself checks that a control type and a templated
        /// column are selected.
        /// </summary>
        private bool CanSetColumnTemplateCommand(object obj)
        {
            return true;
        }
        /// <summary>
        /// Rebuilds the selected column's cell template only when a control type is chosen, a
        /// column is selected and that column already has a template; otherwise it does nothing.
        /// </summary>
        private void OnSetColumnTemplateCommand(object obj)
        {
            if (SelectedColumnTemplateControlType != null)
            {
                if (SelectedColumn != null)
                {
                    if (SelectedColumn.CellTemplate != null)
                    {
                        // Chooses the builder by the type's simple name, so for example
                        // typeof(CheckBox) gives "CheckBox"; a type whose name matches no case
                        // leaves the template unchanged.
                        switch (SelectedColumnTemplateControlType.Name)
                        {
                            case "ComboBox":
                                this.BuildComboBoxTemplate();
                                break;
                            case "TextBox":
                                this.BuildTextBoxTemplate();
                                break;
                            case "TextBlock":
                                this.BuildTextBlockTemplate();
                                break;
                            case "CheckBox":
                                this.BuildCheckBoxTemplate();
                                break;
                            case "DatePicker":
                                this.BuildDatePickerTemplate();
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a single DatePicker cell whose SelectedDate uses the generic binding for the
        /// selected path, mode and trigger.
        /// </summary>
        private void BuildDatePickerTemplate()
        {
            FrameworkElementFactory fef = new FrameworkElementFactory(this.SelectedColumnTemplateControlType);

            // Requires SelectedColumnTemplateBindingMode and the update-trigger string to hold
            // enum member names, as GetGenericBinding parses them.
            Binding bind = this.GetGenericBinding();


            fef.SetBinding(DatePicker.SelectedDateProperty, bind);



            this.SetDataTemplate(fef);
        }
        /// <summary>
        /// Builds a CheckBox cell bound through IsChecked, adding a converter when the bound path
        /// names an indicator field.
        /// </summary>
        private void BuildCheckBoxTemplate()
        {
            FrameworkElementFactory fef = new FrameworkElementFactory(this.SelectedColumnTemplateControlType);


            Binding bind = this.GetGenericBinding();
            // A path such as "ActiveIndicator" takes the converter branch; "Active" or an empty
            // path uses the binding unchanged.
            if (!string.IsNullOrEmpty(this.SelectedColumnBindingPath)
                && this.SelectedColumnBindingPath.EndsWith("Indicator")
                )
            {
                IValueConverter converter;
                // Looks the converter up in application resources by key; if the key is absent or
                // the resource is not an IValueConverter, the binding keeps no converter.
                converter = Application.Current.Resources["IndicatorConverter"] as IValueConverter;

                if (converter != null)
                {
                    bind.Converter = converter;
                }
            }

            // IsChecked is declared on ToggleButton, the CheckBox base class, so this is the
            // CheckBox's checked state.
            fef.SetBinding(ToggleButton.IsCheckedProperty, bind);



            this.SetDataTemplate(fef);
        }
        /// <summary>
        /// Builds a fixed 100 by 20 TextBox cell whose Text uses the generic binding.
        /// </summary>
        private void BuildTextBoxTemplate()
        {
            FrameworkElementFactory fef = new FrameworkElementFactory(this.SelectedColumnTemplateControlType);

            // Values are doubles because Width and Height are double properties; an int here would
            // be rejected as the wrong type.
            fef.SetValue(TextBox.WidthProperty, 100.0);
            fef.SetValue(TextBox.HeightProperty, 20.0);

            Binding bind = this.GetGenericBinding();


            fef.SetBinding(TextBox.TextProperty, bind);



            this.SetDataTemplate(fef);
        }
        /// <summary>
        /// Builds a fixed 100 by 20 TextBlock cell bound through its Text property.
        /// </summary>
        private void BuildTextBlockTemplate()
        {
            FrameworkElementFactory fef = new FrameworkElementFactory(this.SelectedColumnTemplateControlType);

            // TextBox.WidthProperty and HeightProperty are the FrameworkElement properties, so
            // they apply to the TextBlock as well.
            fef.SetValue(TextBox.WidthProperty, 100.0);
            fef.SetValue(TextBox.HeightProperty, 20.0);

            Binding bind = this.GetGenericBinding();


            fef.SetBinding(TextBlock.TextProperty, bind);



            this.SetDataTemplate(fef);
        }
        /// <summary>
        /// Builds a binding from the three selected-column settings, the path unchecked and the
        /// mode and trigger parsed by name.
        /// </summary>
        private Binding GetGenericBinding()
        {
            // Enum.Parse throws when either string is null or not a member name; after OnAddColumn
            // they are "TwoWay" and "PropertyChanged", giving BindingMode.TwoWay and
            // UpdateSourceTrigger.PropertyChanged.
            Binding bind = new Binding(this.SelectedColumnBindingPath)
            {
                Mode = (BindingMode)Enum.Parse(typeof(BindingMode), this.SelectedColumnTemplateBindingMode),
                UpdateSourceTrigger = (UpdateSourceTrigger)Enum.Parse(typeof(UpdateSourceTrigger), this.SelectedColumnTemplateBindingUpdateSourceTrigger)
            };
            return bind;
        }
        /// <summary>
        /// Builds a ComboBox cell; the reference-data form binds a list and a selected value to the
        /// same path, the other form binds only the item list.
        /// </summary>
        private void BuildComboBoxTemplate()
        {
            FrameworkElementFactory fef = new FrameworkElementFactory(this.SelectedColumnTemplateControlType);
            Binding bind;
            // Reads the backing field, which IsRefDataCombo sets.
            if (this._IsRefDataCombo)
            {
                bind = new Binding(this.SelectedColumnBindingPath);
                IValueConverter converter;
                // The converter, when the resource exists, turns the path's value into the items
                // shown; a missing resource leaves the raw value as ItemsSource.
                converter = Application.Current.Resources["ComboBoxBindingConverter"] as IValueConverter;

                if (converter != null)
                {
                    bind.Converter = converter;
                }
                bind.Mode = BindingMode.Default;

                bind.UpdateSourceTrigger = UpdateSourceTrigger.Default;

                // ItemsSource takes the converted list, while the next binding on the same path
                // drives the selection.
                fef.SetBinding(ComboBox.ItemsSourceProperty, bind);


                // Has no converter and default mode and trigger, so the selected key is written
                // back to the path's value on the row.
                Binding selBind = new Binding(this.SelectedColumnBindingPath);


                fef.SetBinding(ComboBox.SelectedValueProperty, selBind);
                // Items are shown by their Value member and selected by their Key member, as with
                // KeyValuePair entries.
                fef.SetValue(ComboBox.DisplayMemberPathProperty, "Value");
                fef.SetValue(ComboBox.SelectedValuePathProperty, "Key");

                this.SetDataTemplate(fef);
            }
            else
            {
                // Outside the reference-data case the mode and trigger come from the
                // selected-column settings and must parse.
                bind = this.GetGenericBinding();


                fef.SetBinding(ComboBox.ItemsSourceProperty, bind);


                this.SetDataTemplate(fef);
            }
        }

        /// <summary>
        /// Wraps the factory in a DataTemplate and installs it on the selected column, so
        /// SelectedColumn must be non-null when called.
        /// </summary>
        private void SetDataTemplate(FrameworkElementFactory fef)
        {
            DataTemplate myDataTemplate = new DataTemplate();
            myDataTemplate.VisualTree = fef;

            // Sealing makes the template read-only before it is shared by all cells of the column.
            myDataTemplate.Seal();

            // Replacing CellTemplate makes the GridView regenerate the cells of this column.
            SelectedColumn.CellTemplate = myDataTemplate;
        }

        private void MergeCells(object obj)
        {
        }
        /// <summary>
        /// Appends a TextBox column bound two-way to "Model.Source", selects it and opens the
        /// column-settings section.
        /// </summary>
        private void OnAddColumn(object obj)
        {

            // The parameter is an element inside the property grid; the grid is found by walking
            // up from it, and a parameter that is not a FrameworkElement or has no such ancestor
            // makes the command do nothing.
            if (UIHelper.FindParent<System.Windows.Controls.WpfPropertyGrid.PropertyGrid>(obj as FrameworkElement) is System.Windows.Controls.WpfPropertyGrid.PropertyGrid pg)
            {
                // The column is added to the proxy the grid is showing, while the selection and
                // settings below are set on this instance.
                if (pg.SelectedObject is ListViewProxy lvp)
                {
                    if (lvp.Component.View is GridView gv)
                    {
                        // Every new column gets the same header text, so several added columns can
                        // share a header until renamed.
                        GridViewColumn gvc = new GridViewColumn();
                        gvc.Header = "New Column";

                        FrameworkElementFactory fef = new FrameworkElementFactory(typeof(TextBox));
                        fef.SetValue(TextBox.WidthProperty, 100.0);

                        // Each row's TextBox edits its item's Model.Source member and writes back
                        // on every keystroke.
                        Binding bind = new Binding("Model.Source");


                        bind.Mode = BindingMode.TwoWay;
                        bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                        fef.SetBinding(TextBox.TextProperty, bind);

                        DataTemplate myDataTemplate = new DataTemplate();
                        myDataTemplate.VisualTree = fef;

                        myDataTemplate.Seal();
                        gvc.CellTemplate = myDataTemplate;


                        // AddColumn appends, so the new column is last in Columns and in the
                        // rebuilt ColumnList.
                        lvp.AddColumn(gvc);

                        // Selecting first clears all cached settings; the three assignments that
                        // follow then describe the new template without reading it back.
                        this.SelectedColumnKVP = this.ColumnList.Last();


                        // The binding path is left null here and is read lazily from the template
                        // as "Model.Source" when the notification below makes the UI ask for it.
                        this.SelectedColumnTemplateControlType = typeof(TextBox);
                        this.SelectedColumnTemplateBindingMode = bind.Mode.ToString();
                        this.SelectedColumnTemplateBindingUpdateSourceTrigger = bind.UpdateSourceTrigger.ToString();

                        NotifyPropertyChanged(x => SelectedColumnHeader);

                        NotifyPropertyChanged(x => SelectedColumnBindingPath);
                        // Raises its own notification so the settings panel opens on the new
                        // column.
                        this.IsColumnSettingsExpanded = true;
                    }

                }
            }

        }

        /// <summary>
        /// Appends a "Remove" button column; unlike OnAddColumn, the parameter must itself be the
        /// property grid.
        /// </summary>
        private void OnAddRemoveColumn(object obj)
        {
            // Any other parameter, a proxy of another type or a view that is not a GridView makes
            // the command do nothing.
            if (obj is System.Windows.Controls.WpfPropertyGrid.PropertyGrid pg)
            {
                if (pg.SelectedObject is ListViewProxy lvp)
                {
                    if (lvp.Component.View is GridView gv)
                    {
                        GridViewColumn gvc = new GridViewColumn();
                        gvc.Header = "Remove";

                        FrameworkElementFactory fef = new FrameworkElementFactory(typeof(Button));

                        fef.SetValue(Button.ContentProperty, "Remove");

                        // The command is resolved on the DataContext of the nearest UserControl
                        // around the list, not on the row item.
                        Binding bind = new Binding("DataContext.RemoveObservableCollectionItemCommand");

                        bind.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                        {
                            AncestorType = typeof(UserControl)
                        };

                        fef.SetBinding(Button.CommandProperty, bind);


                        // The parameter is the whole ItemsSource of the enclosing ListView, not
                        // the row item.
                        Binding bindOCItem = new Binding("ItemsSource")
                        {
                            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                            {
                                AncestorType = typeof(ListView)
                            }
                        };

                        fef.SetBinding(Button.CommandParameterProperty, bindOCItem);

                        DataTemplate myDataTemplate = new DataTemplate();
                        myDataTemplate.VisualTree = fef;

                        myDataTemplate.Seal();
                        gvc.CellTemplate = myDataTemplate;


                        // Added without changing the current selection or the column settings.
                        lvp.AddColumn(gvc);
                    }

                }
            }
        }
        /// <summary>
        /// Swapping the control moves the listeners: handlers are removed from the old control
        /// before the field changes, then attached to the new one.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        public System.Windows.Controls.ListView Component
        {
            get
            { return component; }
            // The order matters, because ReleaseComponent must see the descriptors and the old
            // control together; assigning first would leave handlers on the old control.
            set
            { ReleaseComponent(component); component = value; CaptureComponent(component); }
        }



        /// <summary>
        /// These properties forward straight to the ListView's dependency properties; edits made on
        /// the control reach bindings through the On...Changed handlers.
        /// </summary>
        public System.Windows.Media.FontFamily FontFamily
        {
            get { return component.GetValue(System.Windows.Controls.Control.FontFamilyProperty) as System.Windows.Media.FontFamily; }
            set { component.SetValue(System.Windows.Controls.Control.FontFamilyProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)component.GetValue(System.Windows.Controls.Control.FontStyleProperty); }
            set { component.SetValue(System.Windows.Controls.Control.FontStyleProperty, value); }
        }

        public double FontSize
        {
            get { return (double)component.GetValue(System.Windows.Controls.Control.FontSizeProperty); }
            set { component.SetValue(System.Windows.Controls.Control.FontSizeProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)component.GetValue(System.Windows.Controls.Control.FontWeightProperty); }
            set { component.SetValue(System.Windows.Controls.Control.FontWeightProperty, value); }
        }

        /// <summary>
        /// Only a SolidColorBrush is exposed: for any other brush type, such as a gradient, the
        /// getter returns null.
        /// </summary>
        public System.Windows.Media.SolidColorBrush Background
        {
            get { return component.GetValue(System.Windows.Controls.Control.BackgroundProperty) as System.Windows.Media.SolidColorBrush; }
            set { component.SetValue(System.Windows.Controls.Control.BackgroundProperty, value); }
        }

        public System.Windows.Media.SolidColorBrush Foreground
        {
            get { return component.GetValue(System.Windows.Controls.Control.ForegroundProperty) as System.Windows.Media.SolidColorBrush; }
            set { component.SetValue(System.Windows.Controls.Control.ForegroundProperty, value); }
        }

        public object SelectedItem
        {
            get { return component.GetValue(System.Windows.Controls.Primitives.Selector.SelectedItemProperty); }
            set { component.SetValue(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, value); }
        }

        public string Name
        {
            get { return component.GetValue(System.Windows.FrameworkElement.NameProperty) as string; }
            set { component.SetValue(System.Windows.FrameworkElement.NameProperty, value); }
        }



        /// <summary>
        /// Content visibility tells the designer serializer to write the collection's items rather
        /// than the reference.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public System.Collections.IEnumerable ItemsSource
        {
            get { return component.GetValue(System.Windows.Controls.ItemsControl.ItemsSourceProperty) as System.Collections.IEnumerable; }
            set { component.SetValue(System.Windows.Controls.ItemsControl.ItemsSourceProperty, value); }
        }


        /// <summary>
        /// Returns the GridView's own column collection, cached on first read while the view is a
        /// GridView; with any other view and nothing assigned it returns null.
        /// </summary>
        public ObservableCollection<GridViewColumn> Columns
        {

            get
            {
                if (this.component.View is GridView gridview)
                {
                    // Once cached, a later change of View still returns the first GridView's
                    // collection, as does any collection assigned through the setter.
                    if (this._Columns == null)
                    {
                        this._Columns = gridview.Columns;
                    }
                    
                }
                return _Columns;
            }
            set
            {
                this._Columns = value;
                NotifyPropertyChanged(m => this.Columns);
            }
        }

        /// <summary>
        /// Selecting a column resets every derived setting so the getters re-read them from the new
        /// column's template.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public KeyValuePair<int, GridViewColumn> SelectedColumnKVP
        {
            get { return _SelectedColumnKvp; }
            set
            {
                _SelectedColumnKvp = value;

                // Cleared before the notifications, so the UI's re-query reaches the lazy getters
                // instead of the previous column's values.
                this._SelectedColumnBindingPath = null;
                this._SelectedColumnTemplateControlType = null;
                this._SelectedColumnTemplateBindingMode = null;
                this._SelectedColumnTemplateBindingUpdateSourceTrigger = null;
                NotifyPropertyChanged(m => this.SelectedColumnKVP);
                NotifyPropertyChanged(x => SelectedColumnHeader);
                NotifyPropertyChanged(x => SelectedColumnBindingPath);
                NotifyPropertyChanged(x => SelectedColumnTemplateControlType);
                NotifyPropertyChanged(x => SelectedColumnTemplateBindingMode);
                NotifyPropertyChanged(x => SelectedColumnTemplateBindingUpdateSourceTrigger);
            }
        }

        /// <summary>
        /// Null when the default pair is selected, which every getter below treats as no selection.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlIgnore]
        public GridViewColumn SelectedColumn
        {
            get { return this.SelectedColumnKVP.Value; }
        }

        /// <summary>
        /// Reads the mode from the selected column's template the first time after each selection,
        /// then returns the cached or assigned value.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedColumnTemplateBindingMode
        {
            get
            {
                if (this._SelectedColumnTemplateBindingMode == null)
                {
                    if (SelectedColumn != null)
                    {
                        if (SelectedColumn.CellTemplate != null)
                        {
                            DataTemplate dt = SelectedColumn.CellTemplate;

                            // LoadContent creates a new instance of the template's root element,
                            // so the binding can be inspected without touching the displayed
                            // cells.
                            if (dt.LoadContent() is FrameworkElement fe)
                            {
                                // The inspected property comes from a helper for the root
                                // element's type; when it carries no binding, the cache stays null
                                // and the template is read again on the next get.
                                var bind = BindingOperations.GetBinding(fe, ControlBindingExtensions.GetDependencyPropertyFromControl(fe));

                                if (bind != null)
                                {
                                    this._SelectedColumnTemplateBindingMode = bind.Mode.ToString();
                                }
                            }
                        }
                    }
                }

                return this._SelectedColumnTemplateBindingMode;
            }
            set
            {
                this._SelectedColumnTemplateBindingMode = value;
                NotifyPropertyChanged(x => SelectedColumnTemplateBindingMode);
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedColumnTemplateBindingUpdateSourceTrigger
        {
            // Derived and cached the same way as the binding mode, from the template root's
            // binding.
            get
            {
                if (this._SelectedColumnTemplateBindingUpdateSourceTrigger == null)
                {
                    if (SelectedColumn != null)
                    {
                        if (SelectedColumn.CellTemplate != null)
                        {
                            DataTemplate dt = SelectedColumn.CellTemplate;

                            if (dt.LoadContent() is FrameworkElement fe)
                            {
                                var dp = ControlBindingExtensions.GetDependencyPropertyFromControl(fe);
                                var bind = BindingOperations.GetBinding(fe, dp);

                                if (bind != null)
                                {
                                    this._SelectedColumnTemplateBindingUpdateSourceTrigger = bind.UpdateSourceTrigger.ToString();
                                }
                            }
                        }
                    }
                }

                return this._SelectedColumnTemplateBindingUpdateSourceTrigger;
            }
            set
            {
                this._SelectedColumnTemplateBindingUpdateSourceTrigger = value;
                NotifyPropertyChanged(x => SelectedColumnTemplateBindingUpdateSourceTrigger);
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

        public bool IsRefDataCombo
        {
            get
            {
                return this._IsRefDataCombo;
            }
            set
            {
                this._IsRefDataCombo = value;
                NotifyPropertyChanged(m => IsRefDataCombo);
            }
        }

        /// <summary>
        /// Derived lazily like the mode; for a column added by OnAddColumn it yields
        /// "Model.Source".
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedColumnBindingPath
        {
            get
            {
                if (this._SelectedColumnBindingPath == null)
                {
                    if (SelectedColumn != null)
                    {
                        if (SelectedColumn.CellTemplate != null)
                        {
                            DataTemplate dt = SelectedColumn.CellTemplate;

                            if (dt.LoadContent() is FrameworkElement fe)
                            {
                                var bind = BindingOperations.GetBinding(fe, ControlBindingExtensions.GetDependencyPropertyFromControl(fe));

                                if (bind != null)
                                {
                                    // Only the textual path is kept; any converter or source on
                                    // the binding is not captured.
                                    this._SelectedColumnBindingPath = bind.Path.Path;
                                }
                            }
                        }
                    }
                }

                return this._SelectedColumnBindingPath;
            }
            set
            {
                this._SelectedColumnBindingPath = value;
                NotifyPropertyChanged(m => SelectedColumnBindingPath);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlIgnore]
        public double SelectedColumnWidth
        {
            get
            {
                return _SelectedColumnWidth;
            }
            set
            {
                _SelectedColumnWidth = value;
                NotifyPropertyChanged(m => SelectedColumnWidth);
            }
        }

        /// <summary>
        /// Reads and writes the selected column's Header, converted to text; with no selection the
        /// getter returns null and the setter only raises the notification.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlIgnore]
        public string SelectedColumnHeader
        {
            get
            {
                if (this.SelectedColumn != null)
                {
                    return this.SelectedColumn.Header.ToString();
                }
                return null;
            }
            set
            {
                if (this.SelectedColumn != null)
                {
                    this.SelectedColumn.Header = value;
                }

                NotifyPropertyChanged(m => SelectedColumnHeader);
            }
        }

        /// <summary>
        /// Rebuilt on every read so it always matches Columns: three columns give keys 0, 1 and 2.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableDictionary<int, GridViewColumn> ColumnList
        {
            get
            {
                if (this._ColumnList == null)
                {
                    this._ColumnList = new ObservableDictionary<int, GridViewColumn>();
                }

                // Clearing and refilling the same instance keeps the object any view holds, and
                // the dictionary raises its own change notifications.
                _ColumnList.Clear();

                // Reads Columns on each iteration, so it needs a GridView view or an assigned
                // collection.
                for (int ctr = 0; ctr < this.Columns.Count; ctr++)
                {
                    this._ColumnList.Add(ctr, this.Columns[ctr]);
                }

                return this._ColumnList;
            }
            set
            {
                this._ColumnList = value;
                this.NotifyPropertyChanged(x => ColumnList);
            }
        }

        /// <summary>
        /// Keys match the simple type names tested by the template switch, so a chosen entry
        /// selects its builder by Type.Name.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlIgnore]
        public ObservableDictionary<string, Type> ControlTypes
        {
            get
            {
                // Filled once in insertion order; an assigned dictionary replaces it and is
                // returned as is.
                if (this._ControlTypes == null)
                {
                    this._ControlTypes = new ObservableDictionary<string, Type>();
                    _ControlTypes.Add("TextBox", typeof(TextBox));
                    _ControlTypes.Add("TextBlock", typeof(TextBlock));
                    _ControlTypes.Add("CheckBox", typeof(CheckBox));
                    _ControlTypes.Add("ComboBox", typeof(ComboBox));
                    _ControlTypes.Add("Button", typeof(Button));


                }

                return _ControlTypes;
            }
            set
            {
                this._ControlTypes = value;
                NotifyPropertyChanged(m => ControlTypes);
            }
        }
        /// <summary>
        /// Reads the root control type of the selected column's template once per selection, unless
        /// it is assigned.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        public Type SelectedColumnTemplateControlType
        {

            get
            {
                if (this._SelectedColumnTemplateControlType == null)
                {

                    if (SelectedColumn != null)
                    {
                        if (SelectedColumn.CellTemplate != null)
                        {
                            DataTemplate dt = SelectedColumn.CellTemplate;

                            // Templates built here from a FrameworkElementFactory expose their
                            // root type through VisualTree; the branch below covers templates
                            // without one.
                            if (dt.VisualTree != null)
                                _SelectedColumnTemplateControlType = dt.VisualTree.Type;
                            else
                            {
                                // Instantiating the content gives the root element's runtime type,
                                // for example TextBlock.
                                this._SelectedColumnTemplateControlType = dt.LoadContent().GetType();
                            }
                        }
                    }

                }

                return _SelectedColumnTemplateControlType;
            }
            set
            {
                this._SelectedColumnTemplateControlType = value;
                NotifyPropertyChanged(m => SelectedColumnTemplateControlType);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        public bool IsColumnSettingsExpanded
        {
            get { return _IsColumnSettingsExpanded; }
            set
            {
                _IsColumnSettingsExpanded = value;
                NotifyPropertyChanged(m => this.IsColumnSettingsExpanded);
            }
        }

        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ShowRemoveButton
        {
            get
            {
                return _ShowRemoveButton;
            }
            set
            {
                _ShowRemoveButton = value;
                NotifyPropertyChanged(m => ShowRemoveButton);
            }
        }

        /// <summary>
        /// True only when Columns exists and has at least one column; AddColumn raises its
        /// notification.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        public bool IsColumnComboEnabled
        {
            get
            {
                return (this.Columns != null && this.Columns.Count > 0);

            }
        }

        #region IDisposable Members

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Dispose(bool) cannot be invoked by callers of this an implementation of IDisposable. The GC will call the external destructor and NOT the IDisposable interface.")]
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Appends to the live column collection, so the view shows the column at once, then tells
        /// bindings to re-read ColumnList and the combo-enabled flag.
        /// </summary>
        public void AddColumn(GridViewColumn gvc)
        {
            this.Columns.Add(gvc);
            NotifyPropertyChanged(x => ColumnList);
            NotifyPropertyChanged(x => IsColumnComboEnabled);
        }

        #region Private Helper Methods 

        /// <summary>
        /// Registers one value-changed handler per forwarded property on the given control; each
        /// descriptor is kept so ReleaseComponent can remove the same handler.
        /// </summary>
        private void CaptureComponent(System.Windows.Controls.ListView listview)
        {
            dpdFontFamily = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Control.FontFamilyProperty, typeof(System.Windows.Controls.ListView));
            dpdFontFamily.AddValueChanged(listview, OnFontFamilyChanged);

            dpdFontStyle = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Control.FontStyleProperty, typeof(System.Windows.Controls.ListView));
            dpdFontStyle.AddValueChanged(listview, OnFontStyleChanged);

            dpdFontSize = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Control.FontSizeProperty, typeof(System.Windows.Controls.ListView));
            dpdFontSize.AddValueChanged(listview, OnFontSizeChanged);

            dpdFontWeight = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Control.FontWeightProperty, typeof(System.Windows.Controls.ListView));
            dpdFontWeight.AddValueChanged(listview, OnFontWeightChanged);

            dpdBackground = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Control.BackgroundProperty, typeof(System.Windows.Controls.ListView));
            dpdBackground.AddValueChanged(listview, OnBackgroundChanged);

            dpdForeground = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Control.ForegroundProperty, typeof(System.Windows.Controls.ListView));
            dpdForeground.AddValueChanged(listview, OnForegroundChanged);




            // The ItemsSource descriptor is created here but its handler is attached last in this
            // method.
            dpdItemsSource = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.ItemsControl.ItemsSourceProperty, typeof(System.Windows.Controls.ListView));

            dpdSelectedItem = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, typeof(System.Windows.Controls.ListView));
            dpdSelectedItem.AddValueChanged(listview, OnSelectedItemChanged);

            dpdName = DependencyPropertyDescriptor.FromProperty(System.Windows.FrameworkElement.NameProperty, typeof(System.Windows.Controls.ListView));
            dpdName.AddValueChanged(listview, OnNameChanged);

            dpdItemsSource.AddValueChanged(listview, OnItemsSourceChanged);
        }

        /// <summary>
        /// Detaches the listeners only when called through Dispose; the finalizer path skips them
        /// and just marks the object disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Repeat calls return here, so the handlers are released at most once.
            if (disposed)
                return;

            if (disposing)
            {
                ReleaseComponent(component);
            }

            disposed = true;
        }

        /// <summary>
        /// Reaches only the disposing=false branch, leaving the listeners attached.
        /// </summary>
        ~ListViewProxy()
        {
            Dispose(false);
        }

        /// <summary>
        /// Each handler raises PropertyChanged for the forwarded property whose dependency property
        /// changed on the control.
        /// </summary>
        private void OnBackgroundChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Background);
        }

        private void OnFontFamilyChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => FontFamily);
        }

        private void OnFontSizeChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => FontSize);
        }

        private void OnFontStyleChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => FontStyle);
        }

        private void OnFontWeightChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => FontWeight);
        }

        private void OnForegroundChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Foreground);
        }

        private void OnItemsSourceChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => ItemsSource);
        }

        private void OnSelectedItemChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => SelectedItem);
        }

        private void OnNameChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Name);
        }

        /// <summary>
        /// Removes each registered handler from the given control and clears its descriptor, so a
        /// second call finds null descriptors and does nothing.
        /// </summary>
        private void ReleaseComponent(System.Windows.Controls.ListView listview)
        {
            // The null checks also cover a descriptor whose handler was never attached before
            // release.
            if (dpdFontFamily != null)
            {
                dpdFontFamily.RemoveValueChanged(listview, OnFontFamilyChanged);
                dpdFontFamily = null;
            }

            if (dpdFontStyle != null)
            {
                dpdFontStyle.RemoveValueChanged(listview, OnFontStyleChanged);
                dpdFontStyle = null;
            }

            if (dpdFontSize != null)
            {
                dpdFontSize.RemoveValueChanged(listview, OnFontSizeChanged);
                dpdFontSize = null;
            }

            if (dpdFontWeight != null)
            {
                dpdFontWeight.RemoveValueChanged(listview, OnFontWeightChanged);
                dpdFontWeight = null;
            }

            if (dpdBackground != null)
            {
                dpdBackground.RemoveValueChanged(listview, OnBackgroundChanged);
                dpdBackground = null;
            }

            if (dpdForeground != null)
            {
                dpdForeground.RemoveValueChanged(listview, OnForegroundChanged);
                dpdForeground = null;
            }

            if (dpdItemsSource != null)
            {
                dpdItemsSource.RemoveValueChanged(listview, OnItemsSourceChanged);
                dpdItemsSource = null;
            }

            if (dpdSelectedItem != null)
            {
                dpdSelectedItem.RemoveValueChanged(listview, OnSelectedItemChanged);
                dpdSelectedItem = null;
            }

            if (dpdName != null)
            {
                dpdName.RemoveValueChanged(listview, OnNameChanged);
                dpdName = null;
            }
        }

        #endregion
    }
}
