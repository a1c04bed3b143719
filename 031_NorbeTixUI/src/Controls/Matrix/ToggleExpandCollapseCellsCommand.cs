/*
 * Command that asks the header's owning matrix to collapse or expand the cells belonging to that
 * header through the owner's ToggleCells. It is enabled only when it holds a header that has an
 * Owner.
 */
using System;

namespace NorbeTix.UI.Controls.Matrix
{
    public class ToggleExpandCollapseCellsCommand : System.Windows.Input.ICommand
    {
        public ToggleExpandCollapseCellsCommand(HeaderInfo header)
        {
            this.header = header;
        }

        private HeaderInfo header;

        #region ICommand ///////////////
        public bool CanExecute(object parameter)
        {
            return header != null && header.Owner != null;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Does not check CanExecute itself; with no header or Owner this throws a
            // NullReferenceException.
            header.Owner.ToggleCells(this.header);
        }

        private void OnCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }
        #endregion ///////////////// 
    }
}
