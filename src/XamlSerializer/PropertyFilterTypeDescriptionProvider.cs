using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace WPFFormDesigner.XamlSerializer
{
    /// <summary>
    /// Keeps one property of a control type out of XamlWriter's output while the control is in a
    /// given state: that property's descriptor then answers false to ShouldSerializeValue.
    /// </summary>
    public abstract class PropertyFilterTypeDescriptionProvider : TypeDescriptionProvider
    {
        private readonly string _PropertyName;

        protected PropertyFilterTypeDescriptionProvider(Type type, string propertyName)
            : base(TypeDescriptor.GetProvider(type))
        {
            this._PropertyName = propertyName;
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            ICustomTypeDescriptor descriptor = base.GetTypeDescriptor(objectType, instance);
            if (instance == null)
            {
                return descriptor;
            }

            return new FilteredTypeDescriptor(descriptor, this, instance);
        }

        /// <summary>
        /// True while the property of this instance must stay out of the output.
        /// </summary>
        protected abstract bool KeepsOut(object instance);

        /// <summary>
        /// True when the property of the instance holds no binding.
        /// </summary>
        protected static bool HasNoBinding(object instance, DependencyProperty property)
        {
            return BindingOperations.GetBindingExpressionBase((DependencyObject)instance, property) == null;
        }

        #region Nested Types
        /// <summary>
        /// The type's own descriptor, with the filtered property swapped for one that is never
        /// serialized while the provider keeps it out.
        /// </summary>
        private class FilteredTypeDescriptor : CustomTypeDescriptor
        {
            private readonly PropertyFilterTypeDescriptionProvider _Provider;
            private readonly object _Instance;

            public FilteredTypeDescriptor(ICustomTypeDescriptor parent, PropertyFilterTypeDescriptionProvider provider, object instance)
                : base(parent)
            {
                this._Provider = provider;
                this._Instance = instance;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return this.Filter(base.GetProperties());
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return this.Filter(base.GetProperties(attributes));
            }

            private PropertyDescriptorCollection Filter(PropertyDescriptorCollection properties)
            {
                if (!this._Provider.KeepsOut(this._Instance))
                {
                    return properties;
                }

                return new PropertyDescriptorCollection(properties
                    .Cast<PropertyDescriptor>()
                    .Select(x => x.Name == this._Provider._PropertyName ? new KeptOutPropertyDescriptor(x) : x)
                    .ToArray());
            }
        }

        /// <summary>
        /// Reads and writes through the property's own descriptor, but is never serialized.
        /// </summary>
        private class KeptOutPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor _Inner;

            public KeptOutPropertyDescriptor(PropertyDescriptor inner)
                : base(inner)
            {
                this._Inner = inner;
            }

            public override Type ComponentType
            {
                get { return this._Inner.ComponentType; }
            }

            public override bool IsReadOnly
            {
                get { return this._Inner.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return this._Inner.PropertyType; }
            }

            public override bool CanResetValue(object component)
            {
                return this._Inner.CanResetValue(component);
            }

            public override object GetValue(object component)
            {
                return this._Inner.GetValue(component);
            }

            public override void ResetValue(object component)
            {
                this._Inner.ResetValue(component);
            }

            public override void SetValue(object component, object value)
            {
                this._Inner.SetValue(component, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
        #endregion
    }
}
