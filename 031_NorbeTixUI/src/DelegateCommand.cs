/*
 * Adapts delegates to ICommand: Execute passes the parameter straight to the action, and
 * CanExecute asks the optional predicate, defaulting to true when none was given.
 */
using System;
using System.Windows.Input;

namespace NorbeTix.UI
{
    public class DelegateCommand : ICommand
    {
        private Action<object> execute;
        private Func<object, bool> canExecute;

        public DelegateCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute) : this(execute)
        {
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A command built with a null action always reports that it cannot run, before any
            // predicate is asked.
            if (execute == null) return false;

            return (canExecute != null) ? canExecute(parameter) : true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            execute(parameter);
        }

        private void OnCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}
