/*
 * Holds the main window's state: the current form-designer surface view model, the properties view
 * model, and the object selected for editing. The constructor subscribes to the message bus,
 * builds the commands, then creates the two child view models. A selection message with a non-null
 * object flows through OnPropertiesObjectSelectedRequested into SelectedObject, which raises a
 * property change and then the SelectedObjectChangedNotice event. The New and Open commands
 * replace FormDesignerSurfaceVM with a new instance, and Save hands off to that instance's
 * SaveAsCommand.
 */
using System;
using System.Collections.Generic;
using SimpleMvvmToolkit;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Xaml;

using Microsoft.Win32;

namespace WPFFormDesigner.ViewModels
{
    public class MainWindowViewModel : ViewModelBase<MainWindowViewModel>
    {
        #region Data Members
        private object _SelectedObject;

        //By making the MainWindowViewModel a singleton we will be able to allow other user controls like the properties explorer
        //to directly update the MainWindowViewModel properties VS every UserControl using its own instace of the MainWindowViewModel
        //and therefore failing to update other instances per se. If we try to pass around a single instance of the MainWindowViewModel
        //we will have a very difficult time keeping track of the many UserControls and passing around the instance of the MainWindowViewModel
        private static MainWindowViewModel _Instance;

        private FormDesignerSurfaceViewModel _FormDesignerSurfaceVM;
        private PropertiesViewModel _PropertiesVM;

        /// <summary>
        /// Raised from the SelectedObject setter on every assignment, even when the same object is
        /// assigned again; the payload is always true.
        /// </summary>
        public event EventHandler<NotificationEventArgs<bool>> SelectedObjectChangedNotice;
        #endregion

        #region Constructor
        public MainWindowViewModel()
            : base()
        {
            SubscribeToMessageBus();
            InitCommands();
            InitViewModels();
        }
        #endregion

        #region ICommands
        public ICommand SaveFormCommand { get; set; }
        public ICommand NewFormCommand { get; set; }
        public ICommand OpenFormFromFileCommand { get; set; }
        #endregion

        #region ViewModels

        public FormDesignerSurfaceViewModel FormDesignerSurfaceVM
        {
            get
            {
                return _FormDesignerSurfaceVM;
            }
            set
            {
                _FormDesignerSurfaceVM = value;
                NotifyPropertyChanged(m => m.FormDesignerSurfaceVM);
            }
        }

        public PropertiesViewModel PropertiesVM
        {
            get
            {
                return _PropertiesVM;
            }
            set
            {
                _PropertiesVM = value;
                NotifyPropertyChanged(m => m.PropertiesVM);
            }
        }

        #endregion

        /// <summary>
        /// The setter raises the property change first and then the event, so listeners of either
        /// kind see the new value.
        /// </summary>
        public object SelectedObject
        {
            get
            {
                return _SelectedObject;
            }
            set
            {
                _SelectedObject = value;
                NotifyPropertyChanged(m => SelectedObject);// because this is a non optimal reference.

                Notify(SelectedObjectChangedNotice, new NotificationEventArgs<bool>("SelectedObject changed", true));
            }
        }

        /// <summary>
        /// Built on first read if unset; assigning null makes the next read create a new instance.
        /// </summary>
        public static MainWindowViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MainWindowViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        #region ViewModel Initialization
        /// <summary>
        /// Assigning through the properties rather than the fields raises change notifications, so
        /// bound views pick up the new child view models.
        /// </summary>
        private void InitViewModels()
        {
            PropertiesVM = new PropertiesViewModel();
            FormDesignerSurfaceVM = new FormDesignerSurfaceViewModel();
        }
        #endregion

        #region Message Sharing       
        private void SubscribeToMessageBus()
        {
            RegisterToReceiveMessages<object>(
                MessageTokens.PropertiesObjectSelected,
                OnPropertiesObjectSelectedRequested
                );
        }

        /// <summary>
        /// A null payload is ignored, so such a message keeps the previous selection instead of
        /// clearing it.
        /// </summary>
        private void OnPropertiesObjectSelectedRequested(object sender, NotificationEventArgs<object> e)
        {
            //e.Data holds the object selected by the mouse within FormDesignerSurface
            if (e.Data != null)
                SetSelectedObject(e.Data);
        }

        private void SetSelectedObject(object obj)
        {
            SelectedObject = obj;
        }
        #endregion

        #region Command Initialization
        private void InitCommands()
        {
            SaveFormCommand = new RelayCommand(OnSaveForm, CanSaveForm);
            OpenFormFromFileCommand = new RelayCommand(OpenFormFromFile);
            NewFormCommand = new RelayCommand(OnNewFormCommand);
        }

        private void OnNewFormCommand()
        {
            // Replacing the whole view model raises a FormDesignerSurfaceVM change, so the bound
            // surface rebinds to a new form marked IsNew.
            FormDesignerSurfaceVM = new FormDesignerSurfaceViewModel { IsNew = true };
        }

        private bool CanSaveForm()
        {
            return true;
        }

        /// <summary>
        /// Save is routed to the surface's SaveAsCommand with a null parameter; with no surface
        /// nothing happens.
        /// </summary>
        private void OnSaveForm()
        {
            if (FormDesignerSurfaceVM != null)
            {
                FormDesignerSurfaceVM.SaveAsCommand.Execute(null);
            }
        }

        /// <summary>
        /// ShowDialog returns a nullable bool, and cancelling gives false through
        /// GetValueOrDefault. An empty file leaves the current surface as it is; otherwise the file
        /// text becomes XamlForm of a new surface view model. Exceptions from File.ReadAllText are
        /// not caught here.
        /// </summary>
        public void OpenFormFromFile()
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = "XML File|*.xml";
            dlg.Title = "Open XML File";
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                var xamlString = File.ReadAllText(dlg.FileName);

                if (string.IsNullOrEmpty(xamlString))
                    return;

                FormDesignerSurfaceVM = new FormDesignerSurfaceViewModel { XamlForm = xamlString };
            }
        }
        #endregion
    }
}
