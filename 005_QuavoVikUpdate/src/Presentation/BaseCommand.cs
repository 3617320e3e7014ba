/*
 * Wraps delegates as a WPF command: Execute passes its parameter to the action, CanExecute asks
 * the optional predicate, and CanExecuteChanged relays CommandManager.RequerySuggested so that
 * bound controls check CanExecute again.
 */
using System;
using System.Windows.Input;

namespace QuavoVik.Update.Presentation
{
    class BaseCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public BaseCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // The action is required here, so Execute never has to check it; the predicate may be
            // null.
            if (execute == null)
                throw new ArgumentNullException("execute");

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate leaves the command always enabled.
            return canExecute == null || this.canExecute(parameter);
        }

        /// <summary>
        /// WPF re-evaluates CanExecute on CommandManager requery, which the update tool triggers with
        /// CommandManager.InvalidateRequerySuggested.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
