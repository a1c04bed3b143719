/*
 * Command that asks the header's owning matrix to toggle that header between collapsed and
 * expanded, leaving the whole change to the owner's ToggleHeader. It is enabled only when it holds
 * a header that has an Owner.
 */
using System;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Matrix
{
    public class ToggleCollapseExppandCommand : ICommand
    {
        public ToggleCollapseExppandCommand(HeaderInfo header)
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
            header.Owner.ToggleHeader(this.header);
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
