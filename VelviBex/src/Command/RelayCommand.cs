using System;
using System.Windows.Input;

namespace VelviBex.Command
{
    /// <summary>
    /// Command that relays Execute and CanExecute to the delegates it was created with, ignoring
    /// the command parameter. Without a CanExecute delegate the command can always execute.
    /// </summary>
    public class RelayCommand : RelayCommand<object>
    {
        /// <summary>
        /// Creates a command that can always execute
        /// </summary>
        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a command that can execute while canExecute returns true
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute)
            : base(execute == null ? null : new Action<object>(parameter => execute()),
                   canExecute == null ? null : new Predicate<object>(parameter => canExecute()))
        {
        }
    }

    /// <summary>
    /// Command that relays Execute and CanExecute to the delegates it was created with, passing the
    /// command parameter as T. Without a CanExecute delegate the command can always execute.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        /// <summary>
        /// Creates a command that can always execute
        /// </summary>
        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a command that can execute while canExecute returns true for the parameter
        /// </summary>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Raised when WPF asks the commands to query CanExecute again (CommandManager.RequerySuggested)
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// The parameter must be a T; null (which WPF passes before a CommandParameter binding has
        /// a value) is taken as default(T)
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter == null ? default(T) : (T)parameter);
        }

        /// <summary>
        /// The parameter must be a T; null is taken as default(T)
        /// </summary>
        public void Execute(object parameter)
        {
            execute(parameter == null ? default(T) : (T)parameter);
        }
    }
}
