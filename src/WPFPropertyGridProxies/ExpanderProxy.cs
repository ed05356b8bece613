/*
 * Wraps one Expander for the property grid, exposing its dependency properties as plain properties
 * that read and write the control directly and keep no copy. A DependencyPropertyDescriptor
 * subscription per property relays changes made on the expander as property-changed notifications
 * on the proxy. The constructor and the Component setter subscribe, the setter and Dispose
 * unsubscribe, and each subscription has to be removed from the same expander it was added to.
 * AddListViewVisibilityConverter switches the expander's Visibility between unbound and a
 * multi-binding on a list view's SelectedItem, with the list view found by naming convention.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Serialization;

namespace WPFFormDesigner.WPFPropertyGridProxies
{
    /// <summary>
    /// IDisposable lets callers remove the descriptor subscriptions; the finalizer path does not
    /// remove them.
    /// </summary>
    public class ExpanderProxy : WPFControlBindingModelBase, IDisposable
    {
        #region Private members

        private Expander component;
        /// <summary>
        /// Kept so ReleaseComponent can unsubscribe through the same descriptor. Each is set to
        /// null once released, which makes a second release a no-op.
        /// </summary>
        private DependencyPropertyDescriptor dpdHeader;
        private DependencyPropertyDescriptor dpdFontFamily;
        private DependencyPropertyDescriptor dpdFontStyle;
        private DependencyPropertyDescriptor dpdFontSize;
        private DependencyPropertyDescriptor dpdFontWeight;
        private DependencyPropertyDescriptor dpdBackground;
        private DependencyPropertyDescriptor dpdForeground;
        private DependencyPropertyDescriptor dpdMargin;
        private DependencyPropertyDescriptor dpdVisibility;
        private DependencyPropertyDescriptor dpdName;

        #endregion

        #region Public members

        [Browsable(false)]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Expander Component
        {
            get { return component; }
            // The old expander is released before the field changes, because ReleaseComponent
            // needs the instance the handlers were added to. The Visibility multi-binding is not
            // rebuilt for the new expander.
            set { ReleaseComponent(component); component = value; CaptureComponent(component); }
        }

        #endregion

        #region DependencyProperty bindings

        public string Header
        {
            // The as cast makes a header that is not a string, such as a UI element, read as null.
            get { return component.GetValue(HeaderedContentControl.HeaderProperty) as string; }
            set { component.SetValue(HeaderedContentControl.HeaderProperty, value); }
        }

        public FontFamily FontFamily
        {
            get
            {
                return (FontFamily)component.GetValue(Control.FontFamilyProperty);
            }
            set
            {
                component.SetValue(Control.FontFamilyProperty, value);
            }
        }

        public FontStyle FontStyle
        {
            // GetValue returns the effective value, inherited or default included, so these
            // unboxing casts find a value of the property's registered type.
            get { return (FontStyle)component.GetValue(Control.FontStyleProperty); }
            set
            {
                component.SetValue(Control.FontStyleProperty, value);
            }
        }

        public double FontSize
        {
            get { return (double)component.GetValue(Control.FontSizeProperty); }
            set
            {
                component.SetValue(Control.FontSizeProperty, value);
            }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)component.GetValue(Control.FontWeightProperty); }
            set
            {
                component.SetValue(Control.FontWeightProperty, value);
            }
        }

        public SolidColorBrush Background
        {
            // Brushes other than a SolidColorBrush, such as a gradient, read as null here.
            get { return component.GetValue(Control.BackgroundProperty) as SolidColorBrush; }
            set
            {
                component.SetValue(Control.BackgroundProperty, value);
            }
        }

        public SolidColorBrush Foreground
        {
            get { return component.GetValue(Control.ForegroundProperty) as SolidColorBrush; }
            set
            {
                component.SetValue(Control.ForegroundProperty, value);
            }
        }

        public Thickness Margin
        {
            get { return (Thickness)component.GetValue(FrameworkElement.MarginProperty); }
            set
            {
                component.SetValue(FrameworkElement.MarginProperty, value);
            }
        }

        public Visibility Visibility
        {
            get { return (Visibility)component.GetValue(UIElement.VisibilityProperty); }
            set
            {
                component.SetValue(UIElement.VisibilityProperty, value);
            }
        }

        public string Name
        {
            get { return (string)component.GetValue(FrameworkElement.NameProperty); }
            set { component.SetValue(FrameworkElement.NameProperty, value); }
        }

        private bool _AddListViewVisibilityConverter = false;
        /// <summary>
        /// Adds the multivalue converter to the visibility of the expander if the ListView has an item selected
        /// </summary>
        public bool AddListViewVisibilityConverter
        {
            get { return _AddListViewVisibilityConverter; }
            set
            {
                // The field is stored first, and the notification is raised whether or not the
                // binding changed. If the converter resource is missing, the flag reads true while
                // Visibility stays as it was.
                _AddListViewVisibilityConverter = value;
                if (value)
                {
                    AddVisibilityConverter();
                }
                else
                {
                    RemoveVisibilityConverter();
                }

                this.NotifyPropertyChanged(m => this.AddListViewVisibilityConverter);
            }
        }

        #endregion

        /// <summary>
        /// Clears whatever binding Visibility has, not only one built by AddVisibilityConverter.
        /// </summary>
        private void RemoveVisibilityConverter()
        {
            //Remove the binding
            BindingOperations.ClearBinding(Component, Expander.VisibilityProperty);
        }

        /// <summary>
        /// Uses the application-wide resource, unlike the template code, which reads its converters
        /// from a Grid. The converter receives two values in order: the expander itself and the
        /// list view's selected item.
        /// </summary>
        private void AddVisibilityConverter()
        {
            //Find the multivalue converter
            var mvc = Application.Current.Resources["ExpanderListViewVisibilityConverter"] as IMultiValueConverter;
            if (mvc != null)
            {
                //Zero out the visibility setter
                BindingOperations.ClearBinding(Component, Expander.VisibilityProperty);
                //Build the multibindings
                MultiBinding mb = new MultiBinding();
                // With TwoWay, values set on Visibility flow back through the converter's
                // ConvertBack.
                mb.Mode = BindingMode.TwoWay;
                mb.Converter = mvc;

                //bind self
                Binding bForm = new Binding(".");
                // Path "." with a Self source passes the expander object itself as the first
                // value.
                bForm.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                mb.Bindings.Add(bForm);

                //bind listview's selected item
                Binding bList = new Binding("SelectedItem");
                // The list view is found by the expander's name with exp_ swapped for lv_, so
                // exp_Orders gives lv_Orders, and a name without exp_ is used unchanged. The name
                // is read once when the binding is built, so renaming the expander later does not
                // retarget it.
                bList.ElementName = this.Component.Name.Replace("exp_", "lv_");
                mb.Bindings.Add(bList);

                //add multibindings
                BindingOperations.SetBinding(this.Component, Expander.VisibilityProperty, mb);
            }
        }

        #region Constructors and Destructors

        public ExpanderProxy(Expander component)
        {
            // Null is rejected before any subscription is made.
            if (component == null)
                throw new ArgumentNullException("component");

            this.component = component;
            // Subscribes directly rather than through the Component setter, since there is nothing
            // yet to release.
            CaptureComponent(this.component);

            //Check for an existing Expander Binding
            BindingBase b = BindingOperations.GetBindingBase(Component, UIElement.VisibilityProperty);
            // Any existing Visibility binding, the list view multi-binding that this proxy builds
            // included, sets the flag. The setter then rebuilds it as the list view multi-binding.
            AddListViewVisibilityConverter = !(b == null);
        }

        #region Private helpers

        /// <summary>
        /// Each descriptor is looked up for the Expander type and a per-instance handler is added.
        /// The subscription lasts until ReleaseComponent removes the same handler from the same
        /// expander.
        /// </summary>
        private void CaptureComponent(Expander expander)
        {
            this.dpdHeader = DependencyPropertyDescriptor.FromProperty(HeaderedContentControl.HeaderProperty, typeof(Expander));
            this.dpdHeader.AddValueChanged(expander, OnHeaderChanged);

            this.dpdFontFamily = DependencyPropertyDescriptor.FromProperty(Control.FontFamilyProperty, typeof(Expander));
            this.dpdFontFamily.AddValueChanged(expander, OnFontFamilyChanged);

            this.dpdFontStyle = DependencyPropertyDescriptor.FromProperty(Control.FontStyleProperty, typeof(Expander));
            this.dpdFontStyle.AddValueChanged(expander, OnFontStyleChanged);

            this.dpdFontSize = DependencyPropertyDescriptor.FromProperty(Control.FontSizeProperty, typeof(Expander));
            this.dpdFontSize.AddValueChanged(expander, OnFontSizeChanged);

            this.dpdFontWeight = DependencyPropertyDescriptor.FromProperty(Control.FontWeightProperty, typeof(Expander));
            this.dpdFontWeight.AddValueChanged(expander, OnFontWeightChanged);

            this.dpdBackground = DependencyPropertyDescriptor.FromProperty(Control.BackgroundProperty, typeof(Expander));
            this.dpdBackground.AddValueChanged(expander, OnBackgroundChanged);

            this.dpdForeground = DependencyPropertyDescriptor.FromProperty(Control.ForegroundProperty, typeof(Expander));
            this.dpdForeground.AddValueChanged(expander, OnForegroundChanged);

            this.dpdMargin = DependencyPropertyDescriptor.FromProperty(FrameworkElement.MarginProperty, typeof(Expander));
            this.dpdMargin.AddValueChanged(expander, OnMarginChanged);

            this.dpdVisibility = DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(Expander));
            this.dpdVisibility.AddValueChanged(expander, OnVisibilityChanged);

            this.dpdName = DependencyPropertyDescriptor.FromProperty(FrameworkElement.NameProperty, typeof(Expander));
            this.dpdName.AddValueChanged(expander, OnNameChanged);
        }

        /// <summary>
        /// Each block checks its field first, so releasing twice, or after Dispose, does nothing.
        /// </summary>
        private void ReleaseComponent(Expander expander)
        {
            if (this.dpdHeader != null)
            {
                this.dpdHeader.RemoveValueChanged(expander, OnHeaderChanged);
                this.dpdHeader = null;
            }

            if (this.dpdFontFamily != null)
            {
                this.dpdFontFamily.RemoveValueChanged(expander, OnFontFamilyChanged);
                this.dpdFontFamily = null;
            }

            if (this.dpdFontStyle != null)
            {
                this.dpdFontStyle.RemoveValueChanged(expander, OnFontStyleChanged);
                this.dpdFontStyle = null;
            }

            if (this.dpdFontSize != null)
            {
                this.dpdFontSize.RemoveValueChanged(expander, OnFontSizeChanged);
                this.dpdFontSize = null;
            }

            if (this.dpdFontWeight != null)
            {
                this.dpdFontWeight.RemoveValueChanged(expander, OnFontWeightChanged);
                this.dpdFontWeight = null;
            }

            if (this.dpdBackground != null)
            {
                this.dpdBackground.RemoveValueChanged(expander, OnBackgroundChanged);
                this.dpdBackground = null;
            }

            if (this.dpdForeground != null)
            {
                this.dpdForeground.RemoveValueChanged(expander, OnForegroundChanged);
                this.dpdForeground = null;
            }

            if (this.dpdMargin != null)
            {
                this.dpdMargin.RemoveValueChanged(expander, OnMarginChanged);
                this.dpdMargin = null;
            }

            if (this.dpdVisibility != null)
            {
                this.dpdVisibility.RemoveValueChanged(expander, OnVisibilityChanged);
                this.dpdVisibility = null;
            }

            if (this.dpdName != null)
            {
                this.dpdName.RemoveValueChanged(expander, OnNameChanged);
                this.dpdName = null;
            }
        }

        /// <summary>
        /// Each handler ignores its arguments and raises the notification for the proxy property
        /// that wraps the changed dependency property, so the grid re-reads the value from the
        /// expander.
        /// </summary>
        private void OnHeaderChanged(object sender, EventArgs e) { this.NotifyPropertyChanged(x => this.Header); }
        private void OnFontFamilyChanged(object sender, EventArgs e) { this.NotifyPropertyChanged(x => this.FontFamily); }
        private void OnFontStyleChanged(object sender, EventArgs e) { this.NotifyPropertyChanged(x => this.FontStyle); }
        private void OnFontSizeChanged(object sender, EventArgs e) { this.NotifyPropertyChanged(x => this.FontSize); }
        private void OnFontWeightChanged(object sender, EventArgs e) { this.NotifyPropertyChanged(x => this.FontWeight); }
        private void OnBackgroundChanged(object sender, EventArgs e) { this.NotifyPropertyChanged(x => this.Background); }
        private void OnForegroundChanged(object sender, EventArgs e) { this.NotifyPropertyChanged(x => this.Foreground); }
        private void OnMarginChanged(object sender, EventArgs e) { this.NotifyPropertyChanged(x => this.Margin); }
        private void OnVisibilityChanged(object sender, EventArgs e) { this.NotifyPropertyChanged(x => this.Visibility); }
        private void OnNameChanged(object sender, EventArgs e) { this.NotifyPropertyChanged(x => this.Name); }

        #endregion

        /// <summary>
        /// Dispose(false) only marks the proxy disposed and leaves the subscriptions alone, since
        /// other managed objects may already have been finalized.
        /// </summary>
        ~ExpanderProxy()
        {
            Dispose(false);
        }

        #endregion

        #region IDisposable methods

        /// <summary>
        /// Set by the first Dispose call; later calls return at once.
        /// </summary>
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do, so it is skipped.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposed) return;
            // Only the explicit Dispose path unsubscribes from the expander.
            if (disposing)
            {
                ReleaseComponent(this.component);
            }

            disposed = true;
        }

        #endregion
    }
}
