/*
 * Code-behind for a property panel whose property grid follows the object selected in the shared
 * main window view model. Once the DataContext yields a PropertiesViewModel, the view subscribes
 * to the shared selection-change notice. Each notice then copies the current selection into the
 * grid.
 */
using System.Windows;
using System.Windows.Controls;
using WPFFormDesigner.ViewModels;
using System;

namespace WPFFormDesigner
{
    /// <summary>
    /// PropertiesView.xaml に対する相互作用ロジック
    /// </summary>
    public partial class PropertiesView : UserControl
    {
        private PropertiesViewModel _ViewModel = null;

        public PropertiesView()
        {
            InitializeComponent();
        }

        void OnSelectedObjectChanged(object sender, EventArgs e)
        {
            this.propertyGrid.SelectedObject = MainWindowViewModel.Instance.SelectedObject;
        }

        /// <summary>
        /// Caches the first successful cast, so later DataContext changes do not replace a non-null
        /// view model.
        /// </summary>
        public PropertiesViewModel ViewModel
        {
            get
            {
                return
                    _ViewModel
                    ?? (_ViewModel = this.DataContext as PropertiesViewModel);
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // Unsubscribing first means repeated DataContext changes never attach the handler
                // twice.
                MainWindowViewModel.Instance.SelectedObjectChangedNotice -= OnSelectedObjectChanged;
                MainWindowViewModel.Instance.SelectedObjectChangedNotice += OnSelectedObjectChanged;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
