/*
 * Wraps one TextBox so that a property grid can edit eight of its dependency properties as plain
 * CLR properties and be told when they change. Each getter and setter goes straight to the wrapped
 * control, so the proxy keeps no copies of the values. CaptureComponent attaches a value-changed
 * listener for each of those properties, and each listener raises the base class notification for
 * the matching proxy property. ReleaseComponent detaches the listeners, which happens when the
 * component is replaced or the proxy is disposed.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WPFFormDesigner.WPFPropertyGridProxies
{

    /// <summary>
    /// Acts as a proxy for a <see cref="System.Windows.Controls.TextBox"/>
    /// </summary>
    public class TextBoxProxy : WPFControlBindingModelBase, IDisposable
    {

        /// <summary>
        /// The TextBox
        /// </summary>
        private TextBox component;

        /// <summary>
        /// Each descriptor below is set by CaptureComponent and cleared by ReleaseComponent; null
        /// means no listener is currently attached for that property.
        /// </summary>
        private DependencyPropertyDescriptor dpdHeight;

        private DependencyPropertyDescriptor dpdWidth;

        private DependencyPropertyDescriptor dpdText;

        private DependencyPropertyDescriptor dpdName;

        private DependencyPropertyDescriptor dpdBackground;

        private DependencyPropertyDescriptor dpdForeground;

        private DependencyPropertyDescriptor dpdFontWeight;

        private DependencyPropertyDescriptor dpdIsReadOnly;

        /// <summary>
        /// Hidden from the grid and from serialization; assigning it moves every listener from the
        /// old TextBox to the new one.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.Xml.Serialization.XmlIgnore]
        public TextBox Component
        {
            get
            {
                return component;
            }
            set
            {
                // Release must run against the old component first, because RemoveValueChanged
                // needs the same object the handlers were added to.
                ReleaseComponent(component);
                component = value;
                CaptureComponent(component);
            }
        }

        /// <summary>
        /// Gets or sets the width of the component.
        /// </summary>
        /// <value>The width.</value>
        public double Width
        {
            get
            {
                // The value is cast straight to double; an unset WPF Width is NaN, so the grid
                // shows NaN rather than zero.
                return (double)component.GetValue(FrameworkElement.WidthProperty);
            }
            set
            {
                component.SetValue(FrameworkElement.WidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the height of the component.
        /// </summary>
        /// <value>The height.</value>
        public double Height
        {
            get
            {
                return (double)component.GetValue(FrameworkElement.HeightProperty);
            }
            set
            {
                component.SetValue(FrameworkElement.HeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text of the component.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                return component.GetValue(TextBox.TextProperty).ToString();
            }
            set
            {
                component.SetValue(TextBox.TextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the component.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return component.GetValue(TextBox.NameProperty).ToString();
            }
            set
            {
                component.SetValue(TextBox.NameProperty, value);
            }
        }

        public SolidColorBrush Background
        {
            get
            {
                // The as cast yields null for any brush that is not a SolidColorBrush, such as a
                // gradient, so the grid then shows no value.
                return component.GetValue(TextBox.BackgroundProperty) as SolidColorBrush;
            }
            set
            {
                component.SetValue(TextBox.BackgroundProperty, value);
            }
        }

        public SolidColorBrush Foreground
        {
            get
            {
                return component.GetValue(TextBox.ForegroundProperty) as SolidColorBrush;
            }
            set
            {
                component.SetValue(TextBox.ForegroundProperty, value);
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                return (FontWeight)component.GetValue(TextBox.FontWeightProperty);
            }
            set
            {
                component.SetValue(TextBox.FontWeightProperty, value);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // IsReadOnly is registered on TextBoxBase, hence the different owner type here and
                // in the descriptor.
                return (bool)component.GetValue(TextBoxBase.IsReadOnlyProperty);
            }
            set
            {
                component.SetValue(TextBoxBase.IsReadOnlyProperty, value);
            }
        }


        /// <summary>
        /// Flag: Has Dispose already been called?
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxProxy"/> class.
        /// </summary>
        /// <param name="component">The component.</param>
        public TextBoxProxy(TextBox component)
        {
            // Rejecting null here matters because every accessor dereferences the component
            // without checking.
            if (component == null) throw new ArgumentNullException("component");

            this.component = component;

            // The field is assigned directly rather than through Component, so there is no
            // previous TextBox to release.
            CaptureComponent(this.component);
        }
        
        private void CaptureComponent(TextBox textBox)
        {
            // FromProperty with typeof(TextBox) gets the descriptor as seen from TextBox, and
            // AddValueChanged then reports changes on this one instance only.
            dpdHeight = DependencyPropertyDescriptor.FromProperty(TextBox.HeightProperty, typeof(TextBox));
            dpdHeight.AddValueChanged(textBox, OnHeightChanged);

            dpdWidth = DependencyPropertyDescriptor.FromProperty(TextBox.WidthProperty, typeof(TextBox));
            dpdWidth.AddValueChanged(textBox, OnWidthChanged);

            dpdText = DependencyPropertyDescriptor.FromProperty(TextBox.TextProperty, typeof(TextBox));
            dpdText.AddValueChanged(textBox, OnTextChanged);

            dpdName = DependencyPropertyDescriptor.FromProperty(TextBox.NameProperty, typeof(TextBox));
            dpdName.AddValueChanged(textBox, OnNameChanged);

            dpdBackground = DependencyPropertyDescriptor.FromProperty(TextBox.BackgroundProperty, typeof(TextBox));
            dpdBackground.AddValueChanged(textBox, OnBackgroundChanged);

            // Control.ForegroundProperty is the same registered property that the Foreground
            // accessor reaches through TextBox.
            dpdForeground = DependencyPropertyDescriptor.FromProperty(Control.ForegroundProperty, typeof(TextBox));
            dpdForeground.AddValueChanged(textBox, OnForegroundChanged);

            dpdFontWeight = DependencyPropertyDescriptor.FromProperty(TextBox.FontWeightProperty, typeof(TextBox));
            dpdFontWeight.AddValueChanged(textBox, OnFontWeightChanged);

            dpdIsReadOnly = DependencyPropertyDescriptor.FromProperty(TextBoxBase.IsReadOnlyProperty, typeof(TextBox));
            dpdIsReadOnly.AddValueChanged(textBox, OnIsReadOnlyChanged);
        }

        private void ReleaseComponent(TextBox textBox)
        {
            // Each block removes one handler and then nulls its descriptor, so a second call, or a
            // call before any capture, does nothing.
            if (dpdHeight != null)
            {
                dpdHeight.RemoveValueChanged(textBox, OnHeightChanged);
                dpdHeight = null;
            }

            if (dpdWidth != null)
            {
                dpdWidth.RemoveValueChanged(textBox, OnWidthChanged);
                dpdWidth = null;
            }

            if (dpdText != null)
            {
                dpdText.RemoveValueChanged(textBox, OnTextChanged);
                dpdText = null;
            }

            if (dpdName != null)
            {
                dpdName.RemoveValueChanged(textBox, OnNameChanged);
                dpdName = null;
            }

            if (dpdBackground != null)
            {
                dpdBackground.RemoveValueChanged(textBox, OnBackgroundChanged);
                dpdBackground = null;
            }

            if (dpdForeground != null)
            {
                dpdForeground.RemoveValueChanged(textBox, OnForegroundChanged);
                dpdForeground = null;
            }

            if (dpdFontWeight != null)
            {
                dpdFontWeight.RemoveValueChanged(textBox, OnFontWeightChanged);
                dpdFontWeight = null;
            }

            if (dpdIsReadOnly != null)
            {
                dpdIsReadOnly.RemoveValueChanged(textBox, OnIsReadOnlyChanged);
                dpdIsReadOnly = null;
            }
        }

        /// <summary>
        /// Each handler turns a change made on the TextBox, by any code, into a change notice for
        /// the proxy property of the same meaning. It passes a lambda naming that property to the
        /// base class's NotifyPropertyChanged, so a grid bound to the proxy refreshes.
        /// </summary>
        private void OnHeightChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Height);
        }

        private void OnWidthChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Width);
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Text);
        }

        private void OnNameChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Name);
        }

        private void OnBackgroundChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Background);
        }

        private void OnForegroundChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Foreground);
        }

        private void OnFontWeightChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => FontWeight);
        }

        private void OnIsReadOnlyChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => IsReadOnly);
        }

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) detaches the listeners, and SuppressFinalize then keeps the finalizer
            // from running afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="TextBoxProxy"/> class.
        /// </summary>
        ~TextBoxProxy()
        {
            // From the finalizer, disposing is false, so listeners are left alone and only the
            // disposed flag gets set.
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            // If is already disposed so we don't need to do anything
            if (disposed) return;

            // Listeners are removed only on explicit disposal, since other managed objects may
            // already be finalized when the finalizer runs.
            if (disposing)
            {
                ReleaseComponent(component);
            }

            disposed = true;
        }
    }
}
