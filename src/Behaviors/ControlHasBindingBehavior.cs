/*
 * Declares an attached boolean HasBinding property that defaults to false. It is marked
 * AffectsRender, so setting it on an element triggers a re-render, and it comes with the usual
 * Get/Set accessors.
 */
using System.Windows;
using WPFFormDesigner.WPFPropertyGridProxies;

namespace WPFFormDesigner.Behaviors
{
    public class ControlHasBindingBehavior
    {
        public static readonly DependencyProperty HasBindingProperty =
            DependencyProperty.RegisterAttached("HasBinding", typeof(bool), typeof(ControlHasBindingBehavior),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        private static bool _HasBinding;

        public static bool GetHasBinding(DependencyObject d)
        {
            return (bool)d.GetValue(HasBindingProperty);
        }

        public static void SetHasBinding(DependencyObject d, bool value)
        {
            d.SetValue(HasBindingProperty, value);
        }

        /// <summary>
        /// Reads and writes one static field shared across the process, unlinked to the attached
        /// value stored on any element.
        /// </summary>
        public static bool HasBinding
        {
            get
            {
                return _HasBinding;
            }
            set
            {
                _HasBinding = value;
            }
        }
    }
}
