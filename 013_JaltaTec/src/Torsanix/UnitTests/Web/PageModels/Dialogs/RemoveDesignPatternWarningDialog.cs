/*
 * Warning dialog for removing a design pattern. It only supplies the ids of its confirm and cancel
 * buttons to WarningMessageDialog.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;

namespace Torsanix.UnitTests.Web.PageModels.Dialogs
{
   internal class RemoveDesignPatternWarningDialog:WarningMessageDialog
    {
        public RemoveDesignPatternWarningDialog(BasePage page) :base(page)
        {
        }

        protected override string YesButtonId()
        {
            return "btnRemoveDesignPatternDialog";
        }

        protected override string CancelButtonId()
        {
            return "btnCancelDialog";
        }
    }
}
