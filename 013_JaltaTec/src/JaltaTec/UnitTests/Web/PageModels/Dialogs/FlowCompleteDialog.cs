/*
 * Models the dialog shown when a flow completes: its message text and the open-portal button,
 * which is found once, when the dialog is built.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class FlowCompleteDialog:BaseMessageDialog
    {
        private IWebElement openPortalButton;
        public FlowCompleteDialog(BasePage page) : base(page, ".ui-dialog")
        {

            // FindElement throws at construction if the button is missing, so the dialog cannot be
            // built without it.
            openPortalButton=ContainerElement.FindElement(By.Id("btnOpenPortal"));

        }
        public void ClickOpenPortalButton()
        {

            openPortalButton.Click();

        }
        public string Message => ContainerElement.FindElement(By.ClassName("dialog-message")).Text;
    }
}
