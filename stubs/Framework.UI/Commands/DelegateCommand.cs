// Replacement for Framework.UI's DelegateCommand, written from its callers.
using System;
using System.Windows.Input;

namespace Framework.UI.Commands
{
    /// <summary>
    /// A command that runs the action it is made with; it can always run.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action m_execute;

        public DelegateCommand(Action execute)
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
            m_execute();
        }
    }
}
