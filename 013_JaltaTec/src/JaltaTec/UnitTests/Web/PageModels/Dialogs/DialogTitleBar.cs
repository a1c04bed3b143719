/*
 * Wraps the title bar of one dialog. The bar element is found once in the container at
 * construction, and the title text and icons are read from it. Maximize and minimize throw before
 * clicking when the dialog was built without that capability. Style assertions are delegated to
 * the owning dialog's AssertCssValue.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class DialogTitleBar
    {
        private Dialog dialog;
        private readonly bool canMaximize;
        private readonly bool canMinimize;

        protected IWebElement titleBarElement;

        public DialogTitleBar(Dialog dialog, bool canMaximize, bool canMinimize)
        {
            this.dialog = dialog;
            this.canMaximize = canMaximize;
            this.canMinimize = canMinimize;
            // Looked up once here. Every later call reuses this reference instead of searching
            // again.
            titleBarElement = dialog.ContainerElement.FindElementSafe(By.ClassName("ui-dialog-titlebar"));
        }

        public bool IsDisplayed => titleBarElement.Displayed;

        public string GetTitle()
        {
            return titleBarElement.FindElementSafe(By.ClassName("ui-dialog-title"))?.Text;
        }

        public void ClickClose()
        {
            titleBarElement.FindElementSafe(By.ClassName("ui-dialog-titlebar-close")).Click();
        }

        private IWebElement MaximizeIcon => titleBarElement.FindElementSafe(By.ClassName("ui-dialog-titlebar-max"));

        public bool IsMaximizeIconDisplayed => MaximizeIcon.Displayed;

        public void ClickMaximize()
        {
            // The capability check happens before any click, so a disallowed maximize fails with a
            // message naming the dialog title.
            if (!canMaximize)
            {
                throw new Exception($"Cannot Maximize Dialog {GetTitle()}, canMaximize is set to false");
            }

            MaximizeIcon.Click();
        }

        public void ClickMinimize()
        {
            if (!canMinimize)
            {
                throw new Exception($"Cannot Minimize Dialog {GetTitle()}, canMinimize is set to false");
            }

            titleBarElement.FindElementSafe(By.ClassName("ui-dialog-titlebar-min")).Click();
        }

        public void ClickRestore()
        {
            // Restore has no capability check, unlike maximize and minimize.
            titleBarElement.FindElementSafe(By.ClassName("ui-dialog-titlebar-rest")).Click();
        }

        public void AssertStyle(string css, string cssValue, string message)
        {
            dialog.AssertCssValue(titleBarElement, css, cssValue, message);
        }
    }
}
