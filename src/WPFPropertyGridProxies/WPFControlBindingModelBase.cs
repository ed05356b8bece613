/*
 * Base class for the property-grid proxies. It derives from the toolkit's ModelBase to get
 * NotifyPropertyChanged, and its constructor fills two string lists, one from BindingMode and one
 * from UpdateSourceTrigger, for choosing binding options. Attributes keep both lists out of XML
 * serialization, designer serialization and property-grid browsing.
 */
namespace WPFFormDesigner.WPFPropertyGridProxies
{
    using System;

    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Microsoft.Win32;
    using SimpleMvvmToolkit;
    using WPFFormDesigner.CommonUtils;

    /// <summary>
    /// Base Type for holding bindings for WPF Controls 
    /// </summary>
    public class WPFControlBindingModelBase : ModelBase<WPFControlBindingModelBase>
    {
        #region Constructors
        /// <summary>
        /// This runs for every derived proxy before the derived constructor body, so both lists are
        /// already filled by the time a proxy is bound.
        /// </summary>
        public WPFControlBindingModelBase()
        {
            // Create Columns List 
            this.BindingModeList = EnumUtils.GetSortedEnumNames(typeof(System.Windows.Data.BindingMode));
            this.UpdateSourceTriggerList = EnumUtils.GetSortedEnumNames(typeof(System.Windows.Data.UpdateSourceTrigger));
        }
        #endregion

        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), XmlIgnore, Browsable(false)]
        /// <summary>
        /// List Of Binding Modes for Control.
        /// </summary>
        public List<string> BindingModeList
        {
            get
            {
                return this._BindingModeList;
            }
            set
            {
                this._BindingModeList = value;
                // The notification is raised on every set, even when the same list is assigned
                // again; adding or removing items inside the list raises nothing.
                NotifyPropertyChanged(x => x.BindingModeList);
            }
        }
        private List<string> _BindingModeList;


        [XmlIgnore, Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        /// <summary>
        /// List Of Update Source Triggers for Control.
        /// </summary>
        public List<string> UpdateSourceTriggerList
        {
            get
            {
                return this._UpdateSourceTriggerList;
            }
            set
            {
                this._UpdateSourceTriggerList = value;
                NotifyPropertyChanged(x => x.UpdateSourceTriggerList);
            }
        }
        private List<string> _UpdateSourceTriggerList;
        #endregion
    }
}
