using System;
using System.Windows.Input;

namespace QuavoVik.Presentation.Helpers
{
    /// <summary>
    /// A basic command that runs an Action.
    /// </summary>
    /// <remarks>
    /// For internal use only. Not available outside the presentation layer.
    /// </remarks>
    internal class BaseCommand : ICommand
    {
        readonly Action<object> execute;
        readonly Predicate<object> canExecute;

        private EventHandler _internalCanExecuteChanged;

        /// <summary>
        /// Creates a new command.
        /// </summary>
        public BaseCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A missing execute delegate is rejected at construction, so Execute never calls null.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Gets or sets a command whose sole purpose is to relay its functionality to other objects by invoking delegates.
        /// The default return value for the CanExecute method is 'true'
        /// </summary>
        public BaseCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always execute.
            return this.canExecute == null || this.canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are added both to the private list and to CommandManager.RequerySuggested.
            // WPF re-queries automatically, and RaiseCanExecuteChanged can also force a re-query.
            add
            {
                _internalCanExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                _internalCanExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            // Commands without a predicate are always executable, so raising the event would not
            // change anything.
            if (canExecute != null)
            {
                OnCanExecuteChanged();
            }
        }

        private void OnCanExecuteChanged()
        {
            var handler = _internalCanExecuteChanged;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
