/*
 * Wraps a parameterless action and an optional predicate as a WPF ICommand; CanExecute and Execute
 * both ignore the command parameter.
 */
using System;
using System.Windows.Input;

namespace Modules2.Replay.WPF.UndoRedo
{
    public class RelayCommand : ICommand
    {
        #region Fields

        private Action m_execute;
        private Func<bool> m_canExecute;

        #endregion

        #region Constructors

        public RelayCommand(Action execute) : this(execute, null) { }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute != null)
            {
                m_execute = execute;
                m_canExecute = canExecute;
            }
        }

        #endregion

        #region Public methods

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always enabled.
            return this.m_canExecute == null || this.m_canExecute();
        }

        public void Execute(object parameter)
        {
            this.m_execute();
        }

        /// <summary>
        /// Occurs when changes occur that affect whether the command 
        /// should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are forwarded to CommandManager.RequerySuggested only when a predicate
            // exists, because without one CanExecute never changes.
            add
            {
                if (m_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (m_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        #endregion
    }
}
