/*
 * Yes/no confirmation dialog built on the message dialog base, found either by title or through
 * the generic .ui-dialog container. Button ids come from two virtual methods that subclasses can
 * override. Each button element is cached once found. ClickYes and ClickNo poll until their button
 * is available, then click it.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class ConfirmDialog : BaseMessageDialog
    {
        private IWebElement yesBtn = null;
        private IWebElement noBtn = null;
        public ConfirmDialog(BasePage page, string dialogTitle) : base(page, dialogTitle, ".ui-dialog-content") { }
        public ConfirmDialog(BasePage page) : base(page, ".ui-dialog") { }
        private IWebElement YesButton
        {
            get
            {
                // The yes button uses the safe lookup; its null result is checked in ClickYes, and
                // while it stays null the next access searches again.
                if (yesBtn == null) yesBtn = ContainerElement.FindElementSafe(By.CssSelector("[id='" + GetYesButtonId() + "']"));
                return yesBtn;
            }
        }
        private IWebElement NoButton
        {
            get
            {
                // The no button uses plain FindElement, which throws when nothing matches rather
                // than returning null.
                if (noBtn == null) noBtn = ContainerElement.FindElement(By.CssSelector("[id='" + GetNoButtonId() + "']"));
                return noBtn;
            }
        }
        protected virtual string GetYesButtonId()
        {
            return "btnYesDialog";
        }
        protected virtual string GetNoButtonId()
        {
            return "btnNoDialog";
        }
        public virtual void ClickYes()
        {
            // Retries until YesButton resolves; once found, the cached element is clicked and
            // polling stops.
            WaitUntil(() =>
            {
                if (YesButton != null)
                {
                    YesButton.Click();
                    return true;
                }
                else return false;
            });
        }
        public virtual void ClickNo()
        {
            WaitUntil(() =>
            {
                if (NoButton != null)
                {
                    NoButton.Click();
                    return true;
                }
                else return false;
            });
        }
    }
}
