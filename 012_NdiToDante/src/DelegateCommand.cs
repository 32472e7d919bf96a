/*
 * Adapts plain delegates to WPF's ICommand. One wrapper ignores the command parameter and the
 * other forwards it, and both report every call as executable, so bound controls stay enabled.
 */
using System;
using System.Windows.Input;
using Framework.UI;

namespace NdiToDante
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _action;

        public DelegateCommand(Action action)
        {
            _action = action;
        }

        public void Execute(object parameter) { _action(); }
        public bool CanExecute(object parameter) { return true; }
        public event EventHandler CanExecuteChanged;
    }
    public class DelegateCommandWithParameter : ICommand
    {
        private readonly Action<object> _action;

        public DelegateCommandWithParameter(Action<object> action)
        {
            _action = action;
        }

        public void Execute(object parameter) { _action(parameter); }
        public bool CanExecute(object parameter) { return true; }
        public event EventHandler CanExecuteChanged;
    }

}
