/*
 * Wraps one ComboBox so a property grid can edit it, and each public property reads or writes the
 * matching dependency property on the wrapped control. CaptureComponent registers a value-changed
 * handler for every editable property through DependencyPropertyDescriptor. Each handler reports
 * the same-named proxy property as changed through NotifyPropertyChanged, so changes made on the
 * control itself reach any listener. The descriptor fields remember what was registered so
 * ReleaseComponent can remove it. The Component setter calls it before switching controls, and
 * Dispose(true) calls it at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Media;
using System.Xml.Serialization;

namespace WPFFormDesigner.WPFPropertyGridProxies
{
    public class ComboBoxProxy : WPFControlBindingModelBase, IDisposable
    {
        /// <summary>
        /// Stores each descriptor in its field before adding the handler, so ReleaseComponent can
        /// later remove the same handler from the same control. When the fields are already set,
        /// this must follow ReleaseComponent, as the Component setter does. Otherwise the fields
        /// are overwritten and the earlier registrations can no longer be removed through them.
        /// </summary>
        private void CaptureComponent(ComboBox comboBox)
        {
            // The descriptor is looked up for the ComboBox type, and AddValueChanged ties
            // OnHeightChanged to this one control instance only.
            dpdHeight = DependencyPropertyDescriptor.FromProperty(FrameworkElement.HeightProperty, typeof(ComboBox));
            dpdHeight.AddValueChanged(comboBox, OnHeightChanged);

            dpdWidth = DependencyPropertyDescriptor.FromProperty(FrameworkElement.WidthProperty, typeof(ComboBox));
            dpdWidth.AddValueChanged(comboBox, OnWidthChanged);

            dpdFontFamily = DependencyPropertyDescriptor.FromProperty(Control.FontFamilyProperty, typeof(ComboBox));
            dpdFontFamily.AddValueChanged(comboBox, OnFontFamilyChanged);

            dpdFontStyle = DependencyPropertyDescriptor.FromProperty(Control.FontStyleProperty, typeof(ComboBox));
            dpdFontStyle.AddValueChanged(comboBox, OnFontStyleChanged);

            dpdFontSize = DependencyPropertyDescriptor.FromProperty(Control.FontSizeProperty, typeof(ComboBox));
            dpdFontSize.AddValueChanged(comboBox, OnFontSizeChanged);

            dpdFontWeight = DependencyPropertyDescriptor.FromProperty(Control.FontWeightProperty, typeof(ComboBox));
            dpdFontWeight.AddValueChanged(comboBox, OnFontWeightChanged);

            dpdBackground = DependencyPropertyDescriptor.FromProperty(Control.BackgroundProperty, typeof(ComboBox));
            dpdBackground.AddValueChanged(comboBox, OnBackgroundChanged);

            dpdForeground = DependencyPropertyDescriptor.FromProperty(Control.ForegroundProperty, typeof(ComboBox));
            dpdForeground.AddValueChanged(comboBox, OnForegroundChanged);

            dpdItemsSource = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ComboBox));
            dpdItemsSource.AddValueChanged(comboBox, OnItemsSourceChanged);

            dpdSelectedValue = DependencyPropertyDescriptor.FromProperty(Selector.SelectedValueProperty, typeof(ComboBox));
            dpdSelectedValue.AddValueChanged(comboBox, OnSelectedValueChanged);

            dpdSelectedValuePath = DependencyPropertyDescriptor.FromProperty(Selector.SelectedValuePathProperty, typeof(ComboBox));
            dpdSelectedValuePath.AddValueChanged(comboBox, OnSelectedValuePathChanged);

            dpdDisplayMemberPath = DependencyPropertyDescriptor.FromProperty(ItemsControl.DisplayMemberPathProperty, typeof(ComboBox));
            dpdDisplayMemberPath.AddValueChanged(comboBox, OnDisplayMemberPathChanged);
        }

        /// <summary>
        /// Each descriptor is checked for null and cleared after removal, so the method can run
        /// more than once without removing anything twice. This happens when the setter replaces a
        /// component and Dispose runs later. With all fields null, as before the first capture, the
        /// call does nothing.
        /// </summary>
        private void ReleaseComponent(ComboBox comboBox)
        {
            if (dpdFontFamily != null)
            {
                dpdFontFamily.RemoveValueChanged(comboBox, OnFontFamilyChanged);
                dpdFontFamily = null;
            }
            if (dpdFontStyle != null)
            {
                dpdFontStyle.RemoveValueChanged(comboBox, OnFontStyleChanged);
                dpdFontStyle = null;
            }
            if (dpdFontSize != null)
            {
                dpdFontSize.RemoveValueChanged(comboBox, OnFontSizeChanged);
                dpdFontSize = null;
            }
            if (dpdFontWeight != null)
            {
                dpdFontWeight.RemoveValueChanged(comboBox, OnFontWeightChanged);
                dpdFontWeight = null;
            }

            if (dpdBackground != null)
            {
                dpdBackground.RemoveValueChanged(comboBox, OnBackgroundChanged);
                dpdBackground = null;
            }
            if (dpdForeground != null)
            {
                dpdForeground.RemoveValueChanged(comboBox, OnForegroundChanged);
                dpdForeground = null;
            }
            if (dpdItemsSource != null)
            {
                dpdItemsSource.RemoveValueChanged(comboBox, OnItemsSourceChanged);
                dpdItemsSource = null;
            }

            if (dpdHeight != null)
            {
                dpdHeight.RemoveValueChanged(comboBox, OnHeightChanged);
                dpdHeight = null;
            }

            if (dpdWidth != null)
            {
                dpdWidth.RemoveValueChanged(comboBox, OnWidthChanged);
                dpdWidth = null;
            }

            if (dpdSelectedValue != null)
            {
                dpdSelectedValue.RemoveValueChanged(comboBox, OnSelectedValueChanged);
                dpdSelectedValue = null;
            }

            if (dpdSelectedValuePath != null)
            {
                dpdSelectedValuePath.RemoveValueChanged(comboBox, OnSelectedValuePathChanged);
                dpdSelectedValuePath = null;
            }

            if (dpdDisplayMemberPath != null)
            {
                dpdDisplayMemberPath.RemoveValueChanged(comboBox, OnDisplayMemberPathChanged);
                dpdDisplayMemberPath = null;
            }
        }

        /// <summary>
        /// The combo box component.
        /// </summary>
        private ComboBox component;

        /// <summary>
        /// Set by CaptureComponent and cleared by ReleaseComponent, so a null field means no
        /// handler for that property is registered right now.
        /// </summary>
        private DependencyPropertyDescriptor dpdHeight;
        private DependencyPropertyDescriptor dpdWidth;
        private DependencyPropertyDescriptor dpdFontFamily;

        /// <summary>
        /// The dpd font style.
        /// </summary>
        private DependencyPropertyDescriptor dpdFontStyle;

        /// <summary>
        /// The dpd font size.
        /// </summary>
        private DependencyPropertyDescriptor dpdFontSize;

        /// <summary>
        /// The dpd font weight.
        /// </summary>
        private DependencyPropertyDescriptor dpdFontWeight;

        /// <summary>
        /// The dpd background.
        /// </summary>
        private DependencyPropertyDescriptor dpdBackground;

        /// <summary>
        /// The dpd foreground.
        /// </summary>
        private DependencyPropertyDescriptor dpdForeground;

        ///<summary>
        /// The dpd items source.
        /// </summary>
        private DependencyPropertyDescriptor dpdItemsSource;

        ///<summary>
        /// The dpd Selected value.
        /// </summary>
        private DependencyPropertyDescriptor dpdSelectedValue;



        ///<summary>
        /// The dpd Selected value path.
        /// </summary>
        private DependencyPropertyDescriptor dpdSelectedValuePath;

        ///<summary>
        /// The dpd display member path.
        /// </summary>
        private DependencyPropertyDescriptor dpdDisplayMemberPath;


        /// <summary>
        /// Gets or sets the combo box component.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        [Browsable(false)]
        public ComboBox Component
        {
            get { return component; }
            // Unhooks the handlers from the old control before replacing it, so the old control
            // stops notifying this proxy, then hooks the new one. Assigning the same control again
            // simply removes and re-adds the handlers.
            set { ReleaseComponent(component); component = value; CaptureComponent(component); }
        }

        #region Width
        [Category("Display")]
        public double Width
        {
            // WidthProperty is the FrameworkElement property, whose default is double.NaN, so an
            // auto-sized combo box reports NaN here rather than its rendered width.
            get { return (double)component.GetValue(ComboBox.WidthProperty); }
            set { component.SetValue(ComboBox.WidthProperty, value); }
        }
        #endregion

        #region Height
        [Category("Display")]
        public double Height
        {
            // As with Width, an unset height reads as NaN; the rendered height is not consulted.
            get { return (double)component.GetValue(ComboBox.HeightProperty); }
            set { component.SetValue(ComboBox.HeightProperty, value); }
        }


        #endregion
        #region Font

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        /// <value>The font family.</value>
        [Category("Display")]
        public FontFamily FontFamily
        {
            get { return component.GetValue(ComboBox.FontFamilyProperty) as FontFamily; }
            set { component.SetValue(ComboBox.FontFamilyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font style.
        /// </summary>
        /// <value>The font style.</value>
        [Category("Display")]
        public FontStyle FontStyle
        {
            // FontStyle and FontWeight are structs, so these getters unbox the stored value
            // directly; SetValue only accepts values of the property's type, so the cast matches
            // what was stored.
            get { return (FontStyle)component.GetValue(ComboBox.FontStyleProperty); }
            set { component.SetValue(ComboBox.FontStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>The size of the font.</value>
        [Category("Display")]
        public double FontSize
        {
            get { return (double)component.GetValue(ComboBox.FontSizeProperty); }
            set { component.SetValue(ComboBox.FontSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font weight.
        /// </summary>
        /// <value>The font weight.</value>
        [Category("Display")]
        public FontWeight FontWeight
        {
            get { return (FontWeight)component.GetValue(ComboBox.FontWeightProperty); }
            set { component.SetValue(ComboBox.FontWeightProperty, value); }
        }

        #endregion

        #region Color

        /// <summary>
        /// Gets or sets the background.
        /// </summary>
        /// <value>The background.</value>
        [Category("Display")]
        public SolidColorBrush Background
        {
            // Only a SolidColorBrush comes through: a gradient or image brush on the control makes
            // this getter return null. The setter accepts only a SolidColorBrush.
            get { return component.GetValue(ComboBox.BackgroundProperty) as SolidColorBrush; }
            set { component.SetValue(ComboBox.BackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground.
        /// </summary>
        /// <value>The foreground.</value>
        [Category("Display")]
        public SolidColorBrush Foreground
        {
            get { return component.GetValue(Control.ForegroundProperty) as SolidColorBrush; }
            set { component.SetValue(Control.ForegroundProperty, value); }
        }
        #endregion

        #region ItemsSource
        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        /// <value>The items source.</value>
        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public IEnumerable ItemsSource
        {
            // Returns the collection object the control uses, not a copy, so changes to its items
            // act on what the control shows. The Content serialization attribute marks the
            // collection's contents, rather than the reference, for designer serialization.
            get { return component.GetValue(ComboBox.ItemsSourceProperty) as IEnumerable; }
            set { component.SetValue(ComboBox.ItemsSourceProperty, value); }
        }

        #endregion

        #region SelectedValue
        /// <summary>
        /// Gets or sets the selected value.
        /// </summary>
        /// <value>The selected value.</value>
        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public object SelectedValue
        {
            // The ComboBox derives this from SelectedValuePath: with a path set it is that member
            // of the selected item, otherwise the item itself. Nothing here computes it.
            get { return component.GetValue(ComboBox.SelectedValueProperty); }
            set { component.SetValue(ComboBox.SelectedValueProperty, value); }
        }
        #endregion


        #region SelectedValuePath
        /// <summary>
        /// Gets or sets the selected value path.
        /// </summary>
        /// <value>The selected value path.</value>
        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public IEnumerable SelectedValuePath
        {
            // The dependency property holds a string, and a string is an IEnumerable of char, so
            // the getter returns the path text itself typed as IEnumerable.
            get { return component.GetValue(ComboBox.SelectedValuePathProperty) as IEnumerable; }
            set { component.SetValue(ComboBox.SelectedValuePathProperty, value); }
        }
        #endregion
        #region DisplayMemberPath
        /// <summary>
        /// Gets or sets the display member path.
        /// </summary>
        /// <value>The display member path.</value>
        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public IEnumerable DisplayMemberPath
        {
            // Same arrangement as SelectedValuePath: the stored string names the member of each
            // item shown as its text and comes back typed as IEnumerable.
            get { return component.GetValue(ComboBox.DisplayMemberPathProperty) as IEnumerable; }
            set { component.SetValue(ComboBox.DisplayMemberPathProperty, value); }
        }
        #endregion

        /// <summary>
        /// Set once by Dispose(bool), after which further Dispose calls return at once.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxProxy"/> class.
        /// </summary>
        /// <param name="component">The component.</param>
        public ComboBoxProxy(ComboBox component)
        {
            // Rejects null before any handler is registered on the control.
            if (component == null) throw new ArgumentNullException("component");

            // Assigns the field directly, skipping the setter's release step, which would find
            // every descriptor null and do nothing.
            this.component = component;
            CaptureComponent(this.component);
        }

        /// <summary>
        /// Each of these handlers ignores its sender and arguments and only reports the matching
        /// proxy property as changed. Whoever rereads it gets the control's current value through
        /// the getter.
        /// </summary>
        void OnHeightChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => Height);
        }

        void OnWidthChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => Width);
        }

        void OnFontFamilyChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => FontFamily);
        }

        void OnFontStyleChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => FontStyle);
        }

        void OnFontSizeChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => FontSize);
        }

        void OnFontWeightChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => FontWeight);
        }

        void OnBackgroundChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => Background);
        }

        void OnForegroundChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => Foreground);
        }

        /// <summary>
        /// Fires when ItemsSource is replaced by another collection. Adding or removing items in
        /// the same collection leaves the property unchanged and raises nothing here.
        /// </summary>
        void OnItemsSourceChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => ItemsSource);
        }

        void OnSelectedValueChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => SelectedValue);
        }


        void OnSelectedValuePathChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => SelectedValuePath);
        }


        void OnDisplayMemberPathChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x  => DisplayMemberPath);
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="ComboBoxProxy"/> is reclaimed by garbage collection.
        /// </summary>
        ~ComboBoxProxy()
        {
            // The finalizer passes false, so it only marks the instance disposed and leaves the
            // handlers registered on the control; only Dispose() removes them.
            Dispose(false);
        }

        /// <summary>
        /// Releases all resources used by this <see cref="ComboBoxProxy"/> object.
        /// </summary>
        public void Dispose()
        {
            // Removes the handlers first. SuppressFinalize then stops the finalizer from running
            // later, since nothing is left for it to do.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        void Dispose(bool disposing)
        {
            // Makes repeated calls harmless: a second Dispose() returns here without touching the
            // control.
            if (disposed) return;

            // Only the Dispose() path removes the handlers; the finalizer path skips straight to
            // setting the flag.
            if (disposing)
            {
                ReleaseComponent(component);
            }

            // Indicate that the instance has been disposed.
            disposed = true;
        }
    }
}
