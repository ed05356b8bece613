// Stand-in for the WPF property grid library, which NuGet does not serve here: written from the
// calls that WPFFormDesigner makes, with only those members.
using System.ComponentModel;

namespace System.Windows.Controls.WpfPropertyGrid
{
    /// <summary>
    /// One row of the grid: a property of the selected object.
    /// </summary>
    public class PropertyItem
    {
        private readonly PropertyDescriptor _Descriptor;
        private readonly object _Component;

        public PropertyItem(PropertyDescriptor descriptor, object component, DataTemplate extendedTemplate)
        {
            this._Descriptor = descriptor;
            this._Component = component;
            this.ExtendedTemplate = extendedTemplate;
            this.PropertyValue = new PropertyItemValue(this);
        }

        public string Name
        {
            get { return this._Descriptor.Name; }
        }

        public string DisplayName
        {
            get { return this._Descriptor.DisplayName; }
        }

        /// <summary>
        /// The template of the property's extended editor, or null when it has none.
        /// </summary>
        public DataTemplate ExtendedTemplate { get; private set; }

        public PropertyItemValue PropertyValue { get; private set; }

        public TypeConverter Converter
        {
            get { return this._Descriptor.Converter; }
        }

        public object Value
        {
            get { return this._Descriptor.GetValue(this._Component); }
            set { this._Descriptor.SetValue(this._Component, value); }
        }
    }

    /// <summary>
    /// The value of a row, as its inline editor shows it: text through the property's
    /// TypeConverter.
    /// </summary>
    public class PropertyItemValue : INotifyPropertyChanged
    {
        public PropertyItemValue(PropertyItem parentProperty)
        {
            this.ParentProperty = parentProperty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyItem ParentProperty { get; private set; }

        /// <summary>
        /// True when the property's type has no conversion from text.
        /// </summary>
        public bool IsReadOnly
        {
            get { return !this.ParentProperty.Converter.CanConvertFrom(typeof(string)); }
        }

        public string StringValue
        {
            get { return this.ParentProperty.Converter.ConvertToString(this.ParentProperty.Value); }
            set { this.ParentProperty.Value = this.ParentProperty.Converter.ConvertFromString(value); }
        }

        /// <summary>
        /// Reads the value again after the selected object reported a change.
        /// </summary>
        public void Refresh()
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StringValue"));
        }
    }
}
