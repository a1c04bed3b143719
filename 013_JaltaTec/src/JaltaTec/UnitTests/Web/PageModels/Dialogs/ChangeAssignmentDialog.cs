/*
 * Page model for the "Change Assignment" dialog, wrapping the assignee list and the priority combo
 * box inside its container. Open reaches the dialog from a report grid by running the "Change
 * Assignment" row action on the named row, then constructs it. The constructor blocks until the
 * assignee combo box has focus, so callers can act on the dialog as soon as it returns.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class ChangeAssignmentDialog : Dialog
    {
        public AssigneeListElement AssigneeList { get; set; }
        private ComboBoxPageElement SelectPriority { get; set; }

        public ChangeAssignmentDialog(BasePage page) : base(page, "Change Assignment", ".ui-dialog-content", true, true)
        {
            AssigneeList = new AssigneeListElement(page, ContainerElement);
            // Uses plain FindElement, so a missing priority select throws here during
            // construction.
            SelectPriority = new ComboBoxPageElement(page, ContainerElement.FindElement(By.ClassName("dp-assignment-panel__select-priority")));
            WaitUntilAssigneeComboboxGotFocus();
        }

        public static ChangeAssignmentDialog Open(RemoteWebDriver driver, BasePage page, string reportSelector, string assingnmentName)
        {
            var gridView = new GridView(new ReportViewer(page, reportSelector), "gridView");
            gridView.ExecuteActionForRow(assingnmentName, "Change Assignment");
            return new ChangeAssignmentDialog(page);
        }

        /// <summary>
        /// Returns this so that a priority change can be chained with AssertPriority and then
        /// ClickChange.
        /// </summary>
        public ChangeAssignmentDialog ChangePriority(string priority)
        {
            SelectPriority.SelectItem(priority);
            return this;
        }

        public ChangeAssignmentDialog AssertPriority(string priority)
        {
            // Compares the combo box's displayed text with the expected priority string.
            FrameworkUnitTestAssertion.AssertEqual(SelectPriority.Text, priority);
            return this;
        }

        public void ClickChange() => ContainerElement.FindElement(By.Id("btnChange")).Click();

        private void WaitUntilAssigneeComboboxGotFocus()
        {
             // Called with no timeout, so the base class's default wait applies.
             WaitUntil(()=> AssigneeList.AssigneeComboBoxHasFocus());
        }
    }
}
