using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

namespace WPFFormDesigner.WPFPropertyGridProxies
{
    /// <summary>
    /// Presents a WPF RadioButton to a property grid as seven plain properties covering content,
    /// font, foreground and check state, each reading or writing the button's dependency property
    /// live. Changes made to the button from anywhere are observed through
    /// DependencyPropertyDescriptor value-changed handlers and forwarded to the base class's
    /// NotifyPropertyChanged under the matching name. Handlers are subscribed in the constructor
    /// and whenever Component is assigned, and removed before reassignment and on Dispose.
    /// </summary>
    public class RadioButtonProxy : WPFControlBindingModelBase, IDisposable
    {
        /// <summary>
        /// The wrapped radio button; all properties and all handler registrations refer to it.
        /// </summary>
        RadioButton component;
        /// <summary>
        /// Each descriptor is non-null only while its handler is registered, and ReleaseComponent
        /// clears it after removing that handler.
        /// </summary>
        DependencyPropertyDescriptor dpdContent, dpdFontFamily, dpdFontStyle, dpdFontSize, dpdFontWeight, dpdForeground, dpdIsChecked;
        /// <summary>
        /// Kept out of the grid and the XML output. The setter must release before it overwrites
        /// the field, since handlers can only be removed from the button they were added to.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlIgnore]
        public RadioButton Component
        {
            get
            {
                return component;
            }
            set
            {
                ReleaseComponent(component);
                component = value;
                CaptureComponent(component);
            }
        }

        /// <summary>
        /// Content that is not a string comes back as its ToString text, and null content returns
        /// null.
        /// </summary>
        public string Content
        {
            get
            {
                return component.GetValue(RadioButton.ContentProperty)?.ToString();
            }
            set
            {
                component.SetValue(RadioButton.ContentProperty, value);
            }
        }

        public FontFamily FontFamily
        {
            get
            {
                return component.GetValue(RadioButton.FontFamilyProperty) as FontFamily;
            }
            set
            {
                component.SetValue(RadioButton.FontFamilyProperty, value);
            }
        }

        /// <summary>
        /// FontStyle is a struct, so the getter unboxes with a direct cast rather than with as.
        /// </summary>
        public FontStyle FontStyle
        {
            get
            {
                return (FontStyle)component.GetValue(RadioButton.FontStyleProperty);
            }
            set
            {
                component.SetValue(RadioButton.FontStyleProperty, value);
            }
        }

        /// <summary>
        /// Reads the effective value, so an unset size returns the inherited or default font size.
        /// </summary>
        public double FontSize
        {
            get
            {
                return (double)(component.GetValue(RadioButton.FontSizeProperty));
            }
            set
            {
                component.SetValue(RadioButton.FontSizeProperty, value);
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                return (FontWeight)(component.GetValue(RadioButton.FontWeightProperty));
            }
            set
            {
                component.SetValue(RadioButton.FontWeightProperty, value);
            }
        }

        /// <summary>
        /// A brush that is not solid, such as a gradient, reads as null here.
        /// </summary>
        public SolidColorBrush Foreground
        {
            get
            {
                return component.GetValue(RadioButton.ForegroundProperty) as SolidColorBrush;
            }
            set
            {
                component.SetValue(RadioButton.ForegroundProperty, value);
            }
        }

        /// <summary>
        /// Nullable because a three-state toggle can be indeterminate: reading null means that
        /// state, and assigning null sets it.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return component.GetValue(RadioButton.IsCheckedProperty) as bool?;
            }
            set
            {
                component.SetValue(RadioButton.IsCheckedProperty, value);
            }
        }

        /// <summary>
        /// Guards Dispose(bool) so the handlers are released once; the flag is never reset.
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// Refuses null up front; otherwise the proxy subscribes immediately.
        /// </summary>
        public RadioButtonProxy(RadioButton component)
        {
            if (component == null) throw new ArgumentNullException("component");
            this.component = component;
            CaptureComponent(this.component);
        }

        /// <summary>
        /// Registers one handler per exposed property. WPF's property system keeps a reference to
        /// each, so the proxy stays reachable until the handlers are removed.
        /// </summary>
        void CaptureComponent(RadioButton button)
        {
            dpdContent = DependencyPropertyDescriptor.FromProperty(RadioButton.ContentProperty, typeof(RadioButton));
            dpdContent.AddValueChanged(button, this.OnContentChanged);

            dpdFontFamily = DependencyPropertyDescriptor.FromProperty(RadioButton.FontFamilyProperty, typeof(RadioButton));
            dpdFontFamily.AddValueChanged(button, this.OnFontFamilyChanged);

            dpdFontStyle = DependencyPropertyDescriptor.FromProperty(RadioButton.FontStyleProperty, typeof(RadioButton));
            dpdFontStyle.AddValueChanged(button, this.OnFontStyleChanged);

            dpdFontSize = DependencyPropertyDescriptor.FromProperty(RadioButton.FontSizeProperty, typeof(RadioButton));
            dpdFontSize.AddValueChanged(button, this.OnFontSizeChanged);

            dpdFontWeight = DependencyPropertyDescriptor.FromProperty(RadioButton.FontWeightProperty, typeof(RadioButton));
            dpdFontWeight.AddValueChanged(button, this.OnFontWeightChanged);

            dpdForeground = DependencyPropertyDescriptor.FromProperty(RadioButton.ForegroundProperty, typeof(RadioButton));
            dpdForeground.AddValueChanged(button, this.OnForegroundChanged);

            dpdIsChecked = DependencyPropertyDescriptor.FromProperty(RadioButton.IsCheckedProperty, typeof(RadioButton));
            dpdIsChecked.AddValueChanged(button, this.OnIsCheckedChanged);
        }

        /// <summary>
        /// Calling it again after a release does nothing, because each descriptor is checked and
        /// then cleared.
        /// </summary>
        void ReleaseComponent(RadioButton button)
        {
            if (dpdContent != null)
            {
                dpdContent.RemoveValueChanged(button, this.OnContentChanged);
                dpdContent = null;
            }
            if (dpdFontFamily != null)
            {
                dpdFontFamily.RemoveValueChanged(button, this.OnFontFamilyChanged);
                dpdFontFamily = null;
            }
            if (dpdFontStyle != null)
            {
                dpdFontStyle.RemoveValueChanged(button, this.OnFontStyleChanged);
                dpdFontStyle = null;
            }
            if (dpdFontSize != null)
            {
                dpdFontSize.RemoveValueChanged(button, this.OnFontSizeChanged);
                dpdFontSize = null;
            }
            if (dpdFontWeight != null)
            {
                dpdFontWeight.RemoveValueChanged(button, this.OnFontWeightChanged);
                dpdFontWeight = null;
            }
            if (dpdForeground != null)
            {
                dpdForeground.RemoveValueChanged(button, this.OnForegroundChanged);
                dpdForeground = null;
            }
            if (dpdIsChecked != null)
            {
                dpdIsChecked.RemoveValueChanged(button, this.OnIsCheckedChanged);
                dpdIsChecked = null;
            }
        }

        /// <summary>
        /// Handlers discard sender and arguments, and each names only its own property, so one
        /// change raises one notification.
        /// </summary>
        void OnContentChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => Content);
        }

        void OnFontFamilyChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => FontFamily);
        }

        void OnFontStyleChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => FontStyle);
        }

        void OnFontSizeChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => FontSize);
        }

        void OnFontWeightChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => FontWeight);
        }

        void OnForegroundChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => Foreground);
        }

        /// <summary>
        /// Checking another radio button in the same group sets this one's IsChecked to false, so
        /// this handler also runs without a direct click.
        /// </summary>
        void OnIsCheckedChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(x => IsChecked);
        }

        /// <summary>
        /// Passes false, so finalization only sets the disposed flag; the handlers are removed only
        /// by an explicit Dispose call.
        /// </summary>
        ~RadioButtonProxy()
        {
            Dispose(false);
        }

        /// <summary>
        /// Finalization is suppressed after the handlers are released, since the finalizer would
        /// have nothing left to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The component reference survives disposal, so the properties keep working, but changes
        /// are no longer reported.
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
