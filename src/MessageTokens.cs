using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using WPFFormDesigner.WPFPropertyGridProxies;
using Point = System.Windows.Point;

namespace WPFFormDesigner
{
    /// <summary>
    /// Should contain all the values which has to be passed from the View to
    /// the ViewModel during operation.
    /// </summary>
    public class MessageTokens
    {
        /// <summary>
        /// An Object to display has been selected
        /// </summary>
        public const string PropertiesObjectSelected = "PropertiesObjectSelectedToken";

    }
}
