/*
 * Turns designer elements into XAML text and back. The two ExpressionConverter subclasses map a
 * live BindingExpression or MultiBindingExpression to the Binding or MultiBinding it came from.
 * This lets XamlWriter, in expression mode, write a bound property as binding markup rather than
 * its current value. EditorHelper attaches such a converter to a type and registers several type
 * description providers, and the converters take part only once registered.
 */
using System;
using System.Text;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Xml;
using WPFFormDesigner.WPFPropertyGridProxies;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WPFFormDesigner.XamlSerializer
{
    class BindingConvertor : ExpressionConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Only conversion to MarkupExtension is offered; every other target type is refused.
            if (destinationType == typeof(MarkupExtension)) return true;
            return false;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(MarkupExtension))
            {
                // ParentBinding is the Binding the expression was built from, which XamlWriter can
                // write out as markup; any other input throws a bare Exception.
                var binding = value as BindingExpression;
                if (binding == null)
                {
                    throw new Exception();
                }
                return binding.ParentBinding;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    class MultiBindingConvertor : ExpressionConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(MarkupExtension)) return true;
            return false;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(MarkupExtension))
            {
                // Same as the single-binding case, returning the MultiBinding behind the
                // expression.
                var binding = value as MultiBindingExpression;
                if (binding == null)
                {
                    throw new Exception();
                }
                return binding.ParentMultiBinding;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    internal static class EditorHelper
    {
        public static void Register<T, TC>()
        {
            // Adds a TypeConverterAttribute for TC to type T at run time, so Register of
            // BindingExpression with BindingConvertor makes that converter apply to every
            // BindingExpression. The five provider registrations below run on every call, whatever
            // T and TC are.
            TypeDescriptor.AddAttributes(typeof(T), new Attribute[] { new TypeConverterAttribute(typeof(TC)) });
            ItemsControlTypeDescriptionProvider.Register();
            SelectedValueTypeDescriptionProvider.Register();
            SelectedItemTypeDescriptionProvider.Register();
            SelectedIndexTypeDescriptionProvider.Register();
            ListBoxItemTemplateSelectorTypeDescriptionProvider.Register();
        }
    }

    public class XAMLSerializer
    {
        public XAMLSerializer()
        {
        }

        /// <summary>
        /// Serializes a given element into its corresponding xaml string representation
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public string SerializeControlToXaml(FrameworkElement control)
        {
            StringBuilder sb = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            // Indenting gives readable output, and omitting the declaration keeps the XML header
            // line out of the text.
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;

            XamlDesignerSerializationManager xs = new XamlDesignerSerializationManager(XmlWriter.Create(sb, settings));
            // Expression mode writes expressions through their type converters, which is where the
            // converters above are used.
            xs.XamlWriterMode = XamlWriterMode.Expression;

            System.Windows.Markup.XamlWriter.Save(control, xs);

            // The builder is read only after Save returns, having been filled through the
            // XmlWriter.
            return sb.ToString();
        }

        /// <summary>
        /// Deserializes a string represenation of a xaml element and creates
        /// the corresponding element
        /// </summary>
        /// <param name="xaml">The string represenation of a xaml element</param>
        /// <returns></returns>
        public object DeserializeXaml(string xaml)
        {
            System.IO.StringReader stringReader = new System.IO.StringReader(xaml);
            System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader);

            // Builds a new object tree from the text and throws a parse exception on invalid
            // markup; the caller must cast the returned object.
            return System.Windows.Markup.XamlReader.Load(xmlReader);
        }
    }
}
