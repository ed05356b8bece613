/*
 * Wraps one GroupBox so a property grid can edit it. Each public property reads or writes the
 * matching dependency property directly on the wrapped control, and no copy is kept here.
 * CaptureComponent subscribes a value-changed handler to ten of those properties. Each handler
 * raises the base class's property-changed notification for the matching proxy property, so
 * changes made to the control elsewhere appear in the grid. ReleaseComponent removes those
 * subscriptions; it runs when Component is replaced and from Dispose(true). The descriptor fields
 * are the state that links capture to release.
 */
namespace WPFFormDesigner.WPFPropertyGridProxies
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml.Serialization;

    /// <summary>
    /// GroupBox Proxy Class.
    /// </summary>
    internal class GroupBoxProxy : WPFControlBindingModelBase, IDisposable
    {
        #region Fields
        /// <summary>
        /// Core Component.
        /// </summary>
        private GroupBox component;
        /// <summary>
        /// Each descriptor field holds the descriptor that subscribed one handler, so
        /// ReleaseComponent can later remove that same handler. A null field means nothing is
        /// currently subscribed for that property.
        /// </summary>
        private DependencyPropertyDescriptor dpdHeader;

        // General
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

        #region Properties
        /// <summary>
        /// Component Bound to this Proxy Object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), XmlIgnore, Browsable(false)]
        public System.Windows.Controls.GroupBox Component
        {
            get
            {
                return this.component;
            }
            // Order matters here. The old control is released while the field still points at it,
            // because RemoveValueChanged must get the same instance that was subscribed; only then
            // is the new control stored and captured. For example, after switching from box A to
            // box B, a FontSize change on A raises nothing, while one on B raises a FontSize
            // notification.
            set
            {
                this.ReleaseComponent(this.component);
                this.component = value;
                this.CaptureComponent(this.component);
            }
        }

        /// <summary>
        /// Header.
        /// </summary>
        public string Header
        {
            get
            {
                // The as cast yields null, rather than throwing, whenever the header holds
                // non-string content such as a UIElement.
                return this.component.GetValue(GroupBox.HeaderProperty) as string;
            }
            set
            {
                // This writes a local value on the control, and the watched descriptor then fires
                // OnHeaderChanged. A set made through the proxy therefore also comes back as a
                // Header notification.
                this.component.SetValue(GroupBox.HeaderProperty, value);
            }
        }

        /// <summary>
        /// Font for GroupBox.Header
        /// </summary>
        public FontFamily FontFamily
        {
            get
            {
                // GroupBox.FontFamilyProperty is the inherited Control field, which is the same
                // one CaptureComponent watches, so the getter, setter and change handler all refer
                // to one property.
                return this.component.GetValue(GroupBox.FontFamilyProperty) as FontFamily;
            }
            set
            {
                this.component.SetValue(GroupBox.FontFamilyProperty, value);
            }
        }

        /// <summary>
        /// Font Style.
        /// </summary>
        public System.Windows.FontStyle FontStyle
        {
            get
            {
                // Struct-typed properties such as FontStyle, FontWeight, Margin and Visibility
                // unbox with a direct cast; their dependency properties return either a set value
                // or the type's default.
                return (System.Windows.FontStyle)this.component.GetValue(GroupBox.FontStyleProperty);
            }
            set
            {
                this.component.SetValue(GroupBox.FontStyleProperty, value);
            }
        }

        /// <summary>
        /// Font Size.
        /// </summary>
        public double FontSize
        {
            get
            {
                return (double)this.component.GetValue(GroupBox.FontSizeProperty);
            }
            set
            {
                this.component.SetValue(GroupBox.FontSizeProperty, value);
            }
        }

        /// <summary>
        /// Font Weight.
        /// </summary>
        public FontWeight FontWeight
        {
            get
            {
                return (FontWeight)this.component.GetValue(GroupBox.FontWeightProperty);
            }
            set
            {
                this.component.SetValue(GroupBox.FontWeightProperty, value);
            }
        }

        /// <summary>
        /// Background Color.
        /// </summary>
        public SolidColorBrush Background
        {
            get
            {
                // This returns null when the background is any brush other than a SolidColorBrush,
                // such as a gradient or image brush, or when no background is set.
                return this.component.GetValue(GroupBox.BackgroundProperty) as SolidColorBrush;
            }
            set
            {
                this.component.SetValue(GroupBox.BackgroundProperty, value);
            }
        }

        /// <summary>
        /// Foreground Color.
        /// </summary>
        public SolidColorBrush Foreground
        {
            get
            {
                // Like Background, this getter only exposes solid colours; any other brush type
                // reads back as null.
                return this.component.GetValue(GroupBox.ForegroundProperty) as SolidColorBrush;
            }
            set
            {
                this.component.SetValue(GroupBox.ForegroundProperty, value);
            }
        }

        /// <summary>
        /// Margin.
        /// </summary>
        public Thickness Margin
        {
            get
            {
                return (Thickness)this.component.GetValue(GroupBox.MarginProperty);
            }
            set
            {
                this.component.SetValue(GroupBox.MarginProperty, value);
            }
        }

        /// <summary>
        /// Visibility
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return (Visibility)this.component.GetValue(GroupBox.VisibilityProperty);
            }
            set
            {
                this.component.SetValue(GroupBox.VisibilityProperty, value);
            }
        }

        /// <summary>
        /// Name.
        /// </summary>
        public string Name
        {
            get
            {
                return (string)this.component.GetValue(GroupBox.NameProperty);
            }
            set
            {
                this.component.SetValue(GroupBox.NameProperty, value);
            }
        }
        
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor which accepts Component Passed in.
        /// </summary>
        /// <param name="component"></param>
        public GroupBoxProxy(GroupBox component)
        {
            // Init Component
            if (component == null)
                throw new ArgumentNullException("component");

            // The null check above means CaptureComponent below always subscribes to a real
            // control. The field is set directly, not through Component, because at this point
            // there is no earlier control to release.
            this.component = component;

            // Need to Capture Events on Grid.
            CaptureComponent(this.component);
        }
        #endregion

        #region Base Methods
        /// <summary>
        /// For each watched property, this looks up the descriptor as registered on GroupBox and
        /// adds a handler bound to this one control instance. Each call should be paired with a
        /// later ReleaseComponent on the same control; otherwise handlers stay attached to it.
        /// </summary>
        private void CaptureComponent(GroupBox groupBox)
        {
            // HeaderedContentControl.HeaderProperty is the same field the Header property reads as
            // GroupBox.HeaderProperty, because GroupBox derives from HeaderedContentControl.
            this.dpdHeader = DependencyPropertyDescriptor.FromProperty(HeaderedContentControl.HeaderProperty, typeof(GroupBox));
            this.dpdHeader.AddValueChanged(groupBox, this.OnHeaderChanged);

            this.dpdFontFamily = DependencyPropertyDescriptor.FromProperty(Control.FontFamilyProperty, typeof(GroupBox));
            this.dpdFontFamily.AddValueChanged(groupBox, this.OnFontFamilyChanged);

            this.dpdFontStyle = DependencyPropertyDescriptor.FromProperty(Control.FontStyleProperty, typeof(GroupBox));
            this.dpdFontStyle.AddValueChanged(groupBox, this.OnFontStyleChanged);

            this.dpdFontSize = DependencyPropertyDescriptor.FromProperty(Control.FontSizeProperty, typeof(GroupBox));
            this.dpdFontSize.AddValueChanged(groupBox, this.OnFontSizeChanged);

            this.dpdFontWeight = DependencyPropertyDescriptor.FromProperty(Control.FontWeightProperty, typeof(GroupBox));
            this.dpdFontWeight.AddValueChanged(groupBox, this.OnFontWeightChanged);

            this.dpdBackground = DependencyPropertyDescriptor.FromProperty(Control.BackgroundProperty, typeof(GroupBox));
            this.dpdBackground.AddValueChanged(groupBox, this.OnBackgroundChanged);

            this.dpdForeground = DependencyPropertyDescriptor.FromProperty(Control.ForegroundProperty, typeof(GroupBox));
            this.dpdForeground.AddValueChanged(groupBox, this.OnForegroundChanged);

            this.dpdMargin = DependencyPropertyDescriptor.FromProperty(FrameworkElement.MarginProperty, typeof(GroupBox));
            this.dpdMargin.AddValueChanged(groupBox, this.OnMarginChanged);

            this.dpdVisibility = DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(GroupBox));
            this.dpdVisibility.AddValueChanged(groupBox, this.OnVisibilityChanged);

            this.dpdName = DependencyPropertyDescriptor.FromProperty(FrameworkElement.NameProperty, typeof(GroupBox));
            this.dpdName.AddValueChanged(groupBox, this.OnNameChanged);
        }

        /// <summary>
        /// Release all Event Handlers from Captured Component.
        /// </summary>
        /// <param name="groupBox"></param>
        private void ReleaseComponent(GroupBox groupBox)
        {
            // Each block unsubscribes only if its descriptor is set, then nulls the field. A
            // second release in a row therefore does nothing, and it never calls
            // RemoveValueChanged for a handler that was not added.
            if (this.dpdHeader != null)
            {
                this.dpdHeader.RemoveValueChanged(groupBox, this.OnHeaderChanged);
                this.dpdHeader = null;
            }

            if (this.dpdFontFamily != null)
            {
                this.dpdFontFamily.RemoveValueChanged(groupBox, this.OnFontFamilyChanged);
                this.dpdFontFamily = null;
            }

            if (this.dpdFontStyle != null)
            {
                this.dpdFontStyle.RemoveValueChanged(groupBox, this.OnFontStyleChanged);
                this.dpdFontStyle = null;
            }

            if (this.dpdFontSize != null)
            {
                this.dpdFontSize.RemoveValueChanged(groupBox, this.OnFontSizeChanged);
                this.dpdFontSize = null;
            }

            if (this.dpdFontWeight != null)
            {
                this.dpdFontWeight.RemoveValueChanged(groupBox, this.OnFontWeightChanged);
                this.dpdFontWeight = null;
            }

            if (this.dpdBackground != null)
            {
                this.dpdBackground.RemoveValueChanged(groupBox, this.OnBackgroundChanged);
                this.dpdBackground = null;
            }

            if (this.dpdForeground != null)
            {
                this.dpdForeground.RemoveValueChanged(groupBox, this.OnForegroundChanged);
                this.dpdForeground = null;
            }

            if (this.dpdMargin != null)
            {
                this.dpdMargin.RemoveValueChanged(groupBox, this.OnMarginChanged);
                this.dpdMargin = null;
            }

            if (this.dpdVisibility != null)
            {
                this.dpdVisibility.RemoveValueChanged(groupBox, this.OnVisibilityChanged);
                this.dpdVisibility = null;
            }

            if (this.dpdName != null)
            {
                this.dpdName.RemoveValueChanged(groupBox, this.OnNameChanged);
                this.dpdName = null;
            }
        }

        private void OnHeaderChanged(object sender, EventArgs e)
        {
            // Handlers ignore the sender and arguments. They only re-announce the proxy property,
            // so bindings to it read the control's current value again through the getter.
            NotifyPropertyChanged(x => Header);
        }

        private void OnFontFamilyChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => FontFamily);
        }

        private void OnFontStyleChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => FontStyle);
        }

        private void OnFontSizeChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => FontSize);
        }

        private void OnFontWeightChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => FontWeight);
        }

        private void OnBackgroundChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Background);
        }

        private void OnForegroundChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Foreground);
        }

        private void OnMarginChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Margin);
        }

        private void OnVisibilityChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Visibility);
        }

        private void OnNameChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Name);
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// The finalizer calls Dispose(false), which skips ReleaseComponent and only sets the flag;
        /// handlers are removed only through an explicit Dispose().
        /// </summary>
        ~GroupBoxProxy()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Interface IDispoable.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is suppressed after the release, so the finalizer does not run
            // Dispose(false) later for this object.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This flag is set by the first Dispose call, and every later call returns at once.
        /// </summary>
        private bool disposed = false;

        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // Only the disposing path touches the control and the descriptors, since those are
            // other managed objects.
            if (disposing)
            {
                this.ReleaseComponent(this.component);
            }

            this.disposed = true;
        }
        #endregion
    }
}
