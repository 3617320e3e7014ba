/*
 * Wraps a delegate as a WPF command, with an optional predicate that decides whether it can run; a
 * null predicate means it can always run.
 */
using System;
using System.Windows.Input;

namespace QuavoVik.Firmware.Presentation
{
    class BaseCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        private EventHandler _internalCanExecuteChanged;

        public BaseCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || this.canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Each handler joins both the private delegate and CommandManager.RequerySuggested, so
            // it fires on WPF's own requery and on an explicit RaiseCanExecuteChanged.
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
            execute(parameter);
        }

        /// <summary>
        /// Without a predicate the answer never changes, so nothing is raised.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (canExecute != null)
                OnCanExecuteChanged();
        }

        private void OnCanExecuteChanged()
        {
            // Copying to a local keeps the null check and the call on the same delegate if a
            // handler unsubscribes meanwhile.
            var handler = _internalCanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
