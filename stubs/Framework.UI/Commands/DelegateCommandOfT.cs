// Replacement for Framework.UI's typed DelegateCommand, written from its callers.
using System;
using System.Windows.Input;

namespace Framework.UI.Commands
{
    /// <summary>
    /// A command that runs an action with its parameter (cast to T); it can always run.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> m_execute;

        public DelegateCommand(Action<T> execute)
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
            m_execute(parameter is T value ? value : default(T));
        }
    }
}
