/*
 * Drives an accounts picker field inside a property grid: accounts are added through a "Pick
 * Entity" dialog found by search, removed one by one from the rendered list, or cleared all at
 * once. The current selection is read as the list items' texts, and the assertion helpers compare
 * against that. AddAccount must keep its order of steps: open the dialog, search, check the node
 * is visible, click it, check it is selected, pick, wait for the spinner, then check the dialog
 * closed.
 */
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class AccountsPickerEditor : BaseEditor
    {
        private BasePropertyGrid propertyGrid = null;

        public AccountsPickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
            this.propertyGrid = propertyGrid;
        }

        /// <summary>
        /// Picks the first config button in the field whose text contains "ADD NEW"; it is null
        /// when no button matches.
        /// </summary>
        IWebElement AddButton
        {
            get { return FieldContainer.FindElements(By.ClassName("dpc-editor-config-button")).FirstOrDefault(a => a.Text.Contains("ADD NEW")); }
        } 
        public void AddAccount(string account)
        {
            AddButton.Click();
            // The dialog is modelled against the same property grid, under the title "Pick
            // Entity".
            PickEntityDialog dialog = new PickEntityDialog(this.propertyGrid, "Pick Entity");
            dialog.Searchbox.Text = account;
            dialog.Searchbox.Submit();
            // Waits for the searched node to appear before clicking it, so the click does not race
            // the search results.
            FrameworkUnitTestAssertion.Assert(dialog.TreeView.IsNodeVisible(account, true, 5, false), $"Fail: {account} is not visible after searching for it on pick entity dialog.");
            dialog.TreeView.Click(account);
            FrameworkUnitTestAssertion.Assert(dialog.TreeView.SelectedNode == account, $"Fail: Not getting expected account as selected on pick entity dialog, after clicking on it, expected '{account}' as selected but getting '{dialog.TreeView.SelectedNode}'.");
            dialog.ClickOnPickButton();
            // Waits for the spinner to go before checking the close, since the dialog closes only
            // after the pick is processed.
            dialog.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), $"Fail: After clicking on pick button 'Pick Entity' dialog does not get closed.");
        }

        public void RemoveAccount(string account)
        {
            // Matches an item by its exact whole text, so a partial name finds nothing.
            IWebElement addedItem = FieldContainer.FindElementsSafe(By.ClassName("dpc-list-item")).FirstOrDefault(i => i.Text == account);
            IWebElement closeButton = addedItem.FindElementSafe(By.ClassName("dpc-list-item__remove"));
            // Clicks only when the remove button was found; otherwise the call does nothing.
            closeButton?.Click();
        }

        public List<string> AddedAccount()
        {
            var addedAccount = new List<string>();
            // The list is cleared inside the retried action, so a retry after a stale element
            // starts empty instead of appending duplicates.
            this.DoSafeFromStaling(() => { addedAccount.Clear(); addedAccount.AddRange(FieldContainer.FindElementsSafe(By.ClassName("dpc-list-item")).Select(i => i.Text)); });
            return addedAccount;
        }

        public void ClearAll()
        {
            this.DoSafeFromStaling(() => FieldContainer.FindElements(By.ClassName("dpc-editor-config-button")).FirstOrDefault(a => a.Text.Contains("CLEAR ALL")).Click());
        }

        public void AssertAddedAccount(string[] account)
        {
            // SequenceEqual is order-sensitive: a list of {"A","B"} fails against {"B","A"}. The
            // message reads the list again, so it shows the state at failure time.
            FrameworkUnitTestAssertion.Assert(AddedAccount().SequenceEqual(account), $"Fail: Not getting expected account as selected, expected '{string.Join(",", account)}' as selected but getting '{string.Join(",", AddedAccount())}'.");
        }

        public void AssertAddedAccountCount(int count, int timeout= 10)
        {
            bool result = false;
            // The lambda stores each comparison in result, so result holds the last poll's outcome
            // when the wait stops; timeout is in seconds.
            WaitUntil(() => result = AddedAccount().Count == count, System.TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"Fail: Not getting expected count of account as selected, expected '{count}' account as selected but getting '{AddedAccount().Count}'.");
        }
    }
}
