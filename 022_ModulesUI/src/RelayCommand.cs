using System;
using System.Windows.Input;

namespace Modules.UI
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other objects by invoking delegates. The
    /// default return value for the CanExecute method is 'true'.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        readonly Action<T> _execute;
        readonly Predicate<T> _canExecute;

        #region Constructors

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<T> execute) : this(execute, null)
        {
            // This is redundant after the chained constructor, which has already validated the
            // argument and stored it.
            _execute = execute;
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion

        #region ICommand

        public bool CanExecute(object parameter)
        {
            // Casts the parameter to T. A null parameter with a value-type T, or a parameter of
            // the wrong type, throws here.
            return _canExecute == null || _canExecute((T)parameter);
        }
        
        /// <summary>
        /// Requery happens only when WPF's CommandManager suggests it. This variant has no manual
        /// raise.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // Uses the same cast rules as CanExecute.
            _execute((T)parameter);
        }
        #endregion
    }

    public class RelayCommand : ICommand
    {
        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        #region Constructors

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<object> execute) : this(execute, null)
        {
            _execute = execute;
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion

        #region ICommand

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to both sources, so they fire on WPF requery and on
            // RaiseCanExecuteChanged.
            add
            {
                CommandManager.RequerySuggested += value;
                this.CanExecuteChangedInternal += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                this.CanExecuteChangedInternal -= value;
            } 
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        #endregion

        event EventHandler CanExecuteChangedInternal;

        /// <summary>
        /// Lets callers force a CanExecute re-check without waiting for CommandManager.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.CanExecuteChangedInternal.Raise(this);
        }
    }
}
