/*
 * Page object for the dialog that resolves sample data mismatches. It finds rows in the rule sync
 * panel by their text and can resolve all rows, add a single row to the rule, or close the dialog.
 * Each call reads the rows again and none of them waits.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;
using SeleniumExtras.WaitHelpers;
using SeleniumExtras.PageObjects;
using System;
using System.Linq;

namespace Torsanix.UnitTests.Web.PageModels.Dialogs
{
    public  class ResolveSampleDataMismatchDialog:Dialog
    {
        public ResolveSampleDataMismatchDialog(BasePage page, string dialogTitle = "Resolve Sample Data Mismatch") : base(page, dialogTitle, ".ui-dialog-content", true, true)
        {
        }
        private IWebElement RuleSyncPanel { get => ContainerElement.FindElementSafe(By.ClassName("rule-syncpanel")); }
        /// <summary>
        /// Unlike the mapping dialogs, rows are not filtered by Displayed.
        /// </summary>
        private IWebElement[] AllSyncPanelRow { get => RuleSyncPanel.FindElementsSafe(By.ClassName("rule-syncpanel__row")).ToArray(); }

        private IWebElement GetSyncPanelRow(string name)
        {
            // Contains is a substring match, so the name "Age" also matches a row that reads
            // "Page".
            return AllSyncPanelRow.FirstOrDefault(s => s.Text.Contains(name));
        }
        public void ResolveAll()
        {
            ContainerElement.FindElementSafe(By.Id("resolveAll")).Click();
        }

        /// <summary>
        /// Returns true for an empty list of names, because All over no items is true.
        /// </summary>
        public bool HasRows(params string[] names)
        {
            return names.All(s=> GetSyncPanelRow(s)!=null);
        }

      /// <summary>
      /// Closes through the dialog's own "resolveClose" button instead of the base behaviour.
      /// </summary>
      public override void Close()
        {
            ContainerElement.FindElementSafe(By.Id("resolveClose")).Click();
        }

        /// <summary>
        /// Needs a matching row, and the first row whose text contains the name is used.
        /// </summary>
        public void AddToRule(string name)
        {
            GetSyncPanelRow(name).FindElementSafe(By.ClassName("rule-syncpanel__add-to-rule")).Click();
        }
    }
}
