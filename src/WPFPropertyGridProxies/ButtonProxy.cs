/*
 * Wraps a WPF Button so a property grid can edit seven of its dependency properties through plain
 * CLR properties, and keeps the grid current when the button changes from elsewhere. Each getter
 * and setter goes straight to the button's dependency property, so no values are cached.
 * CaptureComponent subscribes one handler per property through DependencyPropertyDescriptor, and
 * each handler forwards the change to the base class's NotifyPropertyChanged under the matching
 * property name. ReleaseComponent undoes those subscriptions when Component is reassigned or
 * Dispose is called.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

namespace WPFFormDesigner.WPFPropertyGridProxies
{
    public class ButtonProxy : WPFControlBindingModelBase, IDisposable
    {
        /// <summary>
        /// The wrapped button: every property below reads and writes it, and the handlers in the
        /// descriptor fields are registered against it.
        /// </summary>
        Button component;
        /// <summary>
        /// Each descriptor is non-null only while its handler is registered, and ReleaseComponent
        /// clears it, so releasing twice does nothing.
        /// </summary>
        DependencyPropertyDescriptor dpdHeight, dpdWidth, dpdContent, dpdName, dpdBackground, dpdForeground, dpdFontWeight;

        /// <summary>
        /// Hidden from the grid and from XML serialization. The setter unsubscribes from the old
        /// button before it replaces the field, because RemoveValueChanged must be given the same
        /// button the handlers were added to.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Button Component { get => component; set { ReleaseComponent(component); component = value; CaptureComponent(component); } }

        /// <summary>
        /// Reads the local or default value, so an unset width comes back as double.NaN, the WPF
        /// default, not the rendered width.
        /// </summary>
        public double Width
        {
            get
            {
                return (double)(component.GetValue(Button.WidthProperty));
            }
            set
            {
                component.SetValue(Button.WidthProperty, value);
            }
        }

        public double Height
        {
            get
            {
                return (double)(component.GetValue(Button.HeightProperty));
            }
            set
            {
                component.SetValue(Button.HeightProperty, value);
            }
        }

        /// <summary>
        /// Content that is not a string is returned as its ToString text, and null content as null;
        /// the setter replaces any existing content with the string.
        /// </summary>
        public string Content
        {
            get
            {
                return component.GetValue(Button.ContentProperty)?.ToString();
            }
            set
            {
                component.SetValue(Button.ContentProperty, value);
            }
        }

        public string Name
        {
            get
            {
                return component.GetValue(Button.NameProperty).ToString();
            }
            set
            {
                component.SetValue(Button.NameProperty, value);
            }
        }

        /// <summary>
        /// Returns null when the brush is not a SolidColorBrush, for example a gradient brush.
        /// </summary>
        public SolidColorBrush Background
        {
            get
            {
                return component.GetValue(Button.BackgroundProperty) as SolidColorBrush;
            }
            set
            {
                component.SetValue(Button.BackgroundProperty, value);
            }
        }

        public SolidColorBrush Foreground
        {
            get
            {
                return component.GetValue(Button.ForegroundProperty) as SolidColorBrush;
            }
            set
            {
                component.SetValue(Button.ForegroundProperty, value);
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                return (FontWeight)component.GetValue(Button.FontWeightProperty);
            }
            set
            {
                component.SetValue(Button.FontWeightProperty, value);
            }
        }


        /// <summary>
        /// Set by Dispose(bool) and never reset, so later calls return early and the handlers are
        /// released at most once.
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// Rejects null, then subscribes at once, so a new proxy reports changes without any
        /// further call.
        /// </summary>
        public ButtonProxy(Button component)
        {
            if (component == null) throw new ArgumentNullException("component");
            this.component = component;
            CaptureComponent(this.component);
        }

        /// <summary>
        /// Adds one value-changed handler per wrapped property. WPF's property system holds these
        /// handlers, so the proxy stays referenced until ReleaseComponent removes them.
        /// </summary>
        void CaptureComponent(Button button)
        {
            dpdHeight = DependencyPropertyDescriptor.FromProperty(Button.HeightProperty, typeof(Button));
            dpdHeight.AddValueChanged(button, this.OnHeightChanged);

            dpdWidth = DependencyPropertyDescriptor.FromProperty(Button.WidthProperty, typeof(Button));
            dpdWidth.AddValueChanged(button, this.OnWidthChanged);

            dpdContent = DependencyPropertyDescriptor.FromProperty(Button.ContentProperty, typeof(Button));
            dpdContent.AddValueChanged(button, this.OnContentChanged);

            dpdName = DependencyPropertyDescriptor.FromProperty(Button.NameProperty, typeof(Button));
            dpdName.AddValueChanged(button, this.OnNameChanged);

            dpdBackground = DependencyPropertyDescriptor.FromProperty(Button.BackgroundProperty, typeof(Button));
            dpdBackground.AddValueChanged(button, this.OnBackgroundChanged);

            dpdForeground = DependencyPropertyDescriptor.FromProperty(Button.ForegroundProperty, typeof(Button));
            dpdForeground.AddValueChanged(button, this.OnForegroundChanged);

            dpdFontWeight = DependencyPropertyDescriptor.FromProperty(Button.FontWeightProperty, typeof(Button));
            dpdFontWeight.AddValueChanged(button, this.OnFontWeightChanged);
        }

        /// <summary>
        /// Removes each handler that is still registered and clears its descriptor, skipping fields
        /// that are already null.
        /// </summary>
        void ReleaseComponent(Button button)
        {
            if (dpdHeight != null)
            {
                dpdHeight.RemoveValueChanged(button, this.OnHeightChanged);
                dpdHeight = null;
            }
            if (dpdWidth != null)
            {
                dpdWidth.RemoveValueChanged(button, this.OnWidthChanged);
                dpdWidth = null;
            }
            if (dpdContent != null)
            {
                dpdContent.RemoveValueChanged(button, this.OnContentChanged);
                dpdContent = null;
            }
            if (dpdName != null)
            {
                dpdName.RemoveValueChanged(button, this.OnNameChanged);
                dpdName = null;
            }
            if (dpdBackground != null)
            {
                dpdBackground.RemoveValueChanged(button, this.OnBackgroundChanged);
                dpdBackground = null;
            }
            if (dpdForeground != null)
            {
                dpdForeground.RemoveValueChanged(button, this.OnForegroundChanged);
                dpdForeground = null;
            }
            if (dpdFontWeight != null)
            {
                dpdFontWeight.RemoveValueChanged(button, this.OnFontWeightChanged);
                dpdFontWeight = null;
            }
        }

        /// <summary>
        /// Each handler ignores sender and arguments and passes an expression naming only its own
        /// property, so one change raises one notification.
        /// </summary>
        void OnHeightChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => Height);
        }

        void OnWidthChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => Width);
        }

        void OnContentChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => Content);
        }

        void OnNameChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => Name);
        }

        void OnBackgroundChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => Background);
        }

        void OnForegroundChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => Foreground);
        }

        void OnFontWeightChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => FontWeight);
        }

        /// <summary>
        /// Passes false, so finalization only marks the proxy disposed and leaves the handlers in
        /// place; they are removed only by an explicit Dispose call.
        /// </summary>
        ~ButtonProxy()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The component field is kept, so after disposal the properties still read and write the
        /// button, but changes are no longer reported.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                ReleaseComponent(component);
            }
            disposed = true;
        }
    }
}
