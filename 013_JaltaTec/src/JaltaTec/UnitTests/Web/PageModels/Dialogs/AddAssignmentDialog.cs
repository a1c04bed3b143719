/*
 * Drives the dialog for adding an assignment, titled "To Do (Assigned To Me)" unless another title
 * is passed. SetAssignmentTitle and Save return the dialog so calls can be chained, as in
 * SetAssignmentTitle(x).Save(), while Cancel ends a chain. The title box is searched in the
 * container, and the OK and Cancel buttons in the body.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    /// <summary>
    /// Dialog displayed when adding a new assignment from the page.
    /// </summary>
    public class AddAssignmentDialog : Dialog
    {
        public IWebElement Container { get; set; }

        public IWebElement DialogBody { get; set; }

        public AddAssignmentDialog(BasePage page, string dialogTitle = "To Do (Assigned To Me)", string bodySelector = ".ui-dialog-content", bool canMaximize = false, bool canMinimize = false)
            : base(page, dialogTitle, bodySelector, canMaximize, canMinimize)
        {
            Container = ContainerElement;
            DialogBody = DialogBodyElement;
        }

        /// <summary>
        /// Set the assignment title.
        /// </summary>
        /// <param name="title"></param>
        public AddAssignmentDialog SetAssignmentTitle(string title)
        {
            var titleBox = Container.FindElementSafe(By.ClassName("inputTitle"));
            // A missing title box raises an Exception that names the box, instead of failing later
            // on SendKeys.
            if (titleBox == null) throw new Exception("Title box for setting Assignment title is not found");
            // Text is appended; the box is not cleared first, so any text already in it stays in
            // front.
            titleBox.SendKeys(title);
            return this;
        }

        /// <summary>
        /// Clicks the OK button on the dialog.
        /// </summary>
        public AddAssignmentDialog Save()
        {
            DialogBody.FindElementSafe(By.Id("btOK")).Click();
            return this;
        }

        public void Cancel()
        {
            DialogBody.FindElementSafe(By.Id("btCancel")).Click();
        }
    }
}
