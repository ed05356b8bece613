/*
 * Backs a form design surface with its file path, dirty flag, form XAML and commands. Merge and
 * remove do no work here: they raise events carrying the command parameter for the view to handle,
 * while the properties command sends a toolkit message instead. Saving is a round trip: OnSave
 * raises SaveFormNotice with SaveToFile as the completion callback, so a handler that supplies the
 * form's XML through it lets SaveToFile write the file and clear IsDirty.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using SimpleMvvmToolkit;

namespace WPFFormDesigner.ViewModels
{
    public class FormDesignerSurfaceViewModel : ViewModelBase<FormDesignerSurfaceViewModel>
    {
        private string _XamlForm;

        public FormDesignerSurfaceViewModel()
        {
            InitCommands();
        }
        public virtual ICommand SaveCommand { get; set; }
        public virtual ICommand SaveAsCommand { get; set; }
        public virtual ICommand CloseCommand { get; set; }
        public ICommand PropertiesCommand { get; set; }
        private bool _isDirty;
        public virtual bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;
                    // FileName shows "*" while dirty, so it is raised with each change.
                    NotifyPropertyChanged(x => x.FileName);
                }
            }
        }

        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    NotifyPropertyChanged(x => x.FilePath);
                    // FileName is computed from FilePath, so it has to be raised here as well, or
                    // the displayed title keeps the old name.
                    NotifyPropertyChanged(x => x.FileName);
                }
            }
        }

        /// <summary>
        /// The title is the file name without its folder, or "FormDesigner" before any path is set,
        /// with "*" appended while dirty; e.g. a dirty form at forms\order.xml gives "order.xml*",
        /// and an empty path gives just "" or "*".
        /// </summary>
        public string FileName
        {
            get
            {
                string title = "FormDesigner";
                if (this.FilePath == null)
                {
                    return title + (this.IsDirty == true ? "*" : "");
                }

                return Path.GetFileName(this.FilePath) + (IsDirty == true ? "*" : "");
            }
        }

        /// <summary>
        /// Called by the constructor; the command properties stay null until it runs, and calling
        /// it again replaces each of them with a new instance.
        /// </summary>
        public void InitCommands()
        {
            SaveCommand = new RelayCommand(OnSave);
            SaveAsCommand = new RelayCommand(OnSaveAs);
            CloseCommand = new RelayCommand(Close, CanClose);
            MergeCellsCommand = new RelayCommand<object>(MergeCells);
            RemoveControlCommand = new RelayCommand<object>(RemoveControl);
            PropertiesCommand = new RelayCommand<object>(OnProperties);
        }

        private void MergeCells(object obj)
        {
            Notify(MergeCellsNotice, new NotificationEventArgs<object>("MergeCells Notice", obj));
        }

        private void RemoveControl(object obj)
        {
            Notify(RemoveControlNotice, new NotificationEventArgs<object>("RemoveControl Notice", obj));
        }


        public static bool CanClose()
        {
            return true;
        }

        public void Close()
        {
            if (this.IsDirty)
            {
            }
        }

        public virtual void OnProperties(object param)
        {
            if (param != null)
            {
                // Sent as a toolkit message under the PropertiesObjectSelected token, so any
                // registered receiver gets the selected object; a null parameter sends nothing.
                SendMessage(MessageTokens.PropertiesObjectSelected, new NotificationEventArgs<object>("Properties Object Selected", param));
            }
        }

        public bool IsNew { get; set; }

        public string XamlForm
        {
            get
            {
                return _XamlForm;
            }
            set
            {
                _XamlForm = value;
                NotifyPropertyChanged(m => m.XamlForm);
            }
        }

        #region Save Form Notifications

        public event EventHandler<NotificationEventArgs<bool, string>> SaveFormNotice;

        private void OnSave()
        {
            // A form with no path yet is not saved here; SaveAs has to set the path first.
            if (!String.IsNullOrEmpty(this.FilePath))
            {
                Notify<bool, string>(SaveFormNotice, new NotificationEventArgs<bool, string>("Save Form", true, SaveToFile));
            }
        }

        private void OnSaveAs()
        {
            var save = new SaveFileDialog();
            save.Filter = "XML File|*.xml";
            save.Title = "Save Form as XML";
            if (save.ShowDialog() == true)
            {
                this.FilePath = save.FileName;
            }
            // If the dialog is cancelled the old path is kept, so a form that already had a path
            // is saved to it again.
            if (!String.IsNullOrEmpty(this.FilePath))
                OnSave();
        }

        private void SaveToFile(string xml)
        {
            if (!String.IsNullOrEmpty(this.FilePath))
            {
                // WriteAllText creates or overwrites the file; if it throws, IsDirty stays true
                // because the reset comes after the write.
                File.WriteAllText(this.FilePath, xml);
                this.IsDirty = false;
            }            
        }

        #endregion

        #region Control Notifications
        public event EventHandler<NotificationEventArgs<object>> MergeCellsNotice;

        public event EventHandler<NotificationEventArgs<object>> RemoveControlNotice;

        public ICommand MergeCellsCommand { get; set; }

        public ICommand RemoveControlCommand { get; set; }

        #endregion
    }
}
