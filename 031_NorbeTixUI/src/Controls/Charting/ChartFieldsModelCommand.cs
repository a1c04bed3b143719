/*
 * Adapts an action on one chart field to ICommand, so the model's move and remove methods can be
 * bound as commands. It can execute only when the parameter is a ChartFieldModel and an action was
 * given, and Execute casts the parameter and passes it through.
 */
using System;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Charting
{
    public class ChartFieldsModelCommand : ICommand
    {
        private Action<ChartFieldModel> action;

        public ChartFieldsModelCommand(Action<ChartFieldModel> action)
        {
            this.action = action;
        }

        #region ICommand
        public bool CanExecute(object parameter)
        {
            return parameter is ChartFieldModel && this.action != null;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            this.action((ChartFieldModel)parameter);
        }

        private void OnCanExecuteChanged() 
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }
        #endregion
    }
}
