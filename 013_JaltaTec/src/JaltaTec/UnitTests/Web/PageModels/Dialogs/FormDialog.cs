/*
 * Models a generic form dialog. Callers submit through other page objects and then use these
 * methods to wait for the submit overlay to clear or for the dialog to close.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class FormDialog : Dialog
    {
        /// <summary>
        /// The untitled form matches any ".ui-dialog" container.
        /// </summary>
        public FormDialog(BasePage page) : base(page, ".ui-dialog", true, true) { }

        public FormDialog(BasePage basePage, string dialogTitle, string bodySelector = ".ui-dialog-content")
             : base(basePage, dialogTitle, bodySelector, true, true) { }

        public FormDialog WaitForFormSubmit()
        {
            DoSafeFromStaling(() =>
            {
                // Polls until no ".ui-dialog-content-overlay" element is found in the container,
                // which is taken to mean the submit has finished.
                WaitableDriver.UntilWithoutTimeout(d =>
                {
                    var overlapDiv = ContainerElement.FindElementSafe(By.CssSelector(".ui-dialog-content-overlay"));
                    return (overlapDiv == null);
                });
            });
            // Returns this so calls can be chained.
            return this;
        }

        public void WaitForFormDialogClosed(TimeSpan? timeout = null)
        {
            bool isFormDialogClosed = false;
            WaitUntil(() =>
            {
                try
                {
                    // A stale or missing container counts as closed, the same as a hidden one.
                    // That way a dialog removed from the DOM ends the wait instead of failing it.
                    isFormDialogClosed = !ContainerElement.Displayed;
                }
                catch (StaleElementReferenceException)
                {
                    isFormDialogClosed = true;
                }
                catch (NotFoundException)
                {
                    isFormDialogClosed = true;
                }

                return isFormDialogClosed;
            }, timeout);
        }

        public void CloseFormDialog()
        {
            // Searches the whole page, not just this dialog, so with several dialogs open it
            // clicks the first close button in document order.
            _driver.FindElementByClassName("ui-dialog-titlebar-close").Click();
        }
    }
}
