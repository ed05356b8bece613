using System.Windows;
using System.Windows.Controls;

namespace WPFFormDesigner.WPFControlUtils
{
    /// <summary>
    /// Interaction logic for ObservableCollectionListView.xaml
    /// </summary>
    public partial class ObservableCollectionListView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableCollectionListView"/> class.
        /// </summary>
        public ObservableCollectionListView()
        {
            // Loads the XAML content of the control.
            InitializeComponent();
        }
    }
}
