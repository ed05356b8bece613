/*
 * Starts the designer by building one main view model, storing it as the shared static instance,
 * and showing a maximized main window bound to it.
 */
namespace WPFFormDesigner
{
    using System.Windows;
    using System;
    using System.Windows.Controls;
    using WPFFormDesigner.ViewModels;

    /// <summary>
    /// Forms Designer Application Main Application Object.
    /// </summary>
    public partial class App : Application
    {
        #region Overrides
        protected override void OnStartup(StartupEventArgs e)
        {
            MainWindowViewModel _vm = new MainWindowViewModel();

            // Set Static Instance of MainWindowViewModel here.
            MainWindowViewModel.Instance = _vm;

            MainWindow mainWindow = new MainWindow(_vm)
            {                
                WindowState = WindowState.Maximized
            };
            mainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            App.Current.Shutdown();
        }
        #endregion
    }
}
