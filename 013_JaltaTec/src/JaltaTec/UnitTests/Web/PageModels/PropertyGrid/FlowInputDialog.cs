/*
 * Page model for the "Flow Input Data" dialog, found by the .flow-input-data-dialog selector.
 * Running, cancelling and reaching the property grid are all handed to one
 * CommonFlowInputDataDialog, which is built from the dialog body on first use and reused
 * afterwards.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Common;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid
{
    public class FlowInputDialog : Dialog
    {
        private CommonFlowInputDataDialog inputDataDialog = null;
        public FlowInputDialog(BasePage page) : base(page, "Flow Input Data", ".flow-input-data-dialog", true, true)
        {

        }
        private CommonFlowInputDataDialog InputDataDialog
        {
            get
            {
                if (inputDataDialog == null)
                    inputDataDialog = new CommonFlowInputDataDialog(this, DialogBodyElement);
                return inputDataDialog;
            }
        }

        #region Public Methods
        public void Run()
        {
            InputDataDialog.Run();
        }

        public void Cancel()
        {
            InputDataDialog.Cancel();
        }

        public BasePropertyGrid PropertyGrid=> InputDataDialog.PropertyGrid;
        #endregion
    }
}
