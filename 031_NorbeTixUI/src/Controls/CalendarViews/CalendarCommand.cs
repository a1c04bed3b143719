using System;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.CalendarViews
{
    /// <summary>
    /// A command of the calendar views: runs the controller's method it wraps, and can always run.
    /// </summary>
    public class CalendarCommand : ICommand
    {
        private readonly Action action;

        public CalendarCommand(Action action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            action();
        }
    }
}
