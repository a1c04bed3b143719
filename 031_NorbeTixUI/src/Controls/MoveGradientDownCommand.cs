/*
 * Wraps a move-down action on a SilverGradientViewModel as a command. CanExecute allows it only
 * when the parameter is a DesignerGradient and the view model has a Model. Execute hands that
 * gradient to MoveDesignerGradientDown.
 */
using System;
using System.Windows.Input;

namespace NorbeTix.UI.Controls
{
    public class MoveGradientDownCommand : ICommand
    {
        private SilverGradientViewModel viewModel;

        public MoveGradientDownCommand(SilverGradientViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return parameter is Utilities.DesignerGradient && viewModel.Model != null;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // This cast relies on CanExecute having passed; a parameter of any other non-null type
            // throws InvalidCastException here.
            viewModel.MoveDesignerGradientDown((Utilities.DesignerGradient)parameter);
        }

        #endregion


        private void OnCanExecuteChanged()
        {
            EventHandler handler = this.CanExecuteChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}
