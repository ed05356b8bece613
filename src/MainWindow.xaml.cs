namespace WPFFormDesigner
{
    using System.Windows;
    using System.Windows.Controls;
    using WPFFormDesigner.ViewModels;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Constructors
        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="_vm"></param>
        public MainWindow(MainWindowViewModel _vm)
        {
            this.InitializeComponent();
            // The view model is set only after InitializeComponent, so XAML bindings resolve
            // against it once the window's tree exists.
            this.DataContext = _vm;
        }
        #endregion
    }
}
