using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Calranex.Integration.UI.Common.Command
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other objects by invoking delegates.
    /// The CanExecute state is asked again whenever WPF re-queries its commands.
    /// </summary>
    /// <typeparam name="T">Type of the command parameter.</typeparam>
    public class RelayCommand<T> : ICommand
    {
        #region Fields

        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic; null means always executable.</param>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion

        #region ICommand Members

        /// <summary>
        /// Raised when WPF re-queries the commands (after input and focus changes).
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // With no predicate the command is always executable, so no handler is hooked. Add and
            // remove use the same test, so they stay paired. RequerySuggested holds its handlers
            // weakly, so subscribers must keep their own reference.
            add
            {
                if (_canExecute != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                if (_canExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // The cast throws InvalidCastException when the parameter is not a T. For a value-type
            // T, a null parameter throws NullReferenceException on unboxing.
            return _canExecute == null ? true : _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            // Same cast rules as CanExecute.
            _execute((T)parameter);
        }

        #endregion
    }
}
