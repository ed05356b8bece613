// Stand-in for the WPF property grid library, which NuGet does not serve here: written from the
// calls that WPFFormDesigner makes, with only those members.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls.WpfPropertyGrid.Design;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows.Controls.WpfPropertyGrid
{
    /// <summary>
    /// Lists the browsable properties of the selected object as rows of a name and an inline
    /// editor, inside a TabbedLayout whose further tabs hold the extended editors.
    /// </summary>
    public class PropertyGrid : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid),
                new FrameworkPropertyMetadata(null, OnSelectedObjectChanged));

        private readonly Collection<PropertyEditor> _Editors = new Collection<PropertyEditor>();
        private readonly ObservableCollection<PropertyItem> _Properties = new ObservableCollection<PropertyItem>();
        private readonly TabbedLayout _Layout = new TabbedLayout();
        private readonly Grid _Rows = new Grid();

        public PropertyGrid()
        {
            this._Rows.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            this._Rows.ColumnDefinitions.Add(new ColumnDefinition());
            this._Rows.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            this._Layout.Items.Add(new TabItem { Header = "Properties", Content = this._Rows });
            this.Content = this._Layout;
        }

        public object SelectedObject
        {
            get { return this.GetValue(SelectedObjectProperty); }
            set { this.SetValue(SelectedObjectProperty, value); }
        }

        /// <summary>
        /// The extended editors, by declaring type and property name.
        /// </summary>
        public Collection<PropertyEditor> Editors
        {
            get { return this._Editors; }
        }

        /// <summary>
        /// The rows of the selected object.
        /// </summary>
        public ObservableCollection<PropertyItem> Properties
        {
            get { return this._Properties; }
        }

        private static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGrid grid = (PropertyGrid)d;
            if (e.OldValue is INotifyPropertyChanged oldSource)
            {
                oldSource.PropertyChanged -= grid.SelectedObject_PropertyChanged;
            }

            if (e.NewValue is INotifyPropertyChanged newSource)
            {
                newSource.PropertyChanged += grid.SelectedObject_PropertyChanged;
            }

            grid.BuildRows(e.NewValue);
        }

        private void SelectedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (PropertyItem item in this.Properties.Where(x => x.Name == e.PropertyName))
            {
                item.PropertyValue.Refresh();
            }
        }

        /// <summary>
        /// Builds a row for each browsable property, with a button for the extended editor where
        /// one is registered, and shows the rows' tab.
        /// </summary>
        private void BuildRows(object selected)
        {
            this.Properties.Clear();
            this._Rows.Children.Clear();
            this._Rows.RowDefinitions.Clear();
            this._Layout.CloseEditorTabs();
            if (selected == null)
            {
                return;
            }

            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(selected).Cast<PropertyDescriptor>().Where(x => x.IsBrowsable))
            {
                PropertyEditor editor = this.Editors.FirstOrDefault(x =>
                    x.PropertyName == descriptor.Name && x.DeclaringType != null && x.DeclaringType.IsInstanceOfType(selected));
                PropertyItem item = new PropertyItem(descriptor, selected, editor == null ? null : editor.ExtendedTemplate);
                this.Properties.Add(item);

                int row = this._Rows.RowDefinitions.Count;
                this._Rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                TextBlock name = new TextBlock { Text = item.DisplayName, Margin = new Thickness(2) };
                Grid.SetRow(name, row);
                this._Rows.Children.Add(name);

                TextBox value = new TextBox { DataContext = item.PropertyValue, Margin = new Thickness(2) };
                value.SetBinding(TextBox.TextProperty, new Binding("StringValue") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
                value.SetBinding(TextBox.IsReadOnlyProperty, new Binding("IsReadOnly") { Mode = BindingMode.OneTime });
                value.KeyDown += (sender, e) =>
                {
                    // Enter writes the value too, not only the loss of focus.
                    if (e.Key == Key.Enter)
                    {
                        value.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    }
                };
                Grid.SetRow(value, row);
                Grid.SetColumn(value, 1);
                this._Rows.Children.Add(value);

                if (item.ExtendedTemplate != null)
                {
                    Button open = new Button { Content = "...", Margin = new Thickness(2), Command = PropertyGridCommands.ShowExtendedEditor, CommandParameter = item };
                    Grid.SetRow(open, row);
                    Grid.SetColumn(open, 2);
                    this._Rows.Children.Add(open);
                }
            }
        }
    }
}
