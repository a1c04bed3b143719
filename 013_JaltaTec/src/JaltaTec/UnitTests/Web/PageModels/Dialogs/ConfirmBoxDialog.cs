/*
 * Subclass of ConfirmDialog whose yes and no button ids are overridden as btOK and btCancel; both
 * constructors pass the page, and an optional title, straight to the base.
 */
using OpenQA.Selenium;
namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class ConfirmBoxDialog : ConfirmDialog
    {
        public ConfirmBoxDialog(BasePage page) : base(page)
        {
        }

        public ConfirmBoxDialog(BasePage basePage, string dialogTitle) : base(basePage, dialogTitle)
        {
        }

        protected override string GetYesButtonId()
        {
            return "btOK";
        }

        protected override string GetNoButtonId()
        {
            return "btCancel";
        }
    }
}
