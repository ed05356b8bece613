/*
 * An empty view model that has no state or members of its own.
 */
using SimpleMvvmToolkit;
using System.Windows;

namespace WPFFormDesigner.ViewModels
{
    public class PropertiesViewModel : ViewModelBase<PropertiesViewModel>
    {
        public PropertiesViewModel()
        {
        }
    }
}
