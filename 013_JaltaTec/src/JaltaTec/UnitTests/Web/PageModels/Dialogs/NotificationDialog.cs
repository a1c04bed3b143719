using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class NotificationDialog : BaseMessageDialog
    {
        /// <summary>
        /// The untitled form matches ".message-dialog". The titled form uses
        /// ".info-notification-holder" as its body selector.
        /// </summary>
        public NotificationDialog(BasePage page) : base(page, ".message-dialog")
        { }
        public NotificationDialog(BasePage page, string dialogTitle) : base(page, dialogTitle, ".info-notification-holder")
        { }

        /// <summary>
        /// Both members query again on each call instead of caching elements.
        /// </summary>
        public string Message => DialogBodyElement.FindElementSafe(By.ClassName("dialog-message")).Text;

        public void Dismiss() => ContainerElement.FindElementSafe(By.Id("btnCloseDialog")).Click();
    }
}
