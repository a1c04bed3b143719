/*
 * Models a message dialog with a close button, which it locates once when the dialog is built.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class MessageDialog : BaseMessageDialog
    {
        private IWebElement closeButton;
        public MessageDialog(BasePage page) : base(page, ".dp-message-dialog")
        {
            closeButton = FindElementByCss(ContainerElement, "#btnCloseDialog");
        }

        public void ClickOnCloseButton() => closeButton.Click();
    }
}
