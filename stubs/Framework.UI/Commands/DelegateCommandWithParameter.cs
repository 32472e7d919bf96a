// Replacement for Framework.UI's DelegateCommandWithParameter, written from its callers.
using System;
using System.Windows.Input;

namespace Framework.UI.Commands
{
    /// <summary>
    /// A command that runs an action with its parameter; it can always run.
    /// </summary>
    public class DelegateCommandWithParameter : ICommand
    {
        private readonly Action<object> m_execute;

        public DelegateCommandWithParameter(Action<object> execute)
        {
            m_execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            m_execute(parameter);
        }
    }
}
