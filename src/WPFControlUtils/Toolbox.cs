/*
 * An ItemsControl that wraps each item in a new ToolboxItem unless the item already is one. It
 * also carries an item size, 50 by 50 by default, and a panel orientation as plain properties.
 */
using System.Windows.Controls;
using System.Windows;

namespace WPFFormDesigner.WPFControlUtils
{
    public class Toolbox : ItemsControl
    {
        private System.Windows.Controls.Orientation orientation;

        public System.Windows.Size ItemSize
        {
            get { return itemSize; }
            set { itemSize = value; }
        }
        private Size itemSize = new Size(50, 50);

        public Orientation PanelOrientation { get => this.orientation; set => this.orientation = value; }

        #region Overrides
        
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ToolboxItem();
        }

        /// <summary>
        /// Items that are already ToolboxItem instances serve as their own containers.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is ToolboxItem);
        }
        #endregion
    }
}
