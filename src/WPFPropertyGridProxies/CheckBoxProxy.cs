/*
 * Wraps a WPF CheckBox so a property grid can edit it through plain CLR properties, each of which
 * reads or writes the matching dependency property on the wrapped control. Because values can also
 * change on the control itself, CaptureComponent subscribes one value-changed handler per mirrored
 * property, and each handler raises a property-changed notice for the proxy property of the same
 * name so the grid refreshes. ReleaseComponent removes those subscriptions and must run against
 * the same control that was captured. For that reason the Component setter releases the old
 * control before storing and capturing the new one. Dispose runs the release once; the finalizer
 * path skips it.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace WPFFormDesigner.WPFPropertyGridProxies
{
    public class CheckBoxProxy : WPFControlBindingModelBase, IDisposable
    {
        /// <summary>
        /// The wrapped control; the constructor rejects null, and every CLR property below reads or
        /// writes through it.
        /// </summary>
        private System.Windows.Controls.CheckBox component;

        #region Attached Properties Mirrored in Proxy

        /// <summary>
        /// Descriptors are kept so ReleaseComponent can remove exactly the handlers
        /// CaptureComponent added; a null field means that subscription has already been removed.
        /// </summary>
        DependencyPropertyDescriptor dpdHeight;
        DependencyPropertyDescriptor dpdWidth;
        DependencyPropertyDescriptor dpdContent;

        DependencyPropertyDescriptor dpdFontFamily;       // Value: System.Windows.Media.FontFamily
        DependencyPropertyDescriptor dpdFontStyle;        // Value: FontStyle
        DependencyPropertyDescriptor dpdFontSize;         // Value: double
        DependencyPropertyDescriptor dpdFontWeight;       // Value: FontWeight

        DependencyPropertyDescriptor dpdForeground;       // Value: SolidColorBrush

        DependencyPropertyDescriptor dpdIsChecked;   

        #endregion

        /// <summary>
        /// Throws ArgumentNullException for a null control, then subscribes right away, so edits
        /// made directly on the control are forwarded from the moment the proxy exists.
        /// </summary>
        public CheckBoxProxy(System.Windows.Controls.CheckBox component)
        {
            if (component == null) throw new ArgumentNullException("component");    // DNW @ DSGN-TIME

            this.component = component;

            // Capture Component: wics() AttachedProperty event handlers and mirrored Properties
            CaptureComponent(this.component);
        }

        #region Capture Component: wics() AttachedProperty event handlers and mirrored Properties
        /// <summary>
        /// AddValueChanged registers the handler for this particular control instance only, so each
        /// proxy hears just its own check box. To mirror another property, add a descriptor field,
        /// a subscription here, the matching removal in ReleaseComponent, a handler and a CLR
        /// property.
        /// </summary>
        private void CaptureComponent(System.Windows.Controls.CheckBox checkBox)
        {
            dpdHeight = DependencyPropertyDescriptor.FromProperty(CheckBox.HeightProperty, typeof(System.Windows.Controls.CheckBox));
            dpdHeight.AddValueChanged(checkBox, OnHeightChanged);

            dpdWidth = DependencyPropertyDescriptor.FromProperty(CheckBox.WidthProperty, typeof(System.Windows.Controls.CheckBox));
            dpdWidth.AddValueChanged(checkBox, OnWidthChanged);


            dpdContent = DependencyPropertyDescriptor.FromProperty(CheckBox.ContentProperty, typeof(System.Windows.Controls.CheckBox));
            dpdContent.AddValueChanged(checkBox, OnContentChanged);

            dpdFontFamily = DependencyPropertyDescriptor.FromProperty(CheckBox.FontFamilyProperty, typeof(System.Windows.Controls.CheckBox));
            dpdFontFamily.AddValueChanged(checkBox, OnFontFamilyChanged);

            dpdFontStyle = DependencyPropertyDescriptor.FromProperty(CheckBox.FontStyleProperty, typeof(System.Windows.Controls.CheckBox));
            dpdFontStyle.AddValueChanged(checkBox, OnFontStyleChanged);

            dpdFontSize = DependencyPropertyDescriptor.FromProperty(CheckBox.FontSizeProperty, typeof(System.Windows.Controls.CheckBox));
            dpdFontSize.AddValueChanged(checkBox, OnFontSizeChanged);

            dpdFontWeight = DependencyPropertyDescriptor.FromProperty(CheckBox.FontWeightProperty, typeof(System.Windows.Controls.CheckBox));
            dpdFontWeight.AddValueChanged(checkBox, OnFontWeightChanged);

            dpdForeground = DependencyPropertyDescriptor.FromProperty(CheckBox.ForegroundProperty, typeof(System.Windows.Controls.CheckBox));
            dpdForeground.AddValueChanged(checkBox, OnForegroundChanged);

            dpdIsChecked = DependencyPropertyDescriptor.FromProperty(CheckBox.IsCheckedProperty, typeof(System.Windows.Controls.CheckBox));
            dpdIsChecked.AddValueChanged(checkBox, OnIsCheckedChanged);
        }

        /// <summary>
        /// Each block checks for null before removing and then nulls the field, so a second call
        /// with no capture in between does nothing. Removal passes the same handler methods that
        /// were added, so the delegates match.
        /// </summary>
        private void ReleaseComponent(System.Windows.Controls.CheckBox checkBox)
        {
            if (dpdHeight != null)
            {
                dpdHeight.RemoveValueChanged(checkBox, OnHeightChanged);
                dpdHeight = null;
            }

            if (dpdWidth != null)
            {
                dpdWidth.RemoveValueChanged(checkBox, OnWidthChanged);
                dpdWidth = null;
            }

            if (dpdContent != null)
            {
                dpdContent.RemoveValueChanged(checkBox, OnContentChanged);
                dpdContent = null;
            }
            if (dpdFontFamily != null)
            {
                dpdFontFamily.RemoveValueChanged(checkBox, OnFontFamilyChanged);
                dpdFontFamily = null;
            }
            if (dpdFontStyle != null)
            {
                dpdFontStyle.RemoveValueChanged(checkBox, OnFontStyleChanged);
                dpdFontStyle = null;
            }
            if (dpdFontSize != null)
            {
                dpdFontSize.RemoveValueChanged(checkBox, OnFontSizeChanged);
                dpdFontSize = null;
            }
            if (dpdFontWeight != null)
            {
                dpdFontWeight.RemoveValueChanged(checkBox, OnFontWeightChanged);
                dpdFontWeight = null;
            }
            if (dpdForeground != null)
            {
                dpdForeground.RemoveValueChanged(checkBox, OnForegroundChanged);
                dpdForeground = null;
            }
            if (dpdIsChecked != null)
            {
                dpdIsChecked.RemoveValueChanged(checkBox, OnIsCheckedChanged);
                dpdIsChecked = null;
            }
        }
        #endregion

        #region AttachedProperty dependency-listener handlers (NOTE: Only supported if PropertyBindingModel.ReceivesAmbientPropertyChanges == true

        /// <summary>
        /// Handlers ignore sender and arguments and only re-raise the change under the proxy
        /// property name; the grid then reads the current value back through the getter.
        /// </summary>
        private void OnHeightChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => Height);
        }
        private void OnWidthChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => Width);
        }

        private void OnContentChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => Content);
        }

        private void OnFontFamilyChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => FontFamily);
        }
        private void OnFontStyleChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => FontStyle);
        }
        private void OnFontSizeChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => FontSize);
        }
        private void OnFontWeightChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => FontWeight);
        }
        private void OnForegroundChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => Foreground);
        }

        private void OnIsCheckedChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => IsChecked);
        }


        #endregion

        #region Public CLR Properties
        /// <summary>
        /// Hidden from the grid and excluded from designer and XML serialization, so those see the
        /// mirrored properties rather than the control object. Setting it moves the subscriptions
        /// from the old control to the new one, in that order, so the old control stops notifying
        /// this proxy.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.Xml.Serialization.XmlIgnore]  // **** KEEP!
        public System.Windows.Controls.CheckBox Component
        {
            get { return component; }
            set { ReleaseComponent(component); component = value; CaptureComponent(component); }
        }

        public double Width
        {
            get
            {
                // An unset Width reads as double.NaN, the WPF default for automatic sizing; Height
                // behaves the same way.
                return (double)component.GetValue(System.Windows.Controls.CheckBox.WidthProperty);
            }
            set
            {
                component.SetValue(System.Windows.Controls.CheckBox.WidthProperty, value);
            }
        }

        public double Height
        {
            get
            {
                return (double)component.GetValue(System.Windows.Controls.CheckBox.HeightProperty);
            }
            set
            {
                component.SetValue(System.Windows.Controls.CheckBox.HeightProperty, value);
            }
        }

        /// <summary>
        /// Content is object-typed on the control. The getter flattens it to its ToString text and
        /// returns null when there is no content, and the setter always stores a string.
        /// </summary>
        public string Content
        {
            get
            {
                var content = component.GetValue(System.Windows.Controls.CheckBox.ContentProperty);

                if (content != null)
                    return content.ToString();

                return null;
            }
            set
            {
                component.SetValue(CheckBox.ContentProperty, value);
            }
        }

        public System.Windows.Media.FontFamily FontFamily
        {
            get
            {
                // The as cast yields null if the stored value is not a FontFamily.
                return component.GetValue(CheckBox.FontFamilyProperty) as System.Windows.Media.FontFamily;
            }
            set
            {
                component.SetValue(CheckBox.FontFamilyProperty, value);
            }
        }
        public System.Windows.FontStyle FontStyle
        {
            get
            {
                return (System.Windows.FontStyle)component.GetValue(CheckBox.FontStyleProperty);
            }
            set
            {
                component.SetValue(CheckBox.FontStyleProperty, value);
            }
        }
        public double FontSize
        {
            get
            {
                return (double)component.GetValue(CheckBox.FontSizeProperty);
            }
            set
            {
                component.SetValue(CheckBox.FontSizeProperty, value);
            }
        }
        public System.Windows.FontWeight FontWeight
        {
            get
            {
                return (System.Windows.FontWeight)component.GetValue(CheckBox.FontWeightProperty);
            }
            set
            {
                component.SetValue(CheckBox.FontWeightProperty, value);
            }
        }

        public System.Windows.Media.SolidColorBrush Foreground
        {
            get
            {
                // A foreground that is not a SolidColorBrush, such as a gradient brush, reads as
                // null through the as cast.
                return component.GetValue(Control.ForegroundProperty) as System.Windows.Media.SolidColorBrush;
            }
            set
            {
                component.SetValue(Control.ForegroundProperty, value);
            }
        }

        public System.Nullable<bool> IsChecked
        {
            get
            {
                // IsChecked has three values; null is the indeterminate state, and it passes
                // unchanged through both accessors.
                return component.GetValue(CheckBox.IsCheckedProperty) as Nullable<bool>;
            }
            set
            {
                component.SetValue(CheckBox.IsCheckedProperty, value);
            }
        }
        #endregion

        #region IDispose Pattern
        /// <summary>
        /// Guards Dispose(bool) so the release runs at most once.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Passes false, so the finalizer does not touch the control or the descriptors, which may
        /// already have been finalized.
        /// </summary>
        ~CheckBoxProxy()//finalizer
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases the subscriptions and then suppresses finalization, since the finalizer has
        /// nothing left to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                // get rid of managed resources
                ReleaseComponent(component);
            }

            disposed = true;
        }

        #endregion

    }

}
