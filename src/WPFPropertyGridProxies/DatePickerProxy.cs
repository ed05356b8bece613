/*
 * Exposes a fixed set of one DatePicker's properties to a property grid: each proxy property reads
 * and writes the control's dependency property directly, so the proxy keeps no copies of its own.
 * To keep the grid current when the control changes by other means, CaptureComponent subscribes a
 * handler per property through DependencyPropertyDescriptor, and each handler re-raises
 * PropertyChanged for the matching proxy property. ReleaseComponent undoes those subscriptions
 * when Component is replaced and on Dispose. Disposing matters because value-changed subscriptions
 * hold strong references to this proxy's handlers, keeping it alive until they are removed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;

namespace WPFFormDesigner.WPFPropertyGridProxies
{
    public class DatePickerProxy : WPFControlBindingModelBase, IDisposable
    {
        private DatePicker component;
        /// <summary>
        /// Hidden from designer serialization, the property grid and XmlSerializer, so only the
        /// proxied properties below are shown and saved, not the control object itself.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [System.Xml.Serialization.XmlIgnore]
        public DatePicker Component
        {
            get
            {
                return component;
            }
            set
            {
                // The release has to use the old control, because RemoveValueChanged only detaches
                // a handler from the same component it was added to; reversing these steps would
                // leave the old control subscribed.
                ReleaseComponent(component);
                component = value;
                CaptureComponent(component);
            }
        }

        #region DependencyPropertyDescriptors

        /// <summary>
        /// Each descriptor field is non-null only while its handler is attached, which lets
        /// ReleaseComponent skip the work on a second call.
        /// </summary>
        DependencyPropertyDescriptor dpdHeight;

        DependencyPropertyDescriptor dpdWidth;

        DependencyPropertyDescriptor dpdFontFamily;

        DependencyPropertyDescriptor dpdFontStyle;
        
        DependencyPropertyDescriptor dpdFontSize;

        DependencyPropertyDescriptor dpdFontWeight;

        DependencyPropertyDescriptor dpdBackground;

        DependencyPropertyDescriptor dpdForeground;

        DependencyPropertyDescriptor dpdSelectedDate;

        DependencyPropertyDescriptor dpdDisplayDate;

        DependencyPropertyDescriptor dpdName;

        #endregion

        /// <summary>
        /// Creates a new instance of DatePickerProxy class bound to the specified date picker.
        /// </summary>
        /// <param name="component"></param>
        public DatePickerProxy(DatePicker component)
        {
            if (component == null)
                throw new ArgumentNullException("component");

            // The field is set directly rather than through Component, since there is no earlier
            // control to release.
            this.component = component;

            CaptureComponent(this.component);
        }

        /// <summary>
        /// Subscribes one handler per proxied property; the descriptors are kept in fields so
        /// ReleaseComponent can detach exactly these handlers later.
        /// </summary>
        private void CaptureComponent(DatePicker datePicker)
        {
            dpdHeight = DependencyPropertyDescriptor.FromProperty(DatePicker.HeightProperty, typeof(DatePicker));
            dpdHeight.AddValueChanged(datePicker, OnHeightChanged);

            dpdWidth = DependencyPropertyDescriptor.FromProperty(DatePicker.WidthProperty, typeof(DatePicker));
            dpdWidth.AddValueChanged(datePicker, OnWidthChanged);

            dpdFontFamily = DependencyPropertyDescriptor.FromProperty(DatePicker.FontFamilyProperty, typeof(DatePicker));
            dpdFontFamily.AddValueChanged(datePicker, OnFontFamilyChanged);

            dpdFontStyle = DependencyPropertyDescriptor.FromProperty(DatePicker.FontStyleProperty, typeof(DatePicker));
            dpdFontStyle.AddValueChanged(datePicker, OnFontStyleChanged);

            dpdFontSize = DependencyPropertyDescriptor.FromProperty(DatePicker.FontSizeProperty, typeof(DatePicker));
            dpdFontSize.AddValueChanged(datePicker, OnFontSizeChanged);

            dpdFontWeight = DependencyPropertyDescriptor.FromProperty(DatePicker.FontWeightProperty, typeof(DatePicker));
            dpdFontWeight.AddValueChanged(datePicker, OnFontWeightChanged);

            dpdBackground = DependencyPropertyDescriptor.FromProperty(DatePicker.BackgroundProperty, typeof(DatePicker));
            dpdBackground.AddValueChanged(datePicker, OnBackgroundChanged);

            dpdForeground = DependencyPropertyDescriptor.FromProperty(DatePicker.ForegroundProperty, typeof(DatePicker));
            dpdForeground.AddValueChanged(datePicker, OnForegroundChanged);

            dpdDisplayDate = DependencyPropertyDescriptor.FromProperty(DatePicker.DisplayDateProperty, typeof(DatePicker));
            dpdDisplayDate.AddValueChanged(datePicker, OnDisplayDateChanged);

            dpdSelectedDate = DependencyPropertyDescriptor.FromProperty(DatePicker.SelectedDateProperty, typeof(DatePicker));
            dpdSelectedDate.AddValueChanged(datePicker, OnSelectedDateChanged);

            dpdName = DependencyPropertyDescriptor.FromProperty(DatePicker.NameProperty, typeof(DatePicker));
            dpdName.AddValueChanged(datePicker, OnNameChanged);
        }

        /// <summary>
        /// Handlers are detached by delegate equality, and a method group such as OnHeightChanged
        /// yields an equal delegate for the same instance, so each removal matches the earlier add.
        /// Calling this when nothing is attached does nothing, because every field check fails
        /// first.
        /// </summary>
        private void ReleaseComponent(DatePicker datePicker)
        {
            if (dpdHeight != null)
            {
                dpdHeight.RemoveValueChanged(datePicker, OnHeightChanged);
                dpdHeight = null;
            }

            if (dpdWidth != null)
            {
                dpdWidth.RemoveValueChanged(datePicker, OnWidthChanged);
                dpdWidth = null;
            }
            if (dpdFontFamily != null)
            {
                dpdFontFamily.RemoveValueChanged(datePicker, OnFontFamilyChanged);
                dpdFontFamily = null;
            }
            if (dpdFontStyle != null)
            {
                dpdFontStyle.RemoveValueChanged(datePicker, OnFontStyleChanged);
                dpdFontStyle = null;
            }
            if (dpdFontSize != null)
            {
                dpdFontSize.RemoveValueChanged(datePicker, OnFontSizeChanged);
                dpdFontSize = null;
            }
            if (dpdFontWeight != null)
            {
                dpdFontWeight.RemoveValueChanged(datePicker, OnFontWeightChanged);
                dpdFontWeight = null;
            }
            if (dpdBackground != null)
            {
                dpdBackground.RemoveValueChanged(datePicker, OnBackgroundChanged);
                dpdBackground = null;
            }
            if (dpdForeground != null)
            {
                dpdForeground.RemoveValueChanged(datePicker, OnForegroundChanged);
                dpdForeground = null;
            }
            if (dpdDisplayDate != null)
            {
                dpdDisplayDate.RemoveValueChanged(datePicker, OnDisplayDateChanged);
                dpdDisplayDate = null;
            }


            if (dpdSelectedDate != null)
            {
                dpdSelectedDate.RemoveValueChanged(datePicker, OnSelectedDateChanged);
                dpdSelectedDate = null;
            }

            if (dpdName != null)
            {
                dpdName.RemoveValueChanged(datePicker, OnNameChanged);
                dpdName = null;
            }
        }

        #region Properties

        public double Width
        {
            // Returns the raw value; an auto-sized control reports NaN here, since that is Width's
            // default in WPF.
            get { return (double)component.GetValue(DatePicker.WidthProperty); }
            set
            {
                component.SetValue(DatePicker.WidthProperty, value);
            }
        }

        public double Height
        {
            get { return (double)component.GetValue(DatePicker.HeightProperty); }
            set
            {
                component.SetValue(DatePicker.HeightProperty, value);
            }
        }

        public FontFamily FontFamily
        {
            get { return (FontFamily)component.GetValue(DatePicker.FontFamilyProperty); }
            set
            {
                component.SetValue(DatePicker.FontFamilyProperty, value);
            }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)component.GetValue(DatePicker.FontStyleProperty); }
            set
            {
                component.SetValue(DatePicker.FontStyleProperty, value);
            }
        }

        public double FontSize
        {
            get { return (double)component.GetValue(DatePicker.FontSizeProperty); }
            set
            {
                component.SetValue(DatePicker.FontSizeProperty, value);
            }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)component.GetValue(DatePicker.FontWeightProperty); }
            set
            {
                component.SetValue(DatePicker.FontWeightProperty, value);
            }
        }

        public SolidColorBrush Background
        {
            // A brush that is not a SolidColorBrush, such as a gradient, reads as null even though
            // the control still uses it.
            get { return component.GetValue(DatePicker.BackgroundProperty) as SolidColorBrush; }
            set
            {
                component.SetValue(DatePicker.BackgroundProperty, value);
            }
        }

        public SolidColorBrush Foreground
        {
            get { return component.GetValue(DatePicker.ForegroundProperty) as SolidColorBrush; }
            set
            {
                component.SetValue(DatePicker.ForegroundProperty, value);
            }
        }

        public DateTime? SelectedDate
        {
            get
            {
                // The value arrives boxed: a set date boxes as a plain DateTime and no selection
                // is null, so the type test maps both to the nullable result.
                object date = component.GetValue(DatePicker.SelectedDateProperty);
                if (date != null)
                {
                    if (date is DateTime)
                        return (DateTime)date;
                }
                return null;
            }
            set
            {
                // Assigning null clears the control's selection.
                component.SetValue(DatePicker.SelectedDateProperty, value);
            }
        }

        /// <summary>
        /// Exposed as nullable to match SelectedDate; a non-DateTime value reads as null, and a
        /// cleared entry sets today's date.
        /// </summary>
        public DateTime? DisplayDate
        {
            get
            {
                object date = component.GetValue(DatePicker.DisplayDateProperty);
                if (date != null)
                {
                    if (date is DateTime)
                        return (DateTime)date;
                }
                return null;
            }
            set
            {
                // DisplayDateProperty holds a non-nullable DateTime, so SetValue would reject a
                // null stored directly.
                component.SetValue(DatePicker.DisplayDateProperty, value ?? DateTime.Today);
            }
        }

        public string Name
        {
            // Read through "as", so a control with no name reads as the property's default empty
            // string and no cast can throw.
            get { return component.GetValue(DatePicker.NameProperty) as string; }
            set
            {
                component.SetValue(DatePicker.NameProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Set once by Dispose(bool), so a second Dispose call does nothing.
        /// </summary>
        private bool disposed = false;

        ~DatePickerProxy()
        {
            // From the finalizer only the flag is set; the subscriptions are left alone because
            // other managed objects may already have been finalized.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The release has already run, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // After this the proxy still reads and writes the control, but it no longer raises
            // PropertyChanged when the control changes.
            if (disposing)
            {
                // Do cleanup.
                ReleaseComponent(component);
            }

            disposed = true;
        }

        /// <summary>
        /// Each handler maps one dependency-property change back to the proxy property of the same
        /// name; e.g. when the control's Height goes from 30 to 40, this raises Height and a bound
        /// grid re-reads 40.
        /// </summary>
        private void OnHeightChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Height);
        }

        private void OnWidthChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Width);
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

        /// <summary>
        /// A date picked on the control itself also arrives here, so a grid bound to SelectedDate
        /// follows the choice.
        /// </summary>
        private void OnSelectedDateChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => SelectedDate);
        }

        private void OnDisplayDateChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => DisplayDate);
        }

        private void OnNameChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(x => Name);
        }
    }
}
