using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WPFFormDesigner.XamlSerializer
{
    /// <summary>
    /// Keeps ItemsControl.Items out of the XAML while ItemsSource is set, since a loaded control
    /// cannot take both.
    /// </summary>
    public class ItemsControlTypeDescriptionProvider : PropertyFilterTypeDescriptionProvider
    {
        public ItemsControlTypeDescriptionProvider()
            : base(typeof(ItemsControl), "Items")
        {
        }

        public static void Register()
        {
            TypeDescriptor.AddProvider(new ItemsControlTypeDescriptionProvider(), typeof(ItemsControl));
        }

        protected override bool KeepsOut(object instance)
        {
            return ((ItemsControl)instance).ItemsSource != null;
        }
    }

    /// <summary>
    /// Keeps Selector.SelectedValue out of the XAML unless it holds a binding.
    /// </summary>
    public class SelectedValueTypeDescriptionProvider : PropertyFilterTypeDescriptionProvider
    {
        public SelectedValueTypeDescriptionProvider()
            : base(typeof(Selector), "SelectedValue")
        {
        }

        public static void Register()
        {
            TypeDescriptor.AddProvider(new SelectedValueTypeDescriptionProvider(), typeof(Selector));
        }

        protected override bool KeepsOut(object instance)
        {
            return HasNoBinding(instance, Selector.SelectedValueProperty);
        }
    }

    /// <summary>
    /// Keeps Selector.SelectedItem out of the XAML unless it holds a binding.
    /// </summary>
    public class SelectedItemTypeDescriptionProvider : PropertyFilterTypeDescriptionProvider
    {
        public SelectedItemTypeDescriptionProvider()
            : base(typeof(Selector), "SelectedItem")
        {
        }

        public static void Register()
        {
            TypeDescriptor.AddProvider(new SelectedItemTypeDescriptionProvider(), typeof(Selector));
        }

        protected override bool KeepsOut(object instance)
        {
            return HasNoBinding(instance, Selector.SelectedItemProperty);
        }
    }

    /// <summary>
    /// Keeps Selector.SelectedIndex out of the XAML unless it holds a binding.
    /// </summary>
    public class SelectedIndexTypeDescriptionProvider : PropertyFilterTypeDescriptionProvider
    {
        public SelectedIndexTypeDescriptionProvider()
            : base(typeof(Selector), "SelectedIndex")
        {
        }

        public static void Register()
        {
            TypeDescriptor.AddProvider(new SelectedIndexTypeDescriptionProvider(), typeof(Selector));
        }

        protected override bool KeepsOut(object instance)
        {
            return HasNoBinding(instance, Selector.SelectedIndexProperty);
        }
    }

    /// <summary>
    /// Keeps ListBox.ItemTemplateSelector out of the XAML always.
    /// </summary>
    public class ListBoxItemTemplateSelectorTypeDescriptionProvider : PropertyFilterTypeDescriptionProvider
    {
        public ListBoxItemTemplateSelectorTypeDescriptionProvider()
            : base(typeof(ListBox), "ItemTemplateSelector")
        {
        }

        public static void Register()
        {
            TypeDescriptor.AddProvider(new ListBoxItemTemplateSelectorTypeDescriptionProvider(), typeof(ListBox));
        }

        protected override bool KeepsOut(object instance)
        {
            return true;
        }
    }
}
