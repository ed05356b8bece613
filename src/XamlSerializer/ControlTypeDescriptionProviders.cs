using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WPFFormDesigner.XamlSerializer
{
    /// <summary>
    /// Lets a bound ItemsControl.ItemsSource into the XAML, and keeps ItemsControl.Items out while
    /// ItemsSource is set, since a loaded control cannot take both.
    /// </summary>
    public class ItemsControlTypeDescriptionProvider : PropertyFilterTypeDescriptionProvider
    {
        public ItemsControlTypeDescriptionProvider()
            : base(typeof(ItemsControl), ItemsControl.ItemsSourceProperty)
        {
        }

        public static void Register()
        {
            TypeDescriptor.AddProvider(new ItemsControlTypeDescriptionProvider(), typeof(ItemsControl));
        }

        protected override PropertyDescriptor Filter(object instance, PropertyDescriptor property)
        {
            if (property.Name == "Items" && ((ItemsControl)instance).ItemsSource != null)
            {
                return new SerializationVisibilityPropertyDescriptor(property, DesignerSerializationVisibility.Hidden);
            }

            return base.Filter(instance, property);
        }
    }

    /// <summary>
    /// Lets Selector.SelectedValue into the XAML while it holds a binding.
    /// </summary>
    public class SelectedValueTypeDescriptionProvider : PropertyFilterTypeDescriptionProvider
    {
        public SelectedValueTypeDescriptionProvider()
            : base(typeof(Selector), Selector.SelectedValueProperty)
        {
        }

        public static void Register()
        {
            TypeDescriptor.AddProvider(new SelectedValueTypeDescriptionProvider(), typeof(Selector));
        }
    }

    /// <summary>
    /// Lets Selector.SelectedItem into the XAML while it holds a binding.
    /// </summary>
    public class SelectedItemTypeDescriptionProvider : PropertyFilterTypeDescriptionProvider
    {
        public SelectedItemTypeDescriptionProvider()
            : base(typeof(Selector), Selector.SelectedItemProperty)
        {
        }

        public static void Register()
        {
            TypeDescriptor.AddProvider(new SelectedItemTypeDescriptionProvider(), typeof(Selector));
        }
    }

    /// <summary>
    /// Lets Selector.SelectedIndex into the XAML while it holds a binding.
    /// </summary>
    public class SelectedIndexTypeDescriptionProvider : PropertyFilterTypeDescriptionProvider
    {
        public SelectedIndexTypeDescriptionProvider()
            : base(typeof(Selector), Selector.SelectedIndexProperty)
        {
        }

        public static void Register()
        {
            TypeDescriptor.AddProvider(new SelectedIndexTypeDescriptionProvider(), typeof(Selector));
        }
    }

    /// <summary>
    /// Lets ListBox.ItemTemplateSelector into the XAML while it holds a binding.
    /// </summary>
    public class ListBoxItemTemplateSelectorTypeDescriptionProvider : PropertyFilterTypeDescriptionProvider
    {
        public ListBoxItemTemplateSelectorTypeDescriptionProvider()
            : base(typeof(ListBox), ItemsControl.ItemTemplateSelectorProperty)
        {
        }

        public static void Register()
        {
            TypeDescriptor.AddProvider(new ListBoxItemTemplateSelectorTypeDescriptionProvider(), typeof(ListBox));
        }
    }
}
