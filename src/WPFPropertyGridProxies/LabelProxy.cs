/*
 * Exposes a WPF Label to a property grid as plain CLR properties for content, font, background and
 * foreground, each reading or writing the corresponding dependency property on the wrapped label.
 * CaptureComponent attaches one value-changed handler per mirrored property on that label. Each
 * handler raises a property-changed notice for the proxy property with the same name, so changes
 * made on the label itself also show up, not only edits made through the grid. ReleaseComponent
 * detaches those handlers. The Component setter runs it on the old label before capturing the new
 * one, and Dispose runs it once.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace WPFFormDesigner.WPFPropertyGridProxies
{
    public class LabelProxy : WPFControlBindingModelBase, IDisposable
    {
        /// <summary>
        /// The wrapped label; the constructor rejects null, and every property accessor reads or
        /// writes through it.
        /// </summary>
        private System.Windows.Controls.Label component;

        #region Attached Properties Mirrored in Proxy

        /// <summary>
        /// Each descriptor is kept after subscribing so that the same handler can later be removed
        /// from the same label; null marks a removed subscription.
        /// </summary>
        DependencyPropertyDescriptor dpdContent;

        DependencyPropertyDescriptor dpdFontFamily;       // Value: System.Windows.Media.FontFamily
        DependencyPropertyDescriptor dpdFontStyle;        // Value: FontStyle
        DependencyPropertyDescriptor dpdFontSize;         // Value: double
        DependencyPropertyDescriptor dpdFontWeight;       // Value: FontWeight

        DependencyPropertyDescriptor dpdBackground;       // Value: SolidColorBrush
        DependencyPropertyDescriptor dpdForeground;       // Value: SolidColorBrush
        #endregion

        /// <summary>
        /// Subscription starts in the constructor, so changes on the label are forwarded from the
        /// moment the proxy exists.
        /// </summary>
        public LabelProxy(System.Windows.Controls.Label component)
        {
            if (component == null) throw new ArgumentNullException("component");    // DNW @ DSGN-TIME

            this.component = component;

            // Capture Component: wics() AttachedProperty event handlers and mirrored Properties
            CaptureComponent(this.component);
        }

        #region Capture Component: wics() AttachedProperty event handlers and mirrored Properties
        /// <summary>
        /// Unlike the check box proxy, this one mirrors Background and does not mirror size. Each
        /// newly mirrored property needs a descriptor field, an AddValueChanged call here, the
        /// matching RemoveValueChanged in ReleaseComponent, a handler and a CLR property.
        /// </summary>
        private void CaptureComponent(System.Windows.Controls.Label label)
        {
            dpdContent = DependencyPropertyDescriptor.FromProperty(Label.ContentProperty, typeof(System.Windows.Controls.Label));
            dpdContent.AddValueChanged(label, OnContentChanged);

            dpdFontFamily = DependencyPropertyDescriptor.FromProperty(Label.FontFamilyProperty, typeof(System.Windows.Controls.Label));
            dpdFontFamily.AddValueChanged(label, OnFontFamilyChanged);

            dpdFontStyle = DependencyPropertyDescriptor.FromProperty(Label.FontStyleProperty, typeof(System.Windows.Controls.Label));
            dpdFontStyle.AddValueChanged(label, OnFontStyleChanged);

            dpdFontSize = DependencyPropertyDescriptor.FromProperty(Label.FontSizeProperty, typeof(System.Windows.Controls.Label));
            dpdFontSize.AddValueChanged(label, OnFontSizeChanged);

            dpdFontWeight = DependencyPropertyDescriptor.FromProperty(Label.FontWeightProperty, typeof(System.Windows.Controls.Label));
            dpdFontWeight.AddValueChanged(label, OnFontWeightChanged);

            dpdBackground = DependencyPropertyDescriptor.FromProperty(Label.BackgroundProperty, typeof(System.Windows.Controls.Label));
            dpdBackground.AddValueChanged(label, OnBackgroundChanged);

            dpdForeground = DependencyPropertyDescriptor.FromProperty(Label.ForegroundProperty, typeof(System.Windows.Controls.Label));
            dpdForeground.AddValueChanged(label, OnForegroundChanged);
        }

        /// <summary>
        /// The null checks make a repeated call with no capture in between a no-op. Removal uses
        /// the same handler methods, so the delegates match those that were added.
        /// </summary>
        private void ReleaseComponent(System.Windows.Controls.Label label)
        {
            if (dpdContent != null)
            {
                dpdContent.RemoveValueChanged(label, OnContentChanged);
                dpdContent = null;
            }
            if (dpdFontFamily != null)
            {
                dpdFontFamily.RemoveValueChanged(label, OnFontFamilyChanged);
                dpdFontFamily = null;
            }
            if (dpdFontStyle != null)
            {
                dpdFontStyle.RemoveValueChanged(label, OnFontStyleChanged);
                dpdFontStyle = null;
            }
            if (dpdFontSize != null)
            {
                dpdFontSize.RemoveValueChanged(label, OnFontSizeChanged);
                dpdFontSize = null;
            }
            if (dpdFontWeight != null)
            {
                dpdFontWeight.RemoveValueChanged(label, OnFontWeightChanged);
                dpdFontWeight = null;
            }
            if (dpdBackground != null)
            {
                dpdBackground.RemoveValueChanged(label, OnBackgroundChanged);
                dpdBackground = null;
            }
            if (dpdForeground != null)
            {
                dpdForeground.RemoveValueChanged(label, OnForegroundChanged);
                dpdForeground = null;
            }
        }
        #endregion

        #region AttachedProperty dependency-listener handlers (NOTE: Only supported if PropertyBindingModel.ReceivesAmbientPropertyChanges == true
        /// <summary>
        /// Raises the change under the CLR property name; the grid then reads the fresh value
        /// through the getter, not from the event arguments.
        /// </summary>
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
        private void OnBackgroundChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => Background);
        }
        private void OnForegroundChanged(object sender, EventArgs e)
        {
            base.NotifyPropertyChanged(x => Foreground);
        }
        #endregion

        #region Public CLR Properties
        /// <summary>
        /// Kept out of the grid and out of designer and XML serialization. Setting it moves the
        /// subscriptions from the old label to the new one.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.Xml.Serialization.XmlIgnore]  // **** KEEP!
        [System.ComponentModel.Browsable(false)]
        public System.Windows.Controls.Label Component
        {
            get { return component; }
            set { ReleaseComponent(component); component = value; CaptureComponent(component); }
        }

        /// <summary>
        /// Non-string content, such as a nested element, is shown as its ToString text. Writing
        /// always stores a string, and null content reads as null.
        /// </summary>
        public string Content
        {
            get
            {
                var content = component.GetValue(Label.ContentProperty);

                if (content != null)
                    return content.ToString();// CONVENTION: Slot0 = Content

                return null;
            }
            set
            {
                component.SetValue(Label.ContentProperty, value);
            }
        }

        public System.Windows.Media.FontFamily FontFamily
        {
            get
            {
                // The as cast yields null if the stored value is not a FontFamily.
                return component.GetValue(Label.FontFamilyProperty) as System.Windows.Media.FontFamily;
            }
            set
            {
                component.SetValue(Label.FontFamilyProperty, value);
            }
        }

        public System.Windows.FontStyle FontStyle
        {
            get
            {
                return (System.Windows.FontStyle)component.GetValue(Label.FontStyleProperty);
            }
            set
            {
                component.SetValue(Label.FontStyleProperty, value);
            }
        }

        public double FontSize
        {
            get
            {
                return (double)component.GetValue(Label.FontSizeProperty);
            }
            set
            {
                component.SetValue(Label.FontSizeProperty, value);
            }
        }

        public System.Windows.FontWeight FontWeight
        {
            get
            {
                return (System.Windows.FontWeight)component.GetValue(Label.FontWeightProperty);
            }
            set
            {
                component.SetValue(Label.FontWeightProperty, value);
            }
        }

        public System.Windows.Media.SolidColorBrush Background
        {
            get
            {
                // Brushes that are not SolidColorBrush, such as gradient or image brushes, read as
                // null through the as cast.
                return component.GetValue(Control.BackgroundProperty) as System.Windows.Media.SolidColorBrush;
            }
            set
            {
                component.SetValue(Control.BackgroundProperty, value);
            }
        }

        public System.Windows.Media.SolidColorBrush Foreground
        {
            get
            {
                // The same as-cast rule applies: a non-solid foreground reads as null.
                return component.GetValue(Control.ForegroundProperty) as System.Windows.Media.SolidColorBrush;
            }
            set
            {
                component.SetValue(Control.ForegroundProperty, value);
            }
        }

        #endregion

        #region IDispose Pattern
        /// <summary>
        /// Set after the first Dispose so that later calls return immediately.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// The finalizer path passes false and so skips ReleaseComponent, leaving managed objects
        /// alone.
        /// </summary>
        ~LabelProxy()//finalizer
        {
            Dispose(false);
        }

        /// <summary>
        /// Detaches from the label and suppresses the finalizer.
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
