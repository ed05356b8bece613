using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace WPFFormDesigner.XamlSerializer
{
    /// <summary>
    /// Lets one dependency property of a control type into XamlWriter's output while it holds a
    /// binding, although WPF hides that property from serialization: its descriptor then has
    /// DesignerSerializationVisibility Visible. Without a binding the property stays as WPF has it.
    /// </summary>
    public abstract class PropertyFilterTypeDescriptionProvider : TypeDescriptionProvider
    {
        private readonly DependencyProperty _Property;

        protected PropertyFilterTypeDescriptionProvider(Type type, DependencyProperty property)
            : base(TypeDescriptor.GetProvider(type))
        {
            this._Property = property;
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
        /// Gives the descriptor that XamlWriter sees for one property of the instance: a visible
        /// one for the provider's property while it holds a binding, else the property's own.
        /// </summary>
        protected virtual PropertyDescriptor Filter(object instance, PropertyDescriptor property)
        {
            if (property.Name != this._Property.Name
                || BindingOperations.GetBindingExpressionBase((DependencyObject)instance, this._Property) == null)
            {
                return property;
            }

            return new SerializationVisibilityPropertyDescriptor(property, DesignerSerializationVisibility.Visible);
        }

        #region Nested Types
        /// <summary>
        /// The type's own descriptor, with each property passed through the provider's Filter.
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
                return new PropertyDescriptorCollection(properties
                    .Cast<PropertyDescriptor>()
                    .Select(x => this._Provider.Filter(this._Instance, x))
                    .ToArray());
            }
        }

        /// <summary>
        /// The property's own descriptor with another serialization visibility; reads, writes and
        /// ShouldSerializeValue go to the property's own descriptor.
        /// </summary>
        protected class SerializationVisibilityPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor _Inner;

            public SerializationVisibilityPropertyDescriptor(PropertyDescriptor inner, DesignerSerializationVisibility visibility)
                : base(inner, new Attribute[] { new DesignerSerializationVisibilityAttribute(visibility) })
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
                return this._Inner.ShouldSerializeValue(component);
            }
        }
        #endregion
    }
}
