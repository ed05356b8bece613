// Stand-in for the SimpleMvvmToolkit library, which NuGet does not serve here: written from the
// calls that WPFFormDesigner makes, with only those members.
using System;
using System.Windows.Input;

namespace SimpleMvvmToolkit
{
    /// <summary>
    /// A command that runs an action, when the optional check allows it.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _Execute;
        private readonly Func<bool> _CanExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this._Execute = execute;
            this._CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return this._CanExecute == null || this._CanExecute();
        }

        public void Execute(object parameter)
        {
            this._Execute();
        }
    }

    /// <summary>
    /// A command that runs an action on its parameter, when the optional check allows it.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _Execute;
        private readonly Func<T, bool> _CanExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this._Execute = execute;
            this._CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return this._CanExecute == null || this._CanExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            this._Execute((T)parameter);
        }
    }
}
